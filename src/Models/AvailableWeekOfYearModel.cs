/*
 * Models one numbered period over an inclusive date range, making one day model per date and
 * splitting them into a first and a second run of seven. The constructor builds all three lists
 * once, so setting the start or end date later leaves them as built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models
{
    public partial class AvailableWeekOfYearModel : ObservableObject
    {
        [ObservableProperty]
        private int week;

        [ObservableProperty]
        private DateTime firstDayOfWeek;

        [ObservableProperty]
        private DateTime lastDayOfWeek;

        public string DisplayValue => $"{Week}";

        [ObservableProperty]
        private ObservableCollection<AvailableDayOfWeekModel> availableDays = [];

        [ObservableProperty]
        private ObservableCollection<AvailableDayOfWeekModel> availableWeek1Days = [];

        [ObservableProperty]
        private ObservableCollection<AvailableDayOfWeekModel> availableWeek2Days = [];

        public AvailableWeekOfYearModel(int week, DateTime firstDayOfWeek, DateTime lastDayOfWeek)
        {
            Week = week;
            FirstDayOfWeek = firstDayOfWeek;
            LastDayOfWeek = lastDayOfWeek;

            // Both ends are inclusive, and a last day before the first yields no days.
            for (var day = firstDayOfWeek; day <= lastDayOfWeek; day = day.AddDays(1))
            {
                AvailableDays.Add(new AvailableDayOfWeekModel(day));
            }

            // Both runs hold the same day objects as AvailableDays, not copies.
            AvailableWeek1Days = new ObservableCollection<AvailableDayOfWeekModel>(AvailableDays.Take(7).ToList());
            // Days past the fourteenth, such as the last week of a 21-day range, appear only in
            // AvailableDays.
            AvailableWeek2Days = new ObservableCollection<AvailableDayOfWeekModel>(AvailableDays.Skip(7).Take(7).ToList());
        }
    }
}
