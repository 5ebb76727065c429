/*
 * Holds one observable date and shows it as month/day/two-digit year with the weekday.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Globalization;

namespace DraveLia.MyProjectName.Models
{
    public partial class AvailableDayOfWeekModel : ObservableObject
    {
        [ObservableProperty]
        private DateTime key;

        public AvailableDayOfWeekModel(DateTime key)
        {
            this.key = key;
        }

        /// <summary>
        /// The invariant culture keeps slashes and English day names, e.g. 5 March 2026 gives
        /// "03/05/26(Thu)".
        /// </summary>
        public string DisplayValue => Key.ToString("MM/dd/yy(ddd)", CultureInfo.InvariantCulture);
    }
}
