/*
 * Base view model for report screens whose rows are of type T. It drives a cascading company,
 * location, department and employee selection, fills a Data collection through a progress dialog,
 * filters it, picks a pay period and prints it with FastReport. Choosing a location reloads its
 * departments from the 7Shifts service. Choosing a department loads its users, uploads each one to
 * the Obteza service and lists what the upload returns. Refresh and init hand the loading to the
 * virtual DoRefreshAsync and DoInitAsync and run them in a progress dialog on this view model's
 * own dialog host. Printer, page and template settings come from FastReportOptions, looked up
 * first by the name of T.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Obteza.TimeShifts.Organization;
using FastReport;
using FastReport.Data;
using FastReport.Export.Image;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using Extensions.Print.FastReportExtensions;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Progress;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Printing;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Volo.Abp;
using Volo.Abp.AutoMapper;
using Volo.Abp.ObjectMapping;

namespace DraveLia.MyProjectName.Models;

public partial class EmployeeBaseViewModel<T> : ObservableObject where T : class
{
    #region Constants

    #endregion

    #region Services
    /// <summary>
    /// Resolved once in the constructor. Configuration, the object mapper and the Obteza app come
    /// from GetService and may be null. The other services are required, so construction throws
    /// when one is missing.
    /// </summary>
    protected readonly IServiceProvider _serviceProvider;
    protected readonly IConfiguration _configuration;
    protected readonly IObjectMapper _objectMapper;
    protected readonly Option7Shifts _myProjectNameSettings7Shifts;
    protected readonly FastReportOptions _fastReportOptions;
    protected readonly Service7ShiftApp _sevenShiftApp;
    /// <summary>
    /// May be null; employee loading then ends with an empty list.
    /// </summary>
    protected readonly ServiceObtezaApp _obtezaApp;
    private readonly Core.ViewModelBuilder _viewModelBuilder;
    #endregion

    #region Private Fields
    /// <summary>
    /// Written only as a side effect of reading PayPeriod, through the private setters of
    /// FirstDateOfWeek and LastDateOfWeek.
    /// </summary>
    private DateTime firstDateOfWeek;
    private DateTime lastDateOfWeek;
    #endregion
    #region Observable Properties
    [ObservableProperty]
    private string dialogIdentifier;

    [ObservableProperty]
    private ObservableCollection<LocationExtendDto> locations;

    [ObservableProperty]
    private ObservableCollection<DepartmentExtendDto> departments;

    [ObservableProperty]
    private ObservableCollection<EmployeeViewModel> employees;

    [ObservableProperty]
    private long companyId;

    /// <summary>
    /// Backing fields for LocationId and DepartmentId, written by hand-coded setters so that a
    /// change can clear or reload the lists below them.
    /// </summary>
    private long? locationId;

    private long? departmentId;

    [ObservableProperty]
    private long? employeeId;

    /// <summary>
    /// Lets only one EmployeesRefreshAndUploadAsync run at a time, so two quick department changes
    /// cannot interleave their additions to Employees.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    #endregion

    #region Properties
    public long? LocationId
    {
        get => locationId;

        set
        {
            try
            {
                // Clearing the location cascades: DepartmentId = null also clears EmployeeId and
                // Employees, and then the department list is emptied.
                if (!value.HasValue)
                {
                    locationId = null;
                    DepartmentId = null;
                    Departments.Clear();
                    return;
                }

                // SetProperty returns false when the value is unchanged, so reselecting the same
                // location does not reload departments.
                if (!SetProperty(ref locationId, value))
                {
                    return;
                }

                // The command's task is not awaited, so the setter returns at once, and errors
                // raised while loading stay with the command instead of reaching the catch below.
                DepartmentsRefreshCommand.ExecuteAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }

    public long? DepartmentId
    {
        get => departmentId;
        set
        {
            try
            {
                // A null department clears the employee selection and list without querying the
                // service.
                if (!value.HasValue)
                {
                    SetProperty(ref departmentId, null);
                    EmployeeId = null;
                    Employees.Clear();
                    return;
                }

                if (!SetProperty(ref departmentId, value)) return;

                // Loads and uploads the department's users, again without awaiting the command.
                EmployeesRefreshAndUploadCommand.ExecuteAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }

    #endregion

    #region Commands
    [RelayCommand(IncludeCancelCommand = true)]
    protected virtual async Task LocationRefreshAndUploadAsync(CancellationToken cancellationToken = default)
    {
        // The list is refilled in place, so bindings to Locations keep the same collection
        // instance.
        var response = await _viewModelBuilder.GetAndUpdateLocationsAsync(CompanyId, cancellationToken);

        Locations.Clear();
        foreach (var item in response)
        {
            Locations.Add(item);
        }
    }

    [RelayCommand(IncludeCancelCommand = true)]
    protected virtual async Task DepartmentsRefreshAsync(CancellationToken cancellationToken = default)
    {
        // Resetting DepartmentId first also clears the employee list, so no employees of the
        // previous location remain while the new departments load.
        DepartmentId = null;
        Departments.Clear();
        // A null LocationId is sent as 0; a null response leaves the department list empty.
        RespDepartmentListDto? response = await _sevenShiftApp.GetDepartmentsAsync(CompanyId, LocationId ?? 0, cancellationToken);
        if (response != null)
        {

            foreach (RespDepartmentDto item in response.Data)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // With no object mapper registered the mapped value is null and the item is
                // skipped.
                DepartmentExtendDto? department = _objectMapper?.Map<RespDepartmentDto, DepartmentExtendDto>(item);
                if (department != null)
                {
                    Departments.Add(department);
                }
            }
        }
    }

    [RelayCommand(IncludeCancelCommand = true)]
    protected virtual async Task EmployeesRefreshAndUploadAsync(CancellationToken cancellationToken = default)
    {
        // Cancellation during the wait throws before the try block, so the finally block never
        // releases a semaphore that was not acquired.
        await _semaphore.WaitAsync(cancellationToken);
        Employees.Clear();

        try
        {
            // The list stays empty and the finally block still releases the semaphore.
            if (_obtezaApp == null)
            {
                return;
            }

            RespUserListDto response;
            // The scope narrows with the selection: no location lists the whole company, a
            // location without a department lists that location, and both list one department. A
            // null response becomes a BusinessException, which the catch below shows.
            if (!LocationId.HasValue)
            {
                response = await _sevenShiftApp.GetUsersAsync(CompanyId, cancellationToken)
                    ?? throw new BusinessException(message: "访问7Shifts公司所有职员的信息时发生错误，请稍后重试。");
            }
            else if (!DepartmentId.HasValue)
            {
                response = await _sevenShiftApp.GetUsersAsync(CompanyId, LocationId.Value, cancellationToken)
                    ?? throw new BusinessException(message: "访问7Shifts指定位置的所有职员信息时发生错误，请稍后重试。。");
            }
            else
            {
                response = await _sevenShiftApp.GetUsersAsync(CompanyId, LocationId.Value, DepartmentId.Value, cancellationToken)
                    ?? throw new BusinessException(message: "访问7Shifts部门的职员信息时发生错误，请稍后重试。。");
            }

            foreach (RespUserDto item in response.Data)
            {
                // 确保正确地检查取消状态
                cancellationToken.ThrowIfCancellationRequested();
                EmployeeExtendDto? employee = _objectMapper?.Map<RespUserDto, EmployeeExtendDto>(item);
                if (employee != null)
                {
                    // Users are uploaded one after another. Only the record returned by the upload
                    // is listed, not the mapped 7Shifts record, and a null result skips that user.
                    EmployeeExtendDto? employeeUpload = await _obtezaApp.UploadEmployeeAsync(employee, cancellationToken);

                    if (employeeUpload != null)
                    {
                        var employeeViewModel = new EmployeeViewModel(_serviceProvider, employeeUpload);
                        Employees.Add(employeeViewModel);
                    }
                }
            }
        }
        catch (OperationCanceledException oce)
        {
            // A cancelled or failed load leaves an empty list rather than a partial one.
            // Cancellation is only logged; other errors are also shown to the user.
            Employees.Clear();
            Log.Warning(oce.Message);
        }
        catch (Exception ex)
        {
            Employees.Clear();
            ShowError(ex);
        }
        finally
        {
            _semaphore.Release();
        }
    }
    #endregion

    #region Constructors
    public EmployeeBaseViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _configuration = serviceProvider.GetService<IConfiguration>();
        _objectMapper = serviceProvider.GetService<IObjectMapper>();
        _myProjectNameSettings7Shifts = serviceProvider.GetRequiredService<IOptions<Option7Shifts>>().Value;
        _fastReportOptions = serviceProvider.GetRequiredService<IOptions<FastReportOptions>>().Value;
        _sevenShiftApp = serviceProvider.GetRequiredService<Service7ShiftApp>();
        _obtezaApp = serviceProvider.GetService<ServiceObtezaApp>();
        _viewModelBuilder = serviceProvider.GetRequiredService<Core.ViewModelBuilder>();

        // Each report shows its dialogs (progress, week picker) on a host of its own.
        DialogIdentifier = GetType().Name + "_DialogHost";
        // These exist before any setter or command runs, since LocationId, DepartmentId and the
        // loaders call Clear on them without null checks.
        Locations = [];
        Departments = [];
        Employees = [];
        _data = [];
        filterText = string.Empty;

        // The template is looked up by the name of the rows' type, and saved under the report's
        // own name when it does not exist yet.
        ReportTemplet = new FastReportTempletOptions { Source = typeof(T).Name, TempletFileName = $"{GetType().Name}.frx" };
        // Must follow the ReportTemplet assignment, because it reads ReportTemplet.Source. Being a
        // virtual call from the constructor, an override runs before the derived constructor's
        // body.
        LoadReportPrintTempletSettings();

        // Opens on today's pay period; its year is the year the period's last day falls in.
        DateSelector = new DateSelectorModel();
        AvailableYears = DateSelector.AvailableYears;
        // Period numbers 1 to 26, matched against DoubleWeekId in PayPeriod.
        AvailableWeeks = new ObservableCollection<int>(Enumerable.Range(1, 26));
        var reportWeeks = DateTime.Today.ReportWeekOfDate();
        Year = DateTime.Today.PayYear();
        // Setting Year and Week raises PayPeriod's change notification, and reading PayPeriod
        // recomputes the first and last dates.
        Week = DateTimeExtensions.ReportWeek(reportWeeks, DateTime.Today);
    }
    #endregion

    /// <summary>
    /// Hook for derived classes, called only when Data is replaced by another collection, not when
    /// items are added or removed.
    /// </summary>
    protected virtual void OnDataChanged(ObservableCollection<T> value)
    {
    }

    #region Properties
    public ObservableCollection<T> Data
    {
        get => _data;
        set
        {
            if (SetProperty(ref _data, value))
            {
                OnDataChanged(value);
            }
        }
    }



    #endregion



    #region Properties & Fileds

    /// <summary>
    /// Writing _data directly bypasses both the change notification and OnDataChanged.
    /// </summary>
    protected ObservableCollection<T> _data;
    /// <summary>
    /// Last non-null parameter given to RefreshAsync, reused when the week changes so the refresh
    /// runs in the same progress view.
    /// </summary>
    protected object lastParameter;
    [ObservableProperty] private FastReportTempletOptions reportTemplet;

    [ObservableProperty]
    private ICollectionView dataView;

    [ObservableProperty]
    private string filterText;

    /// <summary>
    /// Cancelled and replaced on each FilterText change to debounce the view refresh.
    /// </summary>
    private CancellationTokenSource _debounceTokenSource;
    #endregion

    #region Commands

    #region RefreshCommand

    /// <summary>
    /// Empty here; RefreshAsync runs whatever a derived class puts in its place, after Data has
    /// been cleared.
    /// </summary>
    protected virtual async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
    }

    [RelayCommand(IncludeCancelCommand = true)]
    protected virtual async Task RefreshAsync(
        object parameter,
        CancellationToken token = default)
    {
        try
        {
            // Data is cleared even when no progress view is available, and in that case nothing is
            // reloaded.
            Data.Clear();
            // Example: a call with a progress view stores it, and a later call with null runs in
            // that same view.
            lastParameter = parameter ?? lastParameter;
            if (lastParameter is SingleTaskProgressView view)
            {
                SingleTaskProgressViewModel<SingleTaskProgressView, string> progressViewModel =
                    _serviceProvider.GetRequiredService<SingleTaskProgressViewModel<SingleTaskProgressView, string>>();

                progressViewModel.View = view;
                progressViewModel.DialogIdentifier = DialogIdentifier;
                progressViewModel.ExecuteTask = DoRefreshAsync;
                // The progress view model shows the view on this view model's dialog host and runs
                // DoRefreshAsync in it.
                await progressViewModel.ExecueCommand.ExecuteAsync(token);
            }
        }
        catch (Exception ex)
        {
            Data.Clear();
            ShowError(ex);
        }
    }

    #endregion

    #region Callback functions
    partial void OnFilterTextChanged(string value)
    {
        // Example: three keystrokes within 300 ms cancel the first two delays, so the view
        // refreshes once, 300 ms after the last key.
        _debounceTokenSource?.Cancel();
        _debounceTokenSource = new CancellationTokenSource();
        var token = _debounceTokenSource.Token;

        Task.Delay(300, token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                // The continuation may run on a pool thread, so the refresh is sent to the UI
                // thread that owns the view.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Refresh re-applies the predicate set by SetFilter; nothing happens until
                    // SetFilter has created DataView.
                    DataView?.Refresh();
                });
            }
        }, token);
    }
    #endregion


    #endregion


    #region Private & protected functions
    /// <summary>
    /// Logs the exception with its stack trace but shows only its message to the user.
    /// </summary>
    protected void ShowError(Exception ex)
    {
        Log.Error(ex, ex.StackTrace ?? ex.Message);
        MessageBox.Show(ex.Message);
    }

    protected virtual async Task DoInitAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Same flow as RefreshAsync, but runs DoInitAsync and does not store the parameter, so a later
    /// week change reruns refresh, not init.
    /// </summary>
    [RelayCommand]
    protected async Task InitAsync(object parameter, CancellationToken cancellationToken = default)
    {
        try
        {
            Data.Clear();
            SingleTaskProgressView? view = parameter as SingleTaskProgressView;
            if (view != null)
            {
                SingleTaskProgressViewModel<SingleTaskProgressView, string> progressViewModel =
                    _serviceProvider.GetRequiredService<SingleTaskProgressViewModel<SingleTaskProgressView, string>>();

                progressViewModel.View = view;
                progressViewModel.DialogIdentifier = DialogIdentifier;
                progressViewModel.ExecuteTask = DoInitAsync;
                await progressViewModel.ExecueCommand.ExecuteAsync(cancellationToken);

            }
        }
        catch (Exception ex)
        {
            Data.Clear();
            ShowError(ex);
        }
    }
    /// <summary>
    /// Looks up FastReportOptions.ReportTemplets by Source, which is the name of T unless changed.
    /// Null names in the entry keep the current ones, and the page, color, border and stapling
    /// values are copied as they are. The printer falls back to the global PrintName. With no
    /// entry, ReportTemplet stays unchanged.
    /// </summary>
    protected virtual void LoadReportPrintTempletSettings()
    {
        if (_fastReportOptions.ReportTemplets.TryGetValue(ReportTemplet.Source ?? typeof(T).Name, out var value))
        {
            ReportTemplet.Source = value.Source ?? ReportTemplet.Source;
            ReportTemplet.TempletFileName = value.TempletFileName ?? ReportTemplet.TempletFileName;
            ReportTemplet.PageOrientation = value.PageOrientation;
            ReportTemplet.OutputColor = value.OutputColor;
            ReportTemplet.PageMediaSizeName = value.PageMediaSizeName;
            ReportTemplet.PageBorderless = value.PageBorderless;
            ReportTemplet.Stapling = value.Stapling;
            ReportTemplet.PrintName = value.PrintName ?? _fastReportOptions.PrintName;
        }
    }

    protected virtual void OnPrintDefaultSettings(PrintDialog printDialog)
    {

        // Printer choice: the template's printer, else the global one, else Microsoft Print to PDF
        // when the global one is null or empty. Example: template printer null and global printer
        // empty gives Microsoft Print to PDF.
        string? PrintName = ReportTemplet.PrintName ?? ((string.IsNullOrEmpty(_fastReportOptions.PrintName)) ? "Microsoft Print to PDF" : _fastReportOptions.PrintName);

        PrintQueueCollection printQueues = new LocalPrintServer().GetPrintQueues();
        // Names must match exactly. If no local queue matches, the dialog keeps the queue it
        // already had, and the ticket settings below apply to that queue.
        foreach (PrintQueue printQueue in printQueues)
        {
            if (printQueue.Name == PrintName)
            {
                printDialog.PrintQueue = printQueue;
                break;
            }
        }

        //设置打印机属性
        printDialog.PrintTicket.PageOrientation = ReportTemplet.PageOrientation;
        printDialog.PrintTicket.OutputColor = ReportTemplet.OutputColor;
        printDialog.PrintTicket.PageMediaSize = new PageMediaSize(ReportTemplet.PageMediaSizeName);
        printDialog.PrintTicket.Stapling = ReportTemplet.Stapling;
        printDialog.PrintTicket.PageBorderless = ReportTemplet.PageBorderless;

        // 提交打印票据设置
        printDialog.PrintQueue.Commit();
    }

    /// <summary>
    /// Prints the element passed as parameter through the PrintReport extension under the name
    /// ReportPage, with OnPrintDefaultSettings as the printer set-up callback. Any other parameter
    /// is ignored.
    /// </summary>
    [RelayCommand]
    protected virtual Task PrintVisualAsync(object parameter)
    {
        if (parameter is FrameworkElement sender)
        {
            sender.PrintReport<FrameworkElement, FrameworkElement>("ReportPage", OnPrintDefaultSettings);
        }

        return Task.CompletedTask;
    }

    [RelayCommand]
    protected virtual Task PrintAsync(object parameter)
    {
        try
        {
            // 获取预览参数
            if (parameter is PrintKind printKind)
            {
                // do nothing
            }
            else
            {
                // Without a PrintKind parameter, or with no rows, there is nothing to print and
                // the command returns quietly.
                return Task.CompletedTask;
            }

            if (Data.Count <= 0)
            {
                return Task.CompletedTask;
            }

            // Builds the report from Data using the template's source name and file, falling back
            // to T and T.frx, and lets a derived class add data through OnReportRegisterData. The
            // report is then exported as images in the configured format and resolution, printed
            // by kind, and disposed at the end of the block.
            using var report = FastReportExtension.PrintReportImage(
                FastReportExtension.CreateReport(Data, ReportTemplet.Source ?? "T",
                    ReportTemplet.TempletFileName ?? "T.frx", OnReportRegisterData, 5),
                _fastReportOptions.ImageExportFormat, _fastReportOptions.ImageResolution, printKind,
                OnPrintDefaultSettings);
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }

        return Task.CompletedTask;
    }

    [RelayCommand]
    protected Task PrintDesignAsync(object parameter)
    {
        try
        {
            // A string parameter names a template file other than the configured one.
            var reportTemplet = ReportTemplet.TempletFileName;

            if (parameter is string filename)
            {
                reportTemplet = filename;
            }

            // Both the template and the designer must sit under the Report folder beside the
            // application. A missing file is reported to the user instead of starting the process.
            var reportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report");

            var filePath = Path.Combine(reportPath, reportTemplet ?? $"T.frx");
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Report templet file not found.", filePath);
            }

            var designerPath = Path.Combine(reportPath, "Designer", "Designer.exe");
            if (!File.Exists(designerPath))
            {
                throw new FileNotFoundException("Designer file not found.", designerPath);
            }

            // 使用 ProcessStartInfo 加载并运行外部 Exe 文件
            var startInfo = new ProcessStartInfo
            {
                FileName = designerPath,
                Arguments = $"\"{filePath}\"",
                UseShellExecute = true
            };
            // The path is quoted so a path with spaces arrives as one argument. The designer runs
            // on its own, and this command does not wait for it.
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }

        return Task.CompletedTask;
    }
    /// <summary>
    /// Null by default; a derived class can set it to register extra data on the report that
    /// PrintAsync creates.
    /// </summary>
    protected virtual Action<Report>? OnReportRegisterData { get; set; } = null;

    /// <summary>
    /// Stamps the current time as the ReportDate parameter, then registers Data as data source T
    /// and enables it.
    /// </summary>
    private void RegisterReportData(Report report)
    {
        report.SetParameterValue("ReportDate", DateTime.Now);
        report.RegisterData(Data, "T", 5);
        report.GetDataSource("T").Enabled = true;
    }

    /// <summary>
    /// The view belongs to the Data collection present at this call, so SetFilter must run again
    /// after Data is replaced. Items not of type T are hidden.
    /// </summary>
    protected virtual void SetFilter(Func<T, bool> doFilter)
    {
        // 设置过滤器的逻辑
        DataView = CollectionViewSource.GetDefaultView(Data);
        DataView.Filter = value =>
        {
            if (value is T obj)
            {
                return doFilter(obj);
            }

            return false;
        };
    }
    #endregion

    #region Properties & Fileds
    /// <summary>
    /// Updated only when PayPeriod is read, so after Year or Week changes these keep their old
    /// values until something reads PayPeriod.
    /// </summary>
    public DateTime FirstDateOfWeek
    {
        get => firstDateOfWeek;
        private set => SetProperty(ref firstDateOfWeek, value);
    }
    public DateTime LastDateOfWeek
    {
        get => lastDateOfWeek;
        private set => SetProperty(ref lastDateOfWeek, value);
    }

    [ObservableProperty]
    private ObservableCollection<int> availableYears;

    [ObservableProperty]
    private ObservableCollection<int> availableWeeks;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PayPeriod))]
    private int year;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PayPeriod))]
    private int week;

    /// <summary>
    /// Scans the entries that ReportWeekOfDate yields from 1 January of Year, keeps those whose
    /// DoubleWeekId equals Week, and takes their earliest and latest dates. A Week with no matching
    /// entry makes Min throw. Both ends are written in the invariant culture as two-digit
    /// month/day/year with the English short weekday.
    /// </summary>
    public string PayPeriod
    {
        get
        {
            var firstDayInYear = new DateTime(Year, 1, 1);

            FirstDateOfWeek =
                firstDayInYear.ReportWeekOfDate().Where(x => x.Value.DoubleWeekId == Week).Select(x => x.Value.Date)
                    .Min();
            LastDateOfWeek =
                firstDayInYear.ReportWeekOfDate().Where(x => x.Value.DoubleWeekId == Week)
                    .Select(x => x.Value.Date)
                    .Max();
            return $"{FirstDateOfWeek.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)} - {LastDateOfWeek.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)}";
        }
    }

    [ObservableProperty]
    private DateSelectorModel dateSelector;

    /// <summary>
    /// Shows the element as a week picker bound to DateSelector on this view model's host. A "true"
    /// closing parameter copies the picked year and week, falling back to the current year and week
    /// 1. Refresh then reruns with lastParameter, so Data follows the new period.
    /// </summary>
    [RelayCommand]
    private async Task SelectWeekAsync(object parameter)
    {
        if (parameter is FrameworkElement sender)
        {
            sender.DataContext = DateSelector;

            var result = await DialogHost.Show(sender,
                DialogIdentifier, (_, eventArgs) =>
                {
                    try
                    {
                        if (eventArgs.Parameter is string closingParameter && closingParameter == "true")
                        {
                            Year = DateSelector?.CurrentYear ?? DateTime.Now.Year;
                            Week = DateSelector?.CurrentWeek ?? 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                });

            if (result is string resultParameter && resultParameter == "true")
            {
                // Without an earlier refresh that stored a progress view, this only clears Data.
                await RefreshCommand.ExecuteAsync(lastParameter);
            }
        }
    }
    #endregion

    #region Closed Commands

    #region Commands

    /// <summary>
    /// Broadcasts a ViewModelCloseMessage on the default weak-reference messenger; closing is left
    /// to whoever receives it.
    /// </summary>
    [RelayCommand]
    protected async Task CloseAsync()
    {
        WeakReferenceMessenger.Default.Send(new ViewModelCloseMessage());

        await Task.CompletedTask;
    }
    #endregion

    #region Base Datas

    #endregion

    #region Services

    #endregion

    #region Private & protected functions

    #endregion
    #region Properties
    #endregion

    #endregion
}
