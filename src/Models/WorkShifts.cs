/*
 * Three meal-based shifts, numbered 0, 1 and 2 in declaration order.
 */
namespace DraveLia.MyProjectName.Models;

public enum WorkShifts
{
    BreakfastShift,
    LunchShift,
    DinnerShift
}
