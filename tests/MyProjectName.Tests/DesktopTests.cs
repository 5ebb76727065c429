using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.Desktop;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The main window's board (jobs 7-11): the day's departments, employees and punches of a shift, an
/// employee's card, and punches added, edited and deleted by hand. The editor dialog is WPF, so the
/// hand-made punches are sent as the commands build them once the dialog says "done".
/// </summary>
[Collection(ServerCollection.Name)]
public class DesktopTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;

    /// <summary>Job 7: the board lists each department's employees, with their punches of the chosen shift.</summary>
    [Fact]
    public async Task TheBoardShowsTheDepartmentsEmployeesAndTheShiftsPunches()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var today = DateTime.Today;
        // Ben Carter (Host, Front of House) works a lunch and a dinner today.
        var lunch = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, 40562, 291720, today.AddHours(11), today.AddHours(14));
        var dinner = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, 40562, 291720, today.AddHours(18), today.AddHours(21));

        var desktop = services.GetRequiredService<DesktopViewModel>();
        desktop.CompanyId = Company;
        desktop.LocationId = Location;
        desktop.DesktopDepartments = new(await BoardAsync(services, today));
        await desktop.RefreshEmployeeTimePunchesAsync(today, WorkShifts.LunchShift);

        Assert.Equal([291719L, 291720L, 291723L], Department(desktop.DesktopDepartments, FrontOfHouse).Employees.Select(x => x.User.Id).Order());
        Assert.Equal([291721L, 291722L, 291723L], Department(desktop.DesktopDepartments, BackOfHouse).Employees.Select(x => x.User.Id).Order());
        var ids = Card(desktop.DesktopDepartments, FrontOfHouse, 291720).TimePunches.Select(x => x.Id).ToList();
        Assert.Contains(lunch, ids);
        Assert.DoesNotContain(dinner, ids);
    }

    /// <summary>Job 8: an employee's card loads the employee's roles and the day's punches of its department.</summary>
    [Fact]
    public async Task TheCardLoadsItsRolesAndTheDaysPunches()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var today = DateTime.Today;
        // Eli Moreno is a Cook in Back of House and a Server in Front of House.
        var cookPunch = await ServerFixture.PunchAsync(sevenShifts, BackOfHouse, 40563, 291723, today.AddHours(9), today.AddHours(10));
        var serverPunch = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, 40561, 291723, today.AddHours(10), today.AddHours(11));
        var card = Card(await BoardAsync(services, today), BackOfHouse, 291723);

        await card.RefreshRoleAssignmentCommand.ExecuteAsync(null);
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);

        Assert.Equal([(40561L, "Front of House", "Server"), (40563L, "Back of House", "Cook")],
            card.Roles.Select(x => (x.Id, x.DepartmentName, x.Name)).OrderBy(x => x.Id));
        Assert.Contains(card.TimePunches, x => x.Id == cookPunch);
        Assert.DoesNotContain(card.TimePunches, x => x.Id == serverPunch);
    }

    /// <summary>Job 9: a punch added by hand is created for the card's employee and role, with its break.</summary>
    [Fact]
    public async Task APunchAddedByHandIsCreatedForTheRoleWithItsBreaks()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var today = DateTime.Today;
        var card = Card(await BoardAsync(services, today), BackOfHouse, 291721); // Chen Wei, Cook
        await card.RefreshRoleAssignmentCommand.ExecuteAsync(null);
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);
        var before = card.TimePunches.Select(x => x.Id).ToList();

        // The editor as CreateTimePunchCommand opens it, filled in and closed with "done".
        var editor = new TimePunchEditorViewModel(Assert.Single(card.Roles)) { EmployeeId = card.User.Id };
        editor.Date = DateOnly.FromDateTime(today);
        editor.ClockInTime = new TimeOnly(10, 0);
        editor.ClockOutTime = new TimeOnly(14, 0);
        await editor.AddBreakCommand.ExecuteAsync(null);
        editor.Breaks[0].Paid = false;
        editor.Breaks[0].In = new TimeOnly(12, 0);
        editor.Breaks[0].Out = new TimeOnly(12, 30);
        // The body CreateTimePunchAsync sends (DesktopEmployeeViewModel.cs:315-358).
        var breaks = editor.Breaks.Select(item => (object)new
        {
            paid = item.Paid, @in = Utc(editor.Date, item.In), @out = item.Out is { } o ? Utc(editor.Date, o) : null
        }).ToList();
        await sevenShifts.CreateTimePunch(editor.CompanyId, JsonConvert.SerializeObject(new
        {
            location_id = editor.LocationId, department_id = editor.DepartmentId, role_id = editor.RoleId, user_id = editor.EmployeeId,
            clocked_in = Utc(editor.Date, editor.ClockInTime), clocked_out = Utc(editor.Date, editor.ClockOutTime), breaks
        }));
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);

        var punch = Assert.Single(card.TimePunches, x => !before.Contains(x.Id));
        Assert.Equal((291721L, Location, BackOfHouse, 40563L), (punch.UserId, punch.LocationId, punch.DepartmentId, punch.RoleId));
        Assert.Equal((today.AddHours(10), today.AddHours(14)), (Local(punch.ClockedIn), Local(punch.ClockedOut)));
        var pause = Assert.Single(punch.Breaks);
        Assert.Equal((false, today.AddHours(12), today.AddHours(12.5)), (pause.Paid, Local(pause.In), Local(pause.Out)));
    }

    /// <summary>Job 10: a punch edited by hand gets its new times and keeps its break.</summary>
    [Fact]
    public async Task APunchEditedByHandGetsItsNewTimesAndKeepsItsBreak()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var today = DateTime.Today;
        // Ana Lopez (Server, Front of House) worked 10:00-14:00 with an unpaid break 12:00-12:30.
        var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, 40561, 291719, today.AddHours(10), today.AddHours(14),
            new { paid = false, @in = ServerFixture.Utc(today.AddHours(12)), @out = ServerFixture.Utc(today.AddHours(12.5)) });
        var card = Card(await BoardAsync(services, today), FrontOfHouse, 291719);
        await card.RefreshRoleAssignmentCommand.ExecuteAsync(null);
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);
        var item = Assert.Single(card.TimePunches, x => x.Id == id);

        // The editor as UpdateTimePuncheCommand fills it from the card's punch; the clock-out moves to 15:00.
        var role = card.Roles.First(x => x.CompanyId == item.CompanyId && x.LocationId == item.LocationId
            && x.DepartmentId == item.DepartmentId && x.Employee.Id == item.UserId && x.Id == item.RoleId);
        var editor = new TimePunchEditorViewModel(role)
        {
            TimePunchId = item.Id, Date = DateOnly.FromDateTime(Local(item.ClockedIn)),
            ClockInTime = TimeOnly.FromDateTime(Local(item.ClockedIn)), ClockOutTime = new TimeOnly(15, 0)
        };
        foreach (var b in item.Breaks)
            editor.Breaks.Add(new TimePunchBreakEditorViewModel
            {
                Id = b.Id, UserId = b.UserId, CustomBreakId = b.CustomBreakId, Paid = b.Paid, Deleted = b.Deleted,
                In = TimeOnly.FromDateTime(Local(b.In)), Out = TimeOnly.FromDateTime(Local(b.Out))
            });
        // The body UpdateTimePuncheAsync sends (DesktopEmployeeViewModel.cs:483-515).
        var breaks = editor.Breaks.Select(b => (object)new
        {
            paid = b.Paid, @in = Utc(editor.Date, b.In), @out = b.Out is { } o ? Utc(editor.Date, o) : null
        }).ToList();
        await sevenShifts.UpdateTimePunch(editor.CompanyId, editor.TimePunchId, JsonConvert.SerializeObject(new
        {
            department_id = editor.DepartmentId, role_id = editor.RoleId,
            clocked_in = Utc(editor.Date, editor.ClockInTime), clocked_out = Utc(editor.Date, editor.ClockOutTime), breaks
        }));
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);

        var punch = Assert.Single(card.TimePunches, x => x.Id == id);
        Assert.Equal((today.AddHours(10), today.AddHours(15)), (Local(punch.ClockedIn), Local(punch.ClockedOut)));
        var pause = Assert.Single(punch.Breaks);
        Assert.Equal((false, today.AddHours(12), today.AddHours(12.5)), (pause.Paid, Local(pause.In), Local(pause.Out)));
    }

    /// <summary>Job 11: a punch deleted by hand leaves the card; a missing punch cannot be edited or deleted.</summary>
    [Fact]
    public async Task ADeletedPunchLeavesTheCardAndCannotBeEditedOrDeletedAgain()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        var today = DateTime.Today;
        var id = await ServerFixture.PunchAsync(sevenShifts, FrontOfHouse, 40562, 291720, today.AddHours(7), today.AddHours(8));
        var card = Card(await BoardAsync(services, today), FrontOfHouse, 291720);
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);
        var item = Assert.Single(card.TimePunches, x => x.Id == id);

        // What DeleteTimePuncheAsync sends for the card's punch.
        await sevenShifts.DeleteTimePunch(item.CompanyId, item.Id);
        await card.RefreshTimePunchesCommand.ExecuteAsync(null);

        Assert.DoesNotContain(card.TimePunches, x => x.Id == id);
        await Assert.ThrowsAsync<HttpRequestException>(() => sevenShifts.DeleteTimePunch(Company, id));
        await Assert.ThrowsAsync<HttpRequestException>(() => sevenShifts.UpdateTimePunch(Company, id, JsonConvert.SerializeObject(new { clocked_out = ServerFixture.Utc(today.AddHours(9)) })));
    }

    /// <summary>The board as MainViewModel loads it: departments and employees uploaded, then BuildDesktopAsync.</summary>
    private static async Task<List<DesktopDepartmentViewModel>> BoardAsync(ServiceProvider services, DateTime date)
    {
        var builder = services.GetRequiredService<ViewModelBuilder>();
        var departments = await builder.GetAndUpdateDepartmentsAsync(Company, default);
        await builder.GetAndUpdateEmployeesAsync(Company, default);
        return await builder.BuildDesktopAsync(Company, date, departments.Where(x => x.CompanyId == Company && x.LocationId == Location).ToList(), default);
    }

    private static DesktopDepartmentViewModel Department(IEnumerable<DesktopDepartmentViewModel> board, long departmentId)
        => Assert.Single(board, x => x.DepartmentId == departmentId);

    private static DesktopEmployeeViewModel Card(IEnumerable<DesktopDepartmentViewModel> board, long departmentId, long userId)
        => Assert.Single(Department(board, departmentId).Employees, x => x.User.Id == userId);

    private static string Utc(DateOnly date, TimeOnly time) => ServerFixture.Utc(date.ToDateTime(time));

    private static DateTime Local(string time) => DateTimeOffset.Parse(time).LocalDateTime;
}
