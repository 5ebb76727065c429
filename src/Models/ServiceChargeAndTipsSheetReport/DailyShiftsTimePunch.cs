/*
 * Holds one user's punch count and working hours for a single date at a company location. Year,
 * Month and Day are read from Date, not stored apart from it.
 */
using System;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;

public class DailyShiftsTimePunch
{
    public long CompanyId
    {
        get;
        set;
    }

    public long LocationId
    {
        get;
        set;
    }

    public long UserId
    {
        get;
        set;
    }

    public DateTime Date
    {
        get;
        set;
    }

    public int Year => Date.Year;

    public int Month => Date.Month;

    public int Day => Date.Day;

    public int Count
    {
        get;
        set;
    }

    public double WorkingHours
    {
        get;
        set;
    }
}
