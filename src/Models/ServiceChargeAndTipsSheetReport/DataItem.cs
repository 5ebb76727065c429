/*
 * Builds one employee's row of the weekly service charge and tips sheet. The constructor stores
 * the ids, year, week and employee, and resolves services from the provider. BuildWeek copies the
 * employee's details into observable properties and hands the week's punch records and daily
 * service charge and tips records to BuildDaily. BuildDaily filters those records to this employee
 * and location, makes one daily entry per date with lunch and dinner figures, and appends a single
 * DataItemOfWeek to Weeks, so each BuildWeek call adds one week.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.ObjectMapping;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;

public partial class DataItem : ObservableObject
{
    /// <summary>
    /// Resolved once in the constructor from the given provider.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly IConfiguration _configuration;
    private readonly IObjectMapper _objectMapper;
    private readonly Option7Shifts _myProjectNameSettings7Shifts;
    private readonly Service7ShiftApp _sevenShiftApp;
    private readonly ServiceObtezaApp _obtezaApp;
    /// <summary>
    /// BuildWeek fills the name, title and tip point properties from Employee.
    /// </summary>
    [ObservableProperty] private long companyId;
    [ObservableProperty] private long locationId;
    [ObservableProperty] private int year;
    [ObservableProperty] private int week;
    [ObservableProperty] private EmployeeExtendDto employee;
    [ObservableProperty] private string punchId = string.Empty;
    [ObservableProperty] private string lastName = string.Empty;
    [ObservableProperty] private string firstName = string.Empty;
    [ObservableProperty] private string chineseName = string.Empty;
    [ObservableProperty] private string pronouns = string.Empty;
    [ObservableProperty] private string title = string.Empty;
    [ObservableProperty] private decimal tipPoint = 0.00M;
    /// <summary>
    /// Gets one entry per BuildWeek call, in call order; nothing here clears it.
    /// </summary>
    [ObservableProperty] private ObservableCollection<DataItemOfWeek> weeks = new ();
    [ObservableProperty] private string pageNo = string.Empty;
#pragma warning disable CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。
    /// <summary>
    /// GetService returns null for an unregistered service, so a missing registration leaves the
    /// matching field null, and reading Value throws NullReferenceException when
    /// IOptions&lt;Option7Shifts&gt; is not registered.
    /// </summary>
    public DataItem(
        IServiceProvider serviceProvider,
        long companyId,
        long locationId,
        int year,
        int week,
        EmployeeExtendDto employee)
    {
        _serviceProvider = serviceProvider;

        CompanyId = companyId;
        LocationId = locationId;
        Year = year;
        Week = week;
        // Writes the backing field rather than the generated Employee property, so no change
        // notification is raised for it here.
        this.employee = employee;
        _configuration = _serviceProvider.GetService<IConfiguration>();
        _objectMapper = _serviceProvider.GetService<IObjectMapper>();
        _myProjectNameSettings7Shifts = _serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
        _sevenShiftApp = _serviceProvider.GetService<Service7ShiftApp>();
        _obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>();
    }
#pragma warning restore CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。

    /// <summary>
    /// Employee must be non-null, and the dictionary must hold both shift keys that BuildDaily
    /// reads. weekName becomes the Name of the added week item.
    /// </summary>
    public async Task BuildWeek(
        string weekName,
        DateTime firstDateOfWeek,
        DateTime lastDateOfWeek,
        Dictionary<WorkShifts, List<DailyShiftsTimePunch>> sheetDailyShiftsTimePunchs,
        List<DailyServiceChargeAndTipsDto> dailyServiceChargeAndTipsList,
        IProgress<string> progress,
        CancellationToken cancellationToken)
    {
        // PunchId and Pronouns fall back to "N/A" when null; the other names and the title are
        // copied as they are.
        PunchId = Employee.PunchId ?? "N/A";
        LastName = Employee.LastName;
        FirstName = Employee.FirstName;
        ChineseName = Employee.ChineseName;
        Pronouns = Employee.Pronouns ?? "N/A";
        Title = Employee.Title;
        TipPoint = Employee.TipPoint;

        // Reported before the days are built, once per employee and week.
        progress.Report($"正在加载员工: {LastName}, {FirstName}...");
        await BuildDaily(
            LocationId,
            weekName,
            dailyServiceChargeAndTipsList,
            firstDateOfWeek,
            lastDateOfWeek,
            Employee,
            sheetDailyShiftsTimePunchs,
            progress,
            cancellationToken);
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task; BuildWeek passes this item's own
    /// LocationId and Employee.
    /// </summary>
    private Task BuildDaily(
        long locationId,
        string name,
        List<DailyServiceChargeAndTipsDto> dailyServiceChargeAndTipsList,
        DateTime firstDateOfWeek,
        DateTime lastDateOfWeek,
        EmployeeExtendDto employee,
        Dictionary<WorkShifts, List<DailyShiftsTimePunch>> weekDailyShiftsTimePunchs,
        IProgress<string> progress,
        CancellationToken cancellationToken)
    {
        // Looks up this employee's daily lunch records for the week by company, location and user
        // id; a day without one has a lunch show count and hours of zero. The dictionary must hold
        // a LunchShift key, or this throws KeyNotFoundException.
        var lunchPunches = weekDailyShiftsTimePunchs[WorkShifts.LunchShift]
            .Where(x => x.CompanyId == employee.CompanyId &&
                                                x.LocationId == locationId &&
                                                x.UserId == employee.Id).ToList();
        // Same lookup for the dinner shift, and the DinnerShift key must likewise be present.
        var dinnerPunches = weekDailyShiftsTimePunchs[WorkShifts.DinnerShift]
            .Where(x => x.CompanyId == employee.CompanyId &&
                                                 x.LocationId == locationId &&
                                                 x.UserId == employee.Id).ToList();

        // Filled completely before it is added to Weeks, so a cancelled build leaves Weeks without
        // a partial week.
        var weekItem = new DataItemOfWeek(name);
        // Inclusive range stepped by whole days: a Monday-to-Sunday week given at midnight yields
        // seven entries. If lastDateOfWeek is earlier than firstDateOfWeek, the week is still
        // added, with no days.
        for (var currentDate = firstDateOfWeek; currentDate <= lastDateOfWeek; currentDate = currentDate.AddDays(1))
        {
            // Checked once per day, before that day's records are looked up.
            cancellationToken.ThrowIfCancellationRequested();
            // The employee's records of this day.
            var lunchPunch = lunchPunches.FirstOrDefault(x => x.Date == currentDate.Date);
            // If several records share a date, only the first in list order is used, for lunch as
            // for dinner.
            var dinnerPunch = dinnerPunches.FirstOrDefault(x => x.Date == currentDate.Date);
            // Matches on the pay year the records are kept with, month and day only, so the time
            // part of currentDate does not affect which records belong to the day.
            var currentDateDailyServiceChargeAndTipsDtoList = dailyServiceChargeAndTipsList.Where(x =>
                x.Year == currentDate.PayYear() && x.Month == currentDate.Month && x.Day == currentDate.Day);
            // Shifts are stored as (int)WorkShifts: 1 is lunch and 2 is dinner. Records with any
            // other value fall into neither total.
            var lunchDailyServiceChargeAndTipsDtoList = currentDateDailyServiceChargeAndTipsDtoList.Where(x => x.Shifts == (int)WorkShifts.LunchShift);
            // These queries are deferred and run again for each Sum below.
            var dinnerDailyServiceChargeAndTipsDtoList = currentDateDailyServiceChargeAndTipsDtoList.Where(x => x.Shifts == (int)WorkShifts.DinnerShift);

            // Create daily entry
            var dailyEntry = new DataItemOfWeekDaily(currentDate);

            // Both shifts carry the same tip point, taken from the employee passed in.
            dailyEntry.Lunch.EmployeePts = employee.TipPoint;
            // Show and WorkingHours come from the employee's record of this day.
            dailyEntry.Lunch.Show = lunchPunch?.Count ?? 0;
            // A missing record gives zero hours; the record's hours are cast to decimal.
            dailyEntry.Lunch.WorkingHours = (decimal)(lunchPunch?.WorkingHours ?? 0);
            // Summing an empty set gives 0, so a shift with no records for the day totals zero.
            dailyEntry.Lunch.DailyShiftsTotalServiceCharge = lunchDailyServiceChargeAndTipsDtoList?.Sum(x => x.ServiceFee) ?? 0;
            dailyEntry.Lunch.DailyShiftsTotalTips = lunchDailyServiceChargeAndTipsDtoList?.Sum(x => x.Tip) ?? 0;
            dailyEntry.Dinner.EmployeePts = employee.TipPoint;
            dailyEntry.Dinner.Show = dinnerPunch?.Count ?? 0;
            dailyEntry.Dinner.WorkingHours = (decimal)(dinnerPunch?.WorkingHours ?? 0);
            dailyEntry.Dinner.DailyShiftsTotalServiceCharge = dinnerDailyServiceChargeAndTipsDtoList?.Sum(x => x.ServiceFee) ?? 0;
            dailyEntry.Dinner.DailyShiftsTotalTips = dinnerDailyServiceChargeAndTipsDtoList?.Sum(x => x.Tip) ?? 0;

            // Add daily entry to weekItem
            weekItem.Dailys.Add(dailyEntry);
        }

        // Add populated weekItem to Weeks
        Weeks.Add(weekItem);


        // All work above is done before this returns, so awaiting it adds no delay.
        return Task.CompletedTask;
    }
}
