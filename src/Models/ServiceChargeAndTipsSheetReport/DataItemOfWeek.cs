/*
 * Holds one named week of daily entries for the sheet and derives its period text and totals from
 * those entries each time they are read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;

public partial class DataItemOfWeek : ObservableObject
{
    /// <summary>
    /// Two-digit month, day and year followed by the abbreviated day name, formatted with the
    /// invariant culture.
    /// </summary>
    public const string DataFormat = "MM/dd/yy(ddd)";

    [ObservableProperty]
    private string name;
    [ObservableProperty] private ObservableCollection<DataItemOfWeekDaily> dailys;


    public DataItemOfWeek(string name = "Week unknown")
    {
        this.name = name;
        dailys = new ObservableCollection<DataItemOfWeekDaily>();
    }

    /// <summary>
    /// With no days, both ends are null and concatenate as empty strings, giving " - ".
    /// </summary>
    public string Period => Dailys.FirstOrDefault()?.Date.ToString(DataFormat, CultureInfo.InvariantCulture) + " - " + Dailys.LastOrDefault()?.Date.ToString(DataFormat, CultureInfo.InvariantCulture);
    /// <summary>
    /// Sums only the lunch points of each day.
    /// </summary>
    public decimal TotalLunchPts => Dailys.Sum(daily => daily.Lunch.Pts);
    public decimal TotalServiceCharge => Dailys.Sum(daily => daily.TotalServiceCharge);
    public decimal TotalTips => Dailys.Sum(daily => daily.TotalTips);
}
