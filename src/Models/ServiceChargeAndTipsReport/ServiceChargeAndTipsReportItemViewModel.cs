/*
 * Holds one employee's row in a service charge and tips report: identity fields, per-shift totals,
 * and separate Lunch and Dinner breakdowns. The toolkit's generator turns each
 * [ObservableProperty] field into a public property that raises change notifications, while Total
 * is summed from Lunch and Dinner on each read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport
{
    public partial class ServiceChargeAndTipsReportItemViewModel : ObservableObject
    {
        [ObservableProperty]
        private EmployeeExtendDto? employee;

        [ObservableProperty]
        private long companyId;

        [ObservableProperty]
        private string punchId;

        [ObservableProperty]
        private string employeeId;

        [ObservableProperty]
        private string lastName;

        [ObservableProperty]
        private string firstName;

        [ObservableProperty]
        private string chineseName;

        [ObservableProperty]
        private string title;

        [ObservableProperty]
        private decimal tipPoint;

        [ObservableProperty]
        private decimal lunchServiceChargeTotal;

        [ObservableProperty]
        private decimal lunchTipsTotal;

        [ObservableProperty]
        private decimal dinnerServiceChargeTotal;

        [ObservableProperty]
        private decimal dinnerTipsTotal;

        /// <summary>
        /// Replacing the Lunch object also raises a change for Total, so bound views re-read the
        /// sum.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Total))]
        private ServiceChargeAndTipsReportItemShiftsViewModel lunch;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Total))]
        private ServiceChargeAndTipsReportItemShiftsViewModel dinner;

        /// <summary>
        /// No property is generated for this field; the constructor creates one instance, which the
        /// Total getter overwrites in place.
        /// </summary>
        private ServiceChargeAndTipsReportItemShiftsViewModel total;

        public ServiceChargeAndTipsReportItemViewModel(
            EmployeeExtendDto employee)
        {
            // These go through the generated setters and so raise notifications; the name and ID
            // fields start empty and are not filled from employee here.
            Employee = employee;
            PunchId = string.Empty;
            EmployeeId = string.Empty;
            LastName = string.Empty;
            FirstName = string.Empty;
            ChineseName = string.Empty;
            Title = string.Empty;
            TipPoint = 0.00M;
            LunchServiceChargeTotal = 0.00M;
            LunchTipsTotal = 0.00M;
            DinnerServiceChargeTotal = 0.00M;
            DinnerTipsTotal = 0.00M;
            Lunch = new ServiceChargeAndTipsReportItemShiftsViewModel();
            Dinner = new ServiceChargeAndTipsReportItemShiftsViewModel();
            total = new ServiceChargeAndTipsReportItemShiftsViewModel();
        }

        public ServiceChargeAndTipsReportItemShiftsViewModel Total
        {
            get
            {
                // Sums field by field on every read; for example, Lunch.Pts 3 and Dinner.Pts 2
                // give 5. The same object is returned each time, so a reference kept earlier also
                // changes after the next read.
                total.Pts = Lunch.Pts + Dinner.Pts;
                total.Show = Lunch.Show + Dinner.Show;
                total.ServiceCharge = Lunch.ServiceCharge + Dinner.ServiceCharge;
                total.Tips = Lunch.Tips + Dinner.Tips;
                return total;
            }
        }
    }
}
