/*
 * Builds a weekly time-card sheet report for one company and location, with one SheetItem per
 * employee. The constructor stores the ids, starts a location refresh, installs a text filter and
 * sets a callback that hands the collected Data to a FastReport report. DoRefreshAsync clears
 * Data, loads the week's time punches once, then builds each employee's item from those punches
 * and the departments, appending them in order.
 */
using FastReport;
using Microsoft.Extensions.Logging;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.Models.Core;

namespace DraveLia.MyProjectName.Models.TimeCardReport
{
    public class TimeCardSheetReportModel: EmployeeBaseViewModel<SheetItem>
    {
        public TimeCardSheetReportModel(IServiceProvider serviceProvider, long companyId,long locationId) : base(serviceProvider)
        {
            this.CompanyId = companyId;
            this.LocationId = locationId;

            this.LocationRefreshAndUploadCommand.Execute(CancellationToken.None);

            // Contains is case-sensitive; a null Chinese name or employee number matches as empty text.
            SetFilter(item => (item.Employee.ChineseName ?? string.Empty).Contains(FilterText)
                || item.Employee.FirstName.Contains(FilterText) 
                || item.Employee.LastName.Contains(FilterText)
                || (item.Employee.EmployeeId?.ToString()??string.Empty).Contains(FilterText));

            this.OnReportRegisterData = (report) =>
            {
                report.SetParameterValue("ReportDate", DateTime.Now);
                // Registers Data under this class's type name, so the report's data source must
                // use that same name; the next line enables it by that name.
                report.RegisterData(this.Data, this.GetType().Name, 5);
                report.GetDataSource(this.GetType().Name).Enabled = true;
            };
        }

        public string PayDate
        {
            get
            {
                // Gives the display value of the last available day in the selected week, or empty
                // text when the week or its days are missing.
                return this.DateSelector.AvailableWeeks.FirstOrDefault(x => x.Week == this.Week)?.AvailableDays.LastOrDefault()?.DisplayValue ?? string.Empty;
            }
        }


        private async IAsyncEnumerable<EmployeeExtendDto> GetEmployees()
        {
            // Awaits the whole employee list before yielding anything, so no item arrives until
            // the full query completes.
            var employees = await this._obtezaApp.FindEmployeeByAsync(this.CompanyId);

            foreach (var employee in employees)
            {
                yield return employee;
            }
        }

        protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
        {
            // Without a positive location the refresh is a no-op and earlier Data stays in place.
            if(this.LocationId == null || this.LocationId <=0)
            {
                return;
            }

            this.Data.Clear();

            progress.Report($"正在生成考勤数据...");
            
            var timePunches = await new TimePunchesBuilder(this._serviceProvider)
                .GetTimeCardReport(this.CompanyId, this.LocationId.Value, this.Year, this.Week, progress, cancellationToken);

            var queryableEmployees = this.Employees.AsQueryable();

            if (this.EmployeeId != null && this.EmployeeId > 0)
            {
                queryableEmployees = queryableEmployees.Where(x => x.Id == this.EmployeeId.Value);
            }
            else
            {
                // With no single employee selected, the employee list is refreshed before it is
                // enumerated below.
                await EmployeesRefreshAndUploadAsync(cancellationToken);
            }

            foreach (var employee in queryableEmployees)
            {
                cancellationToken.ThrowIfCancellationRequested();
                
                progress.Report($"正在生成员工: {employee.LastName}, {employee.FirstName} 考勤数据...");

                SheetItem reportItem = new SheetItem(this.LocationId.Value, this.Year, this.Week, employee.EmployeeExtendDto)
                {
                    PageNo = $"Page {this.Data.Count + 1} of {queryableEmployees.Count()}"
                };

                await reportItem.Build(this.Departments, timePunches, progress, cancellationToken);
                this.Data.Add(reportItem);
            }
        }
    }
}
