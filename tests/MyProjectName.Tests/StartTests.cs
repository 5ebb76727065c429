/*
 * Two xUnit tests share the ServerCollection fixture, and each builds its own service provider
 * with CreateServices and disposes it at the end. The first checks bound option values, then calls
 * the 7shifts service with the bound company id; the second looks up one kiosk text.
 */
using DraveLia.MyProjectName.Localization;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// The module's settings files are merged and bound, the texts resolve, and the services
/// reach the servers.
/// </summary>
[Collection(ServerCollection.Name)]
public class StartTests(ServerFixture server)
{
    [Fact]
    public async Task TheSettingsFilesBindAndTheServicesReachTheServer()
    {
        using var services = server.CreateServices();

        var option7Shifts = services.GetRequiredService<IOptions<Option7Shifts>>().Value;
        Assert.Equal(1233, option7Shifts.CompanyId);
        Assert.Equal("stub-7shifts-client", option7Shifts.WebServiceOptions.AppId);
        Assert.Equal("admin", services.GetRequiredService<IOptions<OptionObteza>>().Value.UserName);
        Assert.Equal("POS-80C", services.GetRequiredService<IOptions<FastReportOptions>>().Value.ReportTemplets["ClockedNote"].PrintName);

        // The bound company id drives the request, so the settings must match the server's data:
        // the configured LocationId must be among the returned locations.
        var locations = await services.GetRequiredService<Service7ShiftApp>().GetLocationsAsync(option7Shifts.CompanyId);
        Assert.Contains(locations.Data, x => x.Id == option7Shifts.LocationId);
    }

    [Fact]
    public void TheKiosksTextsResolve()
    {
        using var services = server.CreateServices();
        var localizer = services.GetRequiredService<IStringLocalizer<MyProjectNameResource>>();

        var text = localizer["IdentificationViewModel:OnFinishIdentification:FingerprintMatchFailed"];

        // A missing key returns the key itself as Value, so this check reports that failure more
        // plainly.
        Assert.False(text.ResourceNotFound);
        Assert.Equal("The fingerprint matches no employee.", text.Value);
    }
}
