/*
 * Loads a payroll week's time punches for the selected location and passes them to a FastReport
 * report, optionally narrowed to one employee. DoRefreshAsync clears Data and reloads the employee
 * list unless a single employee is chosen. It then builds the week's punches for the whole list
 * and adds only the matching employees' items to Data. The constructor sets the company, the
 * location, a text filter and the callback that registers Data with the report. Two commands
 * switch an ItemsControl's panel between left and centre alignment.
 */
using CommunityToolkit.Mvvm.Input;
using FastReport;
using FastReport.Data;
using DraveLia.MyProjectName.Models.Core;
using DraveLia.MyProjectName.Models.TimePunches;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport
{
    public partial class ServiceChargeAndTipsSheetReportModel : EmployeeBaseViewModel<ReportPayPeriodViewModel>
    {
        public ServiceChargeAndTipsSheetReportModel(IServiceProvider serviceProvider, long companyId, long locationId)
            : base(serviceProvider)
        {
            CompanyId = companyId; // 设置当前餐厅ID
            LocationRefreshAndUploadCommand.Execute(CancellationToken.None); // 获取到此餐厅ID所属所有店铺列表并设置CompanyName
            LocationId = locationId; // 设置当前店铺ID

            // Ordinal, case-sensitive substring match on Chinese, first or last name, or punch
            // number. A null Chinese name or punch number becomes text first so the match doesn't
            // throw.
            SetFilter(item => (item.Employee.ChineseName ?? string.Empty).Contains(FilterText) ||
                              item.Employee.FirstName.Contains(FilterText) ||
                              item.Employee.LastName.Contains(FilterText) ||
                              (item.Employee.PunchId?.ToString() ?? string.Empty).Contains(FilterText));

            // This callback receives the report object. It stamps the current time as ReportDate
            // and exposes Data under the data source name the report template uses.
            OnReportRegisterData = report =>
            {
                report.SetParameterValue("ReportDate", DateTime.Now);
                // The third argument lets FastReport follow nested properties of each item up to
                // five levels deep.
                report.RegisterData(Data, "ServiceChargeAndTipsSheetReport", 5);
                // The registered source is enabled explicitly so report bands can bind to it.
                report.GetDataSource("ServiceChargeAndTipsSheetReport").Enabled = true;
            };
        }

        /// <summary>
        /// Gives the label of the last available day in the selected week. It is empty when Week
        /// matches no available week or that week has no days.
        /// </summary>
        public string PayDate => DateSelector.AvailableWeeks.FirstOrDefault(x => x.Week == Week)?.AvailableDays.LastOrDefault()?.DisplayValue ?? string.Empty;

        protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken)
        {
            // When no positive location is set, nothing happens, and Data is not even cleared.
            if (LocationId is { } id && id > 0)
            {
                // PayDate is derived from Week, so it is raised here so bindings read it again on
                // each refresh.
                OnPropertyChanged(nameof(PayDate));
                Data.Clear();
                //   获取所有职员信息
                progress.Report("正在加载职员信息...");
                var queryEmployees = Employees.AsQueryable();
                // With one employee chosen, the list isn't reloaded and only that employee's page
                // is kept; the days' pools are still shared by the points of all the listed staff.
                if (EmployeeId is { } employeeId && employeeId > 0)
                {
                    queryEmployees = queryEmployees.Where(x => x.Id == EmployeeId.Value);
                }
                else
                {
                    await EmployeesRefreshAndUploadAsync(cancellationToken);
                }

                var builder = new TimePunchesBuilder(_serviceProvider);
                // Punches are built from all of Employees, not from queryEmployees; the filter
                // below only decides which of the built items reach Data.
                var weekTimePunches = await builder.GetWeekTimePunchesOfPayrollWeek(CompanyId, LocationId.Value, Year, Week, Employees.AsQueryable(), progress, cancellationToken);
                foreach (var item in weekTimePunches.Where(x => queryEmployees.Any(y => y.Id == x.Employee.Id)))
                {
                    Data.Add(item);
                }
            }
        }

        /// <summary>
        /// Replaces the items panel with a new StackPanel built from a factory and given the
        /// requested alignment. Any other parameter type is ignored. The returned task is already
        /// completed because nothing is awaited.
        /// </summary>
        private Task ReportHorizontalAlignmentAsync(object parameter, HorizontalAlignment alignment)
        {
            if (parameter is ItemsControl itemsControl)
            {
                var itemsPanelTemplate = new ItemsPanelTemplate
                {
                    VisualTree = new FrameworkElementFactory(typeof(StackPanel)),
                };
                var factory = itemsPanelTemplate.VisualTree;
                factory.SetValue(StackPanel.HorizontalAlignmentProperty, alignment);
                factory.SetValue(StackPanel.VerticalAlignmentProperty, VerticalAlignment.Top);
                factory.SetValue(StackPanel.MarginProperty, new Thickness(10));
                itemsControl.ItemsPanel = itemsPanelTemplate;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Generated as ReportLeftCommand, which expects the ItemsControl as its command parameter.
        /// </summary>
        [RelayCommand]
        private async Task ReportLeftAsync(object parameter) => await ReportHorizontalAlignmentAsync(parameter, HorizontalAlignment.Left);

        [RelayCommand]
        private async Task ReportCenterAsync(object parameter) => await ReportHorizontalAlignmentAsync(parameter, HorizontalAlignment.Center);

        private void Test()
        {
            // Collects every public instance property whose type is ICommand, including the
            // commands generated from the RelayCommand methods, and reads each one's value.
            var propertiesWithICommand = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                     .Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType));

            foreach (var property in propertiesWithICommand)
            {
                var value = property.GetValue(this);
            }
        }
    }
}
