using Newtonsoft.Json;
using Obteza.TimeShifts;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 位置响应数据传输对象
/// </summary>
public class RespLocationDto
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
    public long CompanyId { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// 州
    /// </summary>
    [JsonProperty("state")]
    public string? State { get; set; }

    /// <summary>
    /// 城市
    /// </summary>
    [JsonProperty("city")]
    public string? City { get; set; }

    /// <summary>
    /// 国家
    /// </summary>
    [JsonProperty("country")]
    public string? Country { get; set; } = string.Empty;

    /// <summary>
    /// 格式化地址
    /// </summary>
    [JsonProperty("formatted_address")]
    public string? FormattedAddress { get; set; }

    /// <summary>
    /// 纬度
    /// </summary>
    [JsonProperty("lat")]
    public decimal? Lat { get; set; }

    /// <summary>
    /// 经度
    /// </summary>
    [JsonProperty("lng")]
    public decimal? Lng { get; set; }

    /// <summary>
    /// 放置 ID
    /// </summary>
    [JsonProperty("place_id")]
    public string? PlaceId { get; set; }

    /// <summary>
    /// 时区
    /// </summary>
    [JsonProperty("timezone")]
    public string? TimeZone { get; set; } = string.Empty;

    /// <summary>
    /// 时区更新
    /// </summary>
    [JsonProperty("timezone_updated")]
    public bool? TimezoneUpdated { get; set; }

    /// <summary>
    /// 哈希
    /// </summary>
    [JsonProperty("hash")]
    public string? Hash { get; set; } = string.Empty;

    /// <summary>
    /// 映射 ID
    /// </summary>
    [JsonProperty("mapping_id")]
    public string? MappingId { get; set; }

    /// <summary>
    /// 工作时间
    /// </summary>
    [JsonProperty("mon_hours_close")]
    public string? MonHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周二工作时间
    /// </summary>
    [JsonProperty("tue_hours_close")]
    public string? TueHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周三工作时间
    /// </summary>
    [JsonProperty("wed_hours_close")]
    public string? WedHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周四工作时间
    /// </summary>
    [JsonProperty("thu_hours_close")]
    public string? ThuHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周五工作时间
    /// </summary>
    [JsonProperty("fri_hours_close")]
    public string? FriHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周六工作时间
    /// </summary>
    [JsonProperty("sat_hours_close")]
    public string? SatHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周日工作时间
    /// </summary>
    [JsonProperty("sun_hours_close")]
    public string? SunHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;

    /// <summary>
    /// 周一工作时间
    /// </summary>
    [JsonProperty("mon_hours_open")]
    public string? MonHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周二工作时间
    /// </summary>
    [JsonProperty("tue_hours_open")]
    public string? TueHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周三工作时间
    /// </summary>
    [JsonProperty("wed_hours_open")]
    public string? WedHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周四工作时间
    /// </summary>
    [JsonProperty("thu_hours_open")]
    public string? ThuHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周五工作时间
    /// </summary>
    [JsonProperty("fri_hours_open")]
    public string? FriHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周六工作时间
    /// </summary>
    [JsonProperty("sat_hours_open")]
    public string? SatHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周日工作时间
    /// </summary>
    [JsonProperty("sun_hours_open")]
    public string? SunHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;

    /// <summary>
    /// 周一是否关闭
    /// </summary>
    [JsonProperty("mon_is_closed")]
    public bool? MonIsClosed { get; set; } = false;

    /// <summary>
    /// 周二是否关闭
    /// </summary>
    [JsonProperty("tue_is_closed")]
    public bool? TueIsClosed { get; set; } = false;

    /// <summary>
    /// 周三是否关闭
    /// </summary>
    [JsonProperty("wed_is_closed")]
    public bool? WedIsClosed { get; set; } = false;

    /// <summary>
    /// 周四是否关闭
    /// </summary>
    [JsonProperty("thu_is_closed")]
    public bool? ThuIsClosed { get; set; } = false;

    /// <summary>
    /// 周五是否关闭
    /// </summary>
    [JsonProperty("fri_is_closed")]
    public bool? FriIsClosed { get; set; } = false;

    /// <summary>
    /// 周六是否关闭
    /// </summary>
    [JsonProperty("sat_is_closed")]
    public bool? SatIsClosed { get; set; } = false;

    /// <summary>
    /// 周日是否关闭
    /// </summary>
    [JsonProperty("sun_is_closed")]
    public bool? SunIsClosed { get; set; } = false;

    /// <summary>
    /// 已删除
    /// </summary>
    [JsonProperty("deleted")]
    public bool? Deleted { get; set; }

    /// <summary>
    /// 已创建
    /// </summary>
    [JsonProperty("created")]
    public string? Created { get; set; } = string.Empty;

    /// <summary>
    /// 已修改
    /// </summary>
    [JsonProperty("modified")]
    public string? Modified { get; set; } = string.Empty;

    /// <summary>
    /// 部门库存预算
    /// </summary>
    [JsonProperty("department_based_budget")]
    public bool? DepartmentBasedBudget { get; set; }

    /// <summary>
    /// 节假日支付
    /// </summary>
    [JsonProperty("holiday_pay")]
    public bool HolidayPay { get; set; }

    /// <summary>
    /// 自动发送日志时间
    /// </summary>
    [JsonProperty("auto_send_logbook_time")]
    public string? AutoSendLogBookTime { get; set; }

    /// <summary>
    /// 班次反馈
    /// </summary>
    [JsonProperty("shift_feedback")]
    public bool ShiftFeedback { get; set; }

    /// <summary>
    /// 消息
    /// </summary>
    [JsonProperty("message")]
    public string? Message { get; set; }
}
