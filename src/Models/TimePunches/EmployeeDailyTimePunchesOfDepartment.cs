/*
 * Adds a department id and a list of time punch view models to the daily employee totals.
 */
using DraveLia.MyProjectName.Models.Core;
using System.Collections.Generic;

namespace DraveLia.MyProjectName.Models.TimePunches;

public class EmployeeDailyTimePunchesOfDepartment: EmployeeDailyShiftsTimePunchs
{
    public EmployeeDailyTimePunchesOfDepartment() : base()
    {
        Details = new();
    }

    public List<TimePunchViewModel> Details { get; set; }
    public long DepartmentId { get; set; }
}
