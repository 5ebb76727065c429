/*
 * Turns clock-in and clock-out records fetched through Service7ShiftApp into per-employee
 * summaries for attendance and payroll reports. Most methods fetch through GetTimePunches, which
 * requests a date range and wraps each record in a TimePunchViewModel together with the
 * OptionWorkShifts time frames filled in the constructor. The daily, department and time-card
 * methods group those view models by employee and day and split the day's hours into a regular
 * band and two overtime bands. The payroll-week method also loads daily tips from ServiceObtezaApp
 * and builds one report model per employee. BuildWeeks and BuildDailyShiftsOfWeek read the raw
 * records instead and split them into lunch and dinner at a fixed clock time.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.TimePunches;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Settings;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DraveLia.MyProjectName.Models.Core
{
    public class TimePunchesBuilder
    {
        /// <summary>
        /// Shift time frames passed to every TimePunchViewModel this builder creates; filled once
        /// in the constructor and not changed afterwards by this class.
        /// </summary>
        public Dictionary<WorkShifts, ShiftTimeFrame> OptionWorkShifts { get; } = new Dictionary<WorkShifts, ShiftTimeFrame>();
        /// <summary>
        /// Kept so BuildWeeks can construct a second builder from the same container.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly Service7ShiftApp _sevenShiftApp;
        private readonly ServiceObtezaApp _obtezaApp;
        private readonly Microsoft.Extensions.Options.IOptions<Option7Shifts> _option7Shifts;


        public TimePunchesBuilder(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // GetService returns null for an unregistered service; the null-forgiving operator
            // only quiets the compiler, so a missing registration surfaces as a
            // NullReferenceException at the first call that uses it.
            _sevenShiftApp = serviceProvider.GetService<Service7ShiftApp>()!;
            _obtezaApp = serviceProvider.GetService<ServiceObtezaApp>()!;
            _option7Shifts = serviceProvider.GetService<Microsoft.Extensions.Options.IOptions<Option7Shifts>>()!;
            // Defaults are applied first, then a second call applies the configured frames when
            // there are any; a null options object or null Value makes the lifted comparison
            // false, so only the defaults remain.
            ShiftTimeFrameHelper.Default(OptionWorkShifts);
            if (_option7Shifts?.Value?.ShiftTimeFrameOptions.Count > 0)
            {
                ShiftTimeFrameHelper.Default(OptionWorkShifts, _option7Shifts.Value.ShiftTimeFrameOptions);
            }
        }

        public async Task<IList<TimePunchViewModel>> GetTimePunches(long companyId, long locationId, DateTime firstyDateOfQuery, DateTime lastDateOfQuery, IProgress<string> progress, CancellationToken cancellationToken)
        {

            List<TimePunchViewModel> timePunchViewModels = [];

            // The end string is the day after lastDateOfQuery at midnight, so a range ending on a
            // given day reaches that day's final minute; passing the same date twice asks for
            // exactly one day.
            var firstDateOfWeekString = firstyDateOfQuery.Date.ToString("yyyy-MM-ddT00:00:00");
            var lastDateOfWeekString = lastDateOfQuery.Date.AddDays(1).ToString("yyyy-MM-ddT00:00:00");
            // progress is optional here; the null-conditional call skips reporting when none is
            // given.
            progress?.Report($"正在加载 {firstyDateOfQuery.Date:yyyy-MM-dd} - {lastDateOfQuery.Date:yyyy-MM-dd} 考勤数据...");
            var weekTimePunches = await _sevenShiftApp.GetListTimePunchesAsync(companyId, locationId, firstDateOfWeekString, lastDateOfWeekString, true, 100, "clocked_in.desc", cancellationToken);
            progress?.Report($"正在处理 {firstyDateOfQuery.Date:yyyy-MM-dd} - {lastDateOfQuery.Date:yyyy-MM-dd} : {weekTimePunches.Data.Count} 条数据...");
            foreach (var item in weekTimePunches.Data)
            {
                // Checked per record, so cancelling mid-list throws OperationCanceledException and
                // the partly built list is discarded.
                cancellationToken.ThrowIfCancellationRequested();
                // Each view model gets the shared frame dictionary, which is what lets later
                // grouping read WorkShift and Hours per punch.
                var timePunchViewModel = new TimePunchViewModel(OptionWorkShifts, item);
                timePunchViewModels.Add(timePunchViewModel);
            }
            return timePunchViewModels;
        }

        public async Task<IList<EmployeeDailyShiftsTimePunchs>> GetEmployeeDailyTimePunches(long companyId, long locationId, DateTime firstDateOfWeek, DateTime lastDateOfWeek, IProgress<string> progress, CancellationToken cancellationToken)
        {
            // Groups on the punch's calendar date (time stripped) plus company, location and user,
            // giving one row per employee per day.
            var list = await GetTimePunches(companyId, locationId, firstDateOfWeek, lastDateOfWeek, progress, cancellationToken);
            return list.GroupBy(x => new
            {
                x.TimePunch.CompanyId,
                x.TimePunch.LocationId,
                UserId = x.TimePunch.UserId,
                Date = x.Date.Date,
            }).Select(g =>
            {
                // The day's total is split into bands: 13.5 hours gives Regular 8, Ot15 4 and Ot20
                // 1.5, while 7 hours gives Regular 7 and both overtime bands 0.
                var hours = g.Sum(x => x.Hours);

                return new EmployeeDailyShiftsTimePunchs
                {
                    CompanyId = g.Key.CompanyId,
                    LocationId = g.Key.LocationId,
                    EmployeeId = g.Key.UserId,
                    Date = g.Key.Date,
                    Count = g.Count(),
                    Hours = hours,
                    Regular = Math.Min(hours, 8m), // MIN(T,DWH) 常规工时（前8小时）
                    Ot15 = hours > 8m ? Math.Min(hours - 8m, 4m) : 0m, //T > 8 ? MIN(T - 8, 4) : 0(加班15%工时)
                    Ot20 = hours > 12m ? (hours - 12m) : (0m), //  T>12则T-12 ; 否则0
                    BreakfastHours = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Sum(x => x.Hours),
                    BreakfastCount = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Count(),
                    LunchHours = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Sum(x => x.Hours),
                    LunchCount = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Count(),
                    DinnerHours = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Sum(x => x.Hours),
                    DinnerCount = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Count(),
                    OtherHours = g.Where(x => !x.WorkShift.HasValue).Sum(x => x.Hours),
                    OtherCount = g.Where(x => !x.WorkShift.HasValue).Count(),
                    BreakfastMealCount = g.Sum(x => x.BreakfastMealCount),
                    LunchMealCount = g.Sum(x => x.LunchMealCount),
                    DinnerMealCount = g.Sum(x => x.DinnerMealCount),
                };
            }).ToList() ?? [];
        }

        /// <summary>
        /// Builds one ReportPayPeriodViewModel per listed employee for a pay period identified by
        /// year and DoubleWeekId, combining that period's daily hours with daily service charge and
        /// tips.
        /// </summary>
        public async Task<List<ReportPayPeriodViewModel>> GetWeekTimePunchesOfPayrollWeek(long companyId, long locationId, int year, int week, IQueryable<EmployeeViewModel> employees, IProgress<string> progress, CancellationToken cancellationToken)
        {
            var rst = new List<ReportPayPeriodViewModel>();
            // Tips are fetched by year and week number directly, independently of the date range
            // worked out below.
            var dailyServiceChargeAndTipsList = await _obtezaApp.FindDailyServiceChargeAndTipsByReportWeek(companyId, locationId, year, week);

            // The period's dates come from the ReportWeekOfDate map built from January 1 with
            // Sunday as week start; entries with the matching DoubleWeekId give the first and last
            // day, and if none match, Min throws InvalidOperationException.
            var date = new DateTime(year, 1, 1);
            var findTheWeek = date.ReportWeekOfDate(DayOfWeek.Sunday)
                .Where(x => x.Value.DoubleWeekId == week);
            var firstDateOfWeeik = findTheWeek.Min(x => x.Value.Date);
            var lastDateOfWeek = findTheWeek.Max(x => x.Value.Date);
            // One fetch covers the whole period; per-employee rows are filtered from this list in
            // the loop instead of being fetched again.
            var dailyShiftsList = await GetEmployeeDailyTimePunches(companyId, locationId, firstDateOfWeeik, lastDateOfWeek, progress, cancellationToken);
            // A day's pool is shared by the points of all the listed staff who worked that day,
            // each counted as the sheet's daily row counts them (the day's hours and tip point).
            var staff = employees.ToDictionary(x => x.Id, x => x.EmployeeExtendDto);
            // Rows for employees absent from the list are ignored, so their hours add no points; a
            // day with no listed staff has no key in the dictionary.
            var dailyTotalPts = dailyShiftsList.Where(x => staff.ContainsKey(x.EmployeeId)).GroupBy(x => x.Date.Date)
                .ToDictionary(g => g.Key, g => g.Sum(x => new ReportDailyViewModel(staff[x.EmployeeId], x, x.Date).Pts));

            // The second week starts the day after the first week's seventh day and runs to the
            // period's last day, so period 26 of a 53-week pay year gives it fourteen days.
            var weekStart = findTheWeek.Min(x => x.Value.Date);
            var weekEnd = weekStart.AddDays(6);
            var weekStart2 = weekEnd.AddDays(1);
            var weekEnd2 = lastDateOfWeek;
            // employees is an IQueryable and is enumerated again here and by Count below, after
            // ToDictionary already enumerated it.
            foreach (var employee in employees)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var model = new ReportPayPeriodViewModel(employee.EmployeeExtendDto);
                // Each model gets only its own employee's daily rows, but the whole period's tips
                // and every day's point totals, so it can take its share of each day's pool.
                model.Build(dailyShiftsList.Where(x => x.EmployeeId == employee.Id).ToList(),
                    week,
                    weekStart, weekEnd,
                    weekStart2, weekEnd2,
                    dailyServiceChargeAndTipsList, dailyTotalPts,
                    progress, cancellationToken);
                // Numbered by insertion order: the third employee of twelve gets "Page 3 of 12".
                model.PageNo = $"Page {rst.Count + 1} of {employees.Count()}";
                rst.Add(model);
            }

            return rst;
        }

        /// <summary>
        /// 获取部门每日指定班次的考勤数据
        /// </summary>
        public async Task<IList<EmployeeDailyTimePunchesOfDepartment>> GetEmployeeDailyTimePunchesOfDepartment(long companyId, long locationId, DateTime queryDate, WorkShifts workShifts, IProgress<string>? progress = null, CancellationToken cancellationToken = default)
        {
            // Passing queryDate as both ends fetches that single day from midnight to the next
            // midnight.
            var list = await GetTimePunches(companyId, locationId, queryDate, queryDate, progress, cancellationToken);
            // Filtering to the requested shift before grouping means only that shift's bucket can
            // be non-zero; the others and Other stay at 0.
            return list.Where(x => x.WorkShift == workShifts).GroupBy(x => new
            {
                x.TimePunch.CompanyId,
                x.TimePunch.LocationId,
                UserId = x.TimePunch.UserId,
                DepartmentId = x.TimePunch.DepartmentId,
                Date = x.Date.Date,
            }).Select(g =>
            {
                var hours = g.Sum(x => x.Hours);

                return new EmployeeDailyTimePunchesOfDepartment
                {
                    CompanyId = g.Key.CompanyId,
                    LocationId = g.Key.LocationId,
                    EmployeeId = g.Key.UserId,
                    DepartmentId = g.Key.DepartmentId,
                    Date = g.Key.Date,
                    Count = g.Count(),
                    Hours = hours,
                    Regular = Math.Min(hours, 8m), // MIN(T,DWH) 常规工时（前8小时）
                    Ot15 = hours > 8m ? Math.Min(hours - 8m, 4m) : 0m, //T > 8 ? MIN(T - 8, 4) : 0(加班15%工时)
                    Ot20 = hours > 12m ? (hours - 12m) : (0m), //  T>12则T-12 ; 否则0
                    BreakfastHours = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Sum(x => x.Hours),
                    BreakfastCount = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Count(),
                    LunchHours = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Sum(x => x.Hours),
                    LunchCount = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Count(),
                    DinnerHours = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Sum(x => x.Hours),
                    DinnerCount = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Count(),
                    OtherHours = g.Where(x => !x.WorkShift.HasValue).Sum(x => x.Hours),
                    OtherCount = g.Where(x => !x.WorkShift.HasValue).Count(),
                    BreakfastMealCount = g.Sum(x => x.BreakfastMealCount),
                    LunchMealCount = g.Sum(x => x.LunchMealCount),
                    DinnerMealCount = g.Sum(x => x.DinnerMealCount),
                    Details = g.ToList(),
                };
            }).ToList() ?? [];
        }

        /// <summary>
        /// Returns every punch in the pay period grouped by employee, department and day, with no
        /// shift filter, for a time card listing.
        /// </summary>
        public async Task<IList<EmployeeDailyTimePunchesOfDepartment>> GetTimeCardReport(long companyId, long locationId, int year, int week, IProgress<string>? progress = null, CancellationToken cancellationToken = default)
        {
            var date = new DateTime(year, 1, 1);
            // Same period lookup as the payroll method: the period's first and last day come from
            // the matching DoubleWeekId entries, and Min throws if none match.
            var findTheWeek = date.ReportWeekOfDate(DayOfWeek.Sunday)
                .Where(x => x.Value.DoubleWeekId == week);
            var firstDateOfWeeik = findTheWeek.Min(x => x.Value.Date);
            var lastDateOfWeek = findTheWeek.Max(x => x.Value.Date);
            var list = await GetTimePunches(companyId, locationId, firstDateOfWeeik, lastDateOfWeek, progress, cancellationToken);
            return list.GroupBy(x => new
            {
                x.TimePunch.CompanyId,
                x.TimePunch.LocationId,
                UserId = x.TimePunch.UserId,
                DepartmentId = x.TimePunch.DepartmentId,
                Date = x.Date.Date,
            }).Select(g =>
            {
                // Same band split as the daily summary: 9 hours gives Regular 8, Ot15 1 and Ot20
                // 0.
                var hours = g.Sum(x => x.Hours);

                return new EmployeeDailyTimePunchesOfDepartment
                {
                    CompanyId = g.Key.CompanyId,
                    LocationId = g.Key.LocationId,
                    EmployeeId = g.Key.UserId,
                    DepartmentId = g.Key.DepartmentId,
                    Date = g.Key.Date,
                    Count = g.Count(),
                    Hours = hours,
                    Regular = Math.Min(hours, 8m), // MIN(T,DWH) 常规工时（前8小时）
                    Ot15 = hours > 8m ? Math.Min(hours - 8m, 4m) : 0m, //T > 8 ? MIN(T - 8, 4) : 0(加班15%工时)
                    Ot20 = hours > 12m ? (hours - 12m) : (0m), //  T>12则T-12 ; 否则0
                    BreakfastHours = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Sum(x => x.Hours),
                    BreakfastCount = g.Where(x => x.WorkShift == WorkShifts.BreakfastShift).Count(),
                    LunchHours = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Sum(x => x.Hours),
                    LunchCount = g.Where(x => x.WorkShift == WorkShifts.LunchShift).Count(),
                    DinnerHours = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Sum(x => x.Hours),
                    DinnerCount = g.Where(x => x.WorkShift == WorkShifts.DinnerShift).Count(),
                    OtherHours = g.Where(x => !x.WorkShift.HasValue).Sum(x => x.Hours),
                    OtherCount = g.Where(x => !x.WorkShift.HasValue).Count(),
                    BreakfastMealCount = g.Sum(x => x.BreakfastMealCount),
                    LunchMealCount = g.Sum(x => x.LunchMealCount),
                    DinnerMealCount = g.Sum(x => x.DinnerMealCount),
                    Details = g.ToList(),
                };
            }).ToList() ?? [];
        }

        /// <summary>
        /// Returns the period's two weeks keyed "Week1" and "Week2", each mapping LunchShift and
        /// DinnerShift to per-employee daily totals.
        /// </summary>
        public async Task<Dictionary<string, Dictionary<WorkShifts, List<DailyShiftsTimePunch>>>> BuildWeeks(long companyId, long locationId, int year, int week, IProgress<string> progress, CancellationToken cancellationToken)
        {
            var weeks = new Dictionary<string, Dictionary<WorkShifts, List<DailyShiftsTimePunch>>>();

            var date = new DateTime(year, 1, 1);
            // progress is called without a null check here, so callers of this method must supply
            // one.
            progress.Report($"正在加载 - Week 1 考勤数据...");
            // Only the period's first day is used; each week is then a fixed seven days, so Week2
            // always ends thirteen days after the start whatever the period's last date is.
            var firstDateOfWeek = date.ReportWeekOfDate(DayOfWeek.Sunday)
                .Where(x => x.Value.DoubleWeekId == week)
                .Min(x => x.Value.Date);
            DateTime lastDateOfWeek1 = firstDateOfWeek.AddDays(6);
            // A second builder is created from the stored provider, resolving the services again;
            // its results are what fill the dictionary.
            TimePunchesBuilder timePunchsBuild = new(_serviceProvider);
            var dailyShifts1 = await timePunchsBuild.BuildDailyShiftsOfWeek(companyId, locationId, firstDateOfWeek, lastDateOfWeek1, progress, cancellationToken);
            weeks.Add("Week1", dailyShifts1);

            progress.Report($"正在加载 - Week 2 考勤数据...");
            var firstDateOfWeek2 = lastDateOfWeek1.AddDays(1);
            var lastDateOfWeek2 = firstDateOfWeek2.AddDays(6);
            var dailyShifts2 = await timePunchsBuild.BuildDailyShiftsOfWeek(companyId, locationId, firstDateOfWeek2, lastDateOfWeek2, progress, cancellationToken);
            weeks.Add("Week2", dailyShifts2);

            return weeks;
        }

        /// <summary>
        /// Fetches one week's punches and returns exactly two lists, lunch and dinner, split at
        /// 16:45 local time; Breakfast and the configured OptionWorkShifts frames play no part
        /// here.
        /// </summary>
        public async Task<Dictionary<WorkShifts, List<DailyShiftsTimePunch>>> BuildDailyShiftsOfWeek(long companyId, long locationId, DateTime firstDateOfWeek, DateTime lastDateOfWeek, IProgress<string> progress, CancellationToken cancellationToken)
        {
            var firstDateOfWeekString = firstDateOfWeek.Date.ToString("yyyy-MM-ddT00:00:00");
            var lastDateOfWeekString = lastDateOfWeek.Date.AddDays(1).ToString("yyyy-MM-ddT00:00:00");
            var weekTimePunches = await _sevenShiftApp.GetListTimePunchesAsync(companyId, locationId, firstDateOfWeekString, lastDateOfWeekString, true, 100, "clocked_in.desc", cancellationToken);
            Dictionary<WorkShifts, List<DailyShiftsTimePunch>> dailyShifts = new Dictionary<WorkShifts, List<DailyShiftsTimePunch>>();
            // Both calls pass the same split time so every punch with a parsable ClockedIn falls
            // in exactly one of the two lists.
            var lunchDailyTimePunches = GetDailyTimePunches(weekTimePunches, WorkShifts.LunchShift, "16:45:00");
            dailyShifts.Add(WorkShifts.LunchShift, lunchDailyTimePunches);
            var dinnerDailyTimePunches = GetDailyTimePunches(weekTimePunches, WorkShifts.DinnerShift, "16:45:00");
            dailyShifts.Add(WorkShifts.DinnerShift, dinnerDailyTimePunches);
            return dailyShifts;
        }

        /// <summary>
        /// Keeps punches whose local clock-in time is at or before splittingTime for LunchShift,
        /// and after it for any other shift value, then totals them per employee per day.
        /// </summary>
        private List<DailyShiftsTimePunch> GetDailyTimePunches(RespListTimePunchesDto weekTimePunches, WorkShifts shifts, String splittingTime = "16:45:00")
        {
            // A clock-in at exactly 16:45:00 counts as lunch because of the inclusive comparison,
            // while 16:45:01 counts as dinner; a ClockedIn that fails to parse drops the punch
            // from both lists.
            return weekTimePunches.Data.Where(x => shifts == WorkShifts.LunchShift ? DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset clockedIn) ? clockedIn.LocalDateTime.TimeOfDay <= TimeSpan.Parse(splittingTime) : false :
                                             DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset dinnerClockedIn) ? dinnerClockedIn.LocalDateTime.TimeOfDay > TimeSpan.Parse(splittingTime) : false) //16:45
                                      .GroupBy(x => new
                                      {
                                          x.CompanyId,
                                          x.LocationId,
                                          x.UserId,
                                          Date = DateTimeOffset.Parse(x.ClockedIn).LocalDateTime.Date
                                      }).Select(g => new DailyShiftsTimePunch
                                      {
                                          CompanyId = g.Key.CompanyId,
                                          LocationId = g.Key.LocationId,
                                          UserId = g.Key.UserId,
                                          Date = g.Key.Date,
                                          Count = g.Count(),
                                          WorkingHours = g.Sum(x => DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset clockedIn) && DateTimeOffset.TryParse(x.ClockedOut, out DateTimeOffset clockedOut) ? (clockedOut - clockedIn).TotalHours : 0),
                                      }).ToList();
        }



    }
}
