/*
 * Pulls locations, departments and users from _sevenShiftApp, maps each to an extended DTO,
 * uploads it through _obtezaApp and returns what the uploads give back. It also builds the desktop
 * department view models from a list of departments. Every dependency is resolved from the service
 * provider in the constructor, where ShiftTimeFrameOptions is also filled from the configured
 * Option7Shifts values. Each batch runs its items concurrently with Task.WhenAll, whose result
 * array keeps the order of the source items, so the returned lists follow the order _sevenShiftApp
 * reported.
 */
using Obteza.TimeShifts.Organization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using DraveLia.MyProjectName.Settings;
using System.Linq;
using System.Windows;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace DraveLia.MyProjectName.Models.Core
{
    public class ViewModelBuilder : ITransientDependency
    {
        private readonly IServiceProvider     _serviceProvider;
        private readonly Service7ShiftApp     _sevenShiftApp;
        private readonly ServiceObtezaApp  _obtezaApp;
        private readonly IObjectMapper        _objectMapper;
        private readonly Option7Shifts        _myProjectNameSettings7Shifts;
        public Dictionary<WorkShifts, ShiftTimeFrame> ShiftTimeFrameOptions { get; } = [];
        public ViewModelBuilder(IServiceProvider serviceProvider)
        {
            _serviceProvider               = serviceProvider;
            // The null-forgiving operators let an unregistered service pass here as null, and it
            // then surfaces as a NullReferenceException at first use.
            _sevenShiftApp                 = serviceProvider.GetService<Service7ShiftApp>()!;
            _obtezaApp                  = serviceProvider.GetService<ServiceObtezaApp>()!;
            _objectMapper                  = serviceProvider.GetService<IObjectMapper>()!;
            _myProjectNameSettings7Shifts  = serviceProvider.GetService<IOptions<Option7Shifts>>()!.Value!;

            ShiftTimeFrameHelper.Default(ShiftTimeFrameOptions, _myProjectNameSettings7Shifts.ShiftTimeFrameOptions);
        }
        public async Task<List<LocationExtendDto>> GetAndUpdateLocationsAsync(long companyId, CancellationToken cancellationToken)
        {
            var respLocationListResult = await _sevenShiftApp.GetLocationsAsync(companyId, cancellationToken);
            // A null result, null Data or an empty list all yield an empty list without calling
            // _obtezaApp.
            if (respLocationListResult?.Data == null || respLocationListResult.Data.Count == 0)
            {
                return [];
            }

            // Each location is mapped and uploaded concurrently, and cancellation is checked once
            // per item before mapping. A null mapper or a null mapping result throws
            // InvalidOperationException, which faults the whole WhenAll.
            var results = await Task.WhenAll(respLocationListResult.Data.Select(async location =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var mappedLocation = _objectMapper?.Map<RespLocationDto, LocationExtendDto>(location)
                                     ?? throw new InvalidOperationException($"Mapping failed for location: {location}");

                return await _obtezaApp.UploadLocationAsync(mappedLocation, cancellationToken);
            })).ConfigureAwait(false);

            return [.. results];
        }
        
        public async Task<List<DepartmentExtendDto>> GetAndUpdateDepartmentsAsync(long companyId, CancellationToken cancellationToken)
        {
            var respDepartmentListResult = await _sevenShiftApp.GetDepartmentsAsync(companyId, cancellationToken);
            if (respDepartmentListResult?.Data == null || respDepartmentListResult.Data.Count == 0)
            {
                return [];
            }

            var results = await Task.WhenAll(respDepartmentListResult.Data.Select(async item =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var mappedDepartment = _objectMapper?.Map<RespDepartmentDto, DepartmentExtendDto>(item)
                                       ?? throw new InvalidOperationException($"Mapping failed for department: {item}");

                return mappedDepartment = await _obtezaApp.UploadDepartmentAsync(mappedDepartment, cancellationToken);
            })).ConfigureAwait(false);

            return [.. results];
        }

        public async Task<List<EmployeeExtendDto>> GetAndUpdateEmployeesAsync(long companyId, CancellationToken cancellationToken)
        {
            var respUserListResult = await _sevenShiftApp.GetUsersAsync(companyId, cancellationToken);
            if (respUserListResult?.Data == null || respUserListResult.Data.Count == 0)
            {
                return [];
            }

            // This lambda is not async and returns the upload task directly. A cancellation or
            // mapping exception is therefore thrown while Task.WhenAll enumerates the tasks,
            // before anything is awaited, and uploads already started for earlier users keep
            // running.
            var results = await Task.WhenAll(respUserListResult.Data.Select(item =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var mappedEmployee = _objectMapper?.Map<RespUserDto, EmployeeExtendDto>(item)
                                     ?? throw new InvalidOperationException($"Mapping failed for employee: {item}");

                return _obtezaApp.UploadEmployeeAsync(mappedEmployee, cancellationToken);
            })).ConfigureAwait(false);

            return [.. results];
        }
        /// <summary>
        /// Loads the company's stored employees once. Then, for each department, it fetches that
        /// department's users from _sevenShiftApp and keeps the stored employees whose Id matches
        /// one of them, ordered by EmployeeId. Departments are processed concurrently, and the
        /// result keeps the order of the departments argument.
        /// </summary>
        public async Task<List<DesktopDepartmentViewModel>> BuildDesktopAsync(long companyId, DateTime dateTime, List<DepartmentExtendDto> departments, CancellationToken cancellationToken)
        {
            // With ConfigureAwait(false), the rest of the method, including building the view
            // models, may continue away from the caller's synchronization context.
            var employees = await _obtezaApp.FindEmployeeByAsync(companyId, null, cancellationToken).ConfigureAwait(false);
            var buildTasks = departments.Select(async department =>
            {
                var desktopDepartment = new DesktopDepartmentViewModel(department);

                var sevenShiftEmployees = await _sevenShiftApp.GetUsersAsync(department.CompanyId, department.LocationId, department.Id, cancellationToken);
                // When a department's user list has null Data, the == true comparison rejects
                // every employee, so that department gets an empty Employees collection. The match
                // is a linear scan of the department's users for each stored employee.
                var filteredEmployees = employees.Where(dbEmployee =>
                    sevenShiftEmployees.Data?.Any(sevenShiftEmployee =>
                        sevenShiftEmployee.Id == dbEmployee.Id) == true).OrderBy(x=>x.EmployeeId).ToList();

                desktopDepartment.Employees = new(filteredEmployees.Select(employee =>
                    new DesktopEmployeeViewModel(_serviceProvider, department, employee, dateTime)));

                return desktopDepartment;
            });

            var results = await Task.WhenAll(buildTasks).ConfigureAwait(false);
            return results.ToList();
        }
    }
}
