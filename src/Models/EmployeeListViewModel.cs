/*
 * Loads one location's employees into Data and prepares them for printing. The constructor sets
 * the company and location, starts the load command, installs a name and ID text filter, and hooks
 * up report data. Initialization then picks a department and runs the refresh.
 */
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.UC;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;
public class EmployeeListViewModel : EmployeeBaseViewModel<EmployeeViewModel>
{
    protected override async Task DoInitAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        await DepartmentsRefreshAsync(cancellationToken);
        // If the department list is empty, DepartmentId becomes null.
        DepartmentId = Departments.FirstOrDefault()?.Id;

        await DoRefreshAsync(progress, cancellationToken);
    }

    //生成报告需要autoupload数据
    protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
    {
        // Refresh stops when no location is set or its id is zero or negative.
        if (LocationId is null or <= 0) return;

        progress.Report($"正在生成数据...");
        await EmployeesRefreshAndUploadAsync(cancellationToken);
        foreach (var item in Employees)
        {
            cancellationToken.ThrowIfCancellationRequested();
            progress.Report($"{item.LastName}, {item.FirstName} ...");
            // Each employee waits 100 ms before being added, so its name stays visible in
            // progress; cancelling during the wait throws.
            await Task.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);

            Data.Add(item);
        }
    }

    public EmployeeListViewModel(IServiceProvider serviceProvider, long companyId, long locationId) 
        : base(serviceProvider)
    {
        CompanyId = companyId;
        LocationId = locationId;

        // 加载数据（必须）
        LocationRefreshAndUploadCommand.Execute(CancellationToken.None); 

        // 设置filter
        SetFilter(item => (item.ChineseName ?? string.Empty).Contains(FilterText)
            || item.FirstName.Contains(FilterText)
            || item.LastName.Contains(FilterText)
            || (item.EmployeeId ?? string.Empty).Contains(FilterText));

        // This source name matches the name Data is registered under below.
        ReportTemplet.Source = "Employees";
        LoadReportPrintTempletSettings();

        OnReportRegisterData = report =>
        {
            report.SetParameterValue("ReportDate", DateTime.Now);
            report.RegisterData(Data, "Employees", 5);
            report.GetDataSource("Employees").Enabled = true;
        };
    }
}
