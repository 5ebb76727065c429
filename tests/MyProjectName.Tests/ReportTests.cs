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
using Newtonsoft.Json;
using Volo.Abp.ObjectMapping;
using Xunit;
using PayrollSheetItem = DraveLia.MyProjectName.Models.PayrollWorksheetReport.SheetItem;
using TimeCardSheetItem = DraveLia.MyProjectName.Models.TimeCardReport.SheetItem;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// A day's service charge and tips (job 12) and the reports (jobs 18-23): each report view model of
/// location 5538 refreshed as its window does it, for punches made in a past pay period of each
/// test's own. The view models are subclassed only to leave out the view's filter (SetFilter calls
/// CollectionViewSource, WPF) and to run DoRefreshAsync without the progress dialog.
/// </summary>
[Collection(ServerCollection.Name)]
public class ReportTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;
    private const long Ana = 291719, Ben = 291720, Chen = 291721, Dana = 291722, Eli = 291723;
    private const long ServerRole = 40561, HostRole = 40562, CookRole = 40563, DishwasherRole = 40564;

    /// <summary>Job 12: the form opens blank for a new day and shift, and what it posts is found again for that shift.</summary>
    [Fact]
    public async Task ADaysServiceChargeAndTipsAreStoredForItsShift()
    {
        using var services = server.CreateServices();
        var day = new DateTime(2026, 8, 4); // a Tuesday of pay period 17

        var form = new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.DinnerShift);
        Assert.Equal((0m, 0m), (form.ServiceFee, form.Tip));
        form.ServiceFee = 20000m;
        Assert.True(form.HasErrors); // UploadAsync stops on it
        await PostDailyTipsAsync(services, day, WorkShifts.DinnerShift, 180.50m, 64.25m);

        var again = new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.DinnerShift);
        Assert.Equal((180.50m, 64.25m), (again.ServiceFee, again.Tip));
        Assert.Equal(0m, new UploadDailyServiceChargeAndTipsViewModel(services, day, WorkShifts.LunchShift).Tip);
        var stored = Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindDailyServiceChargeAndTipsByReportWeek(Company, Location, 2026, 17));
        Assert.Equal((2026, 8, 4, 33, 17, 2), (stored.Year, stored.Month, stored.Day, stored.Week, stored.ReportWeek, stored.Shifts));
    }

    /// <summary>Job 18: the time card shows each day's punches and hours, split into regular and overtime, and pays them.</summary>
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
        (await EmployeeAsync(services, Chen)).WorkPrice = 20m;
        var report = new TimeCardReport(services) { Year = 2026, Week = 20 };

        await report.RefreshAsync();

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

    /// <summary>Job 19: with no department picked, the worksheet has a row per employee and department with the period's hours, to its last second.</summary>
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

        await report.RefreshAsync();

        Assert.Equal([("Back of House", 9.5m, 8m, 1.5m, 0m, 1, 0, 0), ("Front of House", 7.5m, 7.5m, 0m, 0m, 0, 0, 2)],
            report.Data.Where(x => x.Employee.Id == Eli).OrderBy(x => x.DepartmentName)
                .Select(x => (x.DepartmentName, x.Hours, x.Regular, x.Ot15, x.Ot20, x.BreakfastCount, x.LunchCount, x.DinnerCount)));
    }

    /// <summary>Job 20: the weekly report pools each shift's money and shares 75% of it by the employees' points.</summary>
    [Fact]
    public async Task TheWeeklyTipsReportPoolsEachShiftAndSharesItByPoints()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 22 of 2026: 11 to 24 October. Ana (2 points) works the lunch, Ben (1 point) the dinner.
        var monday = new DateTime(2026, 10, 12);
        await PostDailyTipsAsync(services, monday, WorkShifts.LunchShift, 100m, 40m);
        await PostDailyTipsAsync(services, monday, WorkShifts.DinnerShift, 200m, 80m);
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, monday.AddHours(11), monday.AddHours(16));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, monday.AddHours(17), monday.AddHours(22.5));
        await SetTipPointsAsync(services, new() { [Ana] = 2m, [Ben] = 1m });
        var report = new WeeklyTipsReport(services) { Year = 2026, Week = 22 };

        await report.RefreshAsync();

        Assert.Equal((100m, 40m, 200m, 80m), (report.LunchServiceChargeTotal, report.LunchTipsTotal, report.DinnerServiceChargeTotal, report.DinnerTipsTotal));
        // Points by the week's hours: Ana 5 h gives 2 x 1.1, Ben 5.5 h gives 1 x 1.25, in each shift; shares floored to the cent.
        var (ana, ben) = (report.Data.Single(x => x.Employee.Id == Ana), report.Data.Single(x => x.Employee.Id == Ben));
        Assert.Equal((1, 0, 2.2m, 19.13m), (ana.Lunch.Show, ana.Dinner.Show, ana.Lunch.Pts, ana.Lunch.Tips));
        Assert.Equal((0, 1, 1.25m, 21.73m), (ben.Lunch.Show, ben.Dinner.Show, ben.Dinner.Pts, ben.Dinner.Tips));
        Assert.Equal(30m, report.Reserve.Tips);
    }

    /// <summary>Job 21: the tips sheet shares a day's pool among the staff who worked it, by their points.</summary>
    [Fact]
    public async Task TheTipsSheetSharesADaysPoolAmongItsStaff()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Pay period 23 of 2026: 25 October to 7 November. Ana and Ben work the same lunch, with 2 points each.
        var monday = new DateTime(2026, 10, 26);
        await PostDailyTipsAsync(services, monday, WorkShifts.LunchShift, 60m, 100m);
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, monday.AddHours(11), monday.AddHours(16));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, monday.AddHours(11), monday.AddHours(16));
        await SetTipPointsAsync(services, new() { [Ana] = 2m, [Ben] = 2m });
        var report = new TipsSheetReport(services) { Year = 2026, Week = 23 };

        await report.RefreshAsync();

        var ana = report.Data.Single(x => x.Employee.Id == Ana);
        Assert.Equal((23, new DateTime(2026, 10, 25), new DateTime(2026, 11, 7)), (ana.PayPeriod, ana.FirstDateOfWeek, ana.LastDateOfWeek));
        Assert.Equal((5m, 1, 5m), (ana.Weeks[0].Hours, ana.Weeks[0].LunchCount, ana.Weeks[0].Dailys[1].LunchShift.Hours));
        // 5 hours give 2.2 points each: 75% of the pool, half each.
        Assert.Equal([(Ana, 22.50m, 37.50m), (Ben, 22.50m, 37.50m)],
            report.Data.Where(x => x.Tips != 0).Select(x => (x.Employee.Id, x.ServiceCharge, x.Tips)).OrderBy(x => x.Id));
    }

    /// <summary>Job 22: the sick hours row earns an hour per 30 worked, carries last year's balance, and an edit of the hours used is posted.</summary>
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

        await report.RefreshAsync();

        var row = report.Data.Single(x => x.Employee.Id == Dana);
        // At most 80 hours carried over, 1 earned, 2 used in this period and 3 before.
        Assert.Equal((30m, 1m, 2m, 3m, 76m), (row.HoursWorked, row.SickHoursEarued, row.SickHoursWud, row.SickHoursWudTotal, row.AvailableHours));
        row.SickHoursWud = 5m;
        Assert.Equal(73m, row.AvailableHours);
        Assert.True(await UntilAsync(async () => (await obteza.FindSickHoursPayPeriodByEmployeePayperiod(Company, Location, Dana, 2025, 10)).Hrs == 5m));
    }

    /// <summary>Job 23: an employee without a balance gets a new one, and editing it posts it.</summary>
    [Fact]
    public async Task AnEditedSickHoursYearBalanceIsPosted()
    {
        using var services = server.CreateServices();
        var report = new SickHoursBalanceReport(services) { Year = 2023 };
        await report.RefreshAsync();

        report.Data.Single(x => x.Employee.Id == Ben).Balance = 12.5m;
        await report.RefreshAsync();

        Assert.Equal(12.5m, report.Data.Single(x => x.Employee.Id == Ben).Balance);
        Assert.Equal(12.5m, Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindSickHoursYearBalanceByYear(Company, Location, 2023)).Hrs);
    }

    /// <summary>What UploadDailyServiceChargeAndTipsViewModel.UploadAsync posts for the form's date and shift (its UploadCommand names DialogHost, WPF).</summary>
    private static async Task PostDailyTipsAsync(ServiceProvider services, DateTime day, WorkShifts shift, decimal serviceFee, decimal tip)
    {
        var form = new UploadDailyServiceChargeAndTipsViewModel(services, day, shift) { ServiceFee = serviceFee, Tip = tip };
        Assert.False(form.HasErrors);
        await services.GetRequiredService<ServiceObtezaApp>().CreateDailyServiceChargeAndTipsAsync(new DailyServiceChargeAndTipsDto
        {
            CompanyId = form.CompanyId, LocationId = form.LocationId, Year = form.Year, Month = form.Month, Day = form.Day,
            Week = form.Week, ReportWeek = form.ReprotWeek, Shifts = (int)form.CurrentShifts, ServiceFee = form.ServiceFee, Tip = form.Tip
        });
    }

    /// <summary>Sets the tip points of the location's employees (others 0) through the employee editor, which posts them.</summary>
    private static async Task SetTipPointsAsync(ServiceProvider services, Dictionary<long, decimal> tipPoints)
    {
        foreach (var id in new[] { Ana, Ben, Chen, Dana, Eli })
            (await EmployeeAsync(services, id)).TipPoint = tipPoints.GetValueOrDefault(id);
    }

    /// <summary>An employee as the employee list shows it: the 7shifts user, mapped, uploaded to Obteza.</summary>
    private static async Task<EmployeeViewModel> EmployeeAsync(ServiceProvider services, long userId)
    {
        var users = await services.GetRequiredService<Service7ShiftApp>().GetUsersAsync(Company, Location);
        var employee = services.GetRequiredService<IObjectMapper>().Map<RespUserDto, EmployeeExtendDto>(users.Data.Single(x => x.Id == userId));
        return new EmployeeViewModel(services, await services.GetRequiredService<ServiceObtezaApp>().UploadEmployeeAsync(employee));
    }

    /// <summary>Waits up to five seconds for a change posted without being awaited.</summary>
    private static async Task<bool> UntilAsync(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 50; i++, await Task.Delay(100))
            if (await condition()) return true;
        return false;
    }

    // The report windows' view models for location 5538: the locations and departments their constructors
    // load, then the refresh their RefreshCommand runs inside the progress dialog.
    private sealed class TimeCardReport(IServiceProvider services) : TimeCardSheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<TimeCardSheetItem, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }

    private sealed class PayrollReport(IServiceProvider services) : PayrollWorksheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<PayrollSheetItem, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }

    private sealed class WeeklyTipsReport(IServiceProvider services) : ServiceChargeAndTipsReportViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<ServiceChargeAndTipsReportItemViewModel, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }

    private sealed class TipsSheetReport(IServiceProvider services) : ServiceChargeAndTipsSheetReportModel(services, Company, Location)
    {
        protected override void SetFilter(Func<ReportPayPeriodViewModel, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }

    private sealed class SickHoursReport(IServiceProvider services) : SickHoursReportViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<SickHoursReportItem, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }

    private sealed class SickHoursBalanceReport(IServiceProvider services) : SickHoursYearBalanceViewModel(services, Company, Location)
    {
        protected override void SetFilter(Func<SickHoursYearBalanceItem, bool> doFilter) { }
        public async Task RefreshAsync() { await LocationRefreshAndUploadCommand.ExecutionTask!; await DepartmentsRefreshCommand.ExecutionTask!; await DoRefreshAsync(new Progress<string>(), default); }
    }
}
