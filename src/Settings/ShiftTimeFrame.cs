namespace DraveLia.MyProjectName.Settings;

/// <summary>
/// 班次的时间范围
/// </summary>
public class ShiftTimeFrame
{
    /// <summary>
    /// Values are stored as given; nothing here checks the 00:00 format.
    /// </summary>
    public ShiftTimeFrame(string startTime, string endTime)
    {
        this.StartTime = startTime;
        this.EndTime = endTime;
    }

    /// <summary>
    /// 开始时间  格式:00:00
    /// </summary>
    public string StartTime { get; set; }

    /// <summary>
    /// 结束时间  格式:00:00
    /// </summary>
    public string EndTime { get; set; }
}
