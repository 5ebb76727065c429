/*
 * Holds one employee's figures for one report day and works out that employee's share of the day's
 * service charges and tips. The constructor copies hours, overtime, per-shift counts and hours,
 * and meal counts from the punch record. With a null record, every value except the date stays at
 * zero. SetServiceChargeAndTips is called after construction to fill each meal shift's share and
 * tip points. It then raises change notices for the two totals, which are computed each time they
 * are read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace DraveLia.MyProjectName.Models.TimePunches
{
    public partial class ReportDailyViewModel : ObservableObject
    {
        /// <summary>
        /// Pts and SetServiceChargeAndTips read TipPoint from this, so it must be non-null whenever
        /// they run on a day that has a punch record.
        /// </summary>
        private readonly EmployeeExtendDto _employee;
        /// <summary>
        /// A null record marks a day without punches. The constructor and SetServiceChargeAndTips
        /// both stop early on it, leaving all figures at zero.
        /// </summary>
        private readonly EmployeeDailyShiftsTimePunchs _timePunch;

        [ObservableProperty]
        DateTime date;
        [ObservableProperty]
        decimal hours = 0.00M;
        [ObservableProperty]
        decimal regular = 0.00M;
        [ObservableProperty]
        decimal ot15 = 0.00M;
        [ObservableProperty]
        decimal ot20 = 0.00M;

        /// <summary>
        /// The four shift objects are created here and filled in place, so they are never null,
        /// even when the day has no punches.
        /// </summary>
        [ObservableProperty]
        ReportDailyShiftsViewModel breakfastShift = new ReportDailyShiftsViewModel();
        [ObservableProperty]
        ReportDailyShiftsViewModel lunchShift = new ReportDailyShiftsViewModel();
        [ObservableProperty]
        ReportDailyShiftsViewModel dinnerShift = new ReportDailyShiftsViewModel();
        [ObservableProperty]
        ReportDailyShiftsViewModel otherShift = new ReportDailyShiftsViewModel();

        /// <summary>
        /// Every GetPts call overwrites this field. The Pts property does not read it.
        /// </summary>
        decimal pts = 0.00M;

        [ObservableProperty]
        int breakfastMealCount;
        [ObservableProperty]
        int lunchMealCount;
        [ObservableProperty]
        int dinnerMealCount;
        public ReportDailyViewModel(EmployeeExtendDto employee, EmployeeDailyShiftsTimePunchs timePunch, DateTime dailyDate)
        {
            _employee = employee;
            _timePunch = timePunch;
            this.Date = dailyDate;

            // Date is set before this check, so an empty day still carries its date.
            if (_timePunch == null)
                return;

            Hours = _timePunch.Hours;
            Regular = _timePunch.Regular;
            Ot15 = _timePunch.Ot15;
            Ot20 = _timePunch.Ot20;
            BreakfastShift.Count = _timePunch.BreakfastCount;
            BreakfastShift.Hours = _timePunch.BreakfastHours;
            LunchShift.Count = _timePunch.LunchCount;
            LunchShift.Hours = _timePunch.LunchHours;
            DinnerShift.Count = _timePunch.DinnerCount;
            DinnerShift.Hours = _timePunch.DinnerHours;
            OtherShift.Hours = _timePunch.OtherHours;
            OtherShift.Count = _timePunch.OtherCount;
            BreakfastMealCount = _timePunch.BreakfastMealCount;
            LunchMealCount = _timePunch.LunchMealCount;
            DinnerMealCount = _timePunch.DinnerMealCount;
        }

        public void SetServiceChargeAndTips(List<DailyServiceChargeAndTipsDto> dailyServiceChargeAndTipsList, decimal dailyTotalPts, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (_timePunch == null)
                return;
            // Rows are matched on the day, stored with its pay year. The time of day in Date is ignored.
            var dayRecords = dailyServiceChargeAndTipsList.Where(x => x.Year == this.Date.PayYear() && x.Month == this.Date.Month && x.Day == this.Date.Day);
            // Rows for the other shift are not matched, so OtherShift gets no service charge or
            // tips here.
            var breakfastRecords = dayRecords.Where(x => x.Shifts == (int)WorkShifts.BreakfastShift);
            var lunchRecords = dayRecords.Where(x => x.Shifts == (int)WorkShifts.LunchShift);
            var dinnerRecords = dayRecords.Where(x => x.Shifts == (int)WorkShifts.DinnerShift);
            // Each share uses the whole day's Pts, not the shift's own Pts, which is set
            // separately from the shift's hours.
            BreakfastShift.ServiceCharge = GetServiceCharge(dailyTotalPts, breakfastRecords?.Sum(x => x.ServiceFee) ?? 0);
            BreakfastShift.Tips = GetServiceCharge(dailyTotalPts, breakfastRecords?.Sum(x => x.Tip) ?? 0);
            BreakfastShift.Pts = GetPts(BreakfastShift.Hours, _employee.TipPoint);
            LunchShift.ServiceCharge = GetServiceCharge(dailyTotalPts, lunchRecords?.Sum(x => x.ServiceFee) ?? 0);
            LunchShift.Tips = GetServiceCharge(dailyTotalPts, lunchRecords?.Sum(x => x.Tip) ?? 0);
            LunchShift.Pts = GetPts(LunchShift.Hours, _employee.TipPoint);
            DinnerShift.ServiceCharge = GetServiceCharge(dailyTotalPts, dinnerRecords?.Sum(x => x.ServiceFee) ?? 0);
            DinnerShift.Tips = GetServiceCharge(dailyTotalPts, dinnerRecords?.Sum(x => x.Tip) ?? 0);
            DinnerShift.Pts = GetPts(DinnerShift.Hours, _employee.TipPoint);
            // The totals are computed properties with no stored field, so their change notices are
            // raised by hand after the shifts are updated.
            base.OnPropertyChanged(nameof(TotalServiceCharge));
            base.OnPropertyChanged(nameof(TotalTips));
        }

        /// <summary>
        /// Share = amount × 0.75 × this day's points ÷ dailyTotalPts. For example, amount 200, Pts
        /// 12.5 and dailyTotalPts 50 give 200 × 0.75 × 0.25 = 37.50. Any zero or negative input
        /// returns 0, which also avoids dividing by zero.
        /// </summary>
        private decimal GetServiceCharge(decimal dailyTotalPts, decimal amount)
        {
            if (Pts > 0 && dailyTotalPts > 0 && amount > 0)
            {
                return amount * 0.75M * (Pts / dailyTotalPts);
            }
            return 0.00M;
        }

        /// <summary>
        /// Scales basePts by hours worked: over 5 hours ×1.25, over 4 up to 5 ×1.10, exactly 4
        /// ×1.00, under 4 ×0.90. The result is then truncated to two decimals. For example, basePts
        /// 10 with 6 hours gives 12.50, and basePts 1.37 with 3 hours gives 1.233, floored to 1.23.
        /// </summary>
        private decimal GetPts(decimal hours, decimal basePts)
        {
            if (hours > 5.00M)
            {
                pts = Math.Floor(basePts * 1.25M * 100.00M) / 100.00M;
            }
            else if (hours > 4.00M)
            {
                pts = Math.Floor(basePts * 1.10M * 100.00M) / 100.00M;
            }
            else if (hours == 4.00M)
            {
                pts = Math.Floor(basePts * 1.00M * 100.00M) / 100.00M;
            }
            else
            {
                pts = Math.Floor(basePts * 0.90M * 100.00M) / 100.00M;
            }

            return pts;
        }

        public decimal Pts
        {
            // Uses the whole day's Hours, so the value changes only when Hours or TipPoint
            // changes.
            get => GetPts(Hours, _employee.TipPoint);
        }

        public decimal TotalServiceCharge
        {
            get => BreakfastShift.ServiceCharge + LunchShift.ServiceCharge + DinnerShift.ServiceCharge;
        }

        public decimal TotalTips
        {
            get => BreakfastShift.Tips + LunchShift.Tips + DinnerShift.Tips;
        }

    }
}
