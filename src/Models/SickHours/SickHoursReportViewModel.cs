/*
 * Builds sick-hour report rows for one company location. A refresh loads the employees, last
 * year's balances, this year's pay-period records and one time-punch list. It then adds a
 * SickHoursReportItem per employee, with a carried-over balance and used hours split into the
 * selected period and earlier periods. The constructor sets the name filter and registers Data
 * with the report as "SickHoursReport".
 */
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models.SickHours;

public class SickHoursReportViewModel : EmployeeBaseViewModel<SickHoursReportItem>
{
    public SickHoursReportViewModel(IServiceProvider serviceProvider, long companyId, long locationId) :
        base(serviceProvider)
    {
        CompanyId = companyId;
        LocationRefreshAndUploadCommand.Execute(CancellationToken.None);
        LocationId = locationId;
        // Matches on Chinese, first or last name or punch id. A null Chinese name or punch id
        // becomes an empty string so Contains does not throw.
        SetFilter((SickHoursReportItem item) =>
        {
            return (item.Employee.ChineseName ?? string.Empty).Contains(FilterText) ||
                  item.Employee.FirstName.Contains(FilterText) ||
                  item.Employee.LastName.Contains(FilterText) ||
                  (item.Employee.PunchId?.ToString() ?? string.Empty).Contains(FilterText);
        });
        OnReportRegisterData = report =>
        {
            report.SetParameterValue("ReportDate", DateTime.Now);
            report.RegisterData(Data, "SickHoursReport", 5);
            report.GetDataSource("SickHoursReport").Enabled = true;
        };
    }

    /// <summary>
    /// 加工資料
    /// </summary>
    /// <param name="progress"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        // Clearing first means a refresh replaces all rows and never appends to the old ones.
        Data.Clear();

        // 取得員工資料
        await EmployeesRefreshAndUploadAsync(cancellationToken);

        // Balances come from the previous year. Each becomes a row's LastYearBalance, the part
        // capped at 80.
        var sickHoursYearBalances = await _obtezaApp.FindSickHoursYearBalanceByYear(CompanyId, LocationId.Value, Year - 1, cancellationToken);
        var sickHoursPayPeriod = await _obtezaApp.FindSickHoursPayPeriodByYear(CompanyId, LocationId.Value, Year, cancellationToken);

        // The range runs from 00:00:00 on the first date of the year's report calendar to 23:59:59
        // on LastDateOfWeek. Punches therefore cover the year up to the end of the selected
        // period.
        var from = new DateTime(Year, 1, 1).ReportWeekOfDate().Min(x => x.Value.Date).Date.ToString("yyyy-MM-ddT00:00:00");
        var to = LastDateOfWeek.Date.ToString("yyyy-MM-ddT23:59:59");
        // This one list is handed to every row, and each row filters it by company and user.
        var timePunches = await _sevenShiftApp.GetListTimePunchesAsync(CompanyId, LocationId.Value, from, to, true, 100, "clocked_in.desc", cancellationToken);

        foreach (var employee in Employees)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // 設定目前進度
            progress.Report($"{employee.FirstName} {employee.LastName}");
            // An employee with no record from the previous year gets a LastYearBalance of 0.
            var ysb = sickHoursYearBalances.FirstOrDefault(x => x.CompanyId == employee.CompanyId && x.EmployeeId == employee.Id);

            // The constructor amount sums only records whose PayPeriod equals Week.
            // SickHoursWudTotal sums those with a smaller PayPeriod. Example: with Week 5, records
            // of 2 hours in period 3 and 5 hours in period 5 give 5 for this period and 2 before
            // it.
            Data.Add(new SickHoursReportItem(LocationId.Value, _obtezaApp, employee.EmployeeExtendDto, timePunches, sickHoursPayPeriod.Where(x => x.CompanyId == employee.CompanyId && x.LocationId == LocationId && x.EmployeeId == employee.Id && x.Year == Year && x.PayPeriod == Week).Sum(x => x.Hrs))
            {
                Year = Year,
                Week = Week,
                LastYearBalance = ysb is null ? 0.00M : ysb.Hrs,
                SickHoursWudTotal = sickHoursPayPeriod.Where(x => x.CompanyId == employee.CompanyId && x.LocationId == LocationId && x.EmployeeId == employee.Id && x.Year == Year && x.PayPeriod < Week).Sum(x => x.Hrs)
            });
        }
    }
}
