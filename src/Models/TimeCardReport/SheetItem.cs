/*
 * Builds one employee's time card page for a pay period chosen by location, year and a double-week
 * number. Build looks up the period's dates and splits them into a first seven-day week and a
 * second week that runs to the period's end. It adds a SheetWeekItem for each week, filled with
 * one SheetDailyItem per date from the matching punches. It then sets the pay date, the period
 * label, the three meal counts and the department names. The Total properties sum the week items
 * on each read, so they reflect whatever Build has added.
 */
using DraveLia.MyProjectName.ObtezaService.Dtos;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.Models.TimePunches;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System;
using DraveLia.MyProjectName.FastReport;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models.TimeCardReport
{
    public partial class SheetItem : ObservableObject
    {
        [ObservableProperty]
        private EmployeeExtendDto employee;
        
        [ObservableProperty]
        private long locationId;
        
        [ObservableProperty]
        private int year;
        
        [ObservableProperty]
        private int week;

        [ObservableProperty]
        private ObservableCollection<SheetWeekItem> weeks = [];

        [ObservableProperty]
        private string payDate = string.Empty;

        [ObservableProperty]
        private string payPeriod = string.Empty;

        [ObservableProperty]
        private string departmentNames = string.Empty;

        [ObservableProperty]
        private string pageNo = string.Empty;
        
        [ObservableProperty]
        private int breakfastMealCount;

        [ObservableProperty]
        private int lunchMealCount;

        [ObservableProperty]
        private int dinnerMealCount;

        /// <summary>
        /// Holds the department ids seen in the current period; Build clears it first and uses it
        /// only to pick department names.
        /// </summary>
        private readonly List<long> _departmentIds = [];

        public SheetItem(long locationId, int year, int week, EmployeeExtendDto employee)
        {
            LocationId = locationId;
            Year = year;
            Week = week;
            // Assigned to the field, so no change notification fires for Employee, unlike the
            // three properties set above.
            this.employee = employee;
        }

        /// <summary>
        /// These totals are computed on each read from Weeks and raise no change notification of
        /// their own.
        /// </summary>
        public decimal TotalHours => Weeks.Sum(x => x.TotalHours);
        public decimal TotalRegular => Weeks.Sum(x => x.TotalRegular);
        public decimal TotalOt15 => Weeks.Sum(x => x.TotalOt15);
        public decimal TotalOt20 => Weeks.Sum(x => x.TotalOt20);
        public decimal TotalRegularAmount => Weeks.Sum(x => x.TotalRegularAmount);
        public decimal TotalOt15Amount => Weeks.Sum(x => x.TotalOt15Amount);
        public decimal TotalOt20Amount => Weeks.Sum(x => x.TotalOt20Amount);
        public decimal TotalAmount => Weeks.Sum(x => x.TotalAmount);

        public async Task Build(IList<DepartmentExtendDto> departments, IList<EmployeeDailyTimePunchesOfDepartment> timePunches, IProgress<string> progress, CancellationToken cancellationToken)
        {
            _departmentIds.Clear();
            var dateOfYear = new DateTime(Year, 1, 1);

            // PageNo is reported before any work so the caller can show which page is being built.
            progress.Report(PageNo ?? string.Empty);
            // Awaiting with the token lets a cancellation stop the build here, by exception,
            // before any week is added.
            await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);

            // Keeps the dates whose DoubleWeekId equals Week; if none match, period is empty and
            // Min below throws.
            var period = DateTimeExtensions.ReportWeekOfDate(dateOfYear, DayOfWeek.Sunday).Where(x => x.Value.DoubleWeekId == Week).Select(x => x.Value.Date).ToList();
            var firstDateOfWeek1 = period.Min();
            var lastDateOfWeek1 = firstDateOfWeek1.AddDays(6);
            // Punches are filtered to this location and employee and to the inclusive date range,
            // comparing whole dates.
            var week1TimePunches = timePunches.Where(x => x.LocationId == LocationId && x.EmployeeId == Employee.Id && x.Date >= firstDateOfWeek1.Date && x.Date <= lastDateOfWeek1.Date).ToList();
            BuildWeek("Week 1", firstDateOfWeek1, lastDateOfWeek1, week1TimePunches, Employee.WorkPrice);

            // Week 2 starts the day after week 1 ends and runs to the period's last day, so the two
            // weeks cover the whole period, e.g. Sunday 01/05 through Saturday 01/18.
            var firstDateOfWeek2 = lastDateOfWeek1.AddDays(1);
            var lastDateOfWeek2 = period.Max();
            var week2TimePunches = timePunches.Where(x => x.LocationId == LocationId && x.EmployeeId == Employee.Id && x.Date >= firstDateOfWeek2.Date && x.Date <= lastDateOfWeek2.Date).ToList();

            BuildWeek("Week 2", firstDateOfWeek2, lastDateOfWeek2, week2TimePunches, Employee.WorkPrice);

            // The pay date is six days after the period ends, so a Saturday end gives the
            // following Friday.
            PayDate = lastDateOfWeek2.AddDays(6).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            PayPeriod = firstDateOfWeek1.ToString("MM/dd/yy(ddd)", CultureInfo.InvariantCulture) + " - " + lastDateOfWeek2.ToString("MM/dd/yy(ddd)", CultureInfo.InvariantCulture);

            // Meal counts and departments use the whole period, so they match the two weeks shown
            // on the page.
            var timeSheetTimePunches = timePunches.Where(x => x.LocationId == LocationId && x.EmployeeId == Employee.Id && x.Date >= firstDateOfWeek1.Date && x.Date <= lastDateOfWeek2.Date);
            var timeSheetDetails = timeSheetTimePunches.SelectMany(x => x.Details).ToList();
            BreakfastMealCount = timeSheetDetails.Sum(x => x.BreakfastMealCount);
            LunchMealCount = timeSheetDetails.Sum(x => x.LunchMealCount);
            DinnerMealCount = timeSheetDetails.Sum(x => x.DinnerMealCount);

            var departmentIds = timeSheetTimePunches.Select(x => x.DepartmentId).Distinct().ToList();
            _departmentIds.AddRange(departmentIds);
            // The += appends to the current text; when no listed department matches,
            // DefaultIfEmpty puts the employee's Dep in as the only name.
            DepartmentNames += string.Join(",", departments.Where(x => _departmentIds.Contains(x.Id)).Select(x => x.Name).Distinct().DefaultIfEmpty(Employee.Dep).ToList());
        }

        private void BuildWeek(string name, DateTime firstDateOfWeek, DateTime lastDateOfWeek, IList<EmployeeDailyTimePunchesOfDepartment> timePunches, decimal workPrice)
        {
            var weekItem = new SheetWeekItem(name, workPrice);
            // The loop adds one daily item per date, inclusive: seven days, or fourteen in the
            // second week of a 21-day period.
            for (var currentDate = firstDateOfWeek; currentDate <= lastDateOfWeek; currentDate = currentDate.AddDays(1))
            {
                var dailyItem = BuildDaily(timePunches, currentDate);
                weekItem.Dailys.Add(dailyItem);
            }
            // Weeks is never cleared in Build, so each call appends its two week items after any
            // already there.
            Weeks.Add(weekItem);
        }

        private SheetDailyItem BuildDaily(IList<EmployeeDailyTimePunchesOfDepartment> timePunches, DateTime currentDate)
        {
            // Details from every department record on the date are merged and sorted by ClockedIn,
            // so the InOut slots follow clock-in order across departments.
            var details = (from item in timePunches.Where(x => x.Date == currentDate.Date)
                           from detail in item.Details
                           orderby detail.ClockedIn
                           select detail).ToList();
            // Only the first four details fill InOut slots; Hours sums all of them, so with five
            // details the fifth counts toward hours but has no slot.
            return new SheetDailyItem(currentDate)
            {
                InOut1 = details.Count == 0 ? string.Empty : details[0].InOut,
                InOut2 = details.Count > 1 ? details[1].InOut : string.Empty,
                InOut3 = details.Count > 2 ? details[2].InOut : string.Empty,
                InOut4 = details.Count > 3 ? details[3].InOut : string.Empty,
                Hours = timePunches.Where(x => x.Date == currentDate.Date).Sum(x => x.Details.Sum(y => y.Hours)),
            };
        }
    }
}
