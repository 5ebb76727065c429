/*
 * Department record with company and location IDs, a default flag, a nullable deletion flag and
 * timestamps, uploaded and queried through the remote API client.
 */
using System;

namespace DraveLia.MyProjectName.ObtezaService.Dtos;

public class DepartmentExtendDto
{
    public long Id { get; set; }
    public long CompanyId { get; set; }
    public long LocationId { get; set; }

    public string Name { get; set; } = string.Empty;

    public bool Default { get; set; }

    public bool? Deleted { get; set; }

    public DateTime Created { get; set; }

    public DateTime Modified { get; set; }
}
