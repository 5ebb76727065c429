/*
 * Backs one employee's row in a desktop day view. It loads that employee's role assignments and
 * time punches for one date through the 7shifts client, and exposes a display list of clock times
 * plus the day's working, break and total minutes. Punches are created and edited in a
 * TimePunchEditorView shown through DialogHost, and sent as JSON; deletion goes straight to the
 * client. Every write re-runs RefreshTimePunchesCommand, which clears and refills TimePunches, and
 * each change to that collection re-raises PropertyChanged for the derived properties.
 * UpdateTimePuncheAsync needs Roles filled by RefreshRoleAssignment first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.Desktop;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Views.Desktop;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace DraveLia.MyProjectName.Models
{
    public partial class DesktopEmployeeViewModel : ObservableObject
    {
        /// <summary>
        /// Used only in the constructor, to resolve the two service clients below.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Client for role assignments and for listing, creating, updating and deleting time
        /// punches.
        /// </summary>
        private readonly Service7ShiftApp _sevenShiftApp;

        /// <summary>
        /// Used only by CreateTimePunchAsync, to look up the company's locations.
        /// </summary>
        private readonly ServiceObtezaApp _obtezaApp;


        public DesktopEmployeeViewModel(IServiceProvider serviceProvider,
            DepartmentExtendDto departmentExtendDto,
            EmployeeExtendDto employeeExtendDto,
            DateTime dateTime)
        {
            _serviceProvider = serviceProvider;
            // GetService returns null when the type is not registered, so an instance is built
            // from the same provider instead; the same applies to the next line.
            _sevenShiftApp = _serviceProvider.GetService<Service7ShiftApp>() ?? new Service7ShiftApp(_serviceProvider);
            _obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>() ?? new ServiceObtezaApp(_serviceProvider);
            User = employeeExtendDto;
            Department = departmentExtendDto;
            // Field initializers run before the constructor body, so TimePunches already holds the
            // initial collection here. The handler is attached once, to that collection object.
            TimePunches.CollectionChanged += OnTimePunchesCollectionChanged;
            // Assigned last; setting the generated property raises PropertyChanged for
            // CurrentDate.
            CurrentDate = dateTime;
        }

        /// <summary>
        /// ListTimePunches and the three minute totals are computed on every read and not stored,
        /// so each add, remove or clear must re-announce them for bindings to re-read.
        /// </summary>
        private void OnTimePunchesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ListTimePunches));
            OnPropertyChanged(nameof(TodayBreakMinutes));
            OnPropertyChanged(nameof(TodayWorkingMinutes));
            OnPropertyChanged(nameof(TodayTotalMinutes));
        }

        [ObservableProperty]
        private DateTime currentDate;

        [ObservableProperty]
        private DepartmentExtendDto department;

        [ObservableProperty]
        private EmployeeExtendDto user;

        [ObservableProperty]
        private ObservableCollection<DesktopEmployeeRoleViewModel> roles = new ObservableCollection<DesktopEmployeeRoleViewModel>();

        /// <summary>
        /// These attributes fire only when the whole collection is replaced through the generated
        /// setter; in-place changes are covered by OnTimePunchesCollectionChanged.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ListTimePunches))]
        [NotifyPropertyChangedFor(nameof(TodayWorkingMinutes))]
        [NotifyPropertyChangedFor(nameof(TodayBreakMinutes))]
        [NotifyPropertyChangedFor(nameof(TodayTotalMinutes))]
        private ObservableCollection<DesktopEmployeeTimePunchItemViewModel> timePunches = new ObservableCollection<DesktopEmployeeTimePunchItemViewModel>();

        [ObservableProperty]
        private ObservableCollection<RespScheduledShiftDto> scheduledShifts = new ObservableCollection<RespScheduledShiftDto>();

        /// <summary>
        /// Set only as a side effect of reading ListTimePunches: true when real punches exist,
        /// false when the list falls back to scheduled shifts or is empty.
        /// </summary>
        [ObservableProperty]
        private bool hasBeenScheduled;

        /// <summary>
        /// Parses an ISO-style timestamp and shows it in local time. For example, on a machine at
        /// UTC+8, a value at 01:30 with offset Z yields Time "09:30". An empty or unparsable value
        /// still returns an entry, with LocalTime null and empty Time, so in/out pairs keep their
        /// positions.
        /// </summary>
        private DesktopEmployeeTimePunchViewModel BuildTimePunchViewModel(string value, Brush foreground)
        {
            if (!string.IsNullOrEmpty(value) && DateTimeOffset.TryParse(value, out DateTimeOffset time))
            {
                return new DesktopEmployeeTimePunchViewModel
                {
                    LocalTime = time.ToLocalTime().DateTime,
                    Time = time.ToLocalTime().ToString("HH:mm"),
                    Foreground = foreground
                };
            }
            return new DesktopEmployeeTimePunchViewModel
            {
                Time = string.Empty,
                Foreground = foreground
            };
        }

        /// <summary>
        /// Builds pairs of cells: for each punch a green clock-in and a red clock-out, so three
        /// punches give six entries. An open punch gives an empty red cell. Only when there are no
        /// punches does it fall back to today's scheduled shifts in black.
        /// </summary>
        public List<DesktopEmployeeTimePunchViewModel> ListTimePunches
        {
            get
            {
                var viewModels = new List<DesktopEmployeeTimePunchViewModel>();
                foreach (var timePunch in TimePunches)
                {
                    var clockedInViewModel = BuildTimePunchViewModel(timePunch.ClockedIn, Brushes.Green);
                    var clockedOutViewModel = BuildTimePunchViewModel(timePunch.ClockedOut, Brushes.Red);
                    viewModels.Add(clockedInViewModel);
                    viewModels.Add(clockedOutViewModel);
                }
                if (viewModels.Count == 0)
                {
                    // Writing an observable property inside a getter raises PropertyChanged for
                    // HasBeenScheduled on every read.
                    HasBeenScheduled = false;
                    foreach (var scheduledShift in ScheduledShifts)
                    {
                        var clockedInViewModel = BuildTimePunchViewModel(scheduledShift.Start, Brushes.Black);
                        var clockedOutViewModel = BuildTimePunchViewModel(scheduledShift.End, Brushes.Black);
                        // Only the start's local date is compared with CurrentDate; the end cell
                        // is added even if it failed to parse. A DepartmentId or UserId of 0
                        // matches any department or user, while company and location must match
                        // exactly.
                        if (clockedInViewModel.LocalTime != null
                            && clockedInViewModel.LocalTime.Value.Date == CurrentDate.Date
                            && scheduledShift.CompanyId == User.CompanyId
                            && scheduledShift.LocationId == Department.LocationId
                            && (scheduledShift.DepartmentId == Department.Id || scheduledShift.DepartmentId == 0)
                            && (scheduledShift.UserId == User.Id || scheduledShift.UserId == 0))
                        {
                            viewModels.Add(clockedInViewModel);
                            viewModels.Add(clockedOutViewModel);
                        }
                    }
                }
                else
                {
                    HasBeenScheduled = true;
                }
                return viewModels;
            }
        }

        /// <summary>
        /// Each total is a plain sum over the loaded punches, so an empty collection gives 0.
        /// </summary>
        public double TodayWorkingMinutes => TimePunches.Sum(x => x.TodayWorkingMinutes);

        public double TodayBreakMinutes => TimePunches.Sum(x => x.TodayBreakMinutes);

        public double TodayTotalMinutes => TimePunches.Sum(x => x.TodayTotalMinutes);

        /// <summary>
        /// Produces "LastName,FirstName" with no space after the comma. A non-empty ChineseName is
        /// appended after a space in parentheses.
        /// </summary>
        public string FullName
        {
            get
            {
                if (string.IsNullOrEmpty(User.ChineseName))
                {
                    return $"{User.LastName},{User.FirstName}";
                }
                else
                {
                    return $"{User.LastName},{User.FirstName} ({User.ChineseName})";
                }
            }
        }

        /// <summary>
        /// IncludeCancelCommand also generates a cancel command that triggers the token passed in
        /// here, which is forwarded to the assignment request.
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        private async Task RefreshRoleAssignmentAsync(
            CancellationToken cancellationToken)
        {
            var roleAssignment = await _sevenShiftApp.GetUserListAssignments(User.CompanyId, User.Id, cancellationToken);
            // Cleared only after the request returns, so the old roles stay visible during the
            // call and stay unchanged if it throws.
            Roles.Clear();
            // Both joins are inner joins: a role whose LocationId or DepartmentId has no entry in
            // the returned lists is dropped, and duplicate ids in those lists produce duplicate
            // role entries.
            foreach (var viewModel in from role in roleAssignment.Data.Roles
                                      join location in roleAssignment.Data.Locations on role.LocationId equals location.Id
                                      join department in roleAssignment.Data.Departments on role.DepartmentId equals department.Id
                                      select new DesktopEmployeeRoleViewModel(User)
                                      {
                                          // A null location or department name is shown as "N/A";
                                          // the other fields are copied from the role as is.
                                          Id = role.Id,
                                          CompanyId = role.CompanyId,
                                          LocationId = role.LocationId,
                                          LocationName = location.Name ?? "N/A",
                                          DepartmentId = role.DepartmentId,
                                          DepartmentName = department.Name ?? "N/A",
                                          Name = role.Name,
                                          IsPrimary = role.IsPrimary,
                                          SkillLevel = role.SkillLevel,
                                          Sort = role.Sort
                                      })
            {
                Roles.Add(viewModel);
            }
        }


        private async Task GetRoleTimePunchesAsync(
            long companyId,
            long locationId,
            long departmentId,
            long userId,
            DateTime date,
            CancellationToken cancellationToken)
        {
            // Cleared before the request, so the view shows no punches while it runs and stays
            // empty if the request throws.
            TimePunches.Clear();
            var results = await _sevenShiftApp.GetListTimePunchesAsync(
                companyId,
                locationId,
                departmentId,
                userId,
                date,
                true);
            // Keeps only punches whose clock-in, in local time, falls on the requested day and
            // whose company, location and department all match. Punches without a clock-in are
            // dropped. A null response yields an empty array. DateTimeOffset.Parse throws on an
            // unreadable clock-in, and that exception reaches the caller.
            var filterResults = results?.Data.Where(x =>
            {
                if (x?.ClockedIn != null)
                {
                    var time = DateTimeOffset.Parse(x.ClockedIn).ToLocalTime();
                    return time.Date == date.Date && x.DepartmentId == departmentId && x.LocationId == locationId && x.CompanyId == companyId;
                }
                return false;
            }) ?? Array.Empty<RespTimePunchDto>();
            foreach (var item in filterResults)
            {
                var viewModel = new DesktopEmployeeTimePunchItemViewModel(item);
                // Each Add raises CollectionChanged, so the derived properties are re-announced
                // once per added punch.
                TimePunches.Add(viewModel);
            }
        }

        /// <summary>
        /// Uses the department's company and location ids, the employee id and CurrentDate. The
        /// write commands re-run it afterwards through RefreshTimePunchesCommand.
        /// </summary>
        [RelayCommand(IncludeCancelCommand = true)]
        public async Task RefreshTimePunchesAsync(CancellationToken cancellationToken)
        {
            await GetRoleTimePunchesAsync(
                  Department.CompanyId,
                  Department.LocationId,
                  Department.Id,
                  User.Id,
                  CurrentDate,
                  cancellationToken);
        }


        [RelayCommand]
        private async Task CreateTimePunchAsync(object parameter)
        {
            try
            {
                // Any other parameter type makes the command do nothing.
                if (parameter is DesktopEmployeeRoleViewModel role)
                {
                    var locations = await _obtezaApp.FindLocationByAsync(role.CompanyId);
                    // First throws when no location of the company has the role's LocationId;
                    // control then goes to the catch below and no dialog opens.
                    var _ = locations.First(x => x.Id == role.LocationId);
                    var clockInTimePunchDialog = new TimePunchEditorView();
                    TimePunchEditorViewModel viewModel = new TimePunchEditorViewModel(role)
                    {
                        EmployeeId = User.Id,
                    };
                    clockInTimePunchDialog.DataContext = viewModel;
                    // Show completes when the dialog closes and returns its close parameter. The
                    // identifier must match a DialogHost present in the window. Only a result of
                    // "done" leads to a write; any other result, or closing without one, does
                    // nothing.
                    if (await DialogHost.Show(clockInTimePunchDialog, "EmployeeEditorViewDialogHost", (sender, eventArgs) =>
                    {
                        try
                        {
                            if (eventArgs.Parameter is string value)
                            {
                                if (value == "done")
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex.Message);
                        }
                    }) is string result)
                    {
                        if (result == "done")
                        {
                            List<object> list = new List<object>();
                            foreach (var item in viewModel.Breaks)
                            {
                                // The break time is combined with the dialog's Date, or with the
                                // next day when it is earlier than the clock-in time (past midnight).
                                var inTime = viewModel.Date.AddDays(item.In < viewModel.ClockInTime ? 1 : 0).ToDateTime(item.In);
                                // A DateTime from ToDateTime has Kind Unspecified, which
                                // ToUniversalTime treats as local. At UTC+8, local 09:30 becomes
                                // 01:30, and the format's literal Z marks it as UTC.
                                inTime = inTime.ToUniversalTime();
                                string inString = $"{inTime:yyyy-MM-ddTHH:mm:ss.fffZ}";
                                // Stays null for a break with no end; Newtonsoft includes null
                                // members by default, so "out" is sent as JSON null.
                                string? outString = null;
                                if (item.Out != null)
                                {
                                    var outTime = viewModel.Date.AddDays(item.Out.Value < viewModel.ClockInTime ? 1 : 0).ToDateTime(item.Out.Value);
                                    outTime = outTime.ToUniversalTime();
                                    outString = $"{outTime:yyyy-MM-ddTHH:mm:ss.fffZ}";
                                }
                                // The @ prefix lets the C# keywords in and out serve as member
                                // names, so the JSON keys are "in" and "out".
                                list.Add(new { paid = item.Paid, @in = inString, @out = outString });
                            }
                            // Clock-in falls on Date; a clock-out earlier than the clock-in time
                            // ends a shift past midnight and falls on the next day.
                            var clockInTime = viewModel.Date.ToDateTime(viewModel.ClockInTime);
                            clockInTime = clockInTime.ToUniversalTime();
                            // Example: ClockInTime 22:00 and ClockOutTime 06:00 give a clock-out
                            // on the next day, an 8-hour shift. Equal times stay on the same day.
                            var clockOutTime = viewModel.Date.AddDays(viewModel.ClockOutTime < viewModel.ClockInTime ? 1 : 0).ToDateTime(viewModel.ClockOutTime);
                            clockOutTime = clockOutTime.ToUniversalTime();
                            var json = JsonConvert.SerializeObject(new
                            {
                                location_id = viewModel.LocationId,
                                department_id = viewModel.DepartmentId,
                                role_id = viewModel.RoleId,
                                user_id = viewModel.EmployeeId,
                                clocked_in = $"{clockInTime:yyyy-MM-ddTHH:mm:ss.fffZ}",
                                clocked_out = $"{clockOutTime:yyyy-MM-ddTHH:mm:ss.fffZ}",
                                breaks = list
                            });
                            // The JSON uses the endpoint's snake_case names, breaks as {paid, in,
                            // out}. CompanyId travels separately, as the first argument.
                            await _sevenShiftApp.CreateTimePunch(viewModel.CompanyId, json);
                            // The refresh runs with CancellationToken.None, so it cannot be
                            // cancelled by the cancel command.
                            await RefreshTimePunchesCommand.ExecuteAsync(CancellationToken.None);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers the location lookup, the dialog and both service calls. The user sees a
                // fixed message followed by the exception text.
                Log.Error(ex.Message);
                MessageBox.Show("创建考勤记录失败,请重试!" + ex.Message);
            }
        }

        [RelayCommand]
        private async Task DeleteTimePuncheAsync(object parameter)
        {
            try
            {
                // Other parameter types are ignored without a message.
                if (parameter is DesktopEmployeeTimePunchItemViewModel timePunch)
                {
                    // Each ?? throw turns a null field into an ArgumentException, which the
                    // catch below logs and shows.
                    var companyId = timePunch?.CompanyId ?? throw new ArgumentException("CompanyId is empty.");
                    var id = timePunch?.Id ?? throw new ArgumentException("PuncheId is empty.");
                    var _departmentId = timePunch?.DepartmentId ?? throw new ArgumentException("DepartmentId is empty.");
                    var _userId = timePunch?.UserId ?? throw new ArgumentException("_userId is empty.");
                    // Only the company id and the punch id are passed to the delete call.
                    await _sevenShiftApp.DeleteTimePunch(companyId, id);
                    await RefreshTimePunchesCommand.ExecuteAsync(CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                MessageBox.Show("删除考勤记录失败,请重试!" + ex.Message);
            }
        }

        [RelayCommand]
        private async Task UpdateTimePuncheAsync(object parameter)
        {
            try
            {
                if (parameter is DesktopEmployeeTimePunchItemViewModel timePunch)
                {
                    // First throws if no loaded role matches the punch, for example before
                    // RefreshRoleAssignment has run. That failure is logged and shown.
                    var role = Roles.First(x => x.CompanyId == timePunch.CompanyId
                        && x.LocationId == timePunch.LocationId
                        && x.DepartmentId == timePunch.DepartmentId
                        && x.Employee.Id == timePunch.UserId
                        && x.Id == timePunch.RoleId);

                    // A punch that cannot be parsed, for example one still open with no clock-out,
                    // ends the command silently without opening the dialog.
                    if (!DateTimeOffset.TryParse(timePunch.ClockedIn, out DateTimeOffset clockedIn))
                    {
                        return;
                    }
                    if (!DateTimeOffset.TryParse(timePunch.ClockedOut, out DateTimeOffset clockedOut))
                    {
                        return;
                    }
                    var clockInTimePunchDialog = new TimePunchEditorView();
                    // Date comes from the clock-in's local date. A clock-out on the next local day
                    // becomes a time earlier than ClockInTime, which the save step rolls forward
                    // one day again.
                    TimePunchEditorViewModel viewModel = new TimePunchEditorViewModel(role)
                    {
                        TimePunchId = timePunch.Id,
                        Date = DateOnly.FromDateTime(clockedIn.ToLocalTime().DateTime),
                        ClockInTime = TimeOnly.FromDateTime(clockedIn.ToLocalTime().DateTime),
                        ClockOutTime = TimeOnly.FromDateTime(clockedOut.ToLocalTime().DateTime)
                    };

                    // One break with an unreadable start or end ends the whole edit silently,
                    // before the dialog opens.
                    foreach (var breakItem in timePunch.Breaks)
                    {
                        if (!DateTimeOffset.TryParse(breakItem.In, out DateTimeOffset inTime))
                        {
                            return;
                        }
                        if (!DateTimeOffset.TryParse(breakItem.Out, out DateTimeOffset outTime))
                        {
                            return;
                        }
                        // Id, UserId, CustomBreakId and Deleted are loaded into the editor, but
                        // the save step below sends only paid, in and out for each break.
                        var breakEditor = new TimePunchBreakEditorViewModel
                        {
                            Id = breakItem.Id,
                            UserId = breakItem.UserId,
                            CustomBreakId = breakItem.CustomBreakId,
                            Paid = breakItem.Paid,
                            In = TimeOnly.FromDateTime(inTime.ToLocalTime().DateTime),
                            Out = TimeOnly.FromDateTime(outTime.ToLocalTime().DateTime),
                            Deleted = breakItem.Deleted
                        };
                        viewModel.Breaks.Add(breakEditor);
                    }


                    clockInTimePunchDialog.DataContext = viewModel;

                    if (await DialogHost.Show(clockInTimePunchDialog, "EmployeeEditorViewDialogHost", (sender, eventArgs) =>
                    {
                        try
                        {
                            if (eventArgs.Parameter is string value)
                            {
                                if (value == "done")
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex.Message);
                        }
                    }) is string result)
                    {
                        if (result == "done")
                        {
                            List<object> list = new List<object>();
                            foreach (var item in viewModel.Breaks)
                            {
                                // Same rule as on create: a break time earlier than the clock-in
                                // time is placed on the next day before the UTC conversion.
                                var inTime = viewModel.Date.AddDays(item.In < viewModel.ClockInTime ? 1 : 0).ToDateTime(item.In);
                                inTime = inTime.ToUniversalTime();
                                string inString = $"{inTime:yyyy-MM-ddTHH:mm:ss.fffZ}";
                                string? outString = null;
                                if (item.Out != null)
                                {
                                    var outTime = viewModel.Date.AddDays(item.Out.Value < viewModel.ClockInTime ? 1 : 0).ToDateTime(item.Out.Value);
                                    outTime = outTime.ToUniversalTime();
                                    outString = $"{outTime:yyyy-MM-ddTHH:mm:ss.fffZ}";
                                }
                                list.Add(new { paid = item.Paid, @in = inString, @out = outString });
                            }
                            var clockInTime = viewModel.Date.ToDateTime(viewModel.ClockInTime);
                            clockInTime = clockInTime.ToUniversalTime();
                            var clockOutTime = viewModel.Date.AddDays(viewModel.ClockOutTime < viewModel.ClockInTime ? 1 : 0).ToDateTime(viewModel.ClockOutTime);
                            clockOutTime = clockOutTime.ToUniversalTime();
                            // The update body omits location_id and user_id. The company id and
                            // punch id travel as separate arguments of UpdateTimePunch.
                            var json = JsonConvert.SerializeObject(new
                            {
                                department_id = viewModel.DepartmentId,
                                role_id = viewModel.RoleId,
                                clocked_in = $"{clockInTime:yyyy-MM-ddTHH:mm:ss.fffZ}",
                                clocked_out = $"{clockOutTime:yyyy-MM-ddTHH:mm:ss.fffZ}",
                                breaks = list
                            });
                            await _sevenShiftApp.UpdateTimePunch(viewModel.CompanyId, viewModel.TimePunchId, json);
                            // Re-loads from the server so the list and totals reflect the saved
                            // punch.
                            await RefreshTimePunchesCommand.ExecuteAsync(CancellationToken.None);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                // Also catches the InvalidOperationException from First when no loaded role
                // matches the punch.
                MessageBox.Show("修改考勤记录失败,请重试!" + ex.Message);
            }
        }

        public partial class DesktopEmployeeTimePunchViewModel : ObservableObject
        {
            /// <summary>
            /// Null when the source value was empty or unparsable; ListTimePunches uses it to check
            /// a scheduled shift's date.
            /// </summary>
            [ObservableProperty]
            private DateTime? localTime;

            /// <summary>
            /// Either local time as "HH:mm" or empty for a placeholder cell.
            /// </summary>
            [ObservableProperty]
            private string time = string.Empty;

            /// <summary>
            /// BuildTimePunchViewModel always sets it: green for clock-in, red for clock-out, black
            /// for scheduled shifts.
            /// </summary>
            [ObservableProperty]
            private Brush foreground = Brushes.Black;
        }
    }
}
