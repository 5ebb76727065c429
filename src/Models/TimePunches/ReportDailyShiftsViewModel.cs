/*
 * Holds the totals for one report row as a count plus decimal hours, pts, service charge and tips.
 * Each field becomes a property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DraveLia.MyProjectName.Models.TimePunches;
public partial class ReportDailyShiftsViewModel : ObservableObject
{
    [ObservableProperty]
    private int count;
    [ObservableProperty]
    private decimal hours = 0.00m;
    [ObservableProperty]
    private decimal pts = 0.00m;
    [ObservableProperty]
    private decimal serviceCharge = 0.00m;
    [ObservableProperty]
    private decimal tips = 0.00m;

}
