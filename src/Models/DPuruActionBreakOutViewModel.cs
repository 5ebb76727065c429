/*
 * Closes an employee's open break on an existing time punch. The constructor copies the punch's
 * ids, the role's name and the punch's breaks into the view model. ExecuteAsync then stamps the
 * first open break with the current time and sends the whole break list to _7ShiftApp as JSON.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;

public class DPuruActionBreakOutViewModel : DPuruActionBaseViewModel
{
    public DPuruActionBreakOutViewModel(IServiceProvider serviceProvider, RespTimePunchDto timePunchDto, RespUserAssignmentRolesItem role, RespUserListAssignmentDto assignments) : base(serviceProvider)
    {
        ActionName = "Break Out";
        
        CompanyId = timePunchDto.CompanyId;
        LocationId = timePunchDto.LocationId;
        DepartmentId = timePunchDto.DepartmentId;
        RoleId = timePunchDto.RoleId;
        RoleName = role.Name;
        EmployeeId = timePunchDto.UserId;
        TimePunchId = timePunchDto.Id;

        // Breaks is appended to, one entry per break on the punch, in the punch's order.
        foreach (var inBreaks in timePunchDto.Breaks) Breaks.Add(inBreaks);
       

    }

    public override async Task ExecuteAsync()
    {
        // Only the first break with no Out value is closed; if every break has one, nothing is
        // sent and ResultMessage is left as it was.
        var currentOutBreak = Breaks.FirstOrDefault(x => x.Out == null);

        List<RespTimePunchDto.RespTimePunchBreakDto> listBreaks = new();

        if (currentOutBreak != null)
        {
            // Local time is kept for the message, while Out is stored in UTC with a Z suffix, e.g.
            // 14:05 local at UTC-5 is written as 19:05:00.000Z.
            var breakOut = DateTime.Now;

            // edit out date
            currentOutBreak.Out = breakOut.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            foreach (var inBreaks in Breaks) listBreaks.Add(inBreaks);

            // The body carries the full list under a "breaks" key, not just the edited break.
            var jsonStr = JsonConvert.SerializeObject(new
            {
                breaks = listBreaks
            });

            await _7ShiftApp.CreateTimePunchBreaksOutAsync(CompanyId, TimePunchId, jsonStr);
            ResultMessage = @$"[Break Out  ] {EmployeeName} - {breakOut.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture)}";
        }
        
    }
    
}
