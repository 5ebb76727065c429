using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 已排班的响应数据传输对象
/// </summary>
public class RespScheduledShiftDto
{
    /// <summary>
    /// 排班id
    /// </summary>
    [JsonProperty("id")]
    public long Id { get; set; }

    /// <summary>
    /// 位置id
    /// </summary>
    [JsonProperty("location_id")]
    public long LocationId { get; set; }

    /// <summary>
    /// 用户id
    /// </summary>
    [JsonProperty("user_id")]
    public long UserId { get; set; }

    /// <summary>
    /// 角色id
    /// </summary>
    [JsonProperty("role_id")]
    public long RoleId { get; set; }

    /// <summary>
    /// 部门id
    /// </summary>
    [JsonProperty("department_id")]
    public long DepartmentId { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    [JsonProperty("start")]
    public string? Start { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    [JsonProperty("end")]
    public string? End  { get; set; }

    /// <summary>
    /// 打烊
    /// </summary>
    [JsonProperty("close")]
    public bool? Close { get; set; }

    /// <summary>
    /// 中断
    /// </summary>
    [JsonProperty("bd")]
    public bool? Bd { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [JsonProperty("notes")]
    public string? Notes { get; set; }

    /// <summary>
    /// 排班草案
    /// </summary>
    [JsonProperty("draft")]
    public bool? Draft { get; set; }

    /// <summary>
    /// 打开
    /// </summary>
    [JsonProperty("open")]
    public bool? Open { get; set; }

    /// <summary>
    /// 打开班次结束
    /// </summary>
    [JsonProperty("open_offer_type")]
    public int OpenOfferType { get; set; }

    /// <summary>
    /// 工作站
    /// </summary>
    [JsonProperty("station")]
    public int Station { get; set; }

    /// <summary>
    /// 工作站名称
    /// </summary>
    [JsonProperty("station_name")]
    public string StationName { get; set; }

    /// <summary>
    /// 删除
    /// </summary>
    [JsonProperty("deleted")]
    public bool? Deleted { get; set; }

    /// <summary>
    /// 上一次发布
    /// </summary>
    [JsonProperty("last_published")]
    public string LastPublished { get; set; }

    /// <summary>
    /// 状态
    /// </summary>
    [JsonProperty("status")]
    public int Status { get; set; }

    /// <summary>
    /// 班次Iso开始时间
    /// </summary>
    [JsonProperty("start_iso")]
    public string StartIso { get; set; }

    /// <summary>
    /// 班次Iso结束时间
    /// </summary>
    [JsonProperty("end_iso")]
    public string EndIso { get; set; }

    /// <summary>
    /// 上一次发布
    /// </summary>
    [JsonProperty("last_published_iso")]
    public string LastPublishedIso { get; set; }

    /// <summary>
    /// 公司ID
    /// </summary>
    [JsonProperty("company_id")]
    public long CompanyId { get; set; }
}

/// <summary>
/// 已排班列表的响应数据传输对象
/// </summary>
public class RespScheduledShiftListDto
{
    /// <summary>
    /// 响应数据
    /// </summary>
    [JsonProperty("data")]
    public List<RespScheduledShiftDto> Data { get; set; } = [];
}
