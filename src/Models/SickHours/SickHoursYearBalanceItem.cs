/*
 * An editable row for one employee's sick-hour balance for a year. Balance reads and writes Hrs on
 * the wrapped DTO. Each changed value uploads the whole DTO before the setter returns, and if the
 * upload throws, the previous Hrs is put back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using System;
using Volo.Abp.Threading;

namespace DraveLia.MyProjectName.Models.SickHours;

public partial class SickHoursYearBalanceItem(
    ServiceObtezaApp obtezaApp,
    EmployeeExtendDto employee,
    SickHoursYearBalanceDto sickHoursYearBalanceDto) : ObservableObject
{
    private readonly ServiceObtezaApp _obtezaApp = obtezaApp;

    [ObservableProperty] private EmployeeExtendDto _employee = employee;

    [ObservableProperty] private SickHoursYearBalanceDto _sickHoursYearBalance = sickHoursYearBalanceDto;

    public decimal Balance
    {
        get => SickHoursYearBalance.Hrs;
        set
        {
            var hrs = SickHoursYearBalance.Hrs;
            try
            {
                // This SetProperty overload writes through the callback and returns false when the
                // value is unchanged, so an equal value uploads nothing.
                if (SetProperty(SickHoursYearBalance.Hrs, value, SickHoursYearBalance, (u, n) => u.Hrs = n))
                {
                    UploadSickHoursYearBalance();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
                // A failed upload puts the stored value back, so the edit does not show as saved.
                SetProperty(SickHoursYearBalance.Hrs, hrs, SickHoursYearBalance, (u, n) => u.Hrs = n);
            }
        }
    }

    private void UploadSickHoursYearBalance()
    {
        // If the service or the DTO is null, the upload is skipped without an error and the new
        // value stays.
        if (_obtezaApp != null && SickHoursYearBalance != null)
        {
            AsyncHelper.RunSync(async () =>
            {
                await _obtezaApp.CreateSickHoursYearBalanceAsync(SickHoursYearBalance);
            });
        }
    }
}
