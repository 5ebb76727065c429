/*
 * Wraps one time punch record for display and derives, from its text timestamps, the local work
 * date, a lunch or dinner shift, meal counts and worked hours. The constructor stores the shift
 * table and the punch, then fills the observable properties. TimePunch must be set first because
 * every helper reads it, and the shift and meal helpers also read the table. Timestamps are parsed
 * with DateTimeOffset.TryParse and converted to the machine's local time. An unparsable ClockedIn
 * leaves Date at its default, WorkShift null and Hours zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Globalization;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift.Dtos;

namespace DraveLia.MyProjectName.Models.Core
{
    public partial class TimePunchViewModel : ObservableObject
    {
        /// <summary>
        /// Start times per shift, held as TimeSpan text. The helpers look up the dinner, breakfast
        /// and lunch keys, so a missing key throws KeyNotFoundException and a badly formed time
        /// throws from TimeSpan.Parse during construction.
        /// </summary>
        private readonly Dictionary<WorkShifts, ShiftTimeFrame> _optionWorkShifts;

        [ObservableProperty]
        private DateTime _date;
        [ObservableProperty]
        private RespTimePunchDto _timePunch   = null!;
        [ObservableProperty]
        private WorkShifts?     _workShift    = null;
        [ObservableProperty]
        private int             _breakfastMealCount;
        [ObservableProperty]
        private int             _lunchMealCount;
        [ObservableProperty]
        private int             _dinnerMealCount;
        [ObservableProperty]
        private decimal         _hours;

        public TimePunchViewModel(Dictionary<WorkShifts, ShiftTimeFrame> optionWorkShifts, RespTimePunchDto timePunch)
        {
            _optionWorkShifts  = optionWorkShifts;

            TimePunch  = timePunch;
            // When ClockedIn cannot be parsed, Date keeps DateTime's default value instead of
            // throwing.
            if (DateTimeOffset.TryParse(TimePunch.ClockedIn, out DateTimeOffset datetimeOffset))
            {
                Date = datetimeOffset.LocalDateTime.Date;
            }
            WorkShift  = GetServiceChargeAndTipsShifts();
            Hours      = GetHoursValue();
            ComputeShiftsMealCount();
        }
        /// <summary>
        /// Unlike ClockedOut, this throws ArgumentException when the stored text cannot be parsed,
        /// and InOut inherits that throw.
        /// </summary>
        public DateTime  ClockedIn
        {
            get
            {
                if (DateTimeOffset.TryParse(TimePunch.ClockedIn, out DateTimeOffset datetimeOffset))
                {
                    return datetimeOffset.LocalDateTime;
                }
                throw new ArgumentException("ClockedIn:" + TimePunch.ClockedIn);
            }
        }

        public DateTime? ClockedOut
        {
            get
            {
                if (DateTimeOffset.TryParse(TimePunch.ClockedOut, out DateTimeOffset datetimeOffset))
                {
                    return datetimeOffset.LocalDateTime;
                }
                return null;
            }
        }
        private static string FormatClockedTime(DateTime? time)
          => time?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? string.Empty;
        /// <summary>
        /// Shows the range as 24-hour times, for example "09:05 - 17:30", or "09:05 - " while the
        /// punch has no parsable clock-out.
        /// </summary>
        public string InOut
        {
            get
            {
                string clockedIn  = FormatClockedTime(ClockedIn);
                string clockedOut = ClockedOut.HasValue ? FormatClockedTime(ClockedOut) : string.Empty;
                return clockedIn + " - " + clockedOut;
            }
        }
        /// <summary>
        /// Splits only on the dinner start. A clock-in strictly later than it is a dinner shift,
        /// and anything at or before it, including early morning, is lunch. With a dinner start of
        /// 16:00, a 16:00 clock-in gives LunchShift.
        /// </summary>
        private WorkShifts? GetServiceChargeAndTipsShifts()
        {
            if (DateTimeOffset.TryParse(TimePunch.ClockedIn, out var clockedIn))
            {
                TimeSpan localTimeOfDay = clockedIn.ToLocalTime().TimeOfDay;
                var dinnerStartTime = TimeSpan.Parse(_optionWorkShifts[WorkShifts.DinnerShift].StartTime);
                if (localTimeOfDay > dinnerStartTime)
                {
                    return WorkShifts.DinnerShift;
                }
                else
                {
                    return WorkShifts.LunchShift;
                }
            }
            return null;
        }
        /// <summary>
        /// Counts are only ever set to 1, and the two checks are independent. A clock-in at or
        /// before the breakfast start also counts lunch when it is at or before the lunch start,
        /// while a clock-in after the lunch start counts dinner only.
        /// </summary>
        private void ComputeShiftsMealCount()
        {
            if (DateTimeOffset.TryParse(TimePunch.ClockedIn, out var clockedIn))
            {
                TimeSpan localTimeOfDay = clockedIn.ToLocalTime().TimeOfDay;
                
                if (localTimeOfDay <= TimeSpan.Parse(_optionWorkShifts[WorkShifts.BreakfastShift].StartTime))
                {
                    BreakfastMealCount = 1;
                }

                if (localTimeOfDay <= TimeSpan.Parse(_optionWorkShifts[WorkShifts.LunchShift].StartTime))
                {
                    LunchMealCount     = 1;
                }
                else
                {
                    DinnerMealCount    = 1;
                }
            }
        }
        /// <summary>
        /// Worked hours are the clocked span minus every break whose In and Out both parse; a break
        /// with either end unparsable adds nothing. For example, 10:00 to 18:30 with one 30-minute
        /// break gives 8.5 - 0.5 = 8.0. The result is 0 while either ClockedIn or ClockedOut is
        /// unparsable.
        /// </summary>
        private decimal GetHoursValue()
        {
            if (DateTimeOffset.TryParse(TimePunch.ClockedIn,  out var clockedInDateTimeOffset) &&
                DateTimeOffset.TryParse(TimePunch.ClockedOut, out var clockedOutDateTimeOffset))
            {
                if (TimePunch.Breaks != null && TimePunch.Breaks.Count > 0)
                {
                    var breaks = TimePunch.Breaks.Sum(b => {
                        if (DateTimeOffset.TryParse(b.In, out var breakIn)  &&
                            DateTimeOffset.TryParse(b.Out, out var breakOut))
                        {
                            return (decimal)(breakOut - breakIn).TotalHours;
                        }
                        return 0m;
                    });

                    return (decimal)(clockedOutDateTimeOffset - clockedInDateTimeOffset).TotalHours - breaks;
                }
                else
                {
                    return (decimal)(clockedOutDateTimeOffset - clockedInDateTimeOffset).TotalHours;
                }
            }
            else
            {
                return 0.00m;
            }
        }
    }
}
