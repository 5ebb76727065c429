/*
 * Models one employee's day within a payroll week. The hours worked and base points give a
 * weighted Pts, and the day's pooled point total, service charge and tips turn that Pts into this
 * employee's share. The derived values are read-only getters recomputed on every read, and change
 * notifications on their inputs tell bindings to read them again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.Models.TimePunches;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport
{
    public partial class DataItemOfWeekDailyShifts : ObservableObject
    {
        /// <summary>
        /// Set once by the constructor and exposed unchanged through Shifts; none of the
        /// calculations below read it.
        /// </summary>
        private readonly WorkShifts _workShift;

        [ObservableProperty]
        private DateTime date;

        /// <summary>
        /// Pts is computed from EmployeePts and WorkingHours, so a change to either must raise Pts,
        /// and ServiceCharge and Tips, which read Pts.
        /// </summary>
        [NotifyPropertyChangedFor(nameof(Pts))]
        [NotifyPropertyChangedFor(nameof(ServiceCharge))]
        [NotifyPropertyChangedFor(nameof(Tips))]
        [ObservableProperty]
        private decimal employeePts;

        [ObservableProperty]
        private int show;

        [NotifyPropertyChangedFor(nameof(Pts))]
        [NotifyPropertyChangedFor(nameof(ServiceCharge))]
        [NotifyPropertyChangedFor(nameof(Tips))]
        [ObservableProperty]
        private decimal workingHours;

        public WorkShifts Shifts => _workShift;

        //   每日班次总积分
        [NotifyPropertyChangedFor(nameof(ServiceCharge))]
        [NotifyPropertyChangedFor(nameof(Tips))]
        [ObservableProperty]
        private decimal dailyShiftsTotalPoint;

        //   每日班次总服务收费
        [NotifyPropertyChangedFor(nameof(ServiceCharge))]
        [ObservableProperty]
        private decimal dailyShiftsTotalServiceCharge;

        //   服务费
        private decimal serviceCharge = 0.00m;

        //   每日班次总小费
        [NotifyPropertyChangedFor(nameof(Tips))]
        [ObservableProperty]
        private decimal dailyShiftsTotalTips;

        //   小费
        private decimal tips = 0.00m;

        //   积分
        private decimal pts = 0.00m;

        public DataItemOfWeekDailyShifts(WorkShifts workShift, DateTime dailyDate)
        {
            _workShift = workShift;
            // Only the calendar day is kept, so any time of day in dailyDate becomes midnight.
            Date = dailyDate.Date;
        }

        // 积分
        public decimal Pts
        {
            get
            {
                // Tiers: above 5 hours ×1.25, above 4 up to 5 ×1.10, exactly 4 ×1.00, below 4
                // ×0.9, then floored to two decimals. For example, EmployeePts 3.33 at 6 hours
                // gives 4.1625, then 416.25, floored to 416, so Pts is 4.16.
                if (WorkingHours > 5)
                    pts = Math.Floor(EmployeePts * 1.25m * 100) / 100;
                else if (WorkingHours > 4)
                    pts = Math.Floor(EmployeePts * 1.10m * 100) / 100;
                else if (WorkingHours == 4)
                    pts = Math.Floor(EmployeePts * 1.00m * 100) / 100;
                else
                    pts = Math.Floor(EmployeePts * 0.9m * 100) / 100;
                return pts;
            }
        }

        //   服务费
        public decimal ServiceCharge
        {
            get
            {
                // The share is 75% of the day's service charge, split by this employee's fraction
                // of the day's points. For example, a charge of 1000 with Pts 4 out of 40 gives
                // 1000 × 0.75 × 0.1 = 75. Any non-positive input gives 0.
                if (Pts > 0m && DailyShiftsTotalPoint > 0m && DailyShiftsTotalServiceCharge > 0m)
                    serviceCharge = DailyShiftsTotalServiceCharge * 0.75m * (Pts / DailyShiftsTotalPoint);
                else
                    serviceCharge = 0m;
                return serviceCharge;
            }
        }

        //   小费
        public decimal Tips
        {
            get
            {
                // This uses the same 75% point-share formula as ServiceCharge but has no Pts > 0
                // condition. A Pts of zero gives 0 through the product.
                if (DailyShiftsTotalPoint > 0m && DailyShiftsTotalTips > 0m)
                    tips = DailyShiftsTotalTips * 0.75m * (Pts / DailyShiftsTotalPoint);
                else
                    tips = 0m;
                return tips;
            }
        }
    }
}
