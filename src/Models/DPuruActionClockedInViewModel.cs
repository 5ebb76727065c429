/*
 * Clocks an employee in at the current local time by passing the view model's id properties to
 * _7ShiftApp.ClockedInAsync, then shows that time in the action description and result message;
 * the constructor sets no ids, so they must be filled before ExecuteAsync runs.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;

public class DPuruActionClockedInViewModel : DPuruActionBaseViewModel
{
    public DPuruActionClockedInViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        ActionName = "Clocked In";
    }

    public override async Task ExecuteAsync()
    {
        var inTime = DateTime.Now;

        await _7ShiftApp.ClockedInAsync(CompanyId, LocationId, DepartmentId, RoleId, EmployeeId, inTime);

        // show result message
        ActionDescription = inTime.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture) ?? "";
        ResultMessage = @$"[Clocked In ] {EmployeeName} - {ActionDescription}";
    }
}
