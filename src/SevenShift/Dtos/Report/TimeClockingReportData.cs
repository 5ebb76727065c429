using DraveLia.MyProjectName.ObtezaService.Dtos;
using Obteza.TimeShifts.Organization;


namespace DraveLia.MyProjectName.SevenShift.Dtos.Report;

/// <summary>
/// Bundles one time punch with the related role, employee, location and department records; each
/// reference stays null until set.
/// </summary>
public class TimeClockingReportData
{
    /// <summary>
    /// 当前的打卡记录信息
    /// </summary>
    public RespTimePunchDto TimePunches { get; set; }

    /// <summary>
    /// 员工职位信息：
    /// 其实一在不同岗位有多个。
    /// </summary>
    public RespRoleDto Role { get; set; }

    /// <summary>
    /// 员工个人信息
    /// </summary>
    public EmployeeExtendDto User { get; set; }

    /// <summary>
    /// 门店信息
    /// </summary>
    public LocationExtendDto Location { get; set; }

    /// <summary>
    /// 部门信息
    /// </summary>
    public DepartmentExtendDto Department { get; set; }


}
