/*
 * Keeps one employee's totals for one date at a company and location as observable values. It
 * holds overall count and hours, the counts and hours split by breakfast, lunch, dinner and other,
 * and service charge, tips and meal counts for each meal. The CommunityToolkit generator turns
 * each [ObservableProperty] field into a public property that raises change notifications when its
 * value changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace DraveLia.MyProjectName.Models.TimePunches;
public partial class EmployeeDailyShiftsTimePunchs : ObservableObject
{
    [ObservableProperty]
    private int count;
    [ObservableProperty]
    private decimal hours = 0.00m;
    [ObservableProperty]
    private decimal regular = 0.00m;
    [ObservableProperty]
    private decimal ot15 = 0.00m;
    [ObservableProperty]
    private decimal ot20 = 0.00m;


    [ObservableProperty]
    private int breakfastCount;
    [ObservableProperty]
    private decimal breakfastHours = 0.00m;

    [ObservableProperty]
    private int lunchCount;
    [ObservableProperty]
    private decimal lunchHours = 0.00m;

    [ObservableProperty]
    private int dinnerCount;
    [ObservableProperty]
    private decimal dinnerHours = 0.00m;

    [ObservableProperty]
    private int otherCount;
    [ObservableProperty]
    private decimal otherHours = 0.00m;


    [ObservableProperty]
    private decimal breakfastServiceCharge = 0.00m;
    [ObservableProperty]
    private decimal breakfastTips = 0.00m;


    [ObservableProperty]
    private decimal lunchServiceCharge = 0.00m;
    [ObservableProperty]
    private decimal lunchTips = 0.00m;

    [ObservableProperty]
    private decimal dinnerServiceCharge = 0.00m;
    [ObservableProperty]
    private decimal dinnerTips = 0.00m;


    [ObservableProperty]
    private int breakfastMealCount;
    [ObservableProperty]
    private int lunchMealCount;
    [ObservableProperty]
    private int dinnerMealCount;

    /// <summary>
    /// The identifiers and Date are plain auto-properties, so setting them raises no change
    /// notification.
    /// </summary>
    public long CompanyId { get; set; }
    public long LocationId { get; set; }
    public long EmployeeId { get; set; }
    public DateTime Date { get; set; }

    /// <summary>
    /// Year, Month and Day are computed from Date on each read and have no setters or notifications
    /// of their own.
    /// </summary>
    public int Year { get { return Date.Year; } }
    public int Month { get { return Date.Month; } }
    public int Day { get { return Date.Day; } }
}
