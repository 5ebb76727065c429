using System.Reflection;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.PayrollWorksheetReport;
using DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport;
using DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;
using DraveLia.MyProjectName.Models.SickHours;
using DraveLia.MyProjectName.Models.TimeCardReport;
using DraveLia.MyProjectName.Models.TimePunches;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using PayrollSheetItem = DraveLia.MyProjectName.Models.PayrollWorksheetReport.SheetItem;
using TimeCardSheetItem = DraveLia.MyProjectName.Models.TimeCardReport.SheetItem;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// A day's service charge and tips and the reports: each report view model of
/// location 5538 refreshed as its window does it, for punches made in a past pay period of each
/// test's own. The view models are subclassed only to leave out the view's filter (SetFilter calls
/// CollectionViewSource, WPF); RefreshAsync runs DoRefreshAsync without the progress dialog.
/// </summary>
[Collection(ServerCollection.Name)]
public class ReportTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;
    private const long Ana = 291719, Ben = 291720, Chen = 291721, Dana = 291722, Eli = 291723;
    private const long ServerRole = 40561, HostRole = 40562, CookRole = 40563, DishwasherRole = 40564;

    /// <summary>The form opens blank for a new day and shift, checks its amounts, and reads back the day's record of its shift, kept with its pay year.</summary>
    [Fact]
    public async Task TheTipsFormReadsBackItsDaysRecordOfItsPayYear()
    {
        using var services = server.CreateServices();
        var day = new DateTime(2026, 12, 23); // a Wednesday of pay period 1 of 2027

        var form = new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.DinnerShift);
        Assert.Equal((0m, 0m), (form.ServiceFee, form.Tip));
        form.ServiceFee = 20000m;
        Assert.True(form.HasErrors); // UploadAsync stops on it
        await TipsAsync(services, 2027, 1, day, WorkShifts.DinnerShift, 180.50m, 64.25m);

        var again = new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.DinnerShift);
        Assert.Equal((180.50m, 64.25m), (again.ServiceFee, again.Tip));
        Assert.Equal((2027, 1, 1), (again.Year, again.Week, again.ReprotWeek)); // what UploadAsync posts with the amounts
        Assert.Equal(0m, new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.LunchShift).Tip);
    }

    /// <summary>
    /// A report opens on the pay period that holds today, and so does its date selector.
    /// .ci/run runs it again on 22 December 2026, a day of the next year's first period.
    /// </summary>
    [Fact]
    public async Task AReportOpensOnTodaysPayPeriod()
    {
        using var services = server.CreateServices();
        var report = new SickHoursReport(services);
        await report.LocationRefreshAndUploadCommand.ExecutionTask!;

        _ = report.PayPeriod; // as the view reads it, which sets the period's dates
        Assert.InRange(DateTime.Today, report.FirstDateOfWeek, report.LastDateOfWeek);
        Assert.Equal((report.Year, report.Week), (report.DateSelector.CurrentYear, report.DateSelector.CurrentWeek));
        Assert.Contains(report.DateSelector.AvailableDays, x => x.Key == DateTime.Today);
    }

    /// <summary>The time card shows each day's punches and hours, split into regular and overtime, and pays them.</summary>
    [Fact]
    public async Task TheTimeCardShowsEachDaysPunchesAndPaysItsHours()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 20 of 2026: 13 to 26 September. Chen Wei, Cook, at 20.00 an hour.
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2026, 9, 14, 8, 0, 0), new DateTime(2026, 9, 14, 18, 30, 0),
            new { paid = false, @in = ServerFixture.Utc(new DateTime(2026, 9, 14, 12, 0, 0)), @out = ServerFixture.Utc(new DateTime(2026, 9, 14, 12, 30, 0)) });
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2026, 9, 16, 16, 0, 0), new DateTime(2026, 9, 16, 20, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2026, 9, 22, 10, 0, 0), new DateTime(2026, 9, 22, 14, 0, 0));
        new EmployeeViewModel(services, (await ServerFixture.EmployeesAsync(services)).Single(x => x.Id == Chen)).WorkPrice = 20m;
        var report = new TimeCardReport(services) { Year = 2026, Week = 20 };

        await RefreshAsync(report);

        var sheet = Assert.Single(report.Data, x => x.Employee.Id == Chen);
        Assert.Equal(("09/13/26(Sun) - 09/26/26(Sat)", "10/02/2026", "Back of House"), (sheet.PayPeriod, sheet.PayDate, sheet.DepartmentNames));
        var week1 = sheet.Weeks[0];
        var monday = week1.Dailys[1];
        Assert.Equal(("08:00 - 18:30", "", 10m, 8m, 2m), (monday.InOut1, monday.InOut2, monday.Hours, monday.Regular, monday.Ot15));
        Assert.Equal((14m, 12m, 2m, 0m), (week1.TotalHours, week1.TotalRegular, week1.TotalOt15, week1.TotalOt20));
        Assert.Equal(4m, sheet.Weeks[1].TotalHours);
        // 12 regular hours at 20.00 and 2 overtime hours at 30.00.
        Assert.Equal((240m, 60m, 300m), (week1.TotalRegularAmount, week1.TotalOt15Amount, week1.TotalAmount));
        Assert.Equal(380m, sheet.TotalAmount);
    }

    /// <summary>The time card of period 26 of a 53-week pay year runs its second week to the period's last day.</summary>
    [Fact]
    public async Task TheTimeCardOfA21DayPeriodShowsItsThirdWeek()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 26 of 2028: 3 to 23 December.
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2028, 12, 5, 10, 0, 0), new DateTime(2028, 12, 5, 15, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2028, 12, 19, 10, 0, 0), new DateTime(2028, 12, 19, 14, 0, 0));
        var report = new TimeCardReport(services) { Year = 2028, Week = 26 };

        await RefreshAsync(report);

        var sheet = Assert.Single(report.Data, x => x.Employee.Id == Chen);
        Assert.Equal(("12/03/28(Sun) - 12/23/28(Sat)", "12/29/2028"), (sheet.PayPeriod, sheet.PayDate));
        Assert.Equal((5m, 14, 4m, 9m), (sheet.Weeks[0].TotalHours, sheet.Weeks[1].Dailys.Count, sheet.Weeks[1].TotalHours, sheet.TotalHours));
    }

    /// <summary>With no department picked, the worksheet has a row per employee and department with the period's hours, to its last second.</summary>
    [Fact]
    public async Task ThePayrollWorksheetTotalsEachDepartmentsHoursOfThePeriod()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 21 of 2026: 27 September to 10 October. Eli Moreno cooks in Back of House and serves in Front of House.
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Eli, new DateTime(2026, 9, 27, 7, 0, 0), new DateTime(2026, 9, 27, 17, 0, 0),
            new { paid = false, @in = ServerFixture.Utc(new DateTime(2026, 9, 27, 12, 0, 0)), @out = ServerFixture.Utc(new DateTime(2026, 9, 27, 12, 30, 0)) });
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Eli, new DateTime(2026, 9, 29, 17, 0, 0), new DateTime(2026, 9, 29, 23, 30, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Eli, new DateTime(2026, 10, 10, 22, 0, 0), new DateTime(2026, 10, 10, 23, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Eli, new DateTime(2026, 10, 11, 0, 30, 0), new DateTime(2026, 10, 11, 2, 0, 0));
        var report = new PayrollReport(services) { Year = 2026, Week = 21 };
        Assert.Equal("09/27/26(Sun) - 10/10/26(Sat)", report.PayPeriod); // as the view reads it, which sets the period's dates

        await RefreshAsync(report);

        Assert.Equal([("Back of House", 9.5m, 8m, 1.5m, 0m, 1, 0, 0), ("Front of House", 7.5m, 7.5m, 0m, 0m, 0, 0, 2)],
            report.Data.Where(x => x.Employee.Id == Eli).OrderBy(x => x.DepartmentName)
                .Select(x => (x.DepartmentName, x.Hours, x.Regular, x.Ot15, x.Ot20, x.BreakfastCount, x.LunchCount, x.DinnerCount)));
    }

    /// <summary>The weekly report pools each shift's money and shares 75% of it by the employees' points.</summary>
    [Fact]
    public async Task TheWeeklyTipsReportPoolsEachShiftAndSharesItByPoints()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 22 of 2026: 11 to 24 October. Ana (2 points) works a lunch and a short dinner, Ben (1 point) a dinner.
        var monday = new DateTime(2026, 10, 12);
        await TipsAsync(services, 2026, 22, monday, WorkShifts.LunchShift, 100m, 40m);
        await TipsAsync(services, 2026, 22, monday, WorkShifts.DinnerShift, 200m, 80m);
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, monday.AddHours(11), monday.AddHours(16));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, monday.AddHours(17), monday.AddHours(22.5));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, monday.AddHours(42), monday.AddHours(44));
        await SetTipPointsAsync(services, new() { [Ana] = 2m, [Ben] = 1m });
        var report = new WeeklyTipsReport(services) { Year = 2026, Week = 22 };

        await RefreshAsync(report);

        Assert.Equal((100m, 40m, 200m, 80m), (report.LunchServiceChargeTotal, report.LunchTipsTotal, report.DinnerServiceChargeTotal, report.DinnerTipsTotal));
        // Points by each shift's hours of the week: Ana's 5 h lunch gives 2 x 1.1 and her 2 h dinner 2 x 0.9, Ben's 5.5 h
        // dinner 1 x 1.25 and no lunch points, as he worked none; shares floored to the cent.
        var (ana, ben) = (report.Data.Single(x => x.Employee.Id == Ana), report.Data.Single(x => x.Employee.Id == Ben));
        Assert.Equal((1, 1, 2.2m, 1.8m, 30m, 35.40m), (ana.Lunch.Show, ana.Dinner.Show, ana.Lunch.Pts, ana.Dinner.Pts, ana.Lunch.Tips, ana.Dinner.Tips));
        Assert.Equal((0, 1, 0m, 1.25m, 0m, 24.59m), (ben.Lunch.Show, ben.Dinner.Show, ben.Lunch.Pts, ben.Dinner.Pts, ben.Lunch.Tips, ben.Dinner.Tips));
        Assert.Equal(30m, report.Reserve.Tips);
    }

    /// <summary>
    /// The tips sheet shares a day's pool among the staff who worked it, by their points, on a
    /// December day of the next pay year; with one employee picked, that page stays as it was.
    /// </summary>
    [Fact]
    public async Task TheTipsSheetSharesADaysPoolAmongItsStaff()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 1 of 2027: 20 December 2026 to 2 January 2027. Ana and Ben work the same lunch, with 2 points each.
        var tuesday = new DateTime(2026, 12, 22);
        await TipsAsync(services, 2027, 1, tuesday, WorkShifts.LunchShift, 60m, 100m);
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, tuesday.AddHours(11), tuesday.AddHours(16));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, tuesday.AddHours(11), tuesday.AddHours(16));
        await SetTipPointsAsync(services, new() { [Ana] = 2m, [Ben] = 2m });
        var report = new TipsSheetReport(services) { Year = 2027, Week = 1 };

        await RefreshAsync(report);

        var ana = report.Data.Single(x => x.Employee.Id == Ana);
        Assert.Equal((1, new DateTime(2026, 12, 20), new DateTime(2027, 1, 2)), (ana.PayPeriod, ana.FirstDateOfWeek, ana.LastDateOfWeek));
        Assert.Equal((5m, 1, 5m), (ana.Weeks[0].Hours, ana.Weeks[0].LunchCount, ana.Weeks[0].Dailys[2].LunchShift.Hours));
        // 5 hours give 2.2 points each: 75% of the pool, half each.
        Assert.Equal([(Ana, 22.50m, 37.50m), (Ben, 22.50m, 37.50m)],
            report.Data.Where(x => x.Tips != 0).Select(x => (x.Employee.Id, x.ServiceCharge, x.Tips)).OrderBy(x => x.Id));

        report.EmployeeId = Ana;
        await RefreshAsync(report);

        Assert.Equal([(Ana, 22.50m, 37.50m)], report.Data.Select(x => (x.Employee.Id, x.ServiceCharge, x.Tips)));
    }

    /// <summary>The sick hours row earns an hour per 30 worked, carries last year's balance, and an edit of the hours used is posted.</summary>
    [Fact]
    public async Task TheSickHoursRowAddsUpAndAnEditOfTheHoursUsedIsPosted()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();
        // Pay period 10 of 2025: 27 April to 10 May. Dana Kim worked 30 hours in 2025 up to it.
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, DishwasherRole, Dana, new DateTime(2025, 2, 3, 6, 0, 0), new DateTime(2025, 2, 3, 21, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, DishwasherRole, Dana, new DateTime(2025, 4, 28, 6, 0, 0), new DateTime(2025, 4, 28, 21, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, DishwasherRole, Dana, new DateTime(2025, 5, 12, 6, 0, 0), new DateTime(2025, 5, 12, 21, 0, 0));
        await obteza.CreateSickHoursYearBalanceAsync(new SickHoursYearBalanceDto { CompanyId = Company, LocationId = Location, EmployeeId = Dana, Year = 2024, Hrs = 100m });
        foreach (var (period, hours) in new[] { (4, 3m), (10, 2m) })
            await obteza.CreateSickHoursPayPeriodAsync(new SickHoursPayPeriodDto { CompanyId = Company, LocationId = Location, EmployeeId = Dana, Year = 2025, PayPeriod = period, Operation = 1, Hrs = hours });
        var report = new SickHoursReport(services) { Year = 2025, Week = 10 };
        Assert.Equal("04/27/25(Sun) - 05/10/25(Sat)", report.PayPeriod); // as the view reads it, which sets the period's dates

        await RefreshAsync(report);

        var row = report.Data.Single(x => x.Employee.Id == Dana);
        // At most 80 hours carried over, 1 earned, 2 used in this period and 3 before.
        Assert.Equal((30m, 1m, 2m, 3m, 76m), (row.HoursWorked, row.SickHoursEarued, row.SickHoursWud, row.SickHoursWudTotal, row.AvailableHours));
        row.SickHoursWud = 5m;
        Assert.Equal(73m, row.AvailableHours);
        Assert.True(await ServerFixture.UntilAsync(async () =>
        {
            await RefreshAsync(report);
            return report.Data.Single(x => x.Employee.Id == Dana).SickHoursWud == 5m;
        }));
    }

    /// <summary>An employee without a balance gets a new one, and editing it posts it.</summary>
    [Fact]
    public async Task AnEditedSickHoursYearBalanceIsPosted()
    {
        using var services = server.CreateServices();
        var report = new SickHoursBalanceReport(services) { Year = 2023 };
        await RefreshAsync(report);

        report.Data.Single(x => x.Employee.Id == Ben).Balance = 12.5m;
        await RefreshAsync(report);

        Assert.Equal(12.5m, report.Data.Single(x => x.Employee.Id == Ben).Balance);
        Assert.Equal(12.5m, Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindSickHoursYearBalanceByYear(Company, Location, 2023)).Hrs);
    }

    /// <summary>A day's service charge and tips of a shift, stored on Obteza with the day's pay year and period.</summary>
    private static Task TipsAsync(ServiceProvider services, int payYear, int period, DateTime day, WorkShifts shift, decimal serviceFee, decimal tip) =>
        services.GetRequiredService<ServiceObtezaApp>().CreateDailyServiceChargeAndTipsAsync(new DailyServiceChargeAndTipsDto
        {
            CompanyId = Company, LocationId = Location, Year = payYear, Month = day.Month, Day = day.Day,
            ReportWeek = period, Shifts = (int)shift, ServiceFee = serviceFee, Tip = tip
        });

    /// <summary>Sets the tip points of the location's employees (others 0) through the employee editor, which posts them.</summary>
    private static async Task SetTipPointsAsync(ServiceProvider services, Dictionary<long, decimal> tipPoints)
    {
        foreach (var employee in await ServerFixture.EmployeesAsync(services))
            new EmployeeViewModel(services, employee).TipPoint = tipPoints.GetValueOrDefault(employee.Id);
    }

    /// <summary>A report's refresh as its RefreshCommand runs it in the progress dialog (WPF): the locations and departments its constructor loads, then DoRefreshAsync.</summary>
    private static async Task RefreshAsync<T>(EmployeeBaseViewModel<T> report) where T : class
    {
        await report.LocationRefreshAndUploadCommand.ExecutionTask!;
        await report.DepartmentsRefreshCommand.ExecutionTask!;
        await (Task)report.GetType().GetMethod("DoRefreshAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(report, [new Progress<string>(), CancellationToken.None])!;
    }

    // The report windows' view models for location 5538, without their view's filter.
    private sealed class TimeCardReport(IServiceProvider services) : TimeCardSheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<TimeCardSheetItem, bool> doFilter) { }
    }

    private sealed class PayrollReport(IServiceProvider services) : PayrollWorksheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<PayrollSheetItem, bool> doFilter) { }
    }

    private sealed class WeeklyTipsReport(IServiceProvider services) : ServiceChargeAndTipsReportViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<ServiceChargeAndTipsReportItemViewModel, bool> doFilter) { }
    }

    private sealed class TipsSheetReport(IServiceProvider services) : ServiceChargeAndTipsSheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<ReportPayPeriodViewModel, bool> doFilter) { }
    }

    private sealed class SickHoursReport(IServiceProvider services) : SickHoursReportViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<SickHoursReportItem, bool> doFilter) { }
    }

    private sealed class SickHoursBalanceReport(IServiceProvider services) : SickHoursYearBalanceViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<SickHoursYearBalanceItem, bool> doFilter) { }
    }
}
