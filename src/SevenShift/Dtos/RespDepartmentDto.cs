using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 部门响应数据传输对象
/// </summary>
public class RespDepartmentDto
{
    /// <summary>
    /// ID
    /// </summary>
    [JsonProperty("id")]
    public long Id { get; set; }

    /// <summary>
    /// 公司ID
    /// </summary>
    [JsonProperty("company_id")]
    public string? CompanyId { get; set; }

    /// <summary>
    /// 位置ID
    /// </summary>
    [JsonProperty("location_id")]
    public long LocationId { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// 默认
    /// </summary>
    [JsonProperty("default")]
    public bool Default { get; set; }

    /// <summary>
    /// 删除标记
    /// </summary>
    [JsonProperty("deleted")]
    public string? Deleted { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [JsonProperty("created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    [JsonProperty("modified")]
    public DateTime Modified { get; set; }
}

/// <summary>
/// 部门列表响应数据传输对象
/// </summary>
public class RespDepartmentListDto
{
    /// <summary>
    /// 部门列表
    /// </summary>
    [JsonProperty("data")]
    public List<RespDepartmentDto> Data { get; set; } = [];
}
