/*
 * Shows a dialog that lists time punches for the location and department chosen on a query
 * toolbar. The constructor subscribes to the toolbar's QueryEvent. Each event loads roles once,
 * clears the grid and fetches the punches. It then joins each punch with Users, the roles and the
 * toolbar's location and department lists to fill Data. A query counter drops the results of any
 * query that a later one has overtaken, and failures are logged and sent to the main window as a
 * message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Obteza.TimeShifts.Organization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.UC;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.SevenShift.Dtos.Report;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models
{
    public partial class TimePunchesViewModel : ObservableObject
    {
        private Service7ShiftApp _sevenShiftApp;
        private Option7Shifts _settings;

        private readonly QueryToolbarViewModel _queryToolbar;

        private TimePunchesWindow _window;

        private IList<RespRoleDto> _roles;

        /// <summary>
        /// Number of queries started so far; each handler keeps its own value to tell, after its
        /// awaits, whether it is still the latest.
        /// </summary>
        private int _queries;

        [ObservableProperty]
        private ObservableCollection<TimeClockingReportData> data=new();

        public IList<EmployeeExtendDto> Users { get; set; }

        public TimePunchesViewModel(IServiceProvider serviceProvider, QueryToolbarViewModel model)
        {
            _sevenShiftApp = serviceProvider.GetService<Service7ShiftApp>();
            
            _settings = serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
            _queryToolbar = model;
            _queryToolbar.Title = "Time Punches";
            _queryToolbar.QueryEvent += QueryToolbarQueryEvent;
        }

        /// <summary>
        /// async void, so an exception thrown after an await is not returned to the caller; the
        /// catch below shows it instead.
        /// </summary>
        private async void QueryToolbarQueryEvent(object? sender, QueryToolbarViewModel.QueryToolbarArgs e)
        {
            try
            {
                if (e.Location == null || e.Department == null) return;
                // The increment comes before any await, so an event raised while this one waits
                // for roles or punches gets a larger number.
                var query = ++_queries;
                // Roles are fetched once and kept; if the request throws, _roles stays null and
                // the next query tries again.
                if(_roles==null)
                    _roles=(await _sevenShiftApp.GetRolesList(_settings.CompanyId)).Data;
                Data.Clear();
                var timePunches = await _sevenShiftApp.GetListTimePunchesAsync(_settings.CompanyId, e.Location.Id, e.Department.Id);
                // A later query has cleared the grid meanwhile and fills it itself.
                if (query != _queries) return;
                if (timePunches != null && timePunches.Data.Any())
                {
                    string notFound = "not found";
                    foreach (var item in timePunches.Data)
                    {
                        // A punch whose user id matches nothing still gets a row, with "not found"
                        // in both name fields; the role, location and department lookups below
                        // fall back the same way.
                        var user = Users.FirstOrDefault(x=>x.Id==item.UserId)
                            ??
                            new() { LastName = notFound, FirstName = notFound };
                        var role = _roles.FirstOrDefault(x => x.Id == item.RoleId)
                            ?? new() { Name = notFound };

                        // Locations and departments come from the event arguments, not from a
                        // service call, so only the toolbar's own lists are matched.
                        var location = e.Locations.FirstOrDefault(x => x.Id == item.LocationId)
                            ?? new() { Name = notFound };
                        var department= e.Departments.FirstOrDefault(x => x.Id == item.DepartmentId)
                            ?? new() { Name = notFound };
                        Data.Add(new TimeClockingReportData()
                        {
                            TimePunches=item,
                            User=user,
                            Role= role,
                            Location=location,
                            Department=department
                        });
                    }
                
                }
            }
            catch (Exception ex)
            {
                // A failed request ends the query with its message in the main window's snackbar.
                Serilog.Log.Error(ex, ex.Message);
                WeakReferenceMessenger.Default.Send(new ViewModelMessage(ex.Message, "Done"));
            }
            await Task.CompletedTask;
        }

        public void ShowDialog()
        {
            // The toolbar control's DataContext is the shared toolbar view model, so its queries
            // reach the handler subscribed in the constructor; ShowDialog blocks until the window
            // closes.
            _window = new TimePunchesWindow()
            {
                QueryToolbar = { DataContext=_queryToolbar},
                DataContext = this
            };
            _window.ShowDialog();
            
        }
    }
}
