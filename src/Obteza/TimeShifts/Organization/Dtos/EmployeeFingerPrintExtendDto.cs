/*
 * Carries the fingerprint string for one finger position of an employee within a company.
 */
namespace Obteza.TimeShifts.Organization.Dtos;

public class EmployeeFingerPrintExtendDto
{
    public long CompanyId { get; set; }
    public long EmployeeId { get; set; }
    public int FingerPosition { get; set; }
    public string FingerPrint { get; set; } = string.Empty;
}
