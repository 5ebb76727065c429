/*
 * Builds a weekly payroll worksheet for one company and location. DoRefreshAsync reads the week's
 * time punches and sums worked hours per user, department and local day. It splits each day into
 * Regular, Ot15 and Ot20 hours, counts meals by clock-in time, then totals the days per user and
 * department. Each employee in Employees gets one SheetItem in Data for every department with
 * matching totals. The report callback set in the constructor registers Data as it stands, so a
 * refresh must fill Data before the report uses it.
 */
namespace DraveLia.MyProjectName.Models.PayrollWorksheetReport;

public class PayrollWorksheetReportModel : EmployeeBaseViewModel<SheetItem>
{
    public string PayDate
    {
        get
        {
            // Gives the display value of the last available day of the selected Week, or an empty
            // string when Week is not among the available weeks or has no days.
            var availableWeekOfYear = DateSelector.AvailableWeeks.FirstOrDefault(x => x.Week == Week);

            return availableWeekOfYear?.AvailableDays.LastOrDefault()?.DisplayValue ?? string.Empty;
        }
    }
    public PayrollWorksheetReportModel(IServiceProvider serviceProvider, long companyId, long locationId) : base(serviceProvider)
    {
        CompanyId = companyId;

        LocationRefreshAndUploadCommand.Execute(CancellationToken.None);
        LocationId = locationId;

        // Filter matching is case-sensitive substring matching on names and the employee number. A
        // null Chinese name or employee number matches as an empty string.
        SetFilter(item => (item.Employee.ChineseName ?? string.Empty).Contains(FilterText)
        || item.Employee.FirstName.Contains(FilterText)
        || item.Employee.LastName.Contains(FilterText)
        || (item.Employee.EmployeeId?.ToString() ?? string.Empty).Contains(FilterText));

        // The data source is registered and then looked up under the same name, the class's type
        // name, so both calls must keep using GetType().Name.
        OnReportRegisterData = (report) =>
        {
            report.SetParameterValue("ReportDate", DateTime.Now);
            // This parameter takes LastDateOfWeek, not the PayDate property.
            report.SetParameterValue("PayDate", LastDateOfWeek);
            var payPeriod = ViewModelConst.PayPeriod(FirstDateOfWeek, LastDateOfWeek);
            report.SetParameterValue("PayPeriod", payPeriod);

            report.RegisterData(Data, GetType().Name, 5);

            report.GetDataSource(GetType().Name).Enabled = true;
        };
    }

    protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        // Raised at the start of each refresh so bindings to PayDate pick up a changed Week.
        OnPropertyChanged(nameof(PayDate));

        progress.Report("读取所有员工考勤数据...");
        // LocationId.Value throws when no location is set. The range runs from midnight of the
        // week's first day to 23:59:59 of its last day.
        var dtos = await _sevenShiftApp.GetListTimePunchesAsync(CompanyId, LocationId.Value
            , FirstDateOfWeek.Date.ToString("yyyy-MM-ddT00:00:00")
            , LastDateOfWeek.Date.ToString("yyyy-MM-ddT23:59:59")
            , true, 100, "clocked_in.desc", cancellationToken);

        progress.Report("计算员工考勤数据...");
        // The grouping calls Parse on ClockedIn, so every punch needs a parseable clock-in. Days
        // are local calendar days of the clock-in, so a shift running past midnight counts toward
        // the day it started.
        var dailyTotals = dtos.Data
            .GroupBy(s => new
            {
                s.CompanyId,
                s.LocationId,
                s.DepartmentId,
                s.UserId,
                Date = DateTimeOffset.Parse(s.ClockedIn).ToLocalTime().Date
            })
            .Select(g =>
            {
                // A punch counts as breakfast if its local clock-in is at or before
                // BreakfastEndTime, as lunch if it is after LunchStartTime and up to LunchEndTime,
                // and as dinner if it is after DinnerStartTime.
                return new
                {
                    g.Key,
                    Hours = g.Sum(x =>
                    {
                        // A punch whose ClockedOut does not parse, such as one still open, adds 0
                        // hours. Otherwise hours are the span minus every break with both ends
                        // parseable; for example, 09:00 to 17:30 with a 30-minute break gives 8.0.
                        if (DateTimeOffset.TryParse(x.ClockedIn, out var clockedIn) &&
                            DateTimeOffset.TryParse(x.ClockedOut, out var clockedOut))
                        {
                            if (x.Breaks != null && x.Breaks.Count > 0)
                            {
                                var breakHours = x.Breaks.Sum(b =>
                                {
                                    if (DateTimeOffset.TryParse(b.In, out var startBreak) &&
                                        DateTimeOffset.TryParse(b.Out, out var endBreak))
                                    {
                                        return (decimal)(endBreak - startBreak).TotalHours;
                                    }
                                    return 0m;
                                });
                                return (decimal)(clockedOut - clockedIn).TotalHours - breakHours; // 直接返回 decimal 类型
                            }
                            else
                            {
                                return (decimal)(clockedOut - clockedIn).TotalHours; // 直接返回 decimal 类型
                            }
                        }
                        else
                        {
                            return 0.00m; // 直接返回 decimal 类型
                        }
                    }),
                    BreakfastCount = g.Count(x => DateTimeOffset.TryParse(x.ClockedIn, out var time) && time.ToLocalTime().TimeOfDay <= TimeSpan.Parse(ViewModelConst.BreakfastEndTime)),
                    LunchCount = g.Count(x => DateTimeOffset.TryParse(x.ClockedIn, out var time) && time.ToLocalTime().TimeOfDay > TimeSpan.Parse(ViewModelConst.LunchStartTime) && time.ToLocalTime().TimeOfDay <= TimeSpan.Parse(ViewModelConst.LunchEndTime)),
                    DinnerCount = g.Count(x => DateTimeOffset.TryParse(x.ClockedIn, out var time) && time.ToLocalTime().TimeOfDay > TimeSpan.Parse(ViewModelConst.DinnerStartTime))
                };
            }).Join(Departments,
                u => new { u.Key.CompanyId, u.Key.LocationId, u.Key.DepartmentId },
                d => new { d.CompanyId, d.LocationId, DepartmentId = d.Id },
                (s, d) =>
            {
                // The inner join drops day groups whose department is not in Departments. Per day,
                // Regular caps at 8 hours, Ot15 takes hours above 8 up to 12, and Ot20 takes
                // anything above 12. For example, 13.5 hours gives 8, 4 and 1.5, while 6 hours
                // gives 6, 0 and 0.
                return new
                {
                    s.Key.UserId,
                    s.Key.CompanyId,
                    s.Key.LocationId,
                    s.Key.DepartmentId,
                    s.Key.Date,
                    s.Hours,
                    Regular = s.Hours >= 8 ? 8 : s.Hours,
                    Ot15 = s.Hours > 8 ? (s.Hours >= 12 ? 12 : s.Hours) - 8 : 0,
                    Ot20 = s.Hours > 12 ? s.Hours - 12 : 0,
                    Name = d.Name,
                    s.BreakfastCount,
                    s.LunchCount,
                    s.DinnerCount
                };
            });

        // Sums the per-day values into weekly totals per user and department; every day in a group
        // shares one department, so Name comes from the first. Both queries are deferred, so
        // parsing, grouping and the join run again each time the loop below enumerates
        // departmentTotals.
        var departmentTotals = dailyTotals.GroupBy(s => new { s.CompanyId, s.LocationId, s.DepartmentId, s.UserId })
            .Select(g => new
            {
                UserId = g.Key.UserId,
                CompanyId = g.Key.CompanyId,
                LocationId = g.Key.LocationId,
                DepartmentId = g.Key.DepartmentId,
                Hours = g.Sum(x => x.Hours),
                Regular = g.Sum(x => x.Regular),
                Ot15 = g.Sum(x => x.Ot15),
                Ot20 = g.Sum(x => x.Ot20),
                Name = g.First().Name,
                BreakfastCount = g.Sum(x => x.BreakfastCount),
                LunchCount = g.Sum(x => x.LunchCount),
                DinnerCount = g.Sum(x => x.DinnerCount)
            });

        // 员工数据显示列表
        Data.Clear();

        progress.Report("读取所有员工数据...");
        // Employees is refreshed here, after Data is cleared and before the loop reads it.
        await EmployeesRefreshAndUploadAsync(cancellationToken);

        progress.Report("正在计算员工数据...");

        // 生成表显示数据
        foreach (var employee in Employees)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // No department picked (null, or 0) means no department filter. A punch user with no
            // matching entry in Employees never reaches Data.
            foreach (var departmentTotal in departmentTotals.Where(x => x.CompanyId == employee.CompanyId && x.UserId == employee.Id && (x.DepartmentId == DepartmentId || DepartmentId is null or 0)))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // An employee who worked in two departments gets two rows. Each row takes its
                // location from the totals rather than from LocationId.
                SheetItem item = new(_sevenShiftApp, departmentTotal.LocationId, Year, Week, employee.EmployeeExtendDto)
                {
                    DepartmentName = departmentTotal.Name,
                    Hours = departmentTotal.Hours,
                    Regular = departmentTotal.Regular,
                    Ot15 = departmentTotal.Ot15,
                    Ot20 = departmentTotal.Ot20,
                    BreakfastCount = departmentTotal.BreakfastCount,
                    LunchCount = departmentTotal.LunchCount,
                    DinnerCount = departmentTotal.DinnerCount
                };

                Data.Add(item);
            }
        }
    }
}
