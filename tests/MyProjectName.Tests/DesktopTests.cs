using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.Desktop;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.Settings;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The main window's board: the day's departments, employees and punches of a shift, an
/// employee's card, and a punch deleted by hand. Punches added and edited by hand are left
/// to reading: their commands build the punch in the editor dialog, WPF.
/// </summary>
[Collection(ServerCollection.Name)]
public class DesktopTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612, BackOfHouse = 2613;

    /// <summary>The board lists each department's employees, with their punches of the chosen shift.</summary>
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

    /// <summary>A reload keeps the location the first load fell back to, where the settings name one that doesn't exist.</summary>
    [Fact]
    public async Task AReloadKeepsTheBoardsLocation()
    {
        using var services = server.CreateServices();
        services.GetRequiredService<IOptions<Option7Shifts>>().Value.LocationId = 9999;
        var main = new MainViewModel(services, services.GetRequiredService<DesktopViewModel>());
        Assert.Equal((Company, 9999L), (main.Desktop.CompanyId, main.Desktop.LocationId));
        // What the first load's locations step falls back to; RefurbishAsync runs it in the progress dialog (WPF).
        main.Desktop.LocationId = Location;

        await main.InitCommand.ExecuteAsync(null); // a reload, as a change of date or shift starts it; its dialog can't open here

        Assert.Equal(Location, main.Desktop.LocationId);
    }

    /// <summary>An employee's card loads the employee's roles and the day's punches of its department.</summary>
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

    /// <summary>A punch deleted by hand leaves the card; a missing punch cannot be edited or deleted.</summary>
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
}
