using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport;
using DraveLia.MyProjectName.Models.TimeCardReport;
using DraveLia.MyProjectName.Models.TimePunches;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// Jobs 18, 20, 21: the reports' rules on the shifts' service charge and tips and on overtime pay.
/// </summary>
[Collection(ServerCollection.Name)]
public class ReportRuleTests(ServerFixture server)
{
    /// <summary>Job 20: the week's lunch and dinner pools are the shifts the upload stores as lunch and dinner.</summary>
    [Fact]
    public async Task TheWeeklyTipsReportReadsLunchAndDinnerAsUploaded()
    {
        using var services = server.CreateServices();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();
        var day = FirstDayOfPeriod(2017, 9);
        await obteza.CreateDailyServiceChargeAndTipsAsync(Tips(day, WorkShifts.LunchShift, 100m, 10m));
        await obteza.CreateDailyServiceChargeAndTipsAsync(Tips(day, WorkShifts.DinnerShift, 200m, 20m));
        var report = new WeekTipsReport(services) { Year = 2017, Week = 9 };
        await report.LocationRefreshAndUploadCommand.ExecutionTask!;
        await report.DepartmentsRefreshCommand.ExecutionTask!;

        await report.RunRefreshAsync();

        Assert.Equal((100m, 10m), (report.LunchServiceChargeTotal, report.LunchTipsTotal));
        Assert.Equal((200m, 20m), (report.DinnerServiceChargeTotal, report.DinnerTipsTotal));
    }

    /// <summary>Job 21: a day's pool is shared by that day's points of all who worked it, not by the employee's own week.</summary>
    [Fact]
    public void TheTipsSheetSharesADaysPoolByThatDaysPointsOfAllStaff()
    {
        var day = FirstDayOfPeriod(2018, 17);
        var employee = new EmployeeExtendDto { Id = 291719, TipPoint = 3m };
        EmployeeDailyShiftsTimePunchs[] punches = [new() { EmployeeId = 291719, Date = day, Count = 1, Hours = 4.5m, Regular = 4.5m, LunchHours = 4.5m, LunchCount = 1 }];
        var week = new ReportWeekViewModel(employee, punches, 17, 1, day, day.AddDays(6));

        // Tip point 3 at 4.5 hours gives 3.30 points; with another's 1.10 that day, 75% of 100 is shared 3:1.
        week.SetServiceChargeAndTips([Tips(day, WorkShifts.LunchShift, 0m, 100m)], new Dictionary<DateTime, decimal> { [day] = 3.3m + 1.1m }, new Progress<string>(), default);

        Assert.Equal(56.25m, week.TotalTips);
    }

    /// <summary>Job 18: overtime hours are paid once, at 1.5x or 2x; the regular amount pays regular hours.</summary>
    [Fact]
    public void TheTimeCardPaysOvertimeHoursOnce()
    {
        var week = new SheetWeekItem("Week 1", 10m);
        week.Dailys.Add(new SheetDailyItem(new DateTime(2026, 1, 5)) { Hours = 13m });

        Assert.Equal(80m, week.TotalRegularAmount);
        Assert.Equal(80m + 60m + 20m, week.TotalAmount);
    }

    private static DateTime FirstDayOfPeriod(int year, int period) =>
        new DateTime(year, 1, 1).ReportWeekOfDate().Values.Where(x => x.DoubleWeekId == period).Min(x => x.Date);

    /// <summary>A day's record as the upload of service charge and tips writes it.</summary>
    private static DailyServiceChargeAndTipsDto Tips(DateTime day, WorkShifts shift, decimal serviceFee, decimal tip)
    {
        var week = day.ReportWeekOfDate()[day];
        return new DailyServiceChargeAndTipsDto
        {
            CompanyId = 1233, LocationId = 5540, Year = day.Year, Month = day.Month, Day = day.Day,
            Week = week.WeekId, ReportWeek = week.DoubleWeekId, Shifts = (int)shift, ServiceFee = serviceFee, Tip = tip
        };
    }

    /// <summary>
    /// The weekly report of location 5540, which has no staff: an employee's row needs WPF
    /// (EmployeeViewModel), and so does the view's filter, left out here.
    /// </summary>
    private sealed class WeekTipsReport(IServiceProvider services) : ServiceChargeAndTipsReportViewModel(services, 1233, 5540)
    {
        protected override void SetFilter(Func<ServiceChargeAndTipsReportItemViewModel, bool> doFilter) { }
        public Task RunRefreshAsync() => DoRefreshAsync(new Progress<string>());
    }
}
