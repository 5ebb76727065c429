/*
 * Builds a two-week pay-period summary for one employee from time punches and daily service charge
 * and tip data. Build creates one ReportWeekViewModel per week from the same punch list and has
 * each week apply the service charge and tips. It stores both weeks in Weeks, then sets each
 * period total to the sum of the matching week totals. The employee is set by the constructor and
 * handed to each week, and the totals stay at zero until Build runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraveLia.MyProjectName.Models.TimePunches
{
    public partial class ReportPayPeriodViewModel : ObservableObject
    {
        [ObservableProperty] private EmployeeExtendDto employee;
        [ObservableProperty] private int payPeriod;
        [ObservableProperty] private int week;
        [ObservableProperty] private DateTime firstDateOfWeek;
        [ObservableProperty] private DateTime lastDateOfWeek;
        /// <summary>
        /// Build adds to this list without clearing it, so the totals cover every week added so
        /// far; after one call it holds week 1 and then week 2.
        /// </summary>
        [ObservableProperty] private IList<ReportWeekViewModel> weeks = new List<ReportWeekViewModel>();
        [ObservableProperty] private decimal hours = 0.00m;
        [ObservableProperty] private decimal regular = 0.00m;
        [ObservableProperty] private decimal ot15 = 0.00m;
        [ObservableProperty] private decimal ot20 = 0.00m;
        [ObservableProperty] private decimal breakfastHours = 0.00m;
        [ObservableProperty] private int breakfastCount = 0;
        [ObservableProperty] private decimal lunchHours = 0.00m;
        [ObservableProperty] private int lunchCount = 0;
        [ObservableProperty] private decimal dinnerHours = 0.00m;
        [ObservableProperty] private int dinnerCount = 0;
        [ObservableProperty] private decimal otherHours = 0.00m;
        [ObservableProperty] private int otherCount = 0;
        [ObservableProperty] private decimal serviceCharge = 0.00m;
        [ObservableProperty] private decimal tips = 0.00m;
        [ObservableProperty] private string pageNo = string.Empty;
        public ReportPayPeriodViewModel(EmployeeExtendDto employee)
        {
            Employee = employee;
        }
        /// <summary>
        /// The week argument becomes both PayPeriod and Week, and it is passed to each week model
        /// along with that week's position, 1 or 2, and its own date range.
        /// </summary>
        public void Build(IList<EmployeeDailyShiftsTimePunchs> dailyTimePunches, int week, DateTime firstDateOfWeek1, DateTime lastDateOfWeek1, DateTime firstDateOfWeek2, DateTime lastDateOfWeek2, List<DailyServiceChargeAndTipsDto> dailyServiceChargeAndTipsList, IReadOnlyDictionary<DateTime, decimal> dailyTotalPts, IProgress<string> progress, System.Threading.CancellationToken cancellationToken)
        {
            var weekViewModel1 = new ReportWeekViewModel(Employee, dailyTimePunches, week, 1, firstDateOfWeek1, lastDateOfWeek1);
            // Service charge and tips are attached to each week before the sums below read
            // TotalServiceCharge and TotalTips; dailyTotalPts holds each day's points of all staff.
            weekViewModel1.SetServiceChargeAndTips(dailyServiceChargeAndTipsList, dailyTotalPts, progress, cancellationToken);
            Weeks.Add(weekViewModel1);
            // The second week reads the same dailyTimePunches as the first; only its position and
            // its date range differ.
            var weekViewModel2 = new ReportWeekViewModel(Employee, dailyTimePunches, week, 2, firstDateOfWeek2, lastDateOfWeek2);
            weekViewModel2.SetServiceChargeAndTips(dailyServiceChargeAndTipsList, dailyTotalPts, progress, cancellationToken);
            Weeks.Add(weekViewModel2);
            PayPeriod = week;
            Week = week;
            // The period's range runs from the first week's start date to the second week's end
            // date.
            FirstDateOfWeek = firstDateOfWeek1;
            LastDateOfWeek = lastDateOfWeek2;
            // Each total is week 1 plus week 2; for example, 40.5 and 38.0 hours give an Hours of
            // 78.5, and counts such as BreakfastCount are added the same way as integers.
            Hours = Weeks.Sum(x => x.Hours);
            Regular = Weeks.Sum(x => x.Regular);
            Ot15 = Weeks.Sum(x => x.Ot15);
            Ot20 = Weeks.Sum(x => x.Ot20);
            BreakfastHours = Weeks.Sum(x => x.BreakfastHours);
            BreakfastCount = Weeks.Sum(x => x.BreakfastCount);
            LunchCount = Weeks.Sum(x => x.LunchCount);
            LunchHours = Weeks.Sum(x => x.LunchHours);
            DinnerCount = Weeks.Sum(x => x.DinnerCount);
            DinnerHours = Weeks.Sum(x => x.DinnerHours);
            OtherCount = Weeks.Sum(x => x.OtherCount);
            OtherHours = Weeks.Sum(x => x.OtherHours);
            ServiceCharge = Weeks.Sum(x => x.TotalServiceCharge);
            Tips = Weeks.Sum(x => x.TotalTips);
        }
    }
}
