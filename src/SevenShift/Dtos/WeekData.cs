/*
 * Builds one employee's time-card view. EmployeeTimeCartData joins role, user, location,
 * department and pay period with a ShiftInfo of scheduled shifts and a WeekData of clock punches
 * for each weekday. ShiftInfo sorts shifts into lunch and dinner by their local start time and
 * splits hours in its date range into regular and overtime. WeekData splits punches by the
 * ViewModelConst windows and sums their hours, and every figure is recomputed on each read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Obteza.TimeShifts.Organization;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.TimePunches;

namespace DraveLia.MyProjectName.SevenShift.Dtos
{
    public class EmployeeTimeCartData
    {
        public RespRoleDto? Role { get; set; }
        public EmployeeExtendDto User { get; set; } = default!;
        public ReportPayPeriodViewModel? ReportPayPeriod { get; set; }
        public LocationExtendDto Location { get; set; } = default!;
        public DepartmentExtendDto Department { get; set; } = default!;
        public ShiftInfo? ShiftInfo { get; set; }
        public WeekData? Sun { get; set; }
        public WeekData? Mon { get; set; }
        public WeekData? Tue { get; set; }
        public WeekData? Wed { get; set; }
        public WeekData? Thu { get; set; }
        public WeekData? Fri { get; set; }
        public WeekData? Sat { get; set; }
    }

    public class ShiftInfo
    {
        public DateTime Gte { get; set; }
        public DateTime Lte { get; set; }
        public IEnumerable<Shift> Shifts { get; set; }

        /// <summary>
        /// A shift counts as lunch by the local time of day it starts, and shifts that start in
        /// neither window are left out of ShiftsCount.
        /// </summary>
        public int LunchShiftsCount => Shifts.Count(x => x.Start.ToLocalTime().TimeOfDay.IsBetween(TimeSpan.Parse(ViewModelConst.LunchStartTime), TimeSpan.Parse(ViewModelConst.LunchEndTime)));
        public int DinnerShiftsCount => Shifts.Count(x => x.Start.ToLocalTime().TimeOfDay >= TimeSpan.Parse(ViewModelConst.DinnerStartTime));
        public int ShiftsCount => LunchShiftsCount + DinnerShiftsCount;
        /// <summary>
        /// Each local day of Start sums its shifts and counts at most 8 hours. For example,
        /// 5 h + 4.5 h gives 8 here and 1.5 in ShiftOvertimeHours.
        /// </summary>
        public double ShiftHours => Shifts.Where(x=>x.Start.ToLocalTime()>=Gte && x.Start.ToLocalTime()<=Lte).GroupBy(x=>x.Start.ToLocalTime().Date).Select(x => new
        {
            Hours = x.Sum(y => y.End.ToLocalTime().Subtract(y.Start.ToLocalTime()).TotalHours)
        }).Sum(x=>x.Hours>=8? 8:x.Hours);

        /// <summary>
        /// Uses the same filter and day grouping as ShiftHours but keeps only the hours over 8. A 6
        /// h day adds 0, so for each day the two sums add up to that day's total.
        /// </summary>
        public double ShiftOvertimeHours => Shifts.Where(x=>x.Start.ToLocalTime()>=Gte && x.Start.ToLocalTime()<=Lte).GroupBy(x=>x.Start.ToLocalTime().Date).Select(x => new
        {
            Hours = x.Sum(y => y.End.ToLocalTime().Subtract(y.Start.ToLocalTime()).TotalHours)
        }).Sum(x=>x.Hours>8? x.Hours - 8:0);
    }

    public class WeekData
    {
  
        /// <summary>
        /// The lunch and dinner views call Where on this sequence, so it must be set before they
        /// are read.
        /// </summary>
        public IEnumerable<RespTimePunchDto>? TimePunchesItems { get; set; }

        public IEnumerable<RespTimePunchDto>? TimePunchesItemsLunch
        {
            get
            {
                // Lunch means strictly after LunchStartTime and up to LunchEndTime inclusive, so a
                // punch exactly at the start time is not counted.
                return TimePunchesItems.Where(x =>
                    x.ClockedInDateTime.ToLocalTime().TimeOfDay > TimeSpan.Parse(ViewModelConst.LunchStartTime)
                    && x.ClockedInDateTime.ToLocalTime().TimeOfDay <= TimeSpan.Parse(ViewModelConst.LunchEndTime));
            }
        }
        public IEnumerable<RespTimePunchDto>? TimePunchesItemsDinner
        {
            // A punch exactly at DinnerStartTime is not counted as dinner.
            get { return TimePunchesItems.Where(x=> x.ClockedInDateTime.ToLocalTime().TimeOfDay > TimeSpan.Parse(ViewModelConst.DinnerStartTime)); }
        }

        public double InOutLunchHours => TimePunchesItemsLunch.Sum(x => x.InOutHours);
    
        public double InOutDinnerHours =>TimePunchesItemsDinner.Sum(x => x.InOutHours);
    }
}
