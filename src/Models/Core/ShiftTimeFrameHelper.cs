/*
 * Extension methods that reset a shift-to-time-frame map to the breakfast, lunch and dinner
 * defaults from ViewModelConst, optionally overlaid with another map.
 */
using DraveLia.MyProjectName.Settings;

namespace DraveLia.MyProjectName.Models.Core;
public static class ShiftTimeFrameHelper
{
    public static Dictionary<WorkShifts, ShiftTimeFrame> Default(this Dictionary<WorkShifts, ShiftTimeFrame> shiftTimeFrame)
    {
        // Clearing first keeps Add from throwing on duplicate keys when the map already held
        // entries.
        shiftTimeFrame.Clear();
        shiftTimeFrame.Add(WorkShifts.BreakfastShift, new ShiftTimeFrame(ViewModelConst.BreakfastStartTime, ViewModelConst.BreakfastEndTime));
        shiftTimeFrame.Add(WorkShifts.LunchShift, new ShiftTimeFrame(ViewModelConst.LunchStartTime, ViewModelConst.LunchEndTime));
        shiftTimeFrame.Add(WorkShifts.DinnerShift, new ShiftTimeFrame(ViewModelConst.DinnerStartTime, ViewModelConst.DinnerEndTime));
        return shiftTimeFrame;
    }
    public static Dictionary<WorkShifts, ShiftTimeFrame> Default(this Dictionary<WorkShifts, ShiftTimeFrame> dest, Dictionary<WorkShifts, ShiftTimeFrame> source)
    {
        dest.Default();
        foreach (var workShift in source)
        {
            // The indexer overwrites defaults or adds new shifts, so source entries win; an empty
            // source leaves just the defaults.
            dest[workShift.Key] = workShift.Value;
        }
        return dest;
    }
}
