using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 位置列表响应数据传输对象
/// </summary>
public class RespLocationListDto
{
    /// <summary>
    /// 响应数据
    /// </summary>
    [JsonProperty("data")]
    public List<RespLocationDto> Data { get; set; } = [];
}
