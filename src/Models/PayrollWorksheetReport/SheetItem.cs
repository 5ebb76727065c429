/*
 * Holds one employee's payroll worksheet figures for a given location, year and week. The
 * constructor arguments seed the fields, and each field marked ObservableProperty gets a generated
 * property that raises change notifications, so bound views refresh when figures are filled in.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift;

namespace DraveLia.MyProjectName.Models.PayrollWorksheetReport
{
    public partial class SheetItem(
        Service7ShiftApp sevenShiftApp,
        long locationId,
        int year,
        int week,
        EmployeeExtendDto employee)
        : ObservableObject
    {
        /// <summary>
        /// This is the one field without change notification; it keeps the service passed to the
        /// constructor.
        /// </summary>
        private readonly Service7ShiftApp _sevenShiftApp = sevenShiftApp;

        [ObservableProperty] private EmployeeExtendDto employee = employee;

        [ObservableProperty] private long locationId = locationId;


        [ObservableProperty] private string departmentName = string.Empty;

        [ObservableProperty] private int year = year;

        [ObservableProperty] private int week = week;


        /// <summary>
        /// Hour and money totals start at zero, and the meal counts below take the int default of
        /// zero, until a caller assigns them.
        /// </summary>
        [ObservableProperty] private decimal hours = 0.00M;

        [ObservableProperty] private decimal regular = 0.00M;

        [ObservableProperty] private decimal ot15 = 0.00M;

        [ObservableProperty] private decimal ot20 = 0.00M;

        [ObservableProperty] private int breakfastCount;

        [ObservableProperty] private int lunchCount;

        [ObservableProperty] private int dinnerCount;

        [ObservableProperty] private decimal serviceCharge = 0.00M;

        [ObservableProperty] private decimal tips = 0.00M;

        [ObservableProperty] private decimal sickHrs = 0.00M;
    }
}
