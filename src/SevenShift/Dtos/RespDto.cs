using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 响应数据传输对象
/// </summary>
public class RespDto<T>
    where T:class
{
    /// <summary>
    /// 数据内容
    /// </summary>
    [JsonProperty("data")]
    public T?[] Data { get; set; }

    /// <summary>
    /// 元数据
    /// </summary>
    [JsonProperty("meta")]
    public Meta Meta { get; set; }

    /// <summary>
    /// 对象
    /// </summary>
    [JsonProperty("object")]
    public string Object { get; set; }
}

/// <summary>
/// 响应元数据类
/// </summary>
public class Meta
{   
    /// <summary>
    /// 光标
    /// </summary>
    [JsonProperty("cursor")]
    public Cursor Cursor { get; set; }
}

/// <summary>
/// 光标
/// </summary>
public class Cursor
{
    /// <summary>
    /// 当前
    /// </summary>
    [JsonProperty("current")]
    public object? Current { get; set; }

    /// <summary>
    /// 上一个
    /// </summary>
    [JsonProperty("prev")]
    public object? Prev { get; set; }
    
    /// <summary>
    /// 下一个
    /// </summary>
    [JsonProperty("next")]
    public string? Next { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    [JsonProperty("count")]
    public int Count { get; set; }
}
