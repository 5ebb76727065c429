/*
 * A "Break In" action for an existing time punch. The constructor copies the punch's ids and its
 * current breaks into the base properties. ExecuteAsync then sends the break-in time in UTC,
 * together with those breaks, to the shift service and writes a one-line result.
 */
using DraveLia.MyProjectName.SevenShift.Dtos;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models
{
    public partial class DPuruActionBreakInViewModel : DPuruActionBaseViewModel
    {
        public DPuruActionBreakInViewModel(
            IServiceProvider serviceProvider,
            RespTimePunchDto timePunchDto,
            RespUserAssignmentRolesItem role,
            RespUserListAssignmentDto assignments )
            : base(serviceProvider)
        {
            ActionName = "Break In";

            CompanyId = timePunchDto.CompanyId;
            LocationId = timePunchDto.LocationId;
            DepartmentId = timePunchDto.DepartmentId;
            RoleId = timePunchDto.RoleId;
            RoleName = role.Name;
            EmployeeId = timePunchDto.UserId;
            TimePunchId = timePunchDto.Id;
            // Adds the breaks to the inherited collection instead of replacing it, so the
            // collection keeps the same instance; a null Breaks list on the DTO throws here.
            foreach (var break_ in timePunchDto.Breaks)
                Breaks.Add(break_);
        }

        public override async Task ExecuteAsync()
        {
            // The time is captured once, so the UTC value that is sent and the local time that is
            // shown describe the same instant.
            var breakIn = DateTime.Now;
            await _7ShiftApp.CreateTimePunchBreaksInAsync(
                CompanyId,
                TimePunchId,
                breakIn.ToUniversalTime(),
                true,
                Breaks);

            // The invariant culture keeps the "/" and ":" separators fixed whatever the current
            // culture, and HH gives 24-hour time, so 2 PM shows as 14; a null EmployeeName comes
            // out as empty text.
            ResultMessage = $"[Break In   ] {EmployeeName} - {breakIn.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture)}";
        }
    }
}
