using System.ComponentModel;
using System.IO.Compression;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The punch lists and the 7shifts reports. The time card grid is left to
/// reading but for its scheduled hours: its query handler fills the columns of its WPF window.
/// </summary>
[Collection(ServerCollection.Name)]
public class PunchListTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;
    private const long Ana = 291719, Ben = 291720, Chen = 291721;
    private const long ServerRole = 40561, HostRole = 40562, CookRole = 40563;

    /// <summary>The toolbar's query lists the department's punches with their employee, role, location and department.</summary>
    [Fact]
    public async Task ThePunchListShowsTheDepartmentsPunchesWithTheirNames()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 7, 7, 11, 0, 0), new DateTime(2026, 7, 7, 15, 0, 0));
        var toolbar = services.GetRequiredService<QueryToolbarViewModel>();
        var list = new TimePunchesViewModel(services, toolbar) { Users = await ServerFixture.EmployeesAsync(services) };

        // The toolbar view's Loaded, then a location and a department picked, then Query.
        await toolbar.LoadedCommand.ExecuteAsync(null);
        Assert.True(await ServerFixture.UntilAsync(() => toolbar.Locations.Any(x => x.Id == Location)));
        toolbar.Location = toolbar.Locations.Single(x => x.Id == Location);
        Assert.True(await ServerFixture.UntilAsync(() => toolbar.Departments.Any(x => x.Id == FrontOfHouse)));
        toolbar.Department = toolbar.Departments.Single(x => x.Id == FrontOfHouse);
        await toolbar.QueryCommand.ExecuteAsync(null);
        Assert.True(await ServerFixture.UntilAsync(() => list.Data.Any(x => x.TimePunches.Id == id)));

        var rows = list.Data.ToArray();
        var row = rows.Single(x => x.TimePunches.Id == id);
        Assert.Equal(("Ana", "Server", "Obteza Bistro Downtown", "Front of House"), (row.User.FirstName, row.Role.Name, row.Location.Name, row.Department.Name));
        Assert.All(rows, x => Assert.Equal(FrontOfHouse, x.TimePunches.DepartmentId));
    }

    /// <summary>A location picked while a department is chosen lists each of its employees once.</summary>
    [Fact]
    public async Task ALocationPickedWhileADepartmentIsChosenListsEachEmployeeOnce()
    {
        using var services = server.CreateServices();
        var toolbar = services.GetRequiredService<QueryToolbarViewModel>();
        await toolbar.LoadedCommand.ExecuteAsync(null);
        Assert.True(await ServerFixture.UntilAsync(() => toolbar.Locations.Any(x => x.Id == Location) && toolbar.Users.Count == 5));

        // Downtown and Front of House, then "All" locations: the company's five employees; three times over.
        for (var i = 0; i < 3; i++)
        {
            toolbar.Location = toolbar.Locations.Single(x => x.Id == Location);
            Assert.True(await ServerFixture.UntilAsync(() => toolbar.Departments.Any(x => x.Id == FrontOfHouse) && toolbar.Users.Count == 5));
            toolbar.Department = toolbar.Departments.Single(x => x.Id == FrontOfHouse);
            Assert.True(await ServerFixture.UntilAsync(() => toolbar.Users.Count == 3));

            toolbar.Location = toolbar.Locations.First();
            Assert.True(await ServerFixture.UntilAsync(() => toolbar.Users.Count >= 5));
            await Task.Delay(500); // the user loads the pick started have ended
            Assert.Equal(5, toolbar.Users.Count);
        }
    }

    /// <summary>A query the server does not answer ends in a message, not in an exception that stops the program.</summary>
    [Fact]
    public async Task AQueryTheServerDoesNotAnswerEndsInAMessage()
    {
        var down = new ServerFixture();
        using var services = down.CreateServices();
        var toolbar = services.GetRequiredService<QueryToolbarViewModel>();
        var list = new TimePunchesViewModel(services, toolbar) { Users = [] };
        try
        {
            await toolbar.LoadedCommand.ExecuteAsync(null);
            Assert.True(await ServerFixture.UntilAsync(() => toolbar.Locations.Any(x => x.Id == Location)));
            toolbar.Location = toolbar.Locations.Single(x => x.Id == Location);
            Assert.True(await ServerFixture.UntilAsync(() => toolbar.Departments.Any(x => x.Id == FrontOfHouse)));
            toolbar.Department = toolbar.Departments.Single(x => x.Id == FrontOfHouse);
        }
        finally
        {
            down.Dispose();
        }
        string shown = null;
        WeakReferenceMessenger.Default.Register<ViewModelMessage>(this, (_, message) => shown = message.Message);

        await toolbar.QueryCommand.ExecuteAsync(null);

        Assert.True(await ServerFixture.UntilAsync(() => shown != null));
        Assert.Empty(list.Data);
        WeakReferenceMessenger.Default.Unregister<ViewModelMessage>(this);
    }

    /// <summary>A clock-out edited in the grid is saved at the local time typed, on the punch's local day; the machine is on Pacific time here.</summary>
    [Fact]
    public async Task AClockOutTimeEditedInTheGridIsSavedAtTheLocalTimeTyped()
    {
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "America/Los_Angeles");
        TimeZoneInfo.ClearCachedData();
        try
        {
            using var services = server.CreateServices();
            var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
            // Ben Carter hosts from 17:00 to 22:00 on 14 November 2024, 01:00 to 06:00 UTC the next day.
            var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, HostRole, Ben, new DateTime(2024, 11, 14, 17, 0, 0), new DateTime(2024, 11, 14, 22, 0, 0));
            var days = Period(2024, 24);
            async Task<RespTimePunchDto> Punch() => (await sevenShifts.GetListTimePunchesAsync(Company, Location, FrontOfHouse, 0, Ben, days.First().Key, days.Last().Key, true, 200L, "clocked_in.desc")).Data.Single(x => x.Id == id);
            var punch = await Punch();
            Assert.Equal(("17:00", "22:00"), (punch.ClockedInTime, punch.ClockedOutTime));

            // The grid's rows carry the service (the query handler sets it); the setter PUTs without waiting.
            punch.SevenShiftApp = sevenShifts;
            punch.ClockedOutTime = "21:30";

            var pacific = TimeSpan.FromHours(-8);
            Assert.True(await ServerFixture.UntilAsync(async () => DateTimeOffset.Parse((await Punch()).ClockedOut) == new DateTimeOffset(2024, 11, 14, 21, 30, 0, pacific)));
            Assert.Equal(new DateTimeOffset(2024, 11, 14, 17, 0, 0, pacific), DateTimeOffset.Parse((await Punch()).ClockedIn));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    /// <summary>The grid's query with no employee picked brings every punch of the period, past the 200 of a page.</summary>
    [Fact]
    public async Task TheGridsQueryBringsEveryPunchOfThePeriod()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Chen Wei cooks 201 half hours, one an hour from the first day of pay period 3 of 2024.
        var days = Period(2024, 3);
        var ids = new List<long>();
        for (var i = 0; i < 201; i++)
            ids.Add(await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, days[0].Key.AddHours(i), days[0].Key.AddHours(i).AddMinutes(30)));

        // The query handler's fetch of the period for the department, with no employee picked.
        var punches = await sevenShifts.GetListTimePunchesAsync(Company, Location, BackOfHouse, 0, 0, days.First().Key, days.Last().Key.AddDays(1), true, 200L, "clocked_in.desc");

        Assert.Equal(ids.Order(), punches.Data.Select(x => x.Id).Order());
    }

    /// <summary>A clock-out typed in the grid on an open punch closes it on its clock-in's day.</summary>
    [Fact]
    public async Task AClockOutTimeTypedOnAnOpenPunchClosesIt()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Chen Wei clocked in at the kiosk at 11:00 on 3 March 2025 and has not clocked out.
        await sevenShifts.ClockedInAsync(Company, Location, BackOfHouse, CookRole, Chen, new DateTime(2025, 3, 3, 11, 0, 0));
        async Task<RespTimePunchDto> Punch() => Assert.Single((await sevenShifts.GetListTimePunchesAsync(Company, Location, BackOfHouse, 0, Chen, new DateTime(2025, 3, 3), new DateTime(2025, 3, 4), true, 200L, "clocked_in.desc")).Data);
        var punch = await Punch();
        Assert.Equal("", punch.ClockedOutTime);

        punch.SevenShiftApp = sevenShifts;
        punch.ClockedOutTime = "15:00";

        Assert.True(await ServerFixture.UntilAsync(async () => (await Punch()).ClockedOut is { } o && DateTimeOffset.Parse(o) == new DateTime(2025, 3, 3, 15, 0, 0)));
    }

    /// <summary>A punch update the server refuses, a clock-out before the clock-in, throws.</summary>
    [Fact]
    public async Task ARefusedPunchUpdateThrows()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var id = await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, CookRole, Chen, new DateTime(2025, 3, 10, 11, 0, 0), new DateTime(2025, 3, 10, 15, 0, 0));
        var punch = (await sevenShifts.GetListTimePunchesAsync(Company, Location, BackOfHouse, 0, Chen, new DateTime(2025, 3, 10), new DateTime(2025, 3, 11), true, 200L, "clocked_in.desc")).Data.Single(x => x.Id == id);

        punch.ClockedOut = ServerFixture.Utc(new DateTime(2025, 3, 10, 10, 0, 0));

        await Assert.ThrowsAsync<HttpRequestException>(() => sevenShifts.UpdateTimePunches(punch));
    }

    /// <summary>The time card grid's scheduled hours take each shift on its local day; the location and the machine are on Pacific time here.</summary>
    [Fact]
    public async Task TheTimeCardGridsScheduledHoursTakeEachShiftOnItsLocalDay()
    {
        // Chen Wei's week at a Pacific location: Monday 17-22, Tuesday 11-15 and Saturday 17-22.
        var data = JsonNode.Parse(File.ReadAllText(ServerFixture.DataFile));
        data["locations"][0]["timezone"] = "America/Los_Angeles";
        data["schedule"] = new JsonArray(new[] { (1, "17:00", "22:00"), (2, "11:00", "15:00"), (6, "17:00", "22:00") }.Select(x => (JsonNode)new JsonObject
        {
            ["id"] = 900100 + x.Item1, ["user_id"] = Chen, ["role_id"] = CookRole, ["department_id"] = BackOfHouse, ["day"] = x.Item1, ["start"] = x.Item2, ["end"] = x.Item3,
        }).ToArray());
        var file = Path.GetTempFileName();
        File.WriteAllText(file, data.ToJsonString());
        var zone = Environment.GetEnvironmentVariable("TZ");
        try
        {
            using var pacific = new ServerFixture(file);
            using var services = pacific.CreateServices();
            // The shown week as the grid's query takes it, from Sunday to the midnight ending Saturday.
            var sunday = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
            var shifts = (await services.GetRequiredService<Service7ShiftApp>().GetShiftsList(Company, Location, BackOfHouse, startLte: sunday.AddDays(7), startGte: sunday)).Data;

            var info = new ShiftInfo { Shifts = shifts.Where(x => x.UserId == Chen), Gte = sunday, Lte = sunday.AddDays(7) };
            Assert.Equal((14d, 0d), (info.ShiftHours, info.ShiftOvertimeHours));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            File.Delete(file);
        }
    }

    /// <summary>The hours and wages query reports the dates' hours and pay of each employee.</summary>
    [Fact]
    public async Task TheHoursAndWagesQueryReportsTheDatesHoursAndPay()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        // Ana Lopez serves at 16.50 an hour on 17 and 18 August 2026.
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 8, 17, 11, 0, 0), new DateTime(2026, 8, 17, 15, 0, 0));
        await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, ServerRole, Ana, new DateTime(2026, 8, 18, 17, 0, 0), new DateTime(2026, 8, 18, 22, 0, 0));
        var report = new HoursAndWagesReportViewModel(sevenShifts, Company, Location);
        Assert.True(await ServerFixture.UntilAsync(() => report.Report.Start == report.From)); // the query the constructor starts

        report.From = new DateTime(2026, 8, 16);
        report.To = new DateTime(2026, 8, 29);
        await report.QueryCommand.ExecuteAsync(null);

        var ana = Assert.Single(report.Report.Users, x => x.User.Id == Ana);
        Assert.Equal((9d, 148.5d), (ana.Total.TotalHours, ana.Total.RegularPay));
        Assert.Equal(["Server"], ana.Roles.Select(x => x.RoleLabel));
    }

    /// <summary>The export saves the 7shifts spreadsheet (opening it needs a desktop shell, which this machine lacks).</summary>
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

    /// <summary>The tips manager lists each employee's role with the lunch and dinner shifts of the dates.</summary>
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
}
