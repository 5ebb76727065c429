/*
 * Clocks out an existing time punch. The constructor copies the punch's ids, the role's name and
 * the punch's breaks. ExecuteAsync sends one JSON body holding the clock-out time and those breaks
 * to _7ShiftApp. It then writes the local time into ActionDescription and ResultMessage.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;

public class DPuruActionClockedOutViewModel : DPuruActionBaseViewModel
{
    public DPuruActionClockedOutViewModel(IServiceProvider serviceProvider, RespTimePunchDto timePunchDto, RespUserAssignmentRolesItem role, RespUserListAssignmentDto assignments) : base(serviceProvider)
    {
        ActionName = "Clocked Out";

        CompanyId = timePunchDto.CompanyId;
        LocationId = timePunchDto.LocationId;
        DepartmentId = timePunchDto.DepartmentId;
        RoleId = timePunchDto.RoleId;
        RoleName = role.Name;
        EmployeeId = timePunchDto.UserId;
        TimePunchId = timePunchDto.Id;

        foreach (var inBreaks in timePunchDto.Breaks) Breaks.Add(inBreaks);
    }

    public override async Task ExecuteAsync()
    {
        var outTime = DateTime.Now;

        // clocked_out is written in UTC with milliseconds and a Z suffix, and the Breaks list from
        // the constructor is sent as it stands.
        var jsonStr = JsonConvert.SerializeObject(new
        {
            clocked_out = outTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
            breaks = Breaks
        });

        await _7ShiftApp.ClockedOutAsync(CompanyId, TimePunchId, jsonStr);

        // show result message
        ActionDescription = outTime.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture) ?? "";
        ResultMessage = @$"[Clocked Out] {EmployeeName} - {outTime.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture)}";
        
    }
}
