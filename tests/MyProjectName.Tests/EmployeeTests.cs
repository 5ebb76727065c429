using System.Net;
using System.Text;
using DPUruNet;
using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Obteza.TimeShifts.Organization.Dtos;
using Volo.Abp.ObjectMapping;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The employees window (jobs 14-16): the list, the payroll fields and the fingerprints. The enrollment's posts
/// are sent as CompleteEnrollmentAsync sends them: it closes an EnrollmentWindow (WPF), so it cannot run here.
/// </summary>
[Collection(ServerCollection.Name)]
public class EmployeeTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612;

    /// <summary>Job 14: the list opens on the location's first department, whose 7shifts users are stored on Obteza, listed and filtered.</summary>
    [Fact]
    public async Task TheListShowsTheFirstDepartmentsEmployeesStoredOnObteza()
    {
        using var services = server.CreateServices();
        var list = new EmployeeList(services);

        await list.InitAsync();

        Assert.Equal(FrontOfHouse, list.DepartmentId);
        Assert.Equal([(291719L, "Ana", "Lopez", "E001"), (291720L, "Ben", "Carter", "E002"), (291723L, "Eli", "Moreno", "E005")],
            list.Data.Select(x => (x.Id, x.FirstName, x.LastName, x.EmployeeId)).OrderBy(x => x.Id));
        var stored = Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company, "ben.carter@example.com"));
        Assert.Equal((291720L, "1002"), (stored.Id, stored.PunchId));
        list.FilterText = "Cart";
        Assert.Equal([291720L], list.Data.Where(list.Filter).Select(x => x.Id));
    }

    /// <summary>Job 15: a payroll field set on an employee is posted with upload-extend and found on Obteza.</summary>
    [Fact]
    public async Task APayrollFieldSetOnAnEmployeeIsStoredOnObteza()
    {
        using var services = server.CreateServices();
        var dana = new EmployeeViewModel(services, await ListedAsync(services, 291722));
        var (workPrice, tipPoint) = (dana.WorkPrice + 1.25m, dana.TipPoint + 0.5m);

        dana.WorkPrice = workPrice;
        dana.TipPoint = tipPoint;

        var stored = Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company), x => x.Id == 291722);
        Assert.Equal((workPrice, tipPoint), (stored.WorkPrice, stored.TipPoint));
    }

    /// <summary>Job 15: a birth date and a hire date set on an employee read back, and are stored as those dates with the next post.</summary>
    [Fact]
    public async Task BirthAndHireDatesSetOnAnEmployeeAreStoredAsDates()
    {
        using var services = server.CreateServices();
        var eli = new EmployeeViewModel(services, await ListedAsync(services, 291723));
        var (birth, hire) = (new DateTime(1990, 5, 17), new DateTime(2019, 3, 4));

        eli.BirthDate = birth;
        eli.HireDate = hire;
        eli.Title = eli.Title + "+"; // a field that posts the record

        Assert.Equal((birth, hire), (eli.BirthDate, eli.HireDate));
        var stored = new EmployeeViewModel(services, Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company), x => x.Id == 291723));
        Assert.Equal((birth, hire), (stored.BirthDate, stored.HireDate));
    }

    /// <summary>Job 16: each enrolled finger is posted to Obteza as Base64 of its template's XML, and found again.</summary>
    [Fact]
    public async Task EnrolledFingersArePostedToObtezaAndFoundAgain()
    {
        using var services = server.CreateServices();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();
        var ben = await ListedAsync(services, 291720);
        var fmds = new Dictionary<int, Fmd>
        {
            [1] = Fmd.DeserializeXml($"<Fmd>{Convert.ToBase64String(Guid.NewGuid().ToByteArray())}</Fmd>"),
            [6] = Fmd.DeserializeXml($"<Fmd>{Convert.ToBase64String(Guid.NewGuid().ToByteArray())}</Fmd>"),
        };

        // CompleteEnrollmentAsync's posts (its state machine names EnrollmentWindow.Close, so it cannot run here).
        foreach (var (finger, fmd) in fmds)
            await obteza.CreateEmployeeFingerPrintAsync(new EmployeeFingerPrintExtendDto
            {
                CompanyId = ben.CompanyId, EmployeeId = ben.Id, FingerPosition = finger,
                FingerPrint = Convert.ToBase64String(Encoding.UTF8.GetBytes(Fmd.SerializeXml(fmd)))
            });

        var found = await obteza.FindFingerPrintByAsync(Company, ben.Id);
        foreach (var (finger, fmd) in fmds)
        {
            var text = Assert.Single(found, x => x.FingerPosition == finger).FingerPrint;
            Assert.Equal(fmd.Bytes, Fmd.DeserializeXml(Encoding.UTF8.GetString(Convert.FromBase64String(text))).Bytes);
        }
    }

    /// <summary>An employee unknown to Obteza is not found, and 7shifts answers 404 for an unknown user.</summary>
    [Fact]
    public async Task AnUnknownEmployeeIsNotFoundOnObtezaOr7shifts()
    {
        using var services = server.CreateServices();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();

        Assert.Empty(await obteza.FindEmployeeByAsync(Company, "no-such-employee"));
        Assert.Equal(0, (await obteza.FindSickHoursYearBalanceByEmployeeYear(Company, Location, 999999, 2026)).EmployeeId);
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => services.GetRequiredService<Service7ShiftApp>().GetUserListAssignments(Company, 999999));
        Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
    }

    /// <summary>
    /// The employees window's view model for location 5538, its filter kept instead of handed to
    /// CollectionViewSource (WPF), its InitCommand run without the progress dialog.
    /// </summary>
    private sealed class EmployeeList(IServiceProvider services) : EmployeeListViewModel(services, Company, Location)
    {
        public Func<EmployeeViewModel, bool> Filter { get; private set; }

        protected override void SetFilter(Func<EmployeeViewModel, bool> doFilter) => Filter = doFilter;

        public async Task InitAsync()
        {
            await LocationRefreshAndUploadCommand.ExecutionTask!;
            await DepartmentsRefreshCommand.ExecutionTask!;
            await DoInitAsync(new Progress<string>(), default);
        }
    }

    /// <summary>An employee's record as the list holds it: the 7shifts user, mapped and uploaded to Obteza.</summary>
    private static async Task<EmployeeExtendDto> ListedAsync(ServiceProvider services, long userId)
    {
        var users = await services.GetRequiredService<Service7ShiftApp>().GetUsersAsync(Company, Location);
        var employee = services.GetRequiredService<IObjectMapper>().Map<RespUserDto, EmployeeExtendDto>(users.Data.Single(x => x.Id == userId));
        return await services.GetRequiredService<ServiceObtezaApp>().UploadEmployeeAsync(employee);
    }
}
