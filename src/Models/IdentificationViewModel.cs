/*
 * Drives a fingerprint time-clock screen: it loads locations, departments and employees through a
 * builder, then lets the operator pick a fingerprint reader and starts an identification control
 * placed in a Windows Forms host. Enrolled fingerprints for the company are loaded into Fmds, and
 * the key order of Fmds is the index space in which the control reports matches. When a finger
 * matches, the employee's role assignments and recent time punches are fetched. Then either a
 * break-out runs at once, or clock-in, clock-out and break-in actions are offered in
 * AvailableActions. Setting SelectedAction runs the chosen action and prints a note for clock-ins
 * and clock-outs, and outcomes go to the Status log, the messenger and the logger through
 * ShowInformation or ShowError.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Obteza.TimeShifts.Organization;
using Obteza.TimeShifts.Organization.Dtos;
using DPCtlUruNet;
using DPUruNet;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Localization;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Progress;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Uare;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;
using Volo.Abp.Threading;


namespace DraveLia.MyProjectName.Models
{
    public partial class IdentificationViewModel : ObservableObject
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ServiceObtezaApp _obtezaApp;
        private readonly Service7ShiftApp _7ShiftApp;
        /// <summary>
        /// Host that receives the identification control; StartIdentificationCommand runs with it
        /// after a reader is chosen.
        /// </summary>
        WindowsFormsHost? _identificationControlHost;
        /// <summary>
        /// The current identification control, replaced on each start; it is the one that
        /// StopIdentificationAsync and OnFinishIdentification act on.
        /// </summary>
        IdentificationControl _identificationControl;
        /// <summary>
        /// Backing field for SelectedAction; it is reset to null right after each selection is
        /// accepted.
        /// </summary>
        private DPuruActionBaseViewModel _selectedAction;
        RespTimePunchDto? lastTimePunch;
        RespUserListDto users;
        /// <summary>
        /// Dialog element passed to SelectReaderCommand after a refresh, so the reader picker opens
        /// without a new parameter from the view.
        /// </summary>
        object _SelectReaderButtonParameter;
        ViewModelBuilder _viewModelBuilder;

        DispatcherTimer? _timer;
        /// <summary>
        /// View whose DataContext is set to each executed action, so it shows the latest result.
        /// </summary>
        FrameworkElement _clockedNoteView;
        private readonly IOptions<FastReportOptions> _fastReportOptions;
        /// <summary>
        /// Options object that LocationId reads and writes directly, and that gives CompanyId its
        /// start value.
        /// </summary>
        Option7Shifts _option7Shifts;

        [ObservableProperty]
        private DateTime _currentTime;
        [ObservableProperty]
        private string dialogIdentifier;
        [ObservableProperty]
        private long companyId;
        [ObservableProperty]
        private Reader currentReader;
        [ObservableProperty]
        private int selectedStatusIndex;

        /// <summary>
        /// Resolves the options, builder, localizer and service clients from the provider, then
        /// starts the clock timer. The options must be read before CompanyId and LocationId are set
        /// from them.
        /// </summary>
        public IdentificationViewModel(IServiceProvider serviceProvider, WindowsFormsHost? identificationControlHost, object SelectReaderButtonParameter, FrameworkElement clockedNoteView)
        {
            Logger = Microsoft.Extensions.Logging.Abstractions.NullLogger<IdentificationViewModel>.Instance;
            _serviceProvider = serviceProvider;
            _identificationControlHost = identificationControlHost;
            _SelectReaderButtonParameter = SelectReaderButtonParameter;
            _clockedNoteView = clockedNoteView; 
            _option7Shifts= _serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
            _fastReportOptions = _serviceProvider.GetService<IOptions<FastReportOptions>>();
            _viewModelBuilder = _serviceProvider.GetService<ViewModelBuilder>();
            L = _serviceProvider.GetService<IStringLocalizer<MyProjectNameResource>>();
            CompanyId=_option7Shifts.CompanyId;
            // Setting LocationId to the value it already reads from the options makes SetProperty
            // return false, so construction doesn't rewrite the JSON file.
            LocationId = _option7Shifts.LocationId;
            _obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>();
            _7ShiftApp = _serviceProvider.GetService<Service7ShiftApp>();
            // Gives IdentificationViewModel_DialogHost; the progress dialog and the reader picker
            // both open on this identifier.
            DialogIdentifier = this.GetType().Name + "_DialogHost";
            BuildAndStartShowTime();
        }

        /// <summary>
        /// Starts a one-second DispatcherTimer that refreshes CurrentTime; it ticks on the
        /// dispatcher of the thread that built it, so the bound clock updates without marshalling.
        /// </summary>
        [MemberNotNull(nameof(_timer))]
        private void BuildAndStartShowTime()
        {
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += (sender, e) =>
            {
                CurrentTime = DateTime.Now;
            };
            _timer.Start();
        }

        public ILogger<IdentificationViewModel> Logger { get; set; }

        public IStringLocalizer<MyProjectNameResource> L { get; set; }
 
        /// <summary>
        /// Reads and writes the location straight on the options object; a real change is saved to
        /// Option7Shifts.json in the application base directory, so it is kept for the next start.
        /// </summary>
        public long LocationId
        {
            get
            {
                return _option7Shifts.LocationId;
            }
            set
            {
                if (SetProperty(_option7Shifts.LocationId, value, _option7Shifts, (model, locationId) => model.LocationId = locationId))
                { 
                    var filePath = Path.Combine(AppContext.BaseDirectory, "Option7Shifts.json");
                    OptionJsonHelper.SaveFile(new OptionJsonHelper<Option7Shifts>(_option7Shifts), filePath);
                }
            }
        }

        /// <summary>
        /// Appends a line to Status and selects it, then broadcasts it as a ViewModelMessage and
        /// logs it. The trim removes one oldest entry only when more than 100 are held, so the log
        /// settles at 101 entries: at 101 entries, one is removed and then one is added; at 100,
        /// one is just added.
        /// </summary>
        private void ShowInformation(string msg)
        {
            if (Status.Count > 100)
            {
                Status.RemoveAt(0);
            }
            Status.Add(msg);
            SelectedStatusIndex = Status.Count - 1;

            WeakReferenceMessenger.Default.Send(new ViewModelMessage(msg, "Done"));
            Logger.LogInformation(msg);
        }

        /// <summary>
        /// Uses the same trimming and broadcast as ShowInformation, but the status shows only the
        /// exception message, while the logger gets the exception together with the optional
        /// message.
        /// </summary>
        private void ShowError(Exception ex, string message = null)
        {
            if (Status.Count > 100)
            {
                Status.RemoveAt(0);
            }
            Status.Add(ex.Message);
            SelectedStatusIndex = Status.Count - 1;

            WeakReferenceMessenger.Default.Send(new ViewModelMessage(ex.Message, "Done"));
            Logger.LogError(ex, message ?? ex.Message);
        }

        /// <summary>
        /// Runs InitAsync inside a progress dialog tied to DialogIdentifier, then opens the reader
        /// picker. Does nothing unless the parameter is a SingleTaskProgressView.
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        public async Task RefreshAsync(object parameter, CancellationToken token = default)
        {
            if (parameter is SingleTaskProgressView singleTaskProgressView)
            {
                try
                {
                    var progressViewModel = _serviceProvider.GetRequiredService<SingleTaskProgressViewModel<SingleTaskProgressView, string>>();
                    progressViewModel.View = singleTaskProgressView;
                    progressViewModel.DialogIdentifier = DialogIdentifier;
                    progressViewModel.ExecuteTask = InitAsync;
                    await progressViewModel.ExecueCommand.ExecuteAsync(token);

                    // Runs after the progress dialog finishes, reusing the dialog element given at
                    // construction.
                    await SelectReaderCommand.ExecuteAsync(_SelectReaderButtonParameter);
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
            }

        }

        /// <summary>
        /// Loads locations, then departments, then employees, reporting a localized step name
        /// before each. Each loader catches and reports its own errors, so a failing step leaves
        /// its list as it was and the next step still runs.
        /// </summary>
        private async Task InitAsync(IProgress<string> progress, CancellationToken token)
        {
            try
            {
                var str = L["IdentificationViewModel:LocationsRefreshAndUploadAsync"];
                progress.Report(str);
                await LocationsRefreshAndUploadAsync(token);

                str = L["IdentificationViewModel:DepartmentsRefreshAsync"];
                progress.Report(str);
                await DepartmentsRefreshAsync(token);

                str = L["IdentificationViewModel:EmployeesRefreshAndUploadAsync"];
                progress.Report(str);
                await EmployeesRefreshAndUploadAsync(token);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Reader selection needs locations, departments and employees all loaded;
        /// CanStartIdentification adds a chosen reader to the same test.
        /// </summary>
        private bool CanSelectReader()
            => Locations.Count > 0 && _departments.Count > 0 && _employees.Count > 0;
        [RelayCommand(CanExecute = nameof(CanSelectReader))]
        private async Task SelectReaderAsync(object parameter)
        {
            var dialog = parameter as FrameworkElement;
            if (dialog != null)
            {
                try
                {
                    var readers = ReaderCollection.GetReaders();
                    if (readers.Count == 0)
                    {
                        // Having no readers ends here through the catch, which reports the error.
                        throw new InvalidOperationException("Not Found reader.");
                    }

                    foreach (Reader reader in readers)
                    {
                        ShowInformation($"Found reader:" +
                            $"\r\n {reader.Description.Id.ProductName}" +
                            $"\r\n {reader.Description.Name}");
                    }

                    SelectFingerprintReaderViewModel viewModel = new SelectFingerprintReaderViewModel(readers);
                    dialog.DataContext = viewModel;

                    // Waits until the dialog opened under DialogIdentifier closes; the picker's
                    // close parameter becomes the result.
                    var result = await DialogHost.Show(dialog, DialogIdentifier) as string;
                    if (result != null && result == "done")
                    {
                        // The old reader's control is stopped before the reader is disposed.
                        if (CurrentReader != null)
                        {
                            StopIdentificationAsync();
                            CurrentReader.Dispose();
                            CurrentReader = null;
                        }
                        if (viewModel.SelectedReader != null)
                        {
                            // Actions built from the previous reader's last match are dropped.
                            Clear();
                            CurrentReader = viewModel.SelectedReader;

                            await StartIdentificationCommand.ExecuteAsync(_identificationControlHost);
                        }
                    }
                    // The found readers that were not picked are disposed; only CurrentReader stays
                    // in use.
                    foreach (Reader reader in readers.Where(x => x != CurrentReader))
                    {
                        reader.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
            }
        }

        private bool CanStartIdentification()
            => CurrentReader != null && Locations.Count > 0 && _departments.Count > 0 && _employees.Count > 0;

        [RelayCommand(CanExecute = nameof(CanStartIdentification))]
        public async Task StartIdentificationAsync(WindowsFormsHost identificationHost)
        {
            try
            {
                Clear();
                StopIdentificationAsync();
                var thresholdScore = 21474;
                var fingerPrints = await _obtezaApp.GetAllFingerPrints(CompanyId);
                // Fmds is rebuilt from scratch; its Values go to the control in the same order as
                // its Keys, which DoClockedAction relies on to turn a match index back into an
                // employee. A duplicate key makes Add throw, which ends in the catch.
                Fmds.Clear();
                foreach (var item in fingerPrints)
                {
                    var bytes = Convert.FromBase64String(item.FingerPrint);
                    var fmd = Fmd.DeserializeXml(Encoding.UTF8.GetString(bytes));
                    Fmds.Add(item, fmd);
                }
                this._identificationControl = new IdentificationControl(
                    CurrentReader,
                    Fmds.Values,
                    thresholdScore,
                    10,
                    Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);
                this._identificationControl.Location = new System.Drawing.Point(3, 3);
                this._identificationControl.Name = "identificationControl";
                this._identificationControl.Size = new System.Drawing.Size(397, 128);
                this._identificationControl.TabIndex = 0;
                // The handler is hooked once per new control; OnFinishIdentification unhooks and
                // rehooks it around each result.
                _identificationControl.OnIdentify += OnFinishIdentification;
                _identificationControl.MaximumResult = 10;
                // The control it replaces is disposed once the host no longer shows it.
                var previousControl = identificationHost.Child;
                identificationHost.Child = _identificationControl;
                previousControl?.Dispose();
                // StartIdentification reports success as a bool; either way, a status line says
                // which.
                if (_identificationControl.StartIdentification())
                {
                    ShowInformation(L["IdentificationViewModel:FingerprintDeviceStartedSuccessfully"]);
                    return;
                }
                else
                {
                    ShowInformation(L["IdentificationViewModel:FingerprintDeviceStartedFailed"]);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Synchronous despite its name; it does nothing when no control has been created yet.
        /// </summary>
        public void StopIdentificationAsync()
        {
            _identificationControl?.StopIdentification();
        }

        /// <summary>
        /// Empties AvailableActions so the actions of an earlier match are no longer offered.
        /// </summary>
        private void Clear()
        {
            AvailableActions.Clear();
        }

        /// <summary>
        /// Handles each identify result from the control. The handler is unhooked while it runs and
        /// rehooked in finally, so results raised meanwhile are not handled, and it is hooked again
        /// even after errors. Being async void, it catches every exception itself.
        /// </summary>
        private async void OnFinishIdentification(IdentificationControl IdentificationControl, IdentifyResult IdentificationResult)
        {
            _identificationControl.OnIdentify -= OnFinishIdentification;
            try
            {
                Clear();
                // A failed result without indexes is split three ways: two result codes only
                // produce a warning and keep the reader, and any other code disposes the reader
                // and shows the localized abnormal-fingerprint message.
                if (IdentificationResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    if (IdentificationResult.Indexes == null)
                    {
                        if ((UInt32)IdentificationResult.ResultCode == 0x05BA0014) // found fake
                        {
                            ShowInformation("Warning: Fake finger was detected.");
                            return;
                        }

                        if ((UInt32)IdentificationResult.ResultCode == 0x05BA000C)
                        {
                            ShowInformation("Warning: No finger was detected.");
                            return;
                        }
                        if (CurrentReader != null)
                        {
                            CurrentReader.Dispose();
                            CurrentReader = null;
                        }
                        ShowInformation(L["IdentificationViewModel:OnFinishIdentification:FingerprintAbnormal"]);


                        return;
                    }
                    // A failed result that still carries indexes also drops the reader and shows
                    // the raw result code.
                    if (CurrentReader != null)
                    {
                        CurrentReader.Dispose();
                        CurrentReader = null;
                    }
                    ShowInformation("Error:  " + IdentificationResult.ResultCode);
                    return;
                }
                // On success, the reader is taken from the control that raised the event.
                this.CurrentReader = IdentificationControl.Reader;
                // Each match is handled in turn, awaiting one before the next; an empty index list
                // reports a failed match.
                if (!IdentificationResult.Indexes.Length.Equals(0))
                {
                    foreach (var item in IdentificationResult.Indexes)
                    {
                        await DoClockedAction(item);
                    }
                    return;
                }
                ShowInformation(L["IdentificationViewModel:OnFinishIdentification:FingerprintMatchFailed"]);
                return;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return;
            }
            finally
            {
                _identificationControl.OnIdentify += OnFinishIdentification;
            }
        }


        /// <summary>
        /// Turns one match into an employee and their current punch state. The first index in the
        /// array is a position in the key order of Fmds; for example, 2 selects the third enrolled
        /// fingerprint and its EmployeeId. Assignments are fetched, then each role's punches are
        /// requested for the current time, passing IsLocalizeSearchTime, 200 and a clocked_in.desc
        /// sort.
        /// </summary>
        private async Task DoClockedAction(int[] indexe)
        {
            // A null or empty match array is only reported.
            if (indexe == null || indexe.Length == 0)
            {
                ShowInformation("indexe.Length <= 0");
                return;
            }
            var index = indexe.First();
            var keys = Fmds.Keys.ToList();
            var employeeId = keys[index].EmployeeId;

            var assignment = await _7ShiftApp.GetUserListAssignments(CompanyId, employeeId);

            // Roles are queried in parallel; each role travels with its punches, so later steps
            // know which role an open punch belongs to.
            var timePunches = await Task.WhenAll(assignment.Data.Roles.Select(async role =>
            {
                var timePunches = await _7ShiftApp.GetListTimePunchesAsync(role.CompanyId, role.LocationId, role.DepartmentId, role.Id, employeeId, DateTime.Now, IsLocalizeSearchTime, 200, "clocked_in.desc");

                return (role, timePunches);
            })).ConfigureAwait(false);


            // After ConfigureAwait(false) this may run on a pool thread, so the action building,
            // which changes bound collections, is moved to the UI thread and its task is awaited.
            await Application.Current.Dispatcher.Invoke<Task>(async () =>
            {
                await BuildActionOrExecute(employeeId, assignment, timePunches);
            });
        }

        /// <summary>
        /// Decides what a matched employee may do. A punch clocked in less than 180 seconds ago
        /// blocks everything as a repeat. Open punches (clocked in but not out) are then counted
        /// across roles. None leads to clock-in choices, one leads to break handling or to
        /// clock-out and break-in choices, and more than one leaves no actions.
        /// </summary>
        private async Task BuildActionOrExecute(long employeeId, RespUserListAssignmentDto assignments, (RespUserAssignmentRolesItem role, RespListTimePunchesDto timePunches)[] timePunches)
        {
            var currentEmployoee = _employees.FirstOrDefault(x => x.Id == employeeId);

            // Finds the latest punch over all roles, ordered by the ClockedIn value as given.
            var lastPunch = timePunches.SelectMany(punch => punch.timePunches.Data).OrderBy(punch => punch.ClockedIn).LastOrDefault();


            // Times are compared in UTC, so the offset in the stored text doesn't matter; for
            // example, a punch 95 seconds old is refused, and the status shows the name and 95
            // seconds. An unparsable ClockedIn skips the check.
            if (lastPunch != null && DateTimeOffset.TryParse(lastPunch.ClockedIn, out var clockedIn))
            {
                var span = DateTime.UtcNow - clockedIn.ToUniversalTime();
                if (span.TotalSeconds < 180)
                {
                    ShowInformation(string.Format(L["IdentificationViewModel:BuildActionOrExecute:RepeatTheClock"], currentEmployoee?.LastName + ", " + currentEmployoee?.FirstName, span.TotalSeconds));
                    return;
                }
            }
            // Open punches are paired with the role they came from; null punch results are
            // skipped.
            var outTimePunches = timePunches
               .Where(tp => tp.timePunches is not null)
               .SelectMany(tp => tp.timePunches.Data
                   .Where(punch => punch.ClockedIn != null && punch.ClockedOut == null)
                   .Select(punch => (tp.role, punch))).ToList();

            if (outTimePunches.Count == 1)
            {
                Clear();
                // There is exactly one open punch here, so this takes it together with its role.
                var (role, lastTimePunch) = outTimePunches.OrderByDescending(x => x.punch.ClockedIn).First();
                // An open break means the employee is on break, so the break is ended at once
                // instead of offering choices.
                if (lastTimePunch.Breaks?.Any(x => x.Out is null) ?? false)
                {
                    var lastBreakPunch = lastTimePunch.Breaks?.Where(x => x.Out is null).OrderBy(x => x.In).Last();
                    if (lastBreakPunch != null && DateTimeOffset.TryParse(lastBreakPunch?.In, out var breakIn))
                    {
                        // Under 180 seconds the break-out is refused; over 900 seconds a notice is
                        // shown, but the break still ends. For example, 600 seconds passes
                        // silently, while 1000 seconds warns and then ends the break.
                        var span = DateTime.UtcNow - breakIn.ToUniversalTime();
                        if (span.TotalSeconds < 180)
                        {
                            ShowInformation(string.Format(L["IdentificationViewModel:BuildActionOrExecute:RestForLessThan3minutes"], currentEmployoee?.LastName + ", " + currentEmployoee?.FirstName, span.TotalSeconds));
                            return;
                        }
                        if (span.TotalSeconds > 900)
                        {
                            ShowInformation(string.Format(L["IdentificationViewModel:BuildActionOrExecute:RestForOver15Minutes"], currentEmployoee?.LastName + ", " + currentEmployoee?.FirstName, span.TotalSeconds));
                        }
                    }
                    await ExecuteBreakOut(currentEmployoee, assignments, role, lastTimePunch);
                }
                else
                {
                    // With no open break, the employee chooses between ending the shift and
                    // starting a break.
                    BuildClockedOut(currentEmployoee, assignments, role, lastTimePunch);
                    BuildBreakIn(currentEmployoee, assignments, role, lastTimePunch);
                }
                return;

            }
            // With several open punches, the list is left empty and no status line is written.
            if (outTimePunches.Count > 1)
            {
                foreach (var punch in outTimePunches)
                {
                    Clear();
                }
                return;
            }

            if (assignments == null)
            {
                ShowInformation(L["IdentificationViewModel:BuildActionOrExecute:NoAssignment"]);
                return;
            }
            // With no open punch, one clock-in action per assigned role is offered.
            BuildClockedIns(employeeId, currentEmployoee, assignments);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Offers one clock-in action per assigned role, naming its location and department from
        /// the assignment data by id. PunchId is the employee's own punch id or, without one, the
        /// employee id; long.Parse throws on text that isn't a number.
        /// </summary>
        private void BuildClockedIns(long employeeId, EmployeeExtendDto? currentEmployoee, RespUserListAssignmentDto assignments)
        {
            Clear();

            foreach (var role in assignments.Data.Roles)
            {
                var actionClockedIn = new DPuruActionClockedInViewModel(_serviceProvider)
                {
                    CompanyId = role.CompanyId,
                    LocationId = role.LocationId,
                    LocationName = assignments?.Data.Locations.FirstOrDefault(x => x.Id == role.LocationId)?.Name,
                    DepartmentId = role.DepartmentId,
                    DepartmentName = assignments?.Data.Departments.FirstOrDefault(x => x.Id == role.DepartmentId)?.Name,
                    RoleId = role.Id,
                    RoleName = role.Name,
                    EmployeeId = employeeId,
                    PunchId = long.Parse(currentEmployoee?.PunchId ?? employeeId.ToString()),
                    EmployeeName = currentEmployoee?.FirstName + "," + currentEmployoee?.LastName
                };
                AvailableActions.Add(actionClockedIn);
            }
        }

        /// <summary>
        /// Builds a break-in action for the open punch; the location and department names come from
        /// the punch's ids, not the role's.
        /// </summary>
        private void BuildBreakIn(EmployeeExtendDto? currentEmployoee, RespUserListAssignmentDto assignments, RespUserAssignmentRolesItem role, RespTimePunchDto lastTimePunch)
        {
            var actionBreakIn = new DPuruActionBreakInViewModel(_serviceProvider, lastTimePunch, role, assignments)
            {
                RoleName = role.Name,
                EmployeeName = currentEmployoee?.FirstName + "," + currentEmployoee?.LastName,
                LocationName = assignments?.Data.Locations.FirstOrDefault(x => x.Id == lastTimePunch.LocationId)?.Name,
                DepartmentName = assignments?.Data.Departments.FirstOrDefault(x => x.Id == lastTimePunch.DepartmentId)?.Name,
            };
            AvailableActions.Add(actionBreakIn);
        }

        /// <summary>
        /// Builds a clock-out action for the open punch; PunchId falls back to the punch's user id
        /// when the employee has none.
        /// </summary>
        private void BuildClockedOut(EmployeeExtendDto? currentEmployoee, RespUserListAssignmentDto assignments, RespUserAssignmentRolesItem role, RespTimePunchDto lastTimePunch)
        {
            var actionClockedOut = new DPuruActionClockedOutViewModel(_serviceProvider, lastTimePunch, role, assignments)
            {

                RoleName = role.Name,
                EmployeeName = currentEmployoee?.FirstName + "," + currentEmployoee?.LastName,
                LocationName = assignments?.Data.Locations.FirstOrDefault(x => x.Id == lastTimePunch.LocationId)?.Name,
                DepartmentName = assignments?.Data.Departments.FirstOrDefault(x => x.Id == lastTimePunch.DepartmentId)?.Name,
                PunchId = long.Parse(currentEmployoee?.PunchId ?? lastTimePunch.UserId.ToString())
            };
            AvailableActions.Add(actionClockedOut);
        }

        /// <summary>
        /// Runs the break-out right away instead of adding it to AvailableActions, and shows its
        /// result message.
        /// </summary>
        private async Task ExecuteBreakOut(EmployeeExtendDto? currentEmployoee, RespUserListAssignmentDto assignments, RespUserAssignmentRolesItem role, RespTimePunchDto lastTimePunch)
        {
            var actionBreakOut = new DPuruActionBreakOutViewModel(_serviceProvider, lastTimePunch, role, assignments)
            {
                RoleName = role.Name,
                EmployeeName = currentEmployoee?.FirstName + "," + currentEmployoee?.LastName,
                LocationName = assignments?.Data.Locations.FirstOrDefault(x => x.Id == lastTimePunch.LocationId)?.Name,
                DepartmentName = assignments?.Data.Departments.FirstOrDefault(x => x.Id == lastTimePunch.DepartmentId)?.Name,
            };
            await actionBreakOut.ExecuteAsync();
            ShowInformation(actionBreakOut.ResultMessage);
        }

        /// <summary>
        /// Selecting an action runs it. SetProperty raises the change, then the field is reset to
        /// null without notice, so picking the same action again still counts as a change. The
        /// action runs synchronously through AsyncHelper.RunSync. Its result then appears in
        /// _clockedNoteView and the status, clock-ins and clock-outs print a fresh note, and all
        /// actions are cleared.
        /// </summary>
        public DPuruActionBaseViewModel SelectedAction
        {
            get { return _selectedAction; }
            set
            {
                if (_selectedAction != value)
                {
                    if (SetProperty(ref _selectedAction, value))
                    {
                        try
                        {
                            _selectedAction = null;

                            AsyncHelper.RunSync(async () =>
                            {
                                await value.ExecuteAsync();
                                _clockedNoteView.DataContext = value;
                                ShowInformation(value?.ResultMessage ?? "SelectedAction");
                                if (value is DPuruActionClockedInViewModel or DPuruActionClockedOutViewModel)
                                {
                                    // A separate view instance is built and passed to
                                    // PrintVisualCommand, apart from _clockedNoteView.
                                    var view = new Uare.ClockedNoteView { DataContext = value };
                                    await PrintVisualCommand.ExecuteAsync(view);
                                }
                            });
                            Clear();
                        }
                        catch (Exception ex)
                        {
                            ShowError(ex);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 打印视图
        /// </summary>
        [RelayCommand]
        protected virtual Task PrintVisualAsync(object parameter)
        {
            // Prints a view straight to a queue without showing the dialog. The queue name comes
            // from the ClockedNote report template, falling back to a fixed name; if no local
            // queue has that exact name, the dialog's default queue is used.
            if (parameter is FrameworkElement view)
            {
                var printName = _fastReportOptions?.Value.ReportTemplets
                     .FirstOrDefault(x => x.Key == "ClockedNote").Value?.PrintName ?? "POs-80C";
                var dialog = new PrintDialog();
                using var printServer = new LocalPrintServer();
                using var printQueues = printServer.GetPrintQueues();
                foreach (var print in printQueues)
                {
                    if (print.Name == printName)
                    {
                        dialog.PrintQueue = print;
                        break;
                    }
                }
                // A note made only for printing has never been laid out, and would print blank.
                view.Measure(new Size(dialog.PrintableAreaWidth, double.PositiveInfinity));
                view.Arrange(new Rect(view.DesiredSize));
                dialog.PrintVisual(view, "Clocked Note");
            }
            return Task.CompletedTask;
        }

        [RelayCommand(IncludeCancelCommand = true)]
        protected virtual async Task LocationsRefreshAndUploadAsync(CancellationToken token = default)
        {
            try
            {
                var res = await _viewModelBuilder.GetAndUpdateLocationsAsync(CompanyId, token);
                Locations.Clear();
                foreach (var item in res)
                {
                    Locations.Add(item);
                }
                ShowInformation($"Locations refreshed, get {Locations.Count}.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        [ObservableProperty]
        private ObservableCollection<string> status = new ObservableCollection<string>();
        /// <summary>
        /// Enrolled templates keyed by their employee fingerprint record; the key order doubles as
        /// the index space for matches.
        /// </summary>
        [ObservableProperty]
        private Dictionary<EmployeeFingerPrintExtendDto, Fmd> fmds = new Dictionary<EmployeeFingerPrintExtendDto, Fmd>();
        [ObservableProperty]
        private ObservableCollection<DPuruActionBaseViewModel> availableActions = new ObservableCollection<DPuruActionBaseViewModel>();
        /// <summary>
        /// Passed to each time-punch query made in DoClockedAction.
        /// </summary>
        [ObservableProperty]
        private bool isLocalizeSearchTime = true;
        [ObservableProperty]
        private ObservableCollection<LocationExtendDto> locations = new ObservableCollection<LocationExtendDto>();

        /// <summary>
        /// Loaded departments and employees, held as plain lists; they feed the command guards and
        /// the lookup of a matched employee's name.
        /// </summary>
        List<DepartmentExtendDto> _departments = new List<DepartmentExtendDto>();
        List<EmployeeExtendDto> _employees = new List<EmployeeExtendDto>();

        /// <summary>
        /// Follows the same pattern as LocationsRefreshAndUploadAsync, for departments; a failure
        /// keeps the previous list.
        /// </summary>
        protected virtual async Task DepartmentsRefreshAsync(CancellationToken token = default)
        {
            try
            {
                var res = await _viewModelBuilder.GetAndUpdateDepartmentsAsync(CompanyId, token);
                _departments.Clear();
                foreach (var item in res)
                {
                    _departments.Add(item);
                }
                ShowInformation($"Departments refreshed, get {_departments.Count}.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern, for employees; BuildActionOrExecute finds the matched employee
        /// here by id, and an employee that isn't found gives empty names.
        /// </summary>
        protected virtual async Task EmployeesRefreshAndUploadAsync(CancellationToken token = default)
        {
            try
            {
                var res = await _viewModelBuilder.GetAndUpdateEmployeesAsync(CompanyId, token);
                _employees.Clear();
                foreach (var item in res)
                {
                    _employees.Add(item);
                }
                ShowInformation($"Employees refreshed, get {_employees.Count}.");
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }
}
