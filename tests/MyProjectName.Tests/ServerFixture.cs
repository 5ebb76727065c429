using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Localization;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.Desktop;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Newtonsoft.Json;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using Volo.Abp.ObjectMapping;
using Volo.Abp.AutoMapper;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.VirtualFileSystem;
using Xunit;

namespace DraveLia.MyProjectName.Tests;

/// <summary>
/// Starts the server stand-in (stubs/ServerStub, copied beside the tests) on a free loopback port,
/// with its own seed data, and builds the program's services against it.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    private readonly Process _server;

    /// <summary>The stand-in's seed data, copied beside the tests.</summary>
    public static readonly string DataFile = Path.Combine(AppContext.BaseDirectory, "data.json");

    public ServerFixture() : this(DataFile) { }

    /// <summary>A stand-in with the seed data of dataFile.</summary>
    internal ServerFixture(string dataFile)
    {
        // The tests' local time is the zone of the stand-in's location, whatever the machine's.
        Environment.SetEnvironmentVariable("TZ", (string)JsonNode.Parse(File.ReadAllText(dataFile))["locations"][0]["timezone"]);
        TimeZoneInfo.ClearCachedData();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "ServerStub.dll")}\" --urls {Url} --DataFile \"{dataFile}\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false
        })!;
        string line;
        while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("Now listening")) { }
        Assert.NotNull(line);
        _ = _server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
    }

    public string Url { get; }

    /// <summary>
    /// The services as MyProjectNameModule registers them: the settings files merged over the
    /// host configuration and bound by section, pointed at the stand-in; the object mapper from the
    /// module's profile; the localized texts.
    /// </summary>
    public ServiceProvider CreateServices()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        var context = new ServiceConfigurationContext(services);
        new MyProjectNameModule().ConfigureOptionsFiles(context);
        var configuration = services.GetConfiguration();
        services.AddOptions();
        services.AddSingleton(configuration);
        services.Configure<Option7Shifts>(options => configuration.Bind("Option7Shifts", options));
        services.Configure<OptionObteza>(options => configuration.Bind("OptionObteza", options));
        services.Configure<FastReportOptions>(options => configuration.Bind("FastReportOptions", options));
        services.PostConfigure<Option7Shifts>(options =>
        {
            options.ApiUrl = options.AppUrl = Url;
            options.WebServiceOptions.Url = Url + "/oauth2/token";
        });
        services.PostConfigure<OptionObteza>(options => options.Url = Url);
        services.AddAutoMapperObjectMapper<MyProjectNameModule>();
        services.Configure<AbpAutoMapperOptions>(options => options.AddMaps<MyProjectNameModule>(validate: false));
        services.Configure<AbpVirtualFileSystemOptions>(options => options.FileSets.AddEmbedded<MyProjectNameModule>());
        services.Configure<AbpLocalizationOptions>(options =>
            options.Resources.Add<MyProjectNameResource>("en").AddVirtualJson("/Localization/MyProjectName"));
        new AbpLocalizationModule().ConfigureServices(context);
        services.AddSingleton<Service7ShiftApp>();
        services.AddSingleton<ServiceObtezaApp>();
        services.AddTransient<ViewModelBuilder>();
        services.AddSingleton<DesktopViewModel>();
        services.AddTransient<QueryToolbarViewModel>();
        return services.BuildServiceProvider();
    }

    /// <summary>A closed punch made on the server for a test, in the names the 7shifts API reads; answers its id.</summary>
    public static async Task<long> PunchAsync(Service7ShiftApp sevenShifts, long departmentId, long roleId, long userId, DateTime clockedIn, DateTime clockedOut, params object[] breaks)
    {
        var body = JsonConvert.SerializeObject(new
        {
            location_id = 5538, department_id = departmentId, role_id = roleId, user_id = userId,
            clocked_in = Utc(clockedIn), clocked_out = Utc(clockedOut), breaks
        });
        return JsonConvert.DeserializeObject<RespCreateTimePunchesDto>(await sevenShifts.CreateTimePunch(1233, body)).Data.Id;
    }

    /// <summary>The company's employees as the lists hold them: 7shifts users, mapped and uploaded to Obteza.</summary>
    public static async Task<List<EmployeeExtendDto>> EmployeesAsync(IServiceProvider services)
    {
        var mapper = services.GetRequiredService<IObjectMapper>();
        var obteza = services.GetRequiredService<ServiceObtezaApp>();
        var employees = new List<EmployeeExtendDto>();
        foreach (var user in (await services.GetRequiredService<Service7ShiftApp>().GetUsersAsync(1233)).Data)
            employees.Add(await obteza.UploadEmployeeAsync(mapper.Map<RespUserDto, EmployeeExtendDto>(user)));
        return employees;
    }

    /// <summary>Waits, a minute at most, for work the program starts without awaiting it (list loads, query handlers, posts).</summary>
    public static async Task<bool> UntilAsync(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 600; i++, await Task.Delay(100))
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

    public static Task<bool> UntilAsync(Func<bool> condition) => UntilAsync(() => Task.FromResult(condition()));

    public static string Utc(DateTime local) => $"{local.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.fffZ}";

    public void Dispose()
    {
        _server.Kill(entireProcessTree: true);
        _server.Dispose();
    }
}

[CollectionDefinition(Name)]
public class ServerCollection : ICollectionFixture<ServerFixture>
{
    public const string Name = "server";
}
