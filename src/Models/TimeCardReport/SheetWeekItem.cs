using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DraveLia.MyProjectName.Models.TimeCardReport
{
    public partial class SheetWeekItem : ObservableObject
    {
        public SheetWeekItem(string name, decimal workPrice)
        {
            Name = name;
            WorkPrice = workPrice;
        }

        [ObservableProperty]
        private string name;

        [ObservableProperty]
        private decimal workPrice;

        // The [ObservableProperty] attribute will generate a public property called "Dailys"
        [ObservableProperty]
        private ObservableCollection<SheetDailyItem> dailys = new ObservableCollection<SheetDailyItem>();

        /// <summary>
        /// Both ends come from whatever the first and last daily items are, so the period is only
        /// right if Dailys is kept in date order; with no dailys each end is empty and the text is
        /// just " - ".
        /// </summary>
        public string Period
        {
            get
            {
                return $"{this.Dailys.FirstOrDefault()?.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)} - {this.Dailys.LastOrDefault()?.Date.ToString("MM/dd/yy(ddd)", System.Globalization.CultureInfo.InvariantCulture)}";
            }
        }

        /// <summary>
        /// Each total is recomputed from Dailys on every read, and an empty week gives zero.
        /// </summary>
        public decimal TotalHours => this.Dailys.Sum(x => x.Hours);

        public decimal TotalRegular => this.Dailys.Sum(x => x.Regular);

        public decimal TotalOt15 => this.Dailys.Sum(x => x.Ot15);

        public decimal TotalOt20 => this.Dailys.Sum(x => x.Ot20);

        /// <summary>
        /// Paid on TotalRegular, so overtime hours are paid only below, at 1.5x or 2x.
        /// </summary>
        public decimal TotalRegularAmount => this.WorkPrice * this.TotalRegular;

        public decimal TotalOt15Amount => this.WorkPrice * this.TotalOt15 * 1.5M;

        public decimal TotalOt20Amount => this.WorkPrice * this.TotalOt20 * 2M;

        /// <summary>
        /// Same sum as the three amount properties; change all four together. Example: rate 10, 45
        /// hours with 5 at 1.5x gives 400 + 75 = 475.
        /// </summary>
        public decimal TotalAmount => (this.WorkPrice * this.TotalRegular) + (this.WorkPrice * this.TotalOt15 * 1.5M) + (this.WorkPrice * this.TotalOt20 * 2M);

    }
}
