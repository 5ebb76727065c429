/*
 * Holds one day's lunch and dinner shift figures as an observable model, and sums their service
 * charge and tips on each read.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsSheetReport;
public partial class DataItemOfWeekDaily : ObservableObject
{
    // 日付
    [ObservableProperty]
    private DateTime date;

    // ランチ
    [ObservableProperty]
    private DataItemOfWeekDailyShifts lunch;

    // ディナー
    [ObservableProperty]
    private DataItemOfWeekDailyShifts dinner;


    // サービス料合計 （ランチ+ディナー）
    public decimal TotalServiceCharge => Lunch.ServiceCharge + Dinner.ServiceCharge;

    // チップ合計 （ランチ+ディナー）
    public decimal TotalTips => Lunch.Tips + Dinner.Tips;


    public DataItemOfWeekDaily(
        DateTime dailyDate)
    {
        // Drops the time of day, so an input at 18:30 becomes midnight of that day.
        Date = dailyDate.Date;
        // Both shifts read the trimmed Date property, so it must be set first.
        Lunch = new DataItemOfWeekDailyShifts(WorkShifts.LunchShift, Date);
        Dinner = new DataItemOfWeekDailyShifts(WorkShifts.DinnerShift, Date);
    }
}
