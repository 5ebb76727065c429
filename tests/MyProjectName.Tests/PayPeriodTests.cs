using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The report windows pick a pay year and period in the date selector; the reports find its days through
/// ReportWeekOfDate.
/// </summary>
public class PayPeriodTests
{
    /// <summary>Every day lies in one period of one pay year, the same in both, through years of 53 weeks (2028, 2033, 2039).</summary>
    [Fact]
    public void EveryDayLiesInOnePayPeriodOfOnePayYear()
    {
        var selector = new DateSelectorModel();
        DateTime? next = null;
        for (var year = 2026; year <= 2040; year++)
        {
            selector.CurrentYear = year;
            foreach (var period in selector.AvailableWeeks)
            {
                Assert.Equal(next ?? period.FirstDayOfWeek, period.FirstDayOfWeek);
                foreach (var day in period.AvailableDays.Select(x => x.Key))
                {
                    var reportWeeks = day.ReportWeekOfDate();
                    Assert.Equal((year, period.Week), (reportWeeks.Keys.Max().Year, DateTimeExtensions.ReportWeek(reportWeeks, day)));
                }
                next = period.LastDayOfWeek.AddDays(1);
            }
        }
    }
}
