/*
 * Holds one day's time card row and splits its worked Hours into three bands: the first 8 hours,
 * hours 8 to 12, and hours above 12.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DraveLia.MyProjectName.Models.TimeCardReport;
public partial class SheetDailyItem : ObservableObject
{
    [ObservableProperty]
    DateTime date;

    [ObservableProperty]
    string inOut1 = string.Empty;

    [ObservableProperty]
    string inOut2 = string.Empty;

    [ObservableProperty]
    string inOut3 = string.Empty;

    [ObservableProperty]
    string inOut4 = string.Empty;

    [ObservableProperty]
    decimal hours = 0.00m;

    public SheetDailyItem(DateTime dailyDate)
    {
        // Keeps only the calendar day; the time of day becomes midnight.
        Date = dailyDate.Date;
    }

    public decimal Regular => Hours > 8 ? 8 : Hours;
    /// <summary>
    /// For 13 hours, Regular is 8, Ot15 is 4 and Ot20 is 1, so the bands add back up to Hours.
    /// </summary>
    public decimal Ot15 => Hours <= 8 ? 0.00m : (Hours > 12 ? 12 : Hours) - 8;
    public decimal Ot20 => Hours <= 12 ? 0.00m : Hours - 12;
}
