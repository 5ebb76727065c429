/*
 * Drives a query toolbar whose location, department and user lists come from the 7shifts service
 * for the company set in Option7Shifts. The selections are chained: a new location reloads its
 * departments and users, and a new department reloads the users. The Loaded command fills the
 * location list and the company-wide user list. SelectWeekAsync shows the date selector in a
 * dialog, and QueryAsync raises QueryEvent with the current selections and lists. Every service is
 * resolved from the provider in the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obteza.TimeShifts.Organization;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Volo.Abp;
using Volo.Abp.ObjectMapping;
using static DraveLia.MyProjectName.Models.UC.QueryToolbarViewModel;

namespace DraveLia.MyProjectName.Models.UC
{
   public partial class QueryToolbarViewModel : ObservableObject
   {
      private Service7ShiftApp _sevenShiftApp;
      /// <summary>
      /// Every call on it uses ?., so when no mapper is registered each Map result is null and the
      /// lists get no entries.
      /// </summary>
      private readonly IObjectMapper _objectMapper;
      private readonly ServiceObtezaApp _obtezaApp;
      private Option7Shifts _settings7Shifts;

      [ObservableProperty]
      ObservableCollection<LocationExtendDto> locations;
      [ObservableProperty]
      ObservableCollection<DepartmentExtendDto> departments;
      [ObservableProperty]
      ObservableCollection<RespUserDto> users;
      /// <summary>
      /// These use hand-written setters instead of [ObservableProperty] so that a new selection can
      /// start the dependent reloads.
      /// </summary>
      private LocationExtendDto location;
      private DepartmentExtendDto department;
      [ObservableProperty]
      private RespUserDto user;

      [ObservableProperty]
      DateSelectorModel dateSelector;

      public QueryToolbarViewModel(IServiceProvider serviceProvider)
      {
         _sevenShiftApp = serviceProvider.GetService<Service7ShiftApp>();
         _objectMapper = serviceProvider.GetService<IObjectMapper>();
         _obtezaApp = serviceProvider.GetService<ServiceObtezaApp>();
         _settings7Shifts = serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
         // Sets the backing fields directly, so no change notifications are raised during
         // construction.
         locations = [];
         departments = [];
         users = [];
         dateSelector = new DateSelectorModel();
      }

      public string Title { get; set; }

      public LocationExtendDto Location
      {
         get => location;
         set
         {
            // Clearing the location empties Departments without raising PropertyChanged, and it
            // leaves the department field and the users unchanged.
            if (value == null)
            {
               location = null;
               Departments.Clear();
               return;
            }
            // SetProperty returns false for the same value, so picking the current location again
            // reloads nothing. The loads are not awaited. GetDepartments nulls the department
            // before its first await, so GetUsers then queries by location only.
            if (SetProperty(ref location, value))
            {
               GetDepartments();
               GetUsers();
            }
         }
      }

      public DepartmentExtendDto Department
      {
         get => department;
         set
         {
            // The "All" entries are created without an Id, so their default value fails the Id > 0
            // checks in GetUsers and the user query widens.
            if (SetProperty(ref department, value))
            {
               GetUsers();
            }
         }
      }



      [RelayCommand]
      public async Task Loaded()
      {
         // Neither load is awaited, so both requests run at the same time.
         GetLocations();
         GetUsers();
      }

      private async Task GetUsers()
      {
         Users.Clear();
         RespUserListDto respUserListDto = null;
         // Both Ids positive gives a location-and-department query, a positive location Id alone
         // gives a location query, and anything else, such as the "All" location, gives a
         // company-wide query.
         if (location?.Id > 0)
         {
            if (department?.Id > 0)
            {
               respUserListDto = await _sevenShiftApp.GetUsersAsync(_settings7Shifts.CompanyId, location.Id, department.Id);
            }
            else
            {
               respUserListDto = await _sevenShiftApp.GetUsersAsync(_settings7Shifts.CompanyId, location.Id);
            }
         }
         else
         {
            respUserListDto = await _sevenShiftApp.GetUsersAsync(_settings7Shifts.CompanyId);
         }
         if (respUserListDto != null)
         {
            foreach (var user in respUserListDto.Data)
            {
               Users.Add(user);
            }
         }
         await Task.CompletedTask;
      }

      private async Task GetLocations()
      {
         // A null response throws BusinessException before the existing list is touched.
         var respLocations = await _sevenShiftApp.GetLocationsAsync(_settings7Shifts.CompanyId) ?? throw new BusinessException("访问7Shifts时发生错误,未请读取位置信息，请稍后重试。");
         // A second load replaces the list, with its "All" entry, instead of appending to it.
         Locations.Clear();
         foreach (var respLocation in respLocations.Data)
         {
            var mappedLocation = _objectMapper?.Map<RespLocationDto, LocationExtendDto>(respLocation);
            if (mappedLocation != null)
            {
               // "All" goes in just before the first mapped location, so an empty or unmapped
               // result leaves the list with no "All" entry.
               if (locations.Count == 0)
               {
                  locations.Add(new LocationExtendDto() { Name = "All" });
               }
               locations.Add(mappedLocation);
            }
         }
      }

      private async Task GetDepartments()
      {
         // The department is cleared without the Department setter's user load: the Location
         // setter loads the new location's users itself.
         SetProperty(ref department, null, nameof(Department));
         Departments.Clear();
         // The request also runs for the "All" location, using its default Id.
         var departments = await _sevenShiftApp.GetDepartmentsAsync(_settings7Shifts.CompanyId, Location.Id);
         if (departments != null)
         {
            foreach (var department in departments.Data)
            {
               var mappedDepartment = _objectMapper?.Map<RespDepartmentDto, DepartmentExtendDto>(department);
               if (mappedDepartment != null)
               {
                  if (Departments.Count == 0)
                  {
                     Departments.Add(new DepartmentExtendDto() { Name = "All" });
                  }
                  Departments.Add(mappedDepartment);
               }
            }
         }
      }


      [RelayCommand]
      private async Task SelectWeekAsync(object parameter)
      {
         if (parameter is FrameworkElement dialog)
         {
            dialog.DataContext = DateSelector;
            // The closing handler is empty, so the chosen dates exist only in the shared
            // DateSelector object that the dialog edits.
            await DialogHost.Show(dialog, "QueryToolbarViewDialogHost", async (object sender, DialogClosingEventArgs eventArgs) =>
            {
            });
         }
      }
      public event EventHandler<QueryToolbarArgs> QueryEvent;
      /// <summary>
      /// 启动查询
      /// </summary>
      [RelayCommand]
      private async Task QueryAsync()
      {
         // ToList gives the handler its own list instances, so later reloads do not change them,
         // while Location, Department, User and DateSelector are passed as the same objects.
         QueryEvent?.Invoke(this, new QueryToolbarArgs()
         {
            Location = Location,
            Department = Department,
            SelectDate = DateSelector,
            Locations = Locations.ToList(),
            Departments = Departments.ToList(),
            User = User
         });

         await Task.CompletedTask;
      }

      public class QueryToolbarArgs
      {
         public List<LocationExtendDto> Locations { get; set; }
         public List<DepartmentExtendDto> Departments { get; set; }
         public LocationExtendDto Location { get; set; }
         public DepartmentExtendDto Department { get; set; }
         public DateSelectorModel SelectDate { get; set; }
         public RespUserDto User { get; set; }
      }
   }
}
