/*
 * View model that loads a company location's hours-and-wages report for a date range into a list
 * of per-role employee tip rows and prints that list with a FastReport template. The constructor
 * stores its dependencies, reads the lunch end time from the settings and starts the first query
 * without awaiting it. Each query replaces the rows, and printing reads whatever rows are loaded
 * at that moment.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Extensions.Options;

using DraveLia.MyProjectName.FastReport;
using DraveLia.MyProjectName.Settings;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos.Report;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Extensions.Print.FastReportExtensions;
using static DraveLia.MyProjectName.SevenShift.Dtos.Report.RespHoursAndWagesReportDto;

namespace DraveLia.MyProjectName.Models
{
  public partial class TipsManagerViewModel : ObservableObject
  {
    public TipsManagerViewModel(Service7ShiftApp sevenShiftService, long companyId, long locationId, IOptions<Option7Shifts> settings7Shifts, IOptions<FastReportOptions> fastReportOptions)
    {
      _sevenShiftService = sevenShiftService;
      _companyId = companyId;
      _locationId = locationId;
      _fastReportOptions = fastReportOptions.Value;

      // The lunch shift's end time, such as "14:30", parses to 14 h 30 min and is passed to every
      // row built in QueryAsync.
      string lunchEndTimeStr = settings7Shifts.Value.ShiftTimeFrameOptions[WorkShifts.LunchShift].EndTime;
      _lunchEndTimeSpan = TimeSpan.Parse(lunchEndTimeStr);

      QueryAsync();
    }

    private readonly Service7ShiftApp _sevenShiftService;
    private readonly long _companyId;
    private readonly long _locationId;
    private readonly FastReportOptions _fastReportOptions;
    private readonly TimeSpan _lunchEndTimeSpan;

    [ObservableProperty]
    private DateTime from = DateTime.Parse("2024/09/01 00:00:00");

    [ObservableProperty]
    private DateTime to = DateTime.Parse("2024/09/14 00:00:00");

    [ObservableProperty]
    private ObservableCollection<EmployeeTipsViewModel> data = new();

    [RelayCommand]
    public async Task QueryAsync()
    {
      try
      {
        // Clearing first keeps rows from piling up across repeated queries. It also leaves the
        // list empty if the fetch fails.
        Data.Clear();

        RespHoursAndWagesReportDto dtoResult = await _sevenShiftService.GetHoursAndWagesReport(_companyId, _locationId, From, To);

        // Produces one row per user-role pair. A user with two roles gives two rows.
        foreach (RespHoursAndWagesReportUsersItemDto uDto in dtoResult.Users)
        {
          foreach (RespHoursAndWagesReportUsersItemDto.RespHoursAndWagesReportRolesItemDto rDto in uDto.Roles)
          {
            EmployeeTipsViewModel vm = new(uDto, rDto, _lunchEndTimeSpan);
            Data.Add(vm);
          }
        }
      }
      catch (Exception ex)
      {
        // Only the message is logged, and rows added before the failure stay in Data.
        Serilog.Log.Error(ex.Message);
      }
    }

    [RelayCommand]
    private async Task PrintAsync(object? parameter)
    {
      // Any parameter that is not a PrintKind makes the command do nothing.
      if (parameter is PrintKind printKind)
      {
        var documentDisplayName = "ServiceChargeAndTipsReport";
        var dataSourceName = "ServiceChargeAndTipsReport";
        var templetFileName = $"ServiceChargeAndTipsReport.frx";

        // A configured entry overrides the default source or template name only where its value is
        // non-null.
        if (_fastReportOptions.ReportTemplets.TryGetValue(documentDisplayName, out var fastReportTempletOptions))
        {
          if (fastReportTempletOptions?.Source != null)
            dataSourceName = fastReportTempletOptions.Source;

          if (fastReportTempletOptions?.TempletFileName != null)
            templetFileName = fastReportTempletOptions.TempletFileName;
        }

        // In an English culture, From 2024/09/01 and To 2024/09/14 give "09/01/2024(Sun) -
        // 09/14/2024(Sat)" followed by the bracketed week numbers. The report is disposed after
        // printing.
        using var report = Data.CreateReport(dataSourceName, templetFileName)
          .SetReportParameterValue("ReportDate", $"{From:MM/dd/yyyy}({From:ddd}) - {To:MM/dd/yyyy}({To:ddd})" + $" [#{From.GetIso8601WeekOfYear()} - #{To.GetIso8601WeekOfYear()}]")
          .PrintReportImage(_fastReportOptions.ImageExportFormat, _fastReportOptions.ImageResolution, printKind);

        // Nothing else in this method is awaited, so this completes at once.
        await Task.CompletedTask;
      }
    }
  }
}
