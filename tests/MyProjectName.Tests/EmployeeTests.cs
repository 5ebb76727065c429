using DraveLia.MyProjectName.Models;
using DraveLia.MyProjectName.ObtezaService;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The employees window: the list and the payroll fields. The enrollment of fingerprints
/// is left to reading: CompleteEnrollmentAsync closes an EnrollmentWindow (WPF), so it cannot run here.
/// </summary>
[Collection(ServerCollection.Name)]
public class EmployeeTests(ServerFixture server)
{
    private const long Company = 1233, Location = 5538, FrontOfHouse = 2612;

    /// <summary>The list opens on the location's first department, whose 7shifts users are stored on Obteza, listed and filtered.</summary>
    [Fact]
    public async Task TheListShowsTheFirstDepartmentsEmployeesStoredOnObteza()
    {
        using var services = server.CreateServices();
        var list = new EmployeeList(services);

        await list.InitAsync();

        Assert.Equal(FrontOfHouse, list.DepartmentId);
        Assert.Equal([(291719L, "Ana", "Lopez", "E001"), (291720L, "Ben", "Carter", "E002"), (291723L, "Eli", "Moreno", "E005")],
            list.Data.Select(x => (x.Id, x.FirstName, x.LastName, x.EmployeeId)).OrderBy(x => x.Id));
        var stored = Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company), x => x.Id == 291720);
        Assert.Equal((291720L, "1002"), (stored.Id, stored.PunchId));
        list.FilterText = "Cart";
        Assert.Equal([291720L], list.Data.Where(list.Filter).Select(x => x.Id));
    }

    /// <summary>A payroll field set on an employee is posted with upload-extend and found on Obteza.</summary>
    [Fact]
    public async Task APayrollFieldSetOnAnEmployeeIsStoredOnObteza()
    {
        using var services = server.CreateServices();
        var dana = new EmployeeViewModel(services, (await ServerFixture.EmployeesAsync(services)).Single(x => x.Id == 291722));
        var (workPrice, tipPoint) = (dana.WorkPrice + 1.25m, dana.TipPoint + 0.5m);

        dana.WorkPrice = workPrice;
        dana.TipPoint = tipPoint;

        var stored = Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company), x => x.Id == 291722);
        Assert.Equal((workPrice, tipPoint), (stored.WorkPrice, stored.TipPoint));
    }

    /// <summary>A birth date and a hire date set on an employee read back, and are stored as those dates with the next post.</summary>
    [Fact]
    public async Task BirthAndHireDatesSetOnAnEmployeeAreStoredAsDates()
    {
        using var services = server.CreateServices();
        var eli = new EmployeeViewModel(services, (await ServerFixture.EmployeesAsync(services)).Single(x => x.Id == 291723));
        var (birth, hire) = (new DateTime(1990, 5, 17), new DateTime(2019, 3, 4));

        eli.BirthDate = birth;
        eli.HireDate = hire;
        eli.Title = eli.Title + "+"; // a field that posts the record

        Assert.Equal((birth, hire), (eli.BirthDate, eli.HireDate));
        var stored = new EmployeeViewModel(services, Assert.Single(await services.GetRequiredService<ServiceObtezaApp>().FindEmployeeByAsync(Company), x => x.Id == 291723));
        Assert.Equal((birth, hire), (stored.BirthDate, stored.HireDate));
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
}
