using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DraveLia.MyProjectName.FastReport
{
    /// <summary>
    /// The report calendar: a year has 26 pay periods of 14 days, the first starting on the first
    /// day of the week on or before 1 January, less 7 days, as the date selector offers them. The
    /// last period runs on to the day before the next year's first (21 days where the year has
    /// 53 weeks), so every day lies in one period.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Every day of the pay periods of the year that the date belongs to, with its day number,
        /// week and pay period. A day past the last period of its year that starts the next year's
        /// first period belongs to the next year.
        /// </summary>
        public static Dictionary<DateTime, ReportWeek> ReportWeekOfDate(this DateTime date, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
        {
            var year = date.PayYear(firstDayOfWeek);
            var start = FirstDayOfPayYear(year, firstDayOfWeek);
            return Enumerable.Range(0, (FirstDayOfPayYear(year + 1, firstDayOfWeek) - start).Days).ToDictionary(
                day => start.AddDays(day),
                day => new ReportWeek(start.AddDays(day), day + 1, day / 7 + 1, Math.Min(day / 14 + 1, 26)));
        }

        /// <summary>
        /// The pay year of the date: the year its pay period's last day falls in.
        /// </summary>
        public static int PayYear(this DateTime date, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday) =>
            date.Date < FirstDayOfPayYear(date.Year + 1, firstDayOfWeek) ? date.Year : date.Year + 1;

        /// <summary>
        /// The pay period of the date in the given table; 0 where the table does not hold it.
        /// </summary>
        public static int ReportWeek(Dictionary<DateTime, ReportWeek> reportWeeks, DateTime date) =>
            reportWeeks.TryGetValue(date.Date, out var reportWeek) ? reportWeek.DoubleWeekId : 0;

        public static int GetIso8601WeekOfYear(this DateTime date) => ISOWeek.GetWeekOfYear(date);

        /// <summary>The given day of the week on or before the date.</summary>
        public static DateTime FirstDayOfWeek(this DateTime date, DayOfWeek firstDayOfWeek) =>
            date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));

        /// <summary>The first day of the pay year's period 1.</summary>
        public static DateTime FirstDayOfPayYear(int year, DayOfWeek firstDayOfWeek) =>
            new DateTime(year, 1, 1).FirstDayOfWeek(firstDayOfWeek).AddDays(-7);
    }
}
