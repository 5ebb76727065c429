using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 更新时钟次数响应数据传输对象
/// </summary>
public class RespCreateTimePunchesDto
{
    /// <summary>
    /// 打卡记录
    /// </summary>
    [JsonProperty("data")]
    public RespTimePunchDto Data { get; set; } = new();
}
