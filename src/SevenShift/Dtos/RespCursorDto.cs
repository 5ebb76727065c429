using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 光标响应数据传输对象
/// </summary>
public class RespCursorDto
{
    /// <summary>
    /// 当前光标
    /// </summary>
    [JsonProperty("current")]
    public string? Current { get; set; }

    /// <summary>
    /// 上一个光标
    /// </summary>
    [JsonProperty("prev")]
    public string? Prev { get; set; }

    /// <summary>
    /// 下一个光标
    /// </summary>
    [JsonProperty("next")]
    public string? Next { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    [JsonProperty("count")]
    public int Count { get; set; }
}
