/*
 * Builds a weekly service-charge and tips payout report for one location from two sources: the
 * day-by-shift fee records and the staff clock punches for that week. Refreshing fetches the
 * records and works out the week's date range. BuildReport then sums each shift's pool, gives each
 * employee points from their tip point and the hours they worked in that shift, and splits 75% of
 * each pool in proportion to those points. Reserve is 25% of each pool and Surplus is what the
 * staff shares leave unpaid. Both are computed whenever they are read, so the code raises change
 * notices for them after the totals or Data change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.SevenShift;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static DraveLia.MyProjectName.FastReport.DateTimeExtensions;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport;

public partial class ServiceChargeAndTipsReportViewModel : EmployeeBaseViewModel<ServiceChargeAndTipsReportItemViewModel>
{
    public ServiceChargeAndTipsReportViewModel(IServiceProvider serviceProvider, long companyId, long locationId) : base(serviceProvider)
    {
        CompanyId = companyId;
        LocationRefreshAndUploadCommand.Execute(CancellationToken.None);
        LocationId = locationId;
        // The filter does a case-sensitive substring match of FilterText against the Chinese name,
        // first name, last name or punch id, so one hit in any of them keeps the row.
        SetFilter(item => (item.Employee.ChineseName ?? string.Empty).Contains(FilterText)
            || item.Employee.FirstName.Contains(FilterText)
            || item.Employee.LastName.Contains(FilterText)
            || (item.Employee.PunchId?.ToString() ?? string.Empty).Contains(FilterText));
        // When the report is printed, the live Data collection is registered as the
        // "ServiceChargeAndTipsReport" source with a nesting depth of 5. The source is then
        // enabled and stamped with the current time.
        OnReportRegisterData = report =>
        {
            report.SetParameterValue("ReportDate", DateTime.Now);
            report.RegisterData(Data, "ServiceChargeAndTipsReport", 5);
            report.GetDataSource("ServiceChargeAndTipsReport").Enabled = true;
        };
    }

    /// <summary>
    /// Surplus sums over Data, so replacing the collection must tell bindings that Reserve and
    /// Surplus have changed.
    /// </summary>
    protected override void OnDataChanged(ObservableCollection<ServiceChargeAndTipsReportItemViewModel> value)
    {
        OnPropertyChanged(nameof(Reserve));
        OnPropertyChanged(nameof(Surplus));
    }

    #region 备用金与结余

    /// <summary>
    /// Each setter also raises Reserve and Surplus, but only when the value actually changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Reserve))]
    [NotifyPropertyChangedFor(nameof(Surplus))]
    private decimal lunchServiceChargeTotal = 0M;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Reserve))]
    [NotifyPropertyChangedFor(nameof(Surplus))]
    private decimal lunchTipsTotal = 0M;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Reserve))]
    [NotifyPropertyChangedFor(nameof(Surplus))]
    private decimal dinnerServiceChargeTotal = 0M;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Reserve))]
    [NotifyPropertyChangedFor(nameof(Surplus))]
    private decimal dinnerTipsTotal = 0M;
    /// <summary>
    /// The getter rewrites this one instance on every read and returns it, so a binding always gets
    /// the same object with fresh values.
    /// </summary>
    private ServiceChargeAndTipsReportItemShiftsViewModel reserve = new ServiceChargeAndTipsReportItemShiftsViewModel();
    public ServiceChargeAndTipsReportItemShiftsViewModel Reserve
    {
        get
        {
            reserve.Pts = -1M;
            reserve.Show = -1;
            // Each shift is floored to the cent on its own before the two are added. Example:
            // 101.07 × 0.25 = 25.2675, ×100 = 2526.75, floored to 2526, /100 = 25.26.
            reserve.ServiceCharge = Math.Floor(LunchServiceChargeTotal * 0.25M * 100M) / 100M
                + Math.Floor(DinnerServiceChargeTotal * 0.25M * 100M) / 100M;
            reserve.Tips = Math.Floor(LunchTipsTotal * 0.25M * 100M) / 100M
                + Math.Floor(DinnerTipsTotal * 0.25M * 100M) / 100M;
            return reserve;
        }
    }
    private ServiceChargeAndTipsReportItemShiftsViewModel surplus = new ServiceChargeAndTipsReportItemShiftsViewModel();
    public ServiceChargeAndTipsReportItemShiftsViewModel Surplus
    {
        get
        {
            surplus.Pts = -1M;
            surplus.Show = -1;
            // Subtracts the sum of every row's Total from 75% of each pool, so flooring leftovers
            // and unshared pools stay here.
            surplus.ServiceCharge = LunchServiceChargeTotal * 0.75M + DinnerServiceChargeTotal * 0.75M - Data.Sum(x => x.Total.ServiceCharge);
            surplus.Tips = LunchTipsTotal * 0.75M + DinnerTipsTotal * 0.75M - Data.Sum(x => x.Total.Tips);
            return surplus;
        }
    }

    #endregion 备用金与结余

    /// <summary>
    /// Empty when no available week matches Week or that week lists no days.
    /// </summary>
    public string PayDate => DateSelector.AvailableWeeks.FirstOrDefault(x => x.Week == Week)?.AvailableDays?.LastOrDefault()?.DisplayValue ?? string.Empty;

    [ObservableProperty]
    private int weekOption = 1;

    #region Methods
    protected override async Task DoRefreshAsync(IProgress<string> progress, CancellationToken cancellationToken = default)
    {
        // A null, zero or negative LocationId does not query anything. It only posts a message
        // through the weak-reference messenger.
        if (LocationId != null && LocationId > 0)
        {
            // Week may have changed since the last refresh, so the pay date is re-announced before
            // the data loads.
            OnPropertyChanged(nameof(PayDate));
            await RefreshWeekReport(CompanyId, (long)LocationId, Year, Week, progress, cancellationToken);
        }
        else
        {
            WeakReferenceMessenger.Default.Send(new ViewModelMessage("需选择一个Location，才能查询报表。", "Done"));
        }
    }

    private async Task RefreshWeekReport(long companyId, long locationId, int queryYear, int queryWeek, IProgress<string> progress, CancellationToken cancellationToken = default)
    {
        var dtos = await _obtezaApp.FindDailyServiceChargeAndTipsByReportWeek(companyId, locationId, queryYear, queryWeek, cancellationToken);
        // Returning here skips BuildReport, so Data keeps the previous report's rows.
        if (dtos == null)
        {
            WeakReferenceMessenger.Default.Send(new ViewModelMessage("请选输入当前周的服务费与小费，才能查询报表。", "Done"));
            return;
        }
        DateTime firstDayOfQueryYear = new DateTime(queryYear, 1, 1);
        // The week bounds are the earliest and latest dates whose DoubleWeekId equals queryWeek,
        // with weeks counted from Sunday.
        var dtFirstDateOfWeek = firstDayOfQueryYear.ReportWeekOfDate(DayOfWeek.Sunday).Where(x => x.Value.DoubleWeekId == queryWeek).Select(x => x.Value.Date).Min();
        var dtLastDateOfWeek = firstDayOfQueryYear.ReportWeekOfDate(DayOfWeek.Sunday).Where(x => x.Value.DoubleWeekId == queryWeek).Select(x => x.Value.Date).Max();
        await BuildReport(companyId, locationId, dtos, dtFirstDateOfWeek, dtLastDateOfWeek, progress, cancellationToken);
    }

    private async Task BuildReport(long companyId, long locationId, List<DailyServiceChargeAndTipsDto> dtos, DateTime firstDateOfWeek, DateTime lastDateOfWeek, IProgress<string> progress, CancellationToken cancellationToken)
    {
        // Clears the rows first so the report is rebuilt from scratch. The pool totals set below
        // raise Reserve and Surplus against this empty Data.
        Data.Clear();

        //备用金
        // Shifts are stored as (int)WorkShifts: 1 is lunch and 2 is dinner; breakfast (0) has no
        // pool in this report.
        decimal lunchServiceCharge = dtos.Where(x => x.Shifts == (int)WorkShifts.LunchShift).Sum(x => x.ServiceFee);
        decimal lunchTips = dtos.Where(x => x.Shifts == (int)WorkShifts.LunchShift).Sum(x => x.Tip);
        decimal dinnerServiceCharge = dtos.Where(x => x.Shifts == (int)WorkShifts.DinnerShift).Sum(x => x.ServiceFee);
        decimal dinnerTips = dtos.Where(x => x.Shifts == (int)WorkShifts.DinnerShift).Sum(x => x.Tip);

        LunchServiceChargeTotal = lunchServiceCharge;
        LunchTipsTotal = lunchTips;
        DinnerServiceChargeTotal = dinnerServiceCharge;
        DinnerTipsTotal = dinnerTips;
        string timeMin = firstDateOfWeek.Date.ToString("yyyy-MM-ddT00:00:00");
        // The upper bound is midnight after the last date, so punches on the week's final day fall
        // inside the range.
        string timeMax = lastDateOfWeek.Date.AddDays(1).ToString("yyyy-MM-ddT00:00:00");
        // The request asks for pages of up to 100 punches and follows the cursor to the last page,
        // so timePunchPage.Data holds every punch of the week.
        var timePunchPage = await _sevenShiftApp.GetListTimePunchesAsync(companyId, locationId, timeMin, timeMax, true, 100, "clocked_in.desc", cancellationToken);

        // Punches are grouped per company, location and user. A punch whose clock-in time of day
        // is 16:45 or earlier counts as lunch. A group still gets a row here when it has only
        // dinner punches, with Count 0.
        var lunchEmployeePunches = timePunchPage.Data
            .GroupBy(x => new { x.CompanyId, x.LocationId, x.UserId })
            .Select(g => new
            {
                g.Key.CompanyId,
                g.Key.LocationId,
                g.Key.UserId,
                Count = g.Count(x => DateTime.Parse(x.ClockedIn).TimeOfDay <= TimeSpan.Parse("16:45:00")),
                WorkingHours = g.Where(x => DateTime.Parse(x.ClockedIn).TimeOfDay <= TimeSpan.Parse("16:45:00")).Sum(x =>
                {
                    // A punch whose clock-out is missing or cannot be parsed adds no hours but
                    // still counts toward Count.
                    if (DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset timeIn)
                        && DateTimeOffset.TryParse(x.ClockedOut, out DateTimeOffset timeOut))
                    {
                        return (timeOut - timeIn).TotalHours;
                    }
                    return 0;
                })
            }).ToList();
        var dinnerEmployeePunches = timePunchPage.Data
            .GroupBy(x => new { x.CompanyId, x.LocationId, x.UserId })
            .Select(g => new
            {
                g.Key.CompanyId,
                g.Key.LocationId,
                g.Key.UserId,
                Count = g.Count(x => DateTime.Parse(x.ClockedIn).TimeOfDay > TimeSpan.Parse("16:45:00")),
                WorkingHours = g.Where(x => DateTime.Parse(x.ClockedIn).TimeOfDay > TimeSpan.Parse("16:45:00")).Sum(x =>
                {
                    if (DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset timeIn)
                        && DateTimeOffset.TryParse(x.ClockedOut, out DateTimeOffset timeOut))
                    {
                        return (timeOut - timeIn).TotalHours;
                    }
                    return 0d;
                })
            }).ToList();

        // Reloads Employees before the loop, so each row reflects the current staff list.
        await EmployeesRefreshAndUploadCommand.ExecuteAsync(cancellationToken);
        foreach (var employee in Employees)
        {
            // Every row carries the week's four pool totals alongside its own shares.
            var item = new ServiceChargeAndTipsReportItemViewModel(employee.EmployeeExtendDto)
            {
                CompanyId = employee.CompanyId,
                PunchId = employee.PunchId ?? string.Empty,
                EmployeeId = employee.EmployeeId ?? string.Empty,
                LastName = employee.LastName ?? string.Empty,
                FirstName = employee.FirstName ?? string.Empty,
                ChineseName = employee.ChineseName,
                Title = employee.Title,
                TipPoint = employee.TipPoint,
                LunchServiceChargeTotal = lunchServiceCharge,
                LunchTipsTotal = lunchTips,
                DinnerServiceChargeTotal = dinnerServiceCharge,
                DinnerTipsTotal = dinnerTips
            };
            // A punch row matches an employee when the user id equals employee.Id and the location
            // equals the queried one.
            var lunchPunch = lunchEmployeePunches.FirstOrDefault(x => x.CompanyId == employee.CompanyId && x.LocationId == locationId && x.UserId == employee.Id);
            item.Lunch.Show = lunchPunch?.Count ?? 0;
            double lunchHours = lunchPunch?.WorkingHours ?? 0;
            // The multiplier depends on the shift's hours: above 5 it is 1.25x, above 4 it is 1.1x,
            // exactly 4 is 1x, and anything less is 0.9x. Someone with no punches in the shift gets
            // no points and no share. Example: tip point 3 with 4.5 hours gives floor(330)/100 = 3.30.
            if (lunchHours > 5d)
            {
                item.Lunch.Pts = Math.Floor(employee.TipPoint * 1.25M * 100) / 100;
            }
            else if (lunchHours > 4d)
            {
                item.Lunch.Pts = Math.Floor(employee.TipPoint * 1.1M * 100) / 100;
            }
            else if (lunchHours == 4d)
            {
                // Exactly 4 hours keeps the plain tip point, floored to the cent.
                item.Lunch.Pts = Math.Floor(employee.TipPoint * 100) / 100;
            }
            else if (item.Lunch.Show > 0)
            {
                item.Lunch.Pts = Math.Floor(employee.TipPoint * 0.9M * 100) / 100;
            }
            // Dinner uses the same hour bands as lunch, applied to punches clocked in after 16:45.
            var dinnerPunch = dinnerEmployeePunches.FirstOrDefault(x => x.CompanyId == employee.CompanyId && x.LocationId == locationId && x.UserId == employee.Id);
            item.Dinner.Show = dinnerPunch?.Count ?? 0;
            double dinnerHours = dinnerPunch?.WorkingHours ?? 0;
            if (dinnerHours > 5d)
            {
                item.Dinner.Pts = Math.Floor(employee.TipPoint * 1.25M * 100) / 100;
            }
            else if (dinnerHours > 4d)
            {
                item.Dinner.Pts = Math.Floor(employee.TipPoint * 1.1M * 100) / 100;
            }
            else if (dinnerHours == 4d)
            {
                item.Dinner.Pts = Math.Floor(employee.TipPoint * 100) / 100;
            }
            else if (item.Dinner.Show > 0)
            {
                item.Dinner.Pts = Math.Floor(employee.TipPoint * 0.9M * 100) / 100;
            }
            Data.Add(item);
        }

        // These totals are the denominators for each row's share of its shift pool.
        decimal ptsOfLanch = Data.Sum(x => x.Lunch.Pts);
        decimal ptsOfDinner = Data.Sum(x => x.Dinner.Pts);
        foreach (var item in Data)
        {
            // Shares are floored to the cent, so the staff total can fall slightly short of 75% of
            // the pool; that shortfall shows up in Surplus. A shift nobody worked shares nothing, and
            // its whole pool shows up in Surplus.
            item.Lunch.ServiceCharge = item.Lunch.Pts == 0 ? 0 : Math.Floor(item.Lunch.Pts / ptsOfLanch * lunchServiceCharge * 0.75M * 100) / 100;
            item.Lunch.Tips = item.Lunch.Pts == 0 ? 0 : Math.Floor(item.Lunch.Pts / ptsOfLanch * lunchTips * 0.75M * 100) / 100;
            item.Dinner.ServiceCharge = item.Dinner.Pts == 0 ? 0 : Math.Floor(item.Dinner.Pts / ptsOfDinner * dinnerServiceCharge * 0.75M * 100) / 100;
            item.Dinner.Tips = item.Dinner.Pts == 0 ? 0 : Math.Floor(item.Dinner.Pts / ptsOfDinner * dinnerTips * 0.75M * 100) / 100;
        }
        // The pool setters only notify when a total changes, and the row shares were set after
        // them. Raising Surplus here recomputes it from the final row totals.
        OnPropertyChanged(nameof(Surplus));
    }

    #endregion Methods
}
