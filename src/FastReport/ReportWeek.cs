/*
 * Holds one week entry for report use: a date plus three integer identifiers, all set by the
 * constructor and still writable afterwards.
 */
using System;

namespace DraveLia.MyProjectName.FastReport
{
    public class ReportWeek
    {
        public ReportWeek(DateTime date, int id, int weekId, int doubleWeekId)
        {
            Date = date;
            Id = id;
            WeekId = weekId;
            DoubleWeekId = doubleWeekId;
        }

        public DateTime Date { get; set; }

        public int Id { get; set; }

        public int WeekId { get; set; }

        public int DoubleWeekId { get; set; }
    }
}
