/*
 * Records a decimal hours amount for one company, location and employee in a specific year and pay
 * period, along with an int Operation code.
 */
namespace DraveLia.MyProjectName.ObtezaService.Dtos
{
    public class SickHoursPayPeriodDto
    {
        public long CompanyId { get; set; }
        public long LocationId { get; set; }
        public long EmployeeId { get; set; }
        public int Year { get; set; }
        public int PayPeriod { get; set; }
        public int Operation { get; set; }
        public decimal Hrs { get; set; }
    }
}
