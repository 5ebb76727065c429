/*
 * One sick-hour report row per employee for one pay period. HoursWorked sums the shared punch list
 * for this employee and subtracts breaks. Sick hours earned are HoursWorked / 30, capped at 40:
 * 900 hours gives 30, and 1500 gives 40. AvailableHours adds last year's balance, capped at 80, to
 * the earned hours, then subtracts this period's and earlier periods' used hours. Editing
 * SickHoursWud saves a delta record through the service before the setter returns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.SevenShift.Dtos;
using System;
using System.Globalization;
using System.Linq;
using Volo.Abp.Threading;

namespace DraveLia.MyProjectName.Models.SickHours;

public partial class SickHoursReportItem(
    long locationId,
    ServiceObtezaApp obtezaApp,
    EmployeeExtendDto employee,
    RespListTimePunchesDto timePunches,
    decimal sickHoursWud) : ObservableObject
{
    private readonly long _locationId = locationId;

    private readonly ServiceObtezaApp _obtezaApp = obtezaApp;

    /// <summary>
    /// The list holds punches for every employee. HoursWorked keeps only this employee's entries.
    /// </summary>
    private readonly RespListTimePunchesDto _timePunches = timePunches;

    [ObservableProperty] private EmployeeExtendDto _employee = employee;

    private DateTime firstDateOfWeek;
    public DateTime FirstDateOfWeek
    {
        get => firstDateOfWeek;
        private set => SetProperty(ref firstDateOfWeek, value);
    }

    private DateTime lastDateOfWeek;
    public DateTime LastDateOfWeek
    {
        get => lastDateOfWeek;
        private set => SetProperty(ref lastDateOfWeek, value);
    }

    /// <summary>
    /// A change to Year or Week notifies PayPeriod, so bound views read its getter again, and that
    /// getter refreshes FirstDateOfWeek and LastDateOfWeek.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PayPeriod))]
    private int year;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PayPeriod))]
    private int week;

    /// <summary>
    /// 年度已使用病假
    /// </summary>
    [ObservableProperty] private decimal sickHoursWudTotal;

    /// <summary>
    /// The getter also sets FirstDateOfWeek and LastDateOfWeek. Until PayPeriod is read, both keep
    /// their default values.
    /// </summary>
    public string PayPeriod
    {
        get
        {
            var firstDayInYear = new DateTime(Year, 1, 1);
            // Keeps the dates in the year's report calendar whose DoubleWeekId equals Week, and
            // takes the earliest as the start. If no date matches, Min throws
            // InvalidOperationException.
            FirstDateOfWeek = firstDayInYear.ReportWeekOfDate().Where(x => x.Value.DoubleWeekId == Week).Min(x => x.Value.Date);
            LastDateOfWeek = firstDayInYear.ReportWeekOfDate().Where(x => x.Value.DoubleWeekId == Week).Max(x => x.Value.Date);
            // Formats with the invariant culture, for example "01/01/24(Mon) - 01/14/24(Sun)".
            return $"{FirstDateOfWeek.Date.ToString("MM/dd/yy(ddd)", CultureInfo.InvariantCulture)} - {LastDateOfWeek.Date.ToString("MM/dd/yy(ddd)", CultureInfo.InvariantCulture)}";
        }
    }

    private decimal hoursWorked;
    /// <summary>
    /// 工時
    /// </summary>
    public decimal HoursWorked
    {
        get
        {
            // This is recomputed on every read. A punch counts only if its company and user match
            // Employee and both ClockedIn and ClockedOut parse; any other punch adds 0. For
            // example, in at 09:00 and out at 17:30 with a 30-minute break gives 8.5 - 0.5 = 8.0.
            hoursWorked = _timePunches.Data.Sum(x =>
          {
              if (x.CompanyId == Employee.CompanyId &&
                 x.UserId == Employee.Id &&
                 DateTimeOffset.TryParse(x.ClockedIn, out DateTimeOffset clockedIn) &&
                 DateTimeOffset.TryParse(x.ClockedOut, out DateTimeOffset clockedOut))
              {
                  if (x.Breaks != null && x.Breaks.Count > 0)
                  {
                      var breakHours = x.Breaks.Sum(b =>
                      {
                          // A break whose In or Out fails to parse subtracts nothing.
                          if (DateTimeOffset.TryParse(b.In, out DateTimeOffset breakIn) &&
                              DateTimeOffset.TryParse(b.Out, out DateTimeOffset breakOut))
                          {
                              return (decimal)(breakOut - breakIn).TotalHours;
                          }
                          else
                          {
                              return decimal.Zero;
                          }
                      });
                      return (decimal)(clockedOut - clockedIn).TotalHours - breakHours;
                  }
                  else
                  {
                      return (decimal)(clockedOut - clockedIn).TotalHours;
                  }
              }
              else return 0.00M;
          });
            return hoursWorked;
        }
    }

    /// <summary>
    /// 病假賺得
    /// </summary>
    public decimal SickHoursEarued => HoursWorked / 30 - 40 <= 0 ? HoursWorked / 30 : 40;

    /// <summary>
    /// Starts as the sum of the records already saved for this Year and Week, as passed in by the
    /// view model.
    /// </summary>
    private decimal sickHoursWud = sickHoursWud;
    /// <summary>
    /// 已使用病假
    /// </summary>
    public decimal SickHoursWud
    {
        get => sickHoursWud;
        // Only a real change sends a record, with Operation 1 and the change from the old value, as
        // the period's records are summed when read. The setter waits for the save; if it fails,
        // the stored value is put back.
        set
        {
            var hrs = sickHoursWud;
            if (SetProperty(ref sickHoursWud, value))
            {
                var dto = new SickHoursPayPeriodDto
                {
                    CompanyId = Employee.CompanyId,
                    LocationId = _locationId,
                    EmployeeId = Employee.Id,
                    Year = Year,
                    PayPeriod = Week,
                    Operation = 1, // +
                    Hrs = sickHoursWud - hrs
                };
                try
                {
                    AsyncHelper.RunSync(() => _obtezaApp.CreateSickHoursPayPeriodAsync(dto));
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, ex.Message);
                    // Restoring through SetProperty raises a change notification again, so the
                    // binding shows the old value.
                    SetProperty(ref sickHoursWud, hrs);
                }
                // AvailableHours is computed and has no backing field, so it must be notified by
                // hand. This runs after both a save and a rollback.
                OnPropertyChanged(nameof(AvailableHours));
            }
        }
    }
    /// <summary>
    /// AvailableHours counts at most 80 of this value. Example: a balance of 100, 20 earned, 4 used
    /// this period and 6 used before gives 80 + 20 - 4 - 6 = 90.
    /// </summary>
    [ObservableProperty] private decimal lastYearBalance = 0.00M;

    /// <summary>
    /// 可用病假
    /// </summary>
    public decimal AvailableHours => (LastYearBalance - 80 > 0 ? 80.00M : LastYearBalance) + SickHoursEarued - SickHoursWud - SickHoursWudTotal;
}
