namespace DraveLia.MyProjectName.SevenShift.Dtos;

/// <summary>
/// 列出所有打卡记录的响应数据传输对象
/// </summary>
public class RespListTimePunchesDto : RespBaseDto<RespTimePunchDto>;
