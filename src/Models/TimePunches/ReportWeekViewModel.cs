/*
 * Builds one week of an employee's time-punch report. The constructor keeps only the punches dated
 * inside the week and creates one daily view model for every calendar day, passing null for days
 * without punches. It then sums the daily hours, overtime, shift counts, service charge, tips and
 * meal counts into observable weekly totals. SetServiceChargeAndTips is called later to push
 * service charge and tips down to each day, re-sum the per-shift amounts and refresh the two
 * computed totals.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DraveLia.MyProjectName.Models.TimePunches
{
    public partial class ReportWeekViewModel : ObservableObject
    {
        /// <summary>
        /// Holds the full punch list passed in; only entries dated inside the week are used.
        /// </summary>
        private readonly IList<EmployeeDailyShiftsTimePunchs> _timePunchs;
        /// <summary>
        /// Gets one entry per day from FirstDateOfWeek to LastDateOfWeek inclusive, in date order,
        /// including days with no punches.
        /// </summary>
        [ObservableProperty] private IList<ReportDailyViewModel> dailys = [];
        [ObservableProperty] private EmployeeExtendDto employee;
        [ObservableProperty] private int payPeriod;
        [ObservableProperty] private int week;
        [ObservableProperty] private DateTime firstDateOfWeek;
        [ObservableProperty] private DateTime lastDateOfWeek;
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
        [ObservableProperty] private int otherCount = 0;
        [ObservableProperty] private decimal otherHours = 0.00m;
        [ObservableProperty] private decimal serviceCharge = 0.00m;
        [ObservableProperty] private decimal tips = 0.00m;
        [ObservableProperty] private decimal breakfastServiceCharge = 0.00m;
        [ObservableProperty] private decimal breakfastTips = 0.00m;
        [ObservableProperty] private decimal lunchServiceCharge = 0.00m;
        [ObservableProperty] private decimal lunchTips = 0.00m;
        [ObservableProperty] private decimal dinnerServiceCharge = 0.00m;
        [ObservableProperty] private decimal dinnerTips = 0.00m;
        [ObservableProperty] private int breakfastMealCount;
        [ObservableProperty] private int lunchMealCount;
        [ObservableProperty] private int dinnerMealCount;

        public ReportWeekViewModel(EmployeeExtendDto employee, IList<EmployeeDailyShiftsTimePunchs> timePunchs, int payPeriod, int week, DateTime firstDateOfWeek, DateTime lastDateOfWeek)
        {
            Employee = employee;
            _timePunchs = timePunchs;
            PayPeriod = payPeriod;
            Week = week;
            FirstDateOfWeek = firstDateOfWeek;
            LastDateOfWeek = lastDateOfWeek;

            // Ordering by date means FirstOrDefault below takes the earliest record when a day has
            // several; any later record for that day is ignored.
            var timePunchsByWeek = _timePunchs.Where(x => x.Date.Date >= FirstDateOfWeek && x.Date.Date <= LastDateOfWeek).OrderBy(x => x.Date).ToList();

            // The range is inclusive, so the 1st through the 7th gives seven dailies; if
            // lastDateOfWeek is before firstDateOfWeek, Dailys stays empty and every total stays
            // zero.
            for (var currentDate = firstDateOfWeek; currentDate <= lastDateOfWeek; currentDate = currentDate.AddDays(1))
            {
                var dailyTimePunch = timePunchsByWeek.FirstOrDefault(x => x.Date.Date == currentDate.Date);
                if (dailyTimePunch == null)
                {
                    // Days without punches still get an entry so the week lists every day; the
                    // date comes from the loop.
                    var reportDaliy = new ReportDailyViewModel(employee, null, currentDate);
                    Dailys.Add(reportDaliy);
                }
                else
                {
                    // Uses the record's own date, which may carry a time part.
                    var reportDaliy = new ReportDailyViewModel(employee, dailyTimePunch, dailyTimePunch.Date);
                    Dailys.Add(reportDaliy);
                }
            }

            // These totals are snapshots taken once; only the service charge and tips sums are
            // recomputed later, in SetServiceChargeAndTips.
            Hours = Dailys.Sum(x => x.Hours);
            Regular = Dailys.Sum(x => x.Regular);
            Ot15 = Dailys.Sum(x => x.Ot15);
            Ot20 = Dailys.Sum(x => x.Ot20);
            BreakfastHours = Dailys.Sum(x => x.BreakfastShift.Hours);
            BreakfastCount = Dailys.Sum(x => x.BreakfastShift.Count);
            LunchCount = Dailys.Sum(x => x.LunchShift.Count);
            LunchHours = Dailys.Sum(x => x.LunchShift.Hours);
            DinnerCount = Dailys.Sum(x => x.DinnerShift.Count);
            DinnerHours = Dailys.Sum(x => x.DinnerShift.Hours);
            OtherCount = Dailys.Sum(x => x.OtherShift.Count);
            OtherHours = Dailys.Sum(x => x.OtherShift.Hours);

            // The generated field dailys is the same list as Dailys.
            BreakfastServiceCharge = dailys.Sum(x => x.BreakfastShift.ServiceCharge);
            BreakfastTips = dailys.Sum(x => x.BreakfastShift.Tips);
            LunchServiceCharge = dailys.Sum(x => x.LunchShift.ServiceCharge);
            LunchTips = dailys.Sum(x => x.LunchShift.Tips);
            DinnerServiceCharge = dailys.Sum(x => x.DinnerShift.ServiceCharge);
            DinnerTips = dailys.Sum(x => x.DinnerShift.Tips);

            BreakfastMealCount = dailys.Sum(x => x.BreakfastMealCount);
            LunchMealCount = dailys.Sum(x => x.LunchMealCount);
            DinnerMealCount = dailys.Sum(x => x.DinnerMealCount);
        }

        public string Name => $"Week {Week}";

        /// <summary>
        /// Invariant culture keeps the month/day/two-digit-year format and English weekday
        /// abbreviation the same whatever the user's culture is.
        /// </summary>
        public string Period => $"{FirstDateOfWeek.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)} - {LastDateOfWeek.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)}";

        /// <summary>
        /// Computed from the three shift amounts, so the binding only refreshes when
        /// OnPropertyChanged is raised for this name.
        /// </summary>
        public decimal TotalServiceCharge => BreakfastServiceCharge + LunchServiceCharge + DinnerServiceCharge;

        public decimal TotalTips => BreakfastTips + LunchTips + DinnerTips;

        /// <summary>
        /// Cancellation is checked before each day; if it fires partway through, the earlier days
        /// are already updated but the weekly sums below are not recomputed.
        /// </summary>
        public void SetServiceChargeAndTips(List<DailyServiceChargeAndTipsDto> dailyServiceChargeAndTips, IReadOnlyDictionary<DateTime, decimal> dailyTotalPts, IProgress<string> progress, CancellationToken cancellationToken)
        {
            foreach (var dailyReport in Dailys)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each day's pool is shared by that day's points of all the staff who worked it; a
                // day missing from dailyTotalPts shares nothing.
                dailyReport.SetServiceChargeAndTips(dailyServiceChargeAndTips, dailyTotalPts.GetValueOrDefault(dailyReport.Date.Date), progress, cancellationToken);
            }

            // Re-summing is needed because each daily model changes its own shift amounts; the
            // generated setters raise a change notification for each property.
            BreakfastServiceCharge = Dailys.Sum(x => x.BreakfastShift.ServiceCharge);
            BreakfastTips = Dailys.Sum(x => x.BreakfastShift.Tips);
            LunchServiceCharge = Dailys.Sum(x => x.LunchShift.ServiceCharge);
            LunchTips = Dailys.Sum(x => x.LunchShift.Tips);
            DinnerServiceCharge = Dailys.Sum(x => x.DinnerShift.ServiceCharge);
            DinnerTips = Dailys.Sum(x => x.DinnerShift.Tips);

            // The computed totals have no setter to raise notifications, so they are raised here,
            // after all six parts are updated.
            OnPropertyChanged(nameof(TotalServiceCharge));
            OnPropertyChanged(nameof(TotalTips));
        }
    }
}
