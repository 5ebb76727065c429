/*
 * Loads and exports an hours-and-wages report for one company and location over the From to To
 * range. The constructor starts the first load, and the commands repeat it or export it with the
 * current dates. Failures of either call are only logged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DraveLia.MyProjectName.SevenShift;
using DraveLia.MyProjectName.SevenShift.Dtos.Report;
using Serilog;

namespace DraveLia.MyProjectName.Models;

public partial class HoursAndWagesReportViewModel : ObservableObject
{
    private readonly Service7ShiftApp _sevenShiftService;
    private readonly long _companyId;
    private readonly long _locationId;
    [ObservableProperty] private DateTime _from = DateTime.Parse("2024/09/01 00:00:00");
    [ObservableProperty] private DateTime _to = DateTime.Parse("2024/09/14 00:00:00");
    [ObservableProperty] private RespHoursAndWagesReportDto _report = new();

    public HoursAndWagesReportViewModel(Service7ShiftApp sevenShiftService, long companyId, long locationId)
    {
        _sevenShiftService = sevenShiftService;
        _companyId = companyId;
        _locationId = locationId;
        // Not awaited, so the constructor returns before Report is filled; Report is assigned when
        // the call completes.
        QueryAsync();
    }

    [RelayCommand]
    public async Task QueryAsync()
    {
        try
        {
            Report = await _sevenShiftService.GetHoursAndWagesReport(_companyId, _locationId, From, To);
        }
        catch (Exception e)
        {
            Log.Error(e.Message);
        }
    }

    [RelayCommand]
    private async Task ExportAsync(object parameter)
    {
        try
        {
            // Only a ComboBoxItem triggers an export. Its content gives the report type, and
            // "detailed" is used when its string form is null.
            if (parameter is ComboBoxItem combox)
            {
                await _sevenShiftService.ExportHoursAndWagesReport(_companyId, _locationId, From, To,
                    combox.Content.ToString() ?? "detailed", "true", "true");
            }
        }
        catch (Exception e)
        {
            Log.Error(e.Message);
        }
    }
}
