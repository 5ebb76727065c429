using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DraveLia.MyProjectName.FastReport;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models
{
    public partial class DateSelectorModel : ObservableObject
    {
        [ObservableProperty]
        private ObservableCollection<int> availableYears;

        [ObservableProperty]
        private ObservableCollection<AvailableWeekOfYearModel> availableWeeks;

        [ObservableProperty]
        private ObservableCollection<AvailableDayOfWeekModel> availableDays;

        private int? currentYear;
        public int? CurrentYear
        {
            get => currentYear;
            // Setting the year it already holds keeps its weeks and days; another year clears both
            // lists and builds its weeks.
            set
            {
                if (value == currentYear) return;
                AvailableWeeks.Clear();
                AvailableDays.Clear();
                if (SetProperty(ref currentYear, value))
                {
                    RefreshAvailableWeeks();
                }
            }
        }

        private void RefreshAvailableWeeks()
        {
            CurrentWeek = null;
            AvailableWeeks.Clear();

            // Periods are anchored on a Sunday near January 1 and then moved back one week, so
            // period 1 starts before the year begins.
            var firstDayOfYear = new DateTime(CurrentYear ?? DateTime.Now.Year, 1, 1).FirstDayOfWeek(DayOfWeek.Sunday);
            firstDayOfYear = firstDayOfYear.AddDays(-7);
            var firstDayOfNextYear = DateTimeExtensions.FirstDayOfPayYear((CurrentYear ?? DateTime.Now.Year) + 1, DayOfWeek.Sunday);

            // Twenty-six periods of fourteen days cover 364 days; with anchor A, period i runs
            // from A + 14(i-1) to A + 14(i-1) + 13, so period 2 covers days 14 to 27. Period 26
            // runs to the day before the next year's period 1, 21 days in a year of 53 weeks.
            for (int i = 1; i <= 26; i++)
            {
                var availableWeek = new AvailableWeekOfYearModel(i, firstDayOfYear.AddDays(14 * (i - 1)), i == 26 ? firstDayOfNextYear.AddDays(-1) : firstDayOfYear.AddDays(13 + 14 * (i - 1)));
                AvailableWeeks.Add(availableWeek);
            }
        }


        private int GetWeekOfDate(DateTime dateTime)
        {
            // Throws if no period of CurrentYear contains the date; the constructor picks the year
            // whose periods hold today.
            return AvailableWeeks.First(x => x.FirstDayOfWeek.Date <= dateTime.Date && x.LastDayOfWeek.Date >= dateTime.Date).Week;
        }

        [ObservableProperty]
        private DateTime? currentDay;

        private int? currentWeek;
        public int? CurrentWeek
        {
            get => currentWeek;
            set
            {
                if (SetProperty(ref currentWeek, value))
                {
                    AvailableDays.Clear();

                    // Clearing the week leaves the day list empty.
                    if (value is null) return;

                    var availableWeek = AvailableWeeks.First(x => x.Week == value);
                    foreach (var day in availableWeek.AvailableDays)
                    {
                        AvailableDays.Add(day);
                    }
                }
            }
        }

        public DateSelectorModel()
        {
            // Offers 23 years, from twenty years back through two years ahead.
            AvailableYears = new ObservableCollection<int>(Enumerable.Range(DateTime.Today.AddYears(-20).Year, 23));

            AvailableWeeks = [];
            AvailableDays = [];

            // The field is set directly to skip the setter, which would clear the lists and
            // rebuild them twice; the weeks are then built and today's period is selected. The
            // year is found as the reports find it: a day past the year's last period (from 20
            // December in 2026) lies in period 1 of the next year, the year its last day falls in.
            currentYear = DateTime.Today.PayYear();
            RefreshAvailableWeeks();
            CurrentWeek = GetWeekOfDate(DateTime.Now);
        }
    }
}
