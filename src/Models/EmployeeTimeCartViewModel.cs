/*
 * Builds a weekly time-card grid of employees against seven days. When the query toolbar fires, it
 * takes the first seven available days, fetches that location and department's time punches and
 * shifts through the Service7ShiftApp client, groups the punches by employee and weekday, and
 * attaches each employee's pay-period totals before filling Data. ToggleWeek reruns the same query
 * over another seven-day slice of the days saved by the last query. ShowDialog has to run first,
 * because Query writes the column headers of the window it creates, and a counter of started
 * queries lets a slow run drop its results once a newer one has begun.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.TimePunches;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.Views;

namespace DraveLia.MyProjectName.Models;

public partial class EmployeeTimeCartViewModel : ObservableObject
{
    private readonly Service7ShiftApp _sevenShiftApp;
    private readonly Option7Shifts _settings;
    private readonly QueryToolbarViewModel _queryToolbar;
    private EmployeeTimeCartWindow? _window;
    private QueryToolbarViewModel.QueryToolbarArgs _queryToolbarArgs;
    private readonly IServiceProvider _serviceProvider;
    private IList<RespRoleDto>? _roles;
    private IList<DraveLia.MyProjectName.SevenShift.Dtos.Shift>? _shift;
    private TimePunchesBuilder _timePunchsBuilder;
    /// <summary>
    /// Counts started queries; each run keeps its own number and compares it after its last await.
    /// </summary>
    private int _queries;

    public IList<EmployeeExtendDto> Users { get; set; }

    /// <summary>
    /// All days of the last query's selection, which ToggleWeek slices. Before any query it is
    /// empty, so ToggleWeek then clears Weeks and Query returns early on the missing arguments.
    /// </summary>
    private List<AvailableDayOfWeekModel> AvailableDays = new();

    [ObservableProperty] private List<AvailableDayOfWeekModel> _weeks = new();

    [ObservableProperty]
    private ObservableCollection<EmployeeTimeCartData> _data = new();

    /// <summary>
    /// Subscribes to the shared toolbar's QueryEvent, so every toolbar query reaches
    /// QueryToolbarQueryEvent for as long as this model lives.
    /// </summary>
    public EmployeeTimeCartViewModel(QueryToolbarViewModel model,
        Service7ShiftApp sevenShiftApp, IOptions<Option7Shifts> settings,
        IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _sevenShiftApp = sevenShiftApp;
        _settings = settings.Value;
        _timePunchsBuilder = new TimePunchesBuilder(serviceProvider);
        _queryToolbar = model;
        _queryToolbar.Title = "Employee Time Cart";
        _queryToolbar.QueryEvent += QueryToolbarQueryEvent;
    }

    /// <summary>
    /// skip is parsed from its string form; for example "7" shows the eighth to fourteenth days of
    /// AvailableDays. The list is changed in place, and the rerun query writes the new day names
    /// into the grid headers.
    /// </summary>
    [RelayCommand]
    public void ToggleWeek(object skip)
    {
        _weeks.Clear();
        _weeks.AddRange(AvailableDays.Skip(int.Parse(skip.ToString()!)).Take(7).ToList());

        Query(_queryToolbarArgs);
    }

    private async void QueryToolbarQueryEvent(object? sender, QueryToolbarViewModel.QueryToolbarArgs e)
    {
        _weeks.Clear();
        _weeks.AddRange(e.SelectDate.AvailableDays.Take(7));

        // Saved so that ToggleWeek can rerun with the same location, department and date
        // selection.
        _queryToolbarArgs = e;

        Query(e);
    }

    private async void Query(QueryToolbarViewModel.QueryToolbarArgs e)
    {
        try
        {
            // Nothing is cleared or loaded until a query has run with a location and a department.
            if (e?.Location == null || e.Department == null)
            {
                return;
            }
            // Numbered only after the argument check, so runs that return early do not invalidate
            // a run in progress.
            var query = ++_queries;

            if (_roles == null)
            {
                // Roles are fetched once and kept for the life of this model; later queries reuse
                // them.
                _roles = (await _sevenShiftApp.GetRolesList(_settings.CompanyId)).Data;
            }

            // Clears the grid before any request, so a query that finds no punches or fails leaves
            // it empty.
            Data.Clear();

            // Later ToggleWeek calls slice this selection.
            AvailableDays = e.SelectDate.AvailableDays.ToList();

            for (int i = 0; i < 7; i++)
            {
                // Columns 1 to 7 take the visible day names and column 0 is left as it is. _weeks
                // needs at least seven entries, or the index throws into the catch.
                _window.DataGrid.Columns[i + 1].Header = _weeks[i].DisplayValue;
            }

            // gte and lte are the first and last visible days; both requests and the scheduled hours
            // run to the midnight ending lte, so they cover the same seven whole days.
            var gte = _weeks.First().Key;
            var lte = _weeks.Last().Key;

            // Shifts load in parallel with the punches; _shift is only set from this query's own task
            // after Wait, and only when punches exist.
            var shiftTask = Task.Run(async () =>
            {
                return (await _sevenShiftApp.GetShiftsList(_settings.CompanyId, e.Location!.Id, e.Department.Id, startLte: lte.AddDays(1), startGte: gte)).Data;
            });
        
            var timePunches = await _sevenShiftApp.GetListTimePunchesAsync(
                _settings.CompanyId,
                e.Location.Id,
                e.Department.Id,
                clockedInGte: gte,
                clockedInLte: lte.AddDays(1));

            // With no punches the grid stays empty and the shift result is never read.
            if (timePunches != null && timePunches.Data.Any())
            {
                shiftTask.Wait();
                _shift = shiftTask.Result;
            
                var tempData = new List<EmployeeTimeCartData>();

                // Only users who have punches get a row; users without punches in the range do not
                // appear.
                foreach (var userId in timePunches.Data.Select(x => x.UserId).Distinct())
                {
                    // First throws when a punch belongs to a user missing from Users, which ends this
                    // handler through the catch below.
                    var user = Users.First(x => x.Id == userId);
                    var userPunches = timePunches.Data.Where(x => x.UserId == userId);

                    // Each weekday bucket filters by the weekday of the clock-in. The range spans
                    // seven consecutive days, so each bucket holds a single date. Shifts with
                    // UserId 0 go to every employee. These Where queries are lazy and run when the
                    // grid reads them.
                    var employeeData = new EmployeeTimeCartData()
                    {
                        User = user,
                        ShiftInfo = new ShiftInfo()
                        {
                            Shifts = _shift.Where(x => x.UserId == userId || x.UserId == 0),
                            Gte = gte,
                            Lte = lte.AddDays(1)
                        },
                        Sun = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Sunday)
                        },
                        Mon = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Monday)
                        },
                        Tue = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Tuesday)
                        },
                        Wed = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Wednesday)
                        },
                        Thu = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Thursday)
                        },
                        Fri = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Friday)
                        },
                        Sat = new WeekData()
                        {
                            TimePunchesItems = userPunches.Where(x => x.ClockedInDateTime.DayOfWeek == DayOfWeek.Saturday)
                        },
                    };

                    tempData.Add(employeeData);
                }

                // Built for every entry in Users, not only for users with punches.
                var employees = new List<EmployeeViewModel>();
            
                foreach (var employeeExtendDto in Users)
                {
                    employees.Add(new EmployeeViewModel(_serviceProvider, employeeExtendDto));
                }

                // The pay-period totals share each day's pool among all of Users, as the tips sheet does,
                // and use the toolbar's year and week together with the configured location, not the
                // location chosen in the toolbar.
                var reportPayrollPeriod = await _timePunchsBuilder.GetWeekTimePunchesOfPayrollWeek(_settings.CompanyId,
                    _settings.LocationId, _queryToolbarArgs.SelectDate.CurrentYear.GetValueOrDefault(),
                    _queryToolbarArgs.SelectDate.CurrentWeek.GetValueOrDefault(), employees.AsQueryable(), null, CancellationToken.None);
                // A later query has cleared the grid meanwhile and fills it itself.
                if (query != _queries) return;

                for (int i = 0; i < tempData.Count; i++)
                {
                    // Matched by employee Id; FirstOrDefault leaves ReportPayPeriod null for an
                    // employee without a payroll entry.
                    tempData[i].ReportPayPeriod =
                        reportPayrollPeriod.FirstOrDefault(x => x.Employee.Id == tempData[i].User.Id);

                    _data.Add(tempData[i]);
                }
            }
        }
        catch (Exception ex)
        {
            // A failed request or a punch of an employee missing from Users ends the query with its
            // message in the main window's snackbar.
            Serilog.Log.Error(ex, ex.Message);
            WeakReferenceMessenger.Default.Send(new ViewModelMessage(ex.Message, "Done"));
        }

        await Task.CompletedTask;
    }

    public void ShowDialog()
    {
        // A new window is created on each call. ShowDialog blocks until it closes, and queries
        // fired from its toolbar write into this window.
        _window = new EmployeeTimeCartWindow();
        _window.QueryToolbar.DataContext = _queryToolbar;
        _window.DataContext = this;
        _window.ShowDialog();
    }
}
