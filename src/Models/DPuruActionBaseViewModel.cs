/*
 * Base view model for one time-punch action: it holds the company, location, department, employee,
 * role, punch and break data as observable properties that a view can bind to and change
 * notifications can track. Subclasses fill these properties in their constructors, override
 * ExecuteAsync to make the service call, and report the outcome through ResultMessage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models
{
    public partial class DPuruActionBaseViewModel : ObservableObject
    {
        /// <summary>
        /// Kept so that subclasses can resolve more services than the one fetched below.
        /// </summary>
        protected readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// GetService returns null when Service7ShiftApp is not registered, and then this field
        /// stays null for the object's whole life.
        /// </summary>
        public readonly Service7ShiftApp _7ShiftApp;

        [ObservableProperty]
        private long companyId;

        [ObservableProperty]
        private long locationId;

        [ObservableProperty]
        private string locationName;

        [ObservableProperty]
        private long departmentId;

        [ObservableProperty]
        private string departmentName;

        [ObservableProperty]
        private long employeeId;

        [ObservableProperty]
        private string employeeName;

        [ObservableProperty]
        private long roleId;

        [ObservableProperty]
        private string roleName;

        [ObservableProperty]
        private long punchId;

        [ObservableProperty]
        private long timePunchId;

        /// <summary>
        /// Starts as an empty collection so that subclasses can Add to it straight away; assigning
        /// a new collection through the generated property raises a change notification.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RespTimePunchDto.RespTimePunchBreakDto> breaks = new();

        [ObservableProperty]
        private string actionName = string.Empty;

        [ObservableProperty]
        private string actionDescription = string.Empty;

        [ObservableProperty]
        private string resultMessage = string.Empty;

        public DPuruActionBaseViewModel(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _7ShiftApp = _serviceProvider.GetService<Service7ShiftApp>();
        }

        /// <summary>
        /// The default completes at once and does nothing, so an action that does not override it
        /// leaves ResultMessage empty.
        /// </summary>
        public virtual async Task ExecuteAsync()
        {
            await Task.CompletedTask;
        }
    }
}
