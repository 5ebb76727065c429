/*
 * Carries one day's tip and service-fee totals for a company location, keyed by date parts, week
 * numbers and shift count.
 */
namespace DraveLia.MyProjectName.ObtezaService.Dtos;

public class DailyServiceChargeAndTipsDto
{
    public long CompanyId { get; set; }
    public long LocationId { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public int Week { get; set; }
    public int ReportWeek { get; set; }
    public int Shifts { get; set; }
    public decimal Tip { get; set; }
    public decimal ServiceFee { get; set; }
}
