using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The reports find a pay period's days through ReportWeekOfDate; the date selector offers the
/// same periods.
/// </summary>
public class PayPeriodTests
{
    [Fact]
    public void ReportWeeksAgreeWithTheDateSelectorsPeriods()
    {
        var selector = new DateSelectorModel { CurrentYear = 2027 };
        var reportWeeks = new DateTime(2027, 1, 1).ReportWeekOfDate();

        foreach (var period in selector.AvailableWeeks)
        {
            var days = reportWeeks.Values.Where(x => x.DoubleWeekId == period.Week).Select(x => x.Date).ToList();
            Assert.Equal(period.FirstDayOfWeek, days.Min());
            Assert.Equal(period.LastDayOfWeek, days.Max());
        }
    }

    [Fact]
    public void ADayPastTheYearsLastPeriodStartsTheNextYear()
    {
        // 2026's 26th period ends on Saturday 19 December; 2027's first starts the next day.
        var reportWeeks = new DateTime(2026, 12, 20).ReportWeekOfDate();

        Assert.Equal(1, DateTimeExtensions.ReportWeek(reportWeeks, new DateTime(2026, 12, 20)));
        Assert.Equal(new DateTime(2027, 12, 18), reportWeeks.Keys.Max());
        Assert.Equal(26, DateTimeExtensions.ReportWeek(new DateTime(2026, 1, 1).ReportWeekOfDate(), new DateTime(2026, 12, 19)));
    }
}
