/*
 * Holds shared date formats and meal-shift time bounds, builds the shift-to-time-frame map from
 * those bounds, and formats pay-period ranges.
 */
using DraveLia.MyProjectName.Settings;
using System;
using System.Collections.Generic;

namespace DraveLia.MyProjectName.Models;

public class ViewModelConst
{
    public const string DateContainsWeekFormat = "MM/dd/yy(ddd)";
    public const string BreakfastStartTime = "00:00:00";
    public const string BreakfastEndTime = "10:30:00";
    /// <summary>
    /// Lunch starts at the same time breakfast ends, and dinner starts when lunch ends, so the
    /// three shifts leave no gaps.
    /// </summary>
    public const string LunchStartTime = "10:30:00";
    public const string LunchEndTime = "16:30:00";
    public const string DinnerStartTime = "16:30:00";
    /// <summary>
    /// The day ends at 23:59:59 rather than midnight.
    /// </summary>
    public const string DinnerEndTime = "23:59:59";
    public const string TimePunchFormat = "MM/dd/yy HH:mm:ss";

    /// <summary>
    /// A new dictionary is built on each call, so a caller can change its copy without affecting
    /// other callers.
    /// </summary>
    public static Dictionary<WorkShifts, ShiftTimeFrame> BuildShiftTimeFrame()
    {
        return new Dictionary<WorkShifts, ShiftTimeFrame>()
        {
            { WorkShifts.BreakfastShift, new ShiftTimeFrame(BreakfastStartTime,BreakfastEndTime) },
            { WorkShifts.LunchShift, new ShiftTimeFrame(LunchStartTime,LunchEndTime) },
            { WorkShifts.DinnerShift, new ShiftTimeFrame(DinnerStartTime,DinnerEndTime) },
        };
    }

    /// <summary>
    /// The invariant culture keeps day names and the slash separator the same whatever the
    /// machine's culture.
    /// </summary>
    public static string PayPeriod(DateTime firstDate, DateTime lastDate)
    {
        return $"{firstDate.ToString(DateContainsWeekFormat, System.Globalization.CultureInfo.InvariantCulture)} - {lastDate.ToString(DateContainsWeekFormat, System.Globalization.CultureInfo.InvariantCulture)}";
    }
}
