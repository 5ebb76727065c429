/*
 * Holds shared identity data for a company, location, department, employee, role and punch.
 * CommunityToolkit's generator turns each [ObservableProperty] field into a public property that
 * raises change notifications, e.g. companyId becomes CompanyId, which is why the class is
 * partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.SevenShift.Dtos;

namespace DraveLia.MyProjectName.Models;

public partial class DPuruBaseViewModel : ObservableObject
{
    [ObservableProperty]
    private long companyId;

    [ObservableProperty]
    private long locationId;

    [ObservableProperty]
    private string locationName;

    [ObservableProperty]
    private long departmentId;

    [ObservableProperty]
    private string departmentName;

    [ObservableProperty]
    private long employeeId;

    [ObservableProperty]
    private string employeeName;

    [ObservableProperty]
    private long roleId;

    [ObservableProperty]
    private string roleName;

    [ObservableProperty]
    private long punchId;

    
}
