/*
 * Starts the ABP module and sets the UI culture from the 7shifts options. It then shows either the
 * fingerprint identification window or the main window. On exit it shuts the ABP application down
 * and flushes the log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.Uare;
using Serilog;
using Volo.Abp;

namespace DraveLia.MyProjectName;

/// <summary>
/// The start: the ABP application of MyProjectNameModule, the log, the culture, and the main window
/// or, where Option7Shifts.IsRunIdentified is set, the fingerprint kiosk.
/// </summary>
public partial class App : Application
{
    private IAbpApplicationWithInternalServiceProvider _abpApplication;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // The log is set up before the ABP start so that a failure there can still be written;
        // Serilog puts the date into the file name, giving one file a day.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File(Path.Combine(AppContext.BaseDirectory, "Logs", "log-.txt"), rollingInterval: RollingInterval.Day)
            .CreateLogger();
        try
        {
            _abpApplication = await AbpApplicationFactory.CreateAsync<MyProjectNameModule>();
            await _abpApplication.InitializeAsync();
            var serviceProvider = _abpApplication.ServiceProvider;
            var option7Shifts = serviceProvider.GetRequiredService<IOptions<Option7Shifts>>().Value;
            // An unknown culture name throws here and lands in the catch, which logs it, shows the
            // message and ends with exit code 1.
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(option7Shifts.Culture);

            MainWindow = option7Shifts.IsRunIdentified
                ? serviceProvider.GetRequiredService<IdentificationWindow>()
                : serviceProvider.GetRequiredService<DraveLia.MyProjectName.MainWindow>();
            MainWindow.Show();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "The program could not start.");
            MessageBox.Show(ex.Message);
            Shutdown(1);
        }
    }

    protected override async void OnExit(ExitEventArgs e)
    {
        // Stays null when AbpApplicationFactory.CreateAsync threw during startup.
        if (_abpApplication != null)
        {
            await _abpApplication.ShutdownAsync();
        }
        await Log.CloseAndFlushAsync();
        base.OnExit(e);
    }
}
