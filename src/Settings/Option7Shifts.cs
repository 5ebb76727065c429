using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.Core;
using System.Collections.Generic;
namespace DraveLia.MyProjectName.Settings;

/// <summary>
/// 对应json appsettings.json 的文件
/// </summary>
public class Option7Shifts
{
    /// <summary>
    /// Constant section name; changing it must be matched in the settings file.
    /// </summary>
    public const string Position = "Option7Shifts";

    /// <summary>
    /// Obteza 平台 Api 的设置
    /// </summary>
    public OptionObteza WebServiceOptions { get; set; } = new OptionObteza();

    /// <summary>
    /// 班次默认的打卡时间范围
    /// </summary>
    public Dictionary<WorkShifts, ShiftTimeFrame> ShiftTimeFrameOptions { get; set; } = new ();

    /// <summary>
    /// 默认的语言
    /// </summary>
    public string Culture { get; set; } = "en";

    public Option7Shifts() 
    { 
        // Property initializers run before this body, so ShiftTimeFrameOptions already exists when
        // ShiftTimeFrameHelper.Default receives it.
        ShiftTimeFrameHelper.Default(this.ShiftTimeFrameOptions);
    }

    public long CompanyId { get; set; }

    public long LocationId { get; set; }

    public bool AllowFetched7shiftsData { get; set; }

    public bool IsRunIdentified { get; set; }

    /// <summary>
    /// 7shifts API 的地址
    /// </summary>
    public string ApiUrl { get; set; } = "https://api.7shifts.com";

    /// <summary>
    /// 7shifts 网页应用的地址 (报表导出)
    /// </summary>
    public string AppUrl { get; set; } = "https://app.7shifts.com";
}
