/*
 * Yearly sick-hours balance per company, location and employee; unlike the pay-period record, it
 * has no period or operation field.
 */
namespace DraveLia.MyProjectName.ObtezaService.Dtos
{
    public class SickHoursYearBalanceDto
    {
        public long CompanyId { get; set; }
        public long LocationId { get; set; }
        public long EmployeeId { get; set; }
        public int Year { get; set; }
        public decimal Hrs { get; set; }
    }
}
