/*
 * Editor state for one time punch: the constructor copies company, location, department, employee
 * and role details from a role view model. The AddBreak and DeleteBreak commands add or remove
 * rows in Breaks, and both finish synchronously.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DraveLia.MyProjectName.Models.Desktop;

public partial class TimePunchEditorViewModel : ObservableValidator
{
    [ObservableProperty] private long companyId;
    [ObservableProperty] private long locationId;
    [ObservableProperty] private string locationName;
    [ObservableProperty] private long departmentId;
    [ObservableProperty] private string departmentName;
    [ObservableProperty] private long employeeId;
    [ObservableProperty] private string employeeName;
    [ObservableProperty] private long roleId;
    [ObservableProperty] private string roleName;
    /// <summary>
    /// Set from the local clock when the editor is created.
    /// </summary>
    [ObservableProperty] private DateOnly date = DateOnly.FromDateTime(DateTime.Now);
    [ObservableProperty] private TimeOnly clockInTime;
    [ObservableProperty] private TimeOnly clockOutTime;
    [ObservableProperty] private ObservableCollection<TimePunchBreakEditorViewModel> breaks = [];
    [ObservableProperty] private long timePunchId;
    public TimePunchEditorViewModel(DesktopEmployeeRoleViewModel role)
    {
        CompanyId = role.CompanyId;
        LocationId = role.LocationId;
        LocationName = role.LocationName;
        DepartmentId = role.DepartmentId;
        DepartmentName = role.DepartmentName;
        EmployeeId = role.Employee.Id;
        // Formats as "Last, First Chinese(PunchId)", with no space before the parenthesis, so a
        // missing Chinese name leaves a trailing space after the first name.
        EmployeeName = $"{role.Employee.LastName}, {role.Employee.FirstName} {role.Employee.ChineseName}({role.Employee.PunchId})";
        RoleId = role.Id;
        // A role with a null name shows as "N/A".
        RoleName = role.Name ?? "N/A";
    }

    [RelayCommand]
    private Task AddBreakAsync()
    {
        // A new break starts paid, not deleted and tied to this employee, with In at midnight and
        // Out null.
        var newBreak = new TimePunchBreakEditorViewModel() { UserId = EmployeeId, Paid = true, Deleted = false };
        Breaks.Add(newBreak);
        // The collection already reports the insert itself; this call also raises a change for the
        // Breaks property.
        OnPropertyChanged(nameof(Breaks));
        return Task.CompletedTask;
    }
    [RelayCommand]
    private Task DeleteBreakAsync(object parameter)
    {
        // A null or non-break parameter is ignored, and the row is removed outright rather than
        // marked Deleted.
        if (parameter is TimePunchBreakEditorViewModel breakItem)
        {
            Breaks.Remove(breakItem);
        }
        return Task.CompletedTask;
    }
}
