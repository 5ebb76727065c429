using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// Job 4: a break begun at the kiosk is the punch's open break, the one the next scan ends.
/// </summary>
[Collection(ServerCollection.Name)]
public class KioskRuleTests(ServerFixture server)
{
    [Fact]
    public async Task ABreakBegunIsTheOpenBreak()
    {
        using var services = server.CreateServices();
        var app = services.GetRequiredService<Service7ShiftApp>();
        var clockedIn = new DateTime(2016, 3, 2, 10, 0, 0);
        var punch = JsonConvert.DeserializeObject<RespCreateTimePunchesDto>(
            await app.ClockedInAsync(1233, 5538, 2613, 40564, 291722, clockedIn)).Data;
        try
        {
            var breakIn = clockedIn.AddHours(2).ToUniversalTime();
            var result = await app.CreateTimePunchBreaksInAsync(1233, punch.Id, breakIn);

            var open = Assert.Single(result.Data.Breaks, x => x.Out is null);
            Assert.Equal(breakIn, DateTimeOffset.Parse(open.In).UtcDateTime);
        }
        finally
        {
            await app.DeleteTimePunch(1233, punch.Id);
        }
    }
}
