/*
 * Holds one user's daily punch summary at a company location: a punch count and working hours,
 * with year, month and day always read from Date.
 */
namespace DraveLia.MyProjectName.Models.Core;
public class DailyShiftsTimePunch
{
    public DailyShiftsTimePunch() { }
    public long CompanyId { get; set; }
    public long LocationId { get; set; }

    public long UserId { get; set; }
    public DateTime Date { get; set; }
    public int Year { get { return Date.Year; } }
    public int Month { get { return Date.Month; } }
    public int Day { get { return Date.Day; } }
    public int Count { get; set; }
    public double WorkingHours { get; set; }
}
