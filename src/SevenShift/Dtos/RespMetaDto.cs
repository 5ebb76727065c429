using Newtonsoft.Json;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 响应的元数据
/// </summary>
public class RespMetaDto
{
    /// <summary>
    /// 光标数据传输对象
    /// </summary>
    [JsonProperty("cursor")]
    public RespCursorDto Cursor { get; set; } = new();

}
