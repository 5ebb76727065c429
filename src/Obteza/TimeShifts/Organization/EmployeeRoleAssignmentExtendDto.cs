/*
 * Assigns an employee a named role at a company location and department, with a primary flag,
 * skill level and sort order.
 */
namespace Obteza.TimeShifts.Organization;

public class EmployeeRoleAssignmentExtendDto
{
    public long Id { get; set; }
    public long EmployeeId { get; set; }
    public long CompanyId { get; set; }
    public long LocationId { get; set; }
    public long DepartmentId { get; set; }
    public bool IsPrimary { get; set; }
    public int SkillLevel { get; set; }
    public int Sort { get; set; }
    public string Name { get; set; } = string.Empty;
}
