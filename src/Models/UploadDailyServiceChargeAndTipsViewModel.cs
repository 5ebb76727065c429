/*
 * Edits the service charge and tip for one day and shift and uploads them. The constructor takes
 * company and location from Option7Shifts. It then blocks while it loads any stored record for
 * that day and shift, so the fields start from it or from zero. Year, week and report week are
 * derived from CurrentDate. UploadAsync validates both amounts, sends them with these keys as one
 * DTO, and then closes the "MyDialogHost" dialog if it is open.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obteza.TimeShifts.Organization;
using FastReport;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.Settings;
using Serilog;
using System.Windows;
using System.Windows.Threading;
using DraveLia.MyProjectName.SevenShift;
using Volo.Abp.Localization;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using DraveLia.MyProjectName.ObtezaService.Dtos;
using DraveLia.MyProjectName.FastReport;

namespace DraveLia.MyProjectName.Models
{
    public partial class UploadDailyServiceChargeAndTipsViewModel: ObservableValidator
    {
        private readonly IServiceProvider _serviceProvider;
        private ServiceObtezaApp obtezaApp;
        private IConfiguration confiruration;
        private Option7Shifts appSettings;

        [ObservableProperty]
        private long companyId;

        [ObservableProperty]
        private long locationId;

        [ObservableProperty]
        private WorkShifts currentShifts;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(Year))]
        DateTime currentDate=DateTime.Now;

        /// <summary>
        /// The pay year, as the reports look records up with the period: a day from 20 to 31
        /// December may lie in period 1 of the next year.
        /// </summary>
        public int Year => CurrentDate.PayYear();

        public int Month => CurrentDate.Month;

        public int Day => CurrentDate.Day;

        /// <summary>
        /// Finds the entry for CurrentDate's own day among the weeks ReportWeekOfDate builds
        /// starting on Sunday; comparing .Date ignores the time of day.
        /// </summary>
        public int Week => CurrentDate.ReportWeekOfDate(DayOfWeek.Sunday).FirstOrDefault(x=>x.Key.Date == CurrentDate.Date).Value.WeekId;
        /// <summary>
        /// Same lookup as Week, but takes the DoubleWeekId.
        /// </summary>
        public int ReprotWeek => CurrentDate.ReportWeekOfDate(DayOfWeek.Sunday).FirstOrDefault(x => x.Key.Date == CurrentDate.Date).Value.DoubleWeekId;

        decimal serviceFee=0.00m;
        [Required]
        [Range(0, 10000)]
        [DataType(DataType.Currency)]
        public decimal ServiceFee {
            // Passing true validates on every set, so a value outside 0 to 10000 shows its error
            // at once and sets HasErrors.
            get => serviceFee; set=> SetProperty(ref serviceFee, value,true);
        }
        decimal tip=0.00m;
        [Required]
        [Range(0, 10000)]
        public decimal Tip { get => tip; set=> SetProperty(ref tip, value, true); }

        public UploadDailyServiceChargeAndTipsViewModel(IServiceProvider serviceProvider, DateTime currentDate, WorkShifts currentShifts)
        {
            _serviceProvider = serviceProvider;
            CurrentDate = currentDate;
            obtezaApp = _serviceProvider.GetService<ServiceObtezaApp>();
            confiruration = _serviceProvider.GetService<IConfiguration>();
            appSettings = _serviceProvider.GetService<IOptions<Option7Shifts>>().Value;
            // Company, location and shift must be set before the lookup below, which reads them as
            // its keys.
            CompanyId = appSettings.CompanyId;
            LocationId= appSettings.LocationId;
            CurrentShifts= currentShifts;

            // RunSync blocks the constructor until the lookup ends; if it throws, the error is
            // only logged and both amounts keep 0.00.
            Volo.Abp.Threading.AsyncHelper.RunSync(async () =>
            {
                try
                {
                    // The shift enum is cast to int as the key, the same way the upload DTO stores
                    // it.
                    var data = await obtezaApp.FindDailyServiceChargeAndTipsByDay(CompanyId, LocationId, Year, Month, Day, (int)CurrentShifts);
                    // With no stored record (null) both amounts start at 0.00.
                    Tip = data?.Tip ?? 0.00m;
                    ServiceFee = data?.ServiceFee ?? 0.00m;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }
            });
        }

        [RelayCommand]
        async Task UploadAsync()
        {
            // Rechecks both amounts against their attributes; with any error nothing is sent and
            // the dialog stays open.
            ValidateAllProperties();
            if (HasErrors)
                return;
            var data = new DailyServiceChargeAndTipsDto()
            {
                CompanyId = CompanyId,
                LocationId = LocationId,
                Year = Year,
                Month = Month,
                Day = Day,
                Week = Week,
                ReportWeek = ReprotWeek,
                Shifts = (int)CurrentShifts,
                ServiceFee = ServiceFee,
                Tip = Tip
            };
            // The dialog is closed only after the create call has completed.
            await obtezaApp.CreateDailyServiceChargeAndTipsAsync(data);
            var dialogIdentifier = "MyDialogHost";
            if (DialogHost.IsDialogOpen(dialogIdentifier))
                DialogHost.Close(dialogIdentifier);
        }
    }
}
