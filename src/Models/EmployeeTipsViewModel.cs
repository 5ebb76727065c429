/*
 * Exposes one employee and one of that employee's roles from a hours-and-wages report as a
 * bindable view model, together with editable tip and service-charge amounts. The name, ID and
 * title setters write straight into the wrapped report objects, so edits change those shared
 * instances. Shifts are split into lunch and dinner by comparing each shift's start time with a
 * cutoff time of day.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.SevenShift.Dtos.Report;
using System;
using System.Linq;
using static DraveLia.MyProjectName.SevenShift.Dtos.Report.RespHoursAndWagesReportDto;

namespace DraveLia.MyProjectName.Models;
public partial class EmployeeTipsViewModel : ObservableObject
{
    private readonly RespHoursAndWagesReportUsersItemDto _employee;
    private readonly RespHoursAndWagesReportUsersItemDto.RespHoursAndWagesReportRolesItemDto _role;
    /// <summary>
    /// This is a time of day. A shift is lunch if it starts before this time on its own calendar
    /// date.
    /// </summary>
    private readonly TimeSpan _lunchEndTime;

    public EmployeeTipsViewModel(
        RespHoursAndWagesReportUsersItemDto employee,
        RespHoursAndWagesReportUsersItemDto.RespHoursAndWagesReportRolesItemDto role,
        TimeSpan lunchEndTime)
    {
        _employee = employee;
        _role = role;
        _lunchEndTime = lunchEndTime;
    }
    public long Id
    {
        get => _employee.User.Id;
        // If the value differs, this SetProperty overload runs the callback on the wrapped
        // employee and raises PropertyChanged. Equal values change nothing.
        set => SetProperty(_employee.User.Id, value, _employee, (u, n) => u.User.Id = n);
    }

    public string PunchId
    {
        get => _employee.User.EmployeeId;
        set => SetProperty(_employee.User.EmployeeId, value, _employee, (u, n) => u.User.EmployeeId = n);
    }

    public string FirstName
    {
        get => _employee.User.FirstName;
        set => SetProperty(_employee.User.FirstName, value, _employee, (u, n) => u.User.FirstName = n);
    }

    public string LastName
    {
        get => _employee.User.LastName;
        set => SetProperty(_employee.User.LastName, value, _employee, (u, n) => u.User.LastName = n);
    }
    public string Title
    {
        get => _role.RoleLabel;
        set => SetProperty(_role.RoleLabel, value, _role, (u, n) => u.RoleLabel = n);
    }

    /// <summary>
    /// For example, with a 15:00 cutoff, a shift at 11:30 counts as lunch and one at 15:00 does
    /// not.
    /// </summary>
    public int Lunch_Show =>
            _employee.Weeks.Sum(week =>
                week.Shifts.Count(shift =>
                    shift.Date < shift.Date.Date.Add(_lunchEndTime)
                )
            );

    /// <summary>
    /// Using &gt;= here makes every shift count toward exactly one of the two totals.
    /// </summary>
    public int Dinner_Show =>
        _employee.Weeks.Sum(week =>
            week.Shifts.Count(shift =>
            shift.Date >= shift.Date.Date.Add(_lunchEndTime)
            )
            );

    [ObservableProperty]
    private decimal pts;

    [ObservableProperty]
    private decimal lunch_Pts;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Total_Service_Charge))]
    private decimal lunch_Service_Charge;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Total_Tip))]
    private decimal lunch_Tip;

    [ObservableProperty]
    private decimal dinner_Pts;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Total_Service_Charge))]
    private decimal dinner_Service_Charge;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Total_Tip))]
    private decimal dinner_Tip;

    /// <summary>
    /// This is recomputed on every read. The NotifyPropertyChangedFor attributes on the lunch and
    /// dinner fields tell bindings to read it again.
    /// </summary>
    public decimal Total_Service_Charge => Lunch_Service_Charge + Dinner_Service_Charge;

    public decimal Total_Tip => Lunch_Tip + Dinner_Tip;
}
