/*
 * Lists each employee's sick-hour balance for one year at a location. The year defaults to the
 * current year. A refresh loads the employees and that year's balances, and pairs each employee
 * with their record or with a blank DTO. Editing Balance on a blank row therefore creates a record
 * through SickHoursYearBalanceItem. The constructor sets the name filter and registers Data with
 * the report as "SickHoursYearBalance".
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models.SickHours;

public class SickHoursYearBalanceViewModel : EmployeeBaseViewModel<SickHoursYearBalanceItem>
{
    public SickHoursYearBalanceViewModel(IServiceProvider serviceProvider, long companyId, long locationId) :
        base(serviceProvider)
    {
        CompanyId = companyId;
        LocationRefreshAndUploadCommand.Execute(CancellationToken.None);
        LocationId = locationId;
        // Year here is the balance year itself. The report view model reads balances for Year - 1.
        Year = DateTime.Today.Year;
        SetFilter((SickHoursYearBalanceItem item) =>
        {
            return (item.Employee.ChineseName ?? string.Empty).Contains(FilterText) ||
                  item.Employee.FirstName.Contains(FilterText) ||
                  item.Employee.LastName.Contains(FilterText) ||
                  (item.Employee.PunchId?.ToString() ?? string.Empty).Contains(FilterText);
        });
        OnReportRegisterData = report =>
        {
            report.SetParameterValue("ReportDate", DateTime.Now);
            report.RegisterData(Data, "SickHoursYearBalance", 5);
            report.GetDataSource("SickHoursYearBalance").Enabled = true;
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
        Data.Clear();

        // 取得員工資料
        await EmployeesRefreshAndUploadAsync(cancellationToken);

        // With no LocationId set, location 0 is used, both here and in the blank DTOs.
        var sickHoursYearBalances = await _obtezaApp.FindSickHoursYearBalanceByYear(CompanyId, LocationId.GetValueOrDefault(), Year, cancellationToken);

        foreach (var employee in Employees)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // 設定目前進度
            progress.Report($"{employee.FirstName} {employee.LastName}");
            // A record is matched by company and employee only. If several match, the first is
            // used.
            var ysb = sickHoursYearBalances.FirstOrDefault(x => x.CompanyId == employee.CompanyId && x.EmployeeId == employee.Id);

            // The blank DTO leaves Hrs at its default, so the row starts at 0 until edited.
            Data.Add(new SickHoursYearBalanceItem(_obtezaApp, employee.EmployeeExtendDto, ysb ?? new SickHoursYearBalanceDto
            {
                CompanyId = employee.CompanyId,
                LocationId = LocationId.GetValueOrDefault(),
                EmployeeId = employee.Id,
                Year = Year
            }));
        }
    }
}
