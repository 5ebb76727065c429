using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// Jobs 18-28: every report's date selector opens on today's pay period as the reports find it.
/// The constructor reads the clock only, so this fails on a faulty rule from 20 to 31 December.
/// </summary>
public class DateSelectorRuleTests
{
    [Fact]
    public void TheDateSelectorOpensOnTodaysPayPeriod()
    {
        var reportWeeks = DateTime.Today.ReportWeekOfDate();

        var selector = new DateSelectorModel();

        Assert.Equal(reportWeeks.Keys.Max().Year, selector.CurrentYear);
        Assert.Equal(DateTimeExtensions.ReportWeek(reportWeeks, DateTime.Today), selector.CurrentWeek);
    }
}
