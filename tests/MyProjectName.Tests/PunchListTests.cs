using System.ComponentModel;
using System.IO.Compression;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Volo.Abp.ObjectMapping;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The punch lists and the 7shifts reports (jobs 24-28). The time card grid and the edit grid set up
/// their WPF windows in their query handlers, so for those the calls the handlers make are sent as they
/// make them, for the days their toolbar shows.
/// </summary>
[Collection(ServerCollection.Name)]
public class PunchListTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;
    private const long Ana = 291719, Ben = 291720, Chen = 291721;
    private const long ServerRole = 40561, HostRole = 40562, CookRole = 40563;

    /// <summary>Job 24: the toolbar's query lists the department's punches with their employee, role, location and department.</summary>
    [Fact]
    public async Task ThePunchListShowsTheDepartmentsPunchesWithTheirNames()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 7, 7, 11, 0, 0), new DateTime(2026, 7, 7, 15, 0, 0));
        var toolbar = services.GetRequiredService<QueryToolbarViewModel>();
        var list = new TimePunchesViewModel(services, toolbar) { Users = await EmployeesAsync(services) };

        // The toolbar view's Loaded, then a location and a department picked, then Query.
        await toolbar.LoadedCommand.ExecuteAsync(null);
        Assert.True(await UntilAsync(() => toolbar.Locations.Any(x => x.Id == Location)));
        toolbar.Location = toolbar.Locations.Single(x => x.Id == Location);
        Assert.True(await UntilAsync(() => toolbar.Departments.Any(x => x.Id == FrontOfHouse)));
        toolbar.Department = toolbar.Departments.Single(x => x.Id == FrontOfHouse);
        await toolbar.QueryCommand.ExecuteAsync(null);
        Assert.True(await UntilAsync(() => list.Data.Any(x => x.TimePunches.Id == id)));

        var rows = list.Data.ToArray();
        var row = rows.Single(x => x.TimePunches.Id == id);
        Assert.Equal(("Ana", "Server", "Obteza Bistro Downtown", "Front of House"), (row.User.FirstName, row.Role.Name, row.Location.Name, row.Department.Name));
        Assert.All(rows, x => Assert.Equal(FrontOfHouse, x.TimePunches.DepartmentId));
    }

    /// <summary>Job 25: the time card grid asks for its week's shifts and punches to the end of its last day.</summary>
    [Fact]
    public async Task TheTimeCardWeekHoldsItsLastDaysPunchesAndTheWeeksShifts()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Saturday 23 November 2024 ends the second week of pay period 24 of 2024.
        var id = await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2024, 11, 23, 11, 0, 0), new DateTime(2024, 11, 23, 15, 0, 0));
        var week2 = Period(2024, 24).Skip(7).ToList();
        var thisWeek = DateTime.Today.FirstDayOfWeek(DayOfWeek.Sunday);

        // EmployeeTimeCartViewModel.QueryToolbarQueryEvent's two requests for the seven days shown.
        var punches = await sevenShifts.GetListTimePunchesAsync(Company, Location, BackOfHouse, clockedInGte: week2.First().Key, clockedInLte: week2.Last().Key.AddDays(1));
        var shifts = (await sevenShifts.GetShiftsList(Company, Location, BackOfHouse, startLte: thisWeek.AddDays(7), startGte: thisWeek)).Data;

        Assert.Contains(punches.Data, x => x.Id == id);
        Assert.NotEmpty(shifts);
        Assert.All(shifts, x => Assert.True(x.DepartmentId == BackOfHouse && x.Start.ToLocalTime() >= thisWeek && x.Start.ToLocalTime() <= thisWeek.AddDays(7)));
    }

    /// <summary>Job 26: a clock-in time edited in the grid is put on the punch, which keeps its other times.</summary>
    [Fact]
    public async Task AClockInTimeEditedInTheGridIsSavedOnThePunch()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, new DateTime(2024, 11, 14, 11, 0, 0), new DateTime(2024, 11, 14, 15, 0, 0));
        var days = Period(2024, 24);
        async Task<RespTimePunchDto> Punch() => (await sevenShifts.GetListTimePunchesAsync(Company, Location, FrontOfHouse, 0, Ben, days.First().Key, days.Last().Key, true, 200L, "clocked_in.desc")).Data.Single(x => x.Id == id);
        var punch = await Punch();

        // The grid's rows carry the service (the query handler sets it); the setter PUTs without waiting.
        punch.SevenShiftApp = sevenShifts;
        punch.ClockedInTime = "10:15";

        Assert.Equal("10:15", punch.ClockedInTime);
        Assert.True(await UntilAsync(async () => DateTimeOffset.Parse((await Punch()).ClockedIn) == new DateTimeOffset(2024, 11, 14, 10, 15, 0, TimeSpan.Zero)));
        Assert.Equal(new DateTimeOffset(2024, 11, 14, 15, 0, 0, TimeSpan.Zero), DateTimeOffset.Parse((await Punch()).ClockedOut));
    }

    /// <summary>Job 27: the hours and wages query reports the dates' hours and pay of each employee.</summary>
    [Fact]
    public async Task TheHoursAndWagesQueryReportsTheDatesHoursAndPay()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Ana Lopez serves at 16.50 an hour on 17 and 18 August 2026.
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 8, 17, 11, 0, 0), new DateTime(2026, 8, 17, 15, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 8, 18, 17, 0, 0), new DateTime(2026, 8, 18, 22, 0, 0));
        var report = new HoursAndWagesReportViewModel(sevenShifts, Company, Location);
        var first = report.Report;
        Assert.True(await UntilAsync(() => report.Report != first)); // the query the constructor starts

        report.From = new DateTime(2026, 8, 16);
        report.To = new DateTime(2026, 8, 29);
        await report.QueryCommand.ExecuteAsync(null);

        var ana = Assert.Single(report.Report.Users, x => x.User.Id == Ana);
        Assert.Equal((9d, 148.5d), (ana.Total.TotalHours, ana.Total.RegularPay));
        Assert.Equal(["Server"], ana.Roles.Select(x => x.RoleLabel));
    }

    /// <summary>Job 27: the export saves the 7shifts spreadsheet (opening it needs a desktop shell, which this machine lacks).</summary>
    [Fact]
    public async Task TheHoursAndWagesExportIsSavedAsASpreadsheet()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, new DateTime(2026, 8, 26, 11, 0, 0), new DateTime(2026, 8, 26, 15, 0, 0));
        var started = DateTime.UtcNow.AddSeconds(-1);

        var error = await Record.ExceptionAsync(() => sevenShifts.ExportHoursAndWagesReport(Company, Location, new DateTime(2026, 8, 26), new DateTime(2026, 8, 26)));

        Assert.True(error is null or Win32Exception, error?.ToString());
        var saved = Directory.GetFiles(Path.GetTempPath(), "tmp*.xlsx").Where(x => File.GetLastWriteTimeUtc(x) >= started)
            .Where(x => Text(x).Contains("2026-08-26")).ToList();
        try
        {
            var text = Text(Assert.Single(saved));
            Assert.Contains("Carter", text);
            Assert.Contains("Host", text);
        }
        finally
        {
            saved.ForEach(x => { File.Delete(x); File.Delete(Path.ChangeExtension(x, ".tmp")); });
        }
    }

    /// <summary>Job 28: the tips manager lists each employee's role with the lunch and dinner shifts of the dates.</summary>
    [Fact]
    public async Task TheTipsManagerListsEachRoleWithItsLunchAndDinnerShows()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Ana Lopez serves two lunches and a dinner between 30 August and 12 September 2026.
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 8, 31, 11, 0, 0), new DateTime(2026, 8, 31, 15, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 9, 1, 17, 0, 0), new DateTime(2026, 9, 1, 22, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 9, 2, 11, 0, 0), new DateTime(2026, 9, 2, 14, 0, 0));
        var tips = new TipsManagerViewModel(sevenShifts, Company, Location,
            services.GetRequiredService<IOptions<Option7Shifts>>(), services.GetRequiredService<IOptions<FastReportOptions>>())
        {
            From = new DateTime(2026, 8, 30),
            To = new DateTime(2026, 9, 12)
        };

        await tips.QueryCommand.ExecuteAsync(null);

        var ana = Assert.Single(tips.Data, x => x.Id == Ana);
        Assert.Equal(("E001", "Lopez", "Server", 2, 1), (ana.PunchId, ana.LastName, ana.Title, ana.Lunch_Show, ana.Dinner_Show));
    }

    /// <summary>The days the query toolbar's date selector shows for a pay period.</summary>
    private static List<AvailableDayOfWeekModel> Period(int year, int week)
    {
        var selector = new DateSelectorModel { CurrentYear = year, CurrentWeek = week };
        return [.. selector.AvailableDays];
    }

    /// <summary>The company's employees as the lists hold them: 7shifts users, mapped and uploaded to Obteza.</summary>
    private static async Task<List<EmployeeExtendDto>> EmployeesAsync(ServiceProvider services)
    {
        var mapper = services.GetRequiredService<IObjectMapper>();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();
        var employees = new List<EmployeeExtendDto>();
        foreach (var user in (await services.GetRequiredService<Service7ShiftApp>().GetUsersAsync(Company)).Data)
            employees.Add(await obteza.UploadEmployeeAsync(mapper.Map<RespUserDto, EmployeeExtendDto>(user)));
        return employees;
    }

    /// <summary>The text of a spreadsheet's parts; empty for a file that is not one.</summary>
    private static string Text(string xlsx)
    {
        try
        {
            using var zip = ZipFile.OpenRead(xlsx);
            return string.Concat(zip.Entries.Select(x => new StreamReader(x.Open()).ReadToEnd()));
        }
        catch (Exception e) when (e is InvalidDataException or IOException)
        {
            return string.Empty;
        }
    }

    /// <summary>Waits up to five seconds for work started without being awaited (the lists' loads, the query handler, the PUT).</summary>
    private static async Task<bool> UntilAsync(Func<bool> condition) => await UntilAsync(() => Task.FromResult(condition()));

    private static async Task<bool> UntilAsync(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 50; i++, await Task.Delay(100))
        {
            try
            {
                if (await condition()) return true;
            }
            catch (InvalidOperationException)
            {
                // A list being filled on another thread while it is read.
            }
        }
        return false;
    }
}
