/*
 * Drives the main window by holding the date and shift the board shows and reloading the
 * DesktopViewModel whenever either changes. It also opens the report, employee, schedule and punch
 * windows. Most windows get a new view model built from the service provider and the company and
 * location ids of the 7shifts options. Windows are shown modelessly and owned by the application's
 * main window.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Models.Desktop;
using DraveLia.MyProjectName.Models.PayrollWorksheetReport;
using DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport;
using DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;
using DraveLia.MyProjectName.Models.SickHours;
using DraveLia.MyProjectName.Models.TimeCardReport;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.Views;
using Volo.Abp.DependencyInjection;

namespace DraveLia.MyProjectName.Models;

/// <summary>
/// The main window's model: the day's board of DesktopViewModel for the chosen date and shift, and
/// the menu that opens every other window.
/// </summary>
public partial class MainViewModel : ObservableObject, ISingletonDependency
{
    private readonly IServiceProvider _serviceProvider;
    private readonly Option7Shifts _settings7Shifts;
    /// <summary>
    /// Keeps the progress view from the first load, because date and shift changes run InitCommand
    /// with a null parameter.
    /// </summary>
    private object _lastProgressView;

    [ObservableProperty] private DateTime serverDate = DateTime.Today;
    [ObservableProperty] private WorkShifts serviceHours = WorkShifts.LunchShift;

    public MainViewModel(IServiceProvider serviceProvider, DesktopViewModel desktop)
    {
        _serviceProvider = serviceProvider;
        _settings7Shifts = serviceProvider.GetRequiredService<IOptions<Option7Shifts>>().Value;
        Desktop = desktop;
        // The board takes the ids once, here; CompanyId and LocationId below read the same options
        // value on each use.
        Desktop.CompanyId = CompanyId;
        Desktop.LocationId = LocationId;
    }

    public DesktopViewModel Desktop { get; }

    public WorkShifts[] AvailableServiceHours { get; } = [WorkShifts.LunchShift, WorkShifts.DinnerShift];

    private long CompanyId => _settings7Shifts.CompanyId;

    private long LocationId => _settings7Shifts.LocationId;

    /// <summary>
    /// Loads the board of the date and shift; the progress view is kept for the reloads that a
    /// change of date or shift starts.
    /// </summary>
    [RelayCommand]
    private async Task InitAsync(object parameter)
    {
        // A null parameter keeps the earlier view and a non-null one replaces it, so until a view
        // is passed RefurbishAsync receives null.
        _lastProgressView = parameter ?? _lastProgressView;
        await Desktop.RefurbishAsync(_lastProgressView, ServerDate, ServiceHours);
    }

    /// <summary>
    /// The generated setter calls this only when the value differs, so setting the same date again
    /// does not reload.
    /// </summary>
    partial void OnServerDateChanged(DateTime value) => InitCommand.Execute(null);

    partial void OnServiceHoursChanged(WorkShifts value) => InitCommand.Execute(null);

    private static void Show(Window window, object dataContext)
    {
        window.DataContext = dataContext;
        // An owned window stays above its owner and is closed together with it.
        window.Owner = Application.Current.MainWindow;
        window.Show();
    }

    /// <summary>
    /// Views without their own window type get a plain 1100 by 760 window around them.
    /// </summary>
    private static void Show(string title, FrameworkElement view, object dataContext) =>
        Show(new Window { Title = title, Width = 1100, Height = 760, Content = view }, dataContext);

    [RelayCommand]
    private void OpenEmployees() => Show(new EmployeesWindow(), new EmployeeListViewModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenTimeCardReport() => Show(new TimeCardReportWindow(), new TimeCardSheetReportModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenPayrollWorksheet() => Show(new PayrollWorksheetReportWindow(), new PayrollWorksheetReportModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenWeekServiceChargeAndTips() => Show(new WeekServiceChargeAndTipsWindow(), new ServiceChargeAndTipsReportViewModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenWeekServiceChargeAndTipsSheet() => Show(new WeekServiceChargeAndTipsSheetWindow(), new ServiceChargeAndTipsSheetReportModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenSickHours() => Show(new SickHoursReportWindow(), new SickHoursReportViewModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenSickHoursYearBalance() => Show(new SickHoursYearBalanceWindow(), new SickHoursYearBalanceViewModel(_serviceProvider, CompanyId, LocationId));

    [RelayCommand]
    private void OpenHoursAndWages() => Show("Hours and wages", new HoursAndWagesReportView(),
        new HoursAndWagesReportViewModel(_serviceProvider.GetRequiredService<Service7ShiftApp>(), CompanyId, LocationId));

    [RelayCommand]
    private void OpenTipsManager() => Show("Tips manager", new TipsManagerView(),
        new TipsManagerViewModel(_serviceProvider.GetRequiredService<Service7ShiftApp>(), CompanyId, LocationId,
            _serviceProvider.GetRequiredService<IOptions<Option7Shifts>>(), _serviceProvider.GetRequiredService<IOptions<FastReportOptions>>()));

    /// <summary>
    /// Schedules shares the board's view model instead of a new one, so both show the same state.
    /// </summary>
    [RelayCommand]
    private void OpenSchedules() => Show("Schedules", new SchedulesView(), Desktop);

    /// <summary>
    /// The day's service charge and tips of the window's date and shift, in the main dialog host.
    /// </summary>
    [RelayCommand]
    private async Task UploadDailyServiceChargeAndTipsAsync() =>
        await DialogHost.Show(new UploadDailyServiceChargeAndTipsView
        {
            DataContext = new UploadDailyServiceChargeAndTipsViewModel(_serviceProvider, ServerDate, ServiceHours)
        }, "MyDialogHost");

    [RelayCommand]
    private void OpenTimePunches()
    {
        var viewModel = _serviceProvider.GetRequiredService<TimePunchesViewModel>();
        // ToList takes a snapshot of the board's users, so a later reload of the board does not
        // change this list.
        viewModel.Users = Desktop.Users.Select(x => x.EmployeeExtendDto).ToList();
        viewModel.ShowDialog();
    }

    [RelayCommand]
    private void OpenEmployeeTimeCart()
    {
        var viewModel = _serviceProvider.GetRequiredService<EmployeeTimeCartViewModel>();
        viewModel.Users = Desktop.Users.Select(x => x.EmployeeExtendDto).ToList();
        viewModel.ShowDialog();
    }

    /// <summary>
    /// The punches of the employee whose card the command comes from.
    /// </summary>
    [RelayCommand]
    private void EditTimePunches(object parameter)
    {
        // Parameters that are not an employee card are ignored.
        if (parameter is DesktopEmployeeViewModel employee)
        {
            _serviceProvider.GetRequiredService<EditTimePunchesViewModel>().ShowDialog(employee.User.Id);
        }
    }
}
