/*
 * Loads one company's locations, departments, employees, role assignments and scheduled shifts
 * into bindable collections, then builds a department board and fills each employee's shifts and
 * time punches for a query date. RefurbishAsync queues the loading steps on a
 * MultiTaskProgressViewModel, and the steps depend on that order: assignments read Users, the
 * board reads Departments and LocationId, and the final step fills DesktopDepartments. CompanyId
 * and LocationId scope every remote call. Errors are reported to the step's progress and, in most
 * steps, logged through SendError.
 */
using AutoMapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Obteza.TimeShifts.Organization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.TimePunches;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Settings;
using System.Collections.ObjectModel;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace DraveLia.MyProjectName.Models.Desktop;

public partial class DesktopViewModel : ObservableObject, ISingletonDependency
{
    /// <summary>
    /// Every service here is resolved from the provider in the constructor, not injected directly.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly Service7ShiftApp _sevenShiftApp;
    private readonly ServiceObtezaApp _obtezaApp;
    private readonly IObjectMapper _objectMapper;
    private readonly IConfiguration _configuration;
    /// <summary>
    /// Bound options; GetLocationsAsync takes its default LocationId from them and the constructor
    /// takes its shift time frames from them.
    /// </summary>
    private readonly Option7Shifts _myProjectNameSettings7Shifts;

    private readonly ViewModelBuilder _viewModelBuilder;
    private readonly TimePunchesBuilder _timePunchsBuilder;
    /// <summary>
    /// CompanyId scopes every 7Shifts and Obteza call below; LocationId also filters the board, the
    /// shifts and the punches.
    /// </summary>
    [ObservableProperty] private long companyId;
    [ObservableProperty] private long locationId;
    /// <summary>
    /// Filled once in the constructor from the settings by ShiftTimeFrameHelper.Default.
    /// </summary>
    public Dictionary<WorkShifts, ShiftTimeFrame> ShiftTimeFrameOptions { get; } = [];


    /// <summary>
    /// Set by RefurbishAsync and read later by the board and today steps.
    /// </summary>
    [ObservableProperty] private DateTime currentQueryTime = DateTime.Now;
    [ObservableProperty] private WorkShifts currentShifts = WorkShifts.LunchShift;
    [ObservableProperty] private ObservableCollection<LocationExtendDto> locations = [];

    [ObservableProperty] private ObservableCollection<DepartmentExtendDto> departments = [];

    /// <summary>
    /// Rebuilt by GetUsersAsync; UploadUserListAssignments reads it by index, so it must not change
    /// while that step runs.
    /// </summary>
    [ObservableProperty] private ObservableCollection<EmployeeViewModel> users = [];

    /// <summary>
    /// Filled twice per refresh: first with raw 7Shifts replies, then replaced by the list read
    /// back from Obteza.
    /// </summary>
    [ObservableProperty] private ObservableCollection<RespUserListAssignmentDto> userListAssignments = [];




    /// <summary>
    /// The board; RefreshEmployeeScheduledShiftsAsync and RefreshEmployeeTimePunchesAsync fill the
    /// employees inside it and add none.
    /// </summary>
    [ObservableProperty] private ObservableCollection<DesktopDepartmentViewModel>
        desktopDepartments = [];

    /// <summary>
    /// Holds only the shifts from the latest fetch; it is cleared before each fetch.
    /// </summary>
    [ObservableProperty] private ObservableCollection<RespScheduledShiftDto> scheduledShifts = [];

    /// <summary>
    /// The null-forgiving lookups assume registration; the two builders are created directly when
    /// not registered.
    /// </summary>
    public DesktopViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _sevenShiftApp = _serviceProvider.GetService<Service7ShiftApp>()!;
        _obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>()!;
        _objectMapper = _serviceProvider.GetService<IObjectMapper>()!;
        _configuration = _serviceProvider.GetService<IConfiguration>()!;
        _myProjectNameSettings7Shifts = _serviceProvider.GetService<IOptions<Option7Shifts>>()!.Value;
        // Must follow the options read, because it copies the configured time frames into
        // ShiftTimeFrameOptions.
        ShiftTimeFrameHelper.Default(ShiftTimeFrameOptions, _myProjectNameSettings7Shifts.ShiftTimeFrameOptions);
        _viewModelBuilder = _serviceProvider.GetService<ViewModelBuilder>() ?? new ViewModelBuilder(_serviceProvider);
        _timePunchsBuilder = _serviceProvider.GetService<TimePunchesBuilder>() ??
                             new TimePunchesBuilder(_serviceProvider);
    }

    /// <summary>
    /// Always logs; only forwards the message to the UI when isSendMessage is true. Every call in
    /// this class passes only the message, so these errors are logged, not broadcast.
    /// </summary>
    private static void SendError(string msg, bool isSendMessage = false)
    {
        Serilog.Log.Error(msg);
        if (isSendMessage)
        {
            WeakReferenceMessenger.Default.Send(new ViewModelMessage(msg, "Done"));
        }
    }

    public async Task RefurbishAsync(object parameter, DateTime currentDate, WorkShifts currentShifts)
    {
        try
        {
            CurrentQueryTime = currentDate;
            CurrentShifts = currentShifts;

            MultiTaskProgressViewModel taskProgresssViewModel = new MultiTaskProgressViewModel(parameter);
            // Locations are downloaded only while the list is empty, so later refreshes keep the
            // current LocationId.
            if (Locations.Count == 0)
            {
                taskProgresssViewModel.AddTask(GetLocationsAsync);
            }

            // Queued in dependency order: Users feed the assignments, Departments feed the board,
            // and the board feeds the today step.
            taskProgresssViewModel.AddTask(GetDepartmentsAsync);
            taskProgresssViewModel.AddTask(GetUsersAsync);
            taskProgresssViewModel.AddTask(GetUserListAssignments);
            taskProgresssViewModel.AddTask(RefreshEmployeesKanbanAsync);
            taskProgresssViewModel.AddTask(RefurbishTodayAsync);

            // Runs the queued steps with the progress model's own cancellation source; a
            // cancellation that escapes a step lands in the first catch.
            await taskProgresssViewModel.ExecueCommand.ExecuteAsync(taskProgresssViewModel.CancellationTokenSource
                .Token);
        }
        catch (OperationCanceledException ex)
        {
            SendError("任务被取消");
        }
        catch (Exception ex)
        {
            SendError(ex.Message);
        }
    }

    private async Task GetLocationsAsync(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            // Checked before the network call so a cancelled run makes no request.
            token.ThrowIfCancellationRequested();
            progress.Report(status.ReadyStatus("Locations", $"Downloading Locations...", 100));
            var locations = await _viewModelBuilder.GetAndUpdateLocationsAsync(CompanyId, token);
            Locations.Assigen(locations, token);

            //默认选择设置文件中的机构
            var @default = Locations.FirstOrDefault(x => x.Id == _myProjectNameSettings7Shifts.LocationId);
            // Settings id wins when present in the list, else the first location, else 0. Example:
            // settings id 5 with locations 3 and 5 gives 5; with 3 and 7 it gives 3; with no
            // locations it gives 0.
            LocationId = @default?.Id ?? Locations.FirstOrDefault()?.Id ?? 0L;

            progress.Report(status.CompletedStatus($"Downloading Locations Completed..."));
        }
        catch (OperationCanceledException ex)
        {
            progress.Report(status.ExceptionProgress($"Operation was canceled."));
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
            SendError(ex.Message);
        }
    }

    private async Task GetDepartmentsAsync(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            token.ThrowIfCancellationRequested();
            progress.Report(status.ReadyStatus("Departments", $"Downloading Departments...", 100));
            var departments = await _viewModelBuilder.GetAndUpdateDepartmentsAsync(CompanyId, token);
            Departments.Assigen(departments, token);
            progress.Report(status.CompletedStatus($"Downloading Departments Completed..."));
        }
        catch (OperationCanceledException ex)
        {
            progress.Report(status.ExceptionProgress($"Operation was canceled."));
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
            SendError(ex.Message);
        }
    }

    private async Task GetUsersAsync(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            // Unlike the other steps, no cancellation check precedes the request, and failures
            // reach only the progress report, not the log.
            progress.Report(status.ReadyStatus("Employee", $"Downloading Employee...", 100));
            var users = await _viewModelBuilder.GetAndUpdateEmployeesAsync(CompanyId,
                token);
            // Users is rebuilt from scratch; a cancel inside the loop leaves only the employees
            // added so far.
            Users.Clear();
            foreach (var user in users)
            {
                token.ThrowIfCancellationRequested();
                Users.Add(new EmployeeViewModel(_serviceProvider, user));
            }

            progress.Report(status.CompletedStatus($"Downloading Employee Completed..."));
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
        }
    }

    private async Task GetUserListAssignments(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            token.ThrowIfCancellationRequested();
            // The step total is the user count, matching the one UpdateStatus per user in
            // UploadUserListAssignments.
            progress.Report(status.ReadyStatus("Employee Assignments", $"Downloading Employee Assignments...",
                Users.Count));

            // Roles are first pushed to the Obteza service and then read back from it. The final
            // list therefore reflects what the server stored, not the raw 7Shifts replies.
            await UploadUserListAssignments(progress, status, token);
            // Calls the single-argument overload, which rebuilds the list from Obteza.
            await GetUserListAssignments(token);

            progress.Report(status.CompletedStatus($"Downloading UserListAssignments Completed..."));
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
        }
    }

    private async Task UploadUserListAssignments(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            token.ThrowIfCancellationRequested();
            UserListAssignments.Clear();
            // Caps concurrent 7Shifts requests: with 8 processors, at most 16 requests run at
            // once.
            int maxDegreeOfParallelism = Environment.ProcessorCount * 2;
            var parallelOptions = new ParallelOptions()
            {
                MaxDegreeOfParallelism = maxDegreeOfParallelism,
                CancellationToken = token
            };
            // Each index fetches one user's assignments; all fetches finish before any role is
            // uploaded.
            await Parallel.ForAsync(0, Users.Count, parallelOptions, async (i, cancellationToken) =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var user = Users[i];
                // A null reply throws, which faults the whole loop; the catch below reports it,
                // and no roles are uploaded in that run.
                var assignment = await _sevenShiftApp.GetUserListAssignments(CompanyId,
                                     user.Id,
                                     cancellationToken) ??
                                 throw new BusinessException(message: "访问7Shifts时发生错误,未请读取职员关系信息，请稍后重试。");
                assignment.User = user.EmployeeExtendDto;
                // The lock guards Add against concurrent callbacks; entries are added in
                // completion order, not in Users order.
                lock (UserListAssignments)
                {
                    UserListAssignments.Add(assignment);
                }
                progress.Report(status.UpdateStatus($"{user.LastName} {user.FirstName}..."));
            });

            // Uploads run one at a time after the parallel fetch, one call per role.
            foreach (var assignment in UserListAssignments)
            {
                if (assignment?.Data?.Roles?.Count > 0)
                {
                    foreach (var role in assignment.Data.Roles)
                    {
                        var dto = _objectMapper.Map<RespUserAssignmentRolesItem, EmployeeRoleAssignmentExtendDto>(role);
                        // Roles whose assignment has no attached user are uploaded with employee
                        // id -1.
                        dto.EmployeeId = assignment?.User?.Id ?? -1;
                        await _obtezaApp.UploadRoleAssignmentAsync(dto);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
        }
    }

    /// <summary>
    /// Reads every stored role assignment for the company and regroups it per employee, so each
    /// user gets exactly one entry, even with no roles.
    /// </summary>
    private async Task GetUserListAssignments(CancellationToken token = default)
    {
        //读取关系信息
        var roleAssignments = await _obtezaApp.FindRoleAssignmentByAsync(CompanyId, null, token);
        UserListAssignments.Clear();
        foreach (var user in Users)
        {
            RespUserListAssignmentDto assignment = new RespUserListAssignmentDto();
            assignment.User = user.EmployeeExtendDto;
            // Scans the whole assignment list for each user, so the cost grows with users times
            // assignments.
            var userRoleAssignments = roleAssignments.Where(x => x.EmployeeId == user.Id);
            foreach (var roleAssignment in userRoleAssignments)
            {
                //abp获取对象然后赋值
                var role = _objectMapper.Map<EmployeeRoleAssignmentExtendDto, RespUserAssignmentRolesItem>(roleAssignment);
                assignment.Data.Roles.Add(role);
            }

            UserListAssignments.Add(assignment);
        }
    }


    /// <summary>
    /// 刷新排班看板
    /// </summary>
    private async Task RefreshEmployeesKanbanAsync(IProgress<ProgressStatus> progress, ProgressStatus status,
        CancellationToken token = default)
    {
        try
        {
            token.ThrowIfCancellationRequested();
            progress.Report(status.ReadyStatus("Employees Kanban", $"Downloading Employees Kanban...", 100));
            // Only departments of the current company and location are passed in, so departments
            // of other locations never reach the board.
            var departments = await _viewModelBuilder.BuildDesktopAsync(
                CompanyId,
                CurrentQueryTime,
                Departments.Where(x => x.CompanyId == CompanyId && x.LocationId == LocationId)
                    .ToList(),
                token);

            DesktopDepartments.Assigen(departments, token);
            progress.Report(status.CompletedStatus($"Downloading Employees Kanban Completed..."));
        }
        catch (Exception ex)
        {
            progress.Report(status.ExceptionProgress(ex.Message));
        }
    }

    /// <summary>
    /// 获取职员的排班情况
    /// </summary>
    /// <param name="weekDate"></param>
    /// <param name="cancellationToken"></param>
    /// <exception cref="BusinessException"></exception>
    private async Task GetScheduledShiftsAsync(DateTime weekDate, CancellationToken cancellationToken = default)
    {
        // Cleared before the fetch, so a failed fetch leaves the list empty rather than stale.
        ScheduledShifts.Clear();
        // The time of day is dropped and only the date is sent to 7Shifts.
        var scheduledShifts = await _sevenShiftApp.GetScheduledShiftsAsync(
                                  CompanyId,
                                  LocationId,
                                  weekDate.Date, cancellationToken) ??
                              throw new BusinessException(message: "访问7Shifts时发生错误,未请读取排班信息，请稍后重试。");
        foreach (var shift in scheduledShifts.Data)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ScheduledShifts.Add(shift);
        }
    }

    /// <summary>
    /// 刷新排班情况
    /// </summary>
    /// <param name="currentWeekDate"></param>
    /// <param name="cancellationToken"></param>
    public async Task RefreshEmployeeScheduledShiftsAsync(DateTime currentWeekDate,
        CancellationToken cancellationToken = default)
    {
        #region 刷新该周的排班

        await GetScheduledShiftsAsync(currentWeekDate, cancellationToken);
        //刷新该周的排班
        foreach (var department in DesktopDepartments)
        {
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var employee in department.Employees)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Shifts with UserId 0 match every employee of the department as well as the
                // employee's own shifts.
                var shifts = ScheduledShifts.Where(x =>
                    x.CompanyId == CompanyId && x.LocationId == LocationId && x.DepartmentId == department.DepartmentId
                    && (x.UserId == employee.User.Id || x.UserId == 0));
                employee.ScheduledShifts.Clear();
                // Reset before recomputing so a flag from an earlier date cannot carry over.
                employee.HasBeenScheduled = false;
                foreach (var shift in shifts)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    employee.ScheduledShifts.Add(shift);
                }

                if (!employee.HasBeenScheduled)
                {
                    // True when any matched shift, checked again against the department's
                    // BaseModel ids, starts on the query date.
                    employee.HasBeenScheduled = employee.ScheduledShifts.Any(x =>
                    {
                        if (x.CompanyId == department.BaseModel.CompanyId &&
                            x.LocationId == department.BaseModel.LocationId &&
                            x.DepartmentId == department.BaseModel.Id)
                        {
                            if (x.UserId == employee.User.Id || x.UserId == 0)
                            {
                                return HasSchedulingTime(x.Start, x.End, currentWeekDate);
                            }
                        }

                        return false;
                    });
                }
            }
        }

        await Task.CompletedTask;

        #endregion
    }

    /// <summary>
    /// 是否在当前排班时间内
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <param name="currentDate"></param>
    /// <returns></returns>
    private static bool HasSchedulingTime(string startTime, string endTime, DateTime currentDate)
    {
        //解析开始时间，看是否为当天
        if (DateTimeOffset.TryParse(startTime, out var startDate))
        {
            // Start is read as an offset time and moved to local time before comparing dates; End
            // is ignored and an unparseable start counts as not scheduled. Example: 23:30 UTC in a
            // UTC+8 zone is 07:30 the next local day, so it matches the next date.
            return currentDate.Date == startDate.ToLocalTime().Date;
        }

        return false;
    }

    /// <summary>
    /// 刷新排班和打卡时间
    /// </summary>
    /// <param name="currentDate"></param>
    /// <param name="cancellationToken"></param>
    public async Task RefreshEmployeeTimePunchesAsync(DateTime currentDate, WorkShifts workShifts,
        CancellationToken cancellationToken = default)
    {
        #region 打卡

        //刷新员工打卡
        var timePunches = await _timePunchsBuilder.GetEmployeeDailyTimePunchesOfDepartment(
            CompanyId, LocationId,
            currentDate, workShifts, null, cancellationToken
        );
        // Punches are fetched once for the location, date and shift, then handed out per employee
        // by company, location, department BaseModel.Id and employee id.
        foreach (var dept in DesktopDepartments)
        {
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var emp in dept.Employees)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var details = timePunches.Where(x =>
                    x.CompanyId == dept.BaseModel.CompanyId && x.LocationId == dept.BaseModel.LocationId
                                                            && x.DepartmentId == dept.BaseModel.Id &&
                                                            x.EmployeeId == emp.User.Id);

                // Cleared per employee so the list holds only the latest fetch; each punch detail
                // becomes one item.
                emp.TimePunches.Clear();
                foreach (var item in details)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    foreach (var detail in item.Details)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        emp.TimePunches.Add(new DesktopEmployeeTimePunchItemViewModel(detail.TimePunch));
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Needs the board built first, because it only fills employees already in DesktopDepartments.
    /// </summary>
    private async Task RefurbishTodayAsync(IProgress<ProgressStatus> progress,
        ProgressStatus status, CancellationToken token = default)
    {
        try
        {
            progress.Report(status.ReadyStatus("Today", $"Refurbish Schedules...", 100));
            // Shifts come first, then punches, both for the date and shift stored by
            // RefurbishAsync.
            await RefreshEmployeeScheduledShiftsAsync(CurrentQueryTime, token);

            progress.Report(status.ReadyStatus("Today", $"Refurbish Time Punches ...", 100));
            await RefreshEmployeeTimePunchesAsync(CurrentQueryTime, CurrentShifts, token);

            progress.Report(status.CompletedStatus($"Refurbish Today Completed..."));
        }
        catch (Exception ex)
        {
            // Any failure, cancellation included, stops the remaining part of this step and is
            // reported and logged.
            progress.Report(status.ExceptionProgress(ex.Message));
            SendError(ex.Message);
        }
    }
}
