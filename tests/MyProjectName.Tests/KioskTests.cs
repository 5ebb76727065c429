using System.Reflection;
using System.Runtime.CompilerServices;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The fingerprint kiosk: its data loaded from 7shifts into Obteza, the clock actions it
/// sends, and its saved location. IdentificationViewModel names WindowsFormsHost in its constructor and
/// in StartIdentificationAsync (left to reading), so these go through the classes it calls.
/// </summary>
[Collection(ServerCollection.Name)]
public class KioskTests(ServerFixture server)
{
    private const long Company = 1233;

    /// <summary>Locations, departments and employees are read from 7shifts and stored on Obteza.</summary>
    [Fact]
    public async Task TheKiosksDataIsReadFrom7shiftsAndStoredOnObteza()
    {
        using var services = server.CreateServices();
        var builder = services.GetRequiredService<ViewModelBuilder>();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();

        var locations = await builder.GetAndUpdateLocationsAsync(Company, default);
        var departments = await builder.GetAndUpdateDepartmentsAsync(Company, default);
        var employees = await builder.GetAndUpdateEmployeesAsync(Company, default);

        Assert.Equal([5538L], locations.Select(x => x.Id));
        Assert.Equal([2612L, 2613L], departments.Select(x => x.Id).Order());
        Assert.Equal([291719L, 291720L, 291721L, 291722L, 291723L], employees.Select(x => x.Id).Order());
        var stored = Assert.Single(await obteza.FindLocationByAsync(Company), x => x.Id == 5538);
        Assert.Equal("Obteza Bistro Downtown", stored.Name);
        Assert.Equal([2612L, 2613L], stored.Departments.Select(x => x.DepartmentId).Order());
        Assert.Contains(await obteza.FindEmployeeByAsync(Company), x => x.Id == 291722 && x.FirstName == "Dana" && x.LastName == "Kim" && x.PunchId == "1004");
    }

    /// <summary>
    /// Clock in, begin a break, end it and clock out, each through the action the kiosk
    /// builds, each seen on the punch on the server.
    /// </summary>
    [Fact]
    public async Task ClockInBreakAndClockOutAreSeenOnThePunch()
    {
        using var services = server.CreateServices();
        var sevenShifts = services.GetRequiredService<Service7ShiftApp>();
        const long user = 291722; // Dana Kim, Dishwasher in Back of House
        var assignments = await sevenShifts.GetUserListAssignments(Company, user);
        var role = Assert.Single(assignments.Data.Roles);
        // The day's punches of the role, as DoClockedAction asks for them.
        async Task<List<RespTimePunchDto>> Punches() => (await sevenShifts.GetListTimePunchesAsync(
            role.CompanyId, role.LocationId, role.DepartmentId, role.Id, user, DateTime.Now, true, 200, "clocked_in.desc")).Data;
        var before = (await Punches()).Select(x => x.Id).ToList();

        // BuildClockedIns: one clock-in per role.
        await new DPuruActionClockedInViewModel(services)
        {
            CompanyId = role.CompanyId, LocationId = role.LocationId, DepartmentId = role.DepartmentId, RoleId = role.Id, EmployeeId = user
        }.ExecuteAsync();
        var punch = Assert.Single(await Punches(), x => !before.Contains(x.Id));
        Assert.Equal((5538L, 2613L, 40564L), (punch.LocationId, punch.DepartmentId, punch.RoleId));
        Assert.Null(punch.ClockedOut);

        // BuildBreakIn: the open punch goes on a break; an open break has its In and no Out.
        await new DPuruActionBreakInViewModel(services, punch, role, assignments).ExecuteAsync();
        punch = Assert.Single(await Punches(), x => x.Id == punch.Id);
        var openBreak = Assert.Single(punch.Breaks);
        Assert.False(string.IsNullOrEmpty(openBreak.In));
        Assert.Null(openBreak.Out);

        // ExecuteBreakOut: the open break is ended.
        await new DPuruActionBreakOutViewModel(services, punch, role, assignments).ExecuteAsync();
        punch = Assert.Single(await Punches(), x => x.Id == punch.Id);
        var firstBreak = Assert.Single(punch.Breaks);
        Assert.NotNull(firstBreak.Out);

        // A second break begun keeps the first.
        await new DPuruActionBreakInViewModel(services, punch, role, assignments).ExecuteAsync();
        punch = Assert.Single(await Punches(), x => x.Id == punch.Id);
        Assert.Equal(2, punch.Breaks.Count);
        Assert.Contains(punch.Breaks, x => x.In == firstBreak.In && x.Out == firstBreak.Out);

        // BuildClockedOut: the punch is closed and keeps its breaks.
        await new DPuruActionClockedOutViewModel(services, punch, role, assignments).ExecuteAsync();
        punch = Assert.Single(await Punches(), x => x.Id == punch.Id);
        Assert.NotNull(punch.ClockedOut);
        Assert.Contains(punch.Breaks, x => x.In == openBreak.In);
    }

    /// <summary>The kiosk's location is written to Option7Shifts.json and read back at the next start.</summary>
    [Fact]
    public void TheKiosksLocationIsReadBackAtTheNextStart()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "Option7Shifts.json");
        var original = File.ReadAllBytes(path);
        try
        {
            using (var services = server.CreateServices())
            {
                // The kiosk's view model without its constructor, which names WindowsFormsHost (WPF), holding its options.
                var kiosk = (IdentificationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(IdentificationViewModel));
                typeof(IdentificationViewModel).GetField("_option7Shifts", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .SetValue(kiosk, services.GetRequiredService<IOptions<Option7Shifts>>().Value);
                kiosk.LocationId = 7777;
            }

            using var next = server.CreateServices();
            var readBack = next.GetRequiredService<IOptions<Option7Shifts>>().Value;
            Assert.Equal(7777, readBack.LocationId);
            Assert.Equal(1233, readBack.CompanyId);
            Assert.Equal("stub-7shifts-secret", readBack.WebServiceOptions.AppKey);
        }
        finally
        {
            File.WriteAllBytes(path, original);
        }
    }

    /// <summary>The kiosk's data and clock actions rest on both logins: a refused 7shifts token, Obteza login or Obteza client secret makes the call throw.</summary>
    [Fact]
    public async Task ARefusedLoginThrows()
    {
        using (var services = server.CreateServices())
        {
            services.GetRequiredService<IOptions<Option7Shifts>>().Value.WebServiceOptions.AppKey = "wrong-secret";
            await Assert.ThrowsAsync<BusinessException>(() => services.GetRequiredService<ViewModelBuilder>().GetAndUpdateLocationsAsync(Company, default));
        }
        using (var services = server.CreateServices())
        {
            services.GetRequiredService<IOptions<OptionObteza>>().Value.UserPassword = "wrong-password";
            await Assert.ThrowsAsync<BusinessException>(() => services.GetRequiredService<ViewModelBuilder>().GetAndUpdateLocationsAsync(Company, default));
        }
        using (var services = server.CreateServices())
        {
            services.GetRequiredService<IOptions<OptionObteza>>().Value.AppKey = "wrong-secret";
            await Assert.ThrowsAsync<BusinessException>(() => services.GetRequiredService<ViewModelBuilder>().GetAndUpdateLocationsAsync(Company, default));
        }
    }
}
