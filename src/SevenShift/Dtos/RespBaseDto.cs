using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 基础响应数据传输对象
/// </summary>
/// <typeparam name="T">返回数据类型</typeparam>
public class RespBaseDto<T> : IRespBaseDto<T>
    where T : class
{
    /// <summary>
    /// 返回的数据
    /// </summary>
    [JsonProperty("data")]
    public List<T> Data { get; set; } = new();

    /// <summary>
    /// 元数据
    /// </summary>
    [JsonProperty("meta")]
    public RespMetaDto Meta { get; set; } = new();
}
