/*
 * Carries company, location and department ids as one assignment record; all three default to 0.
 */
namespace DraveLia.MyProjectName.ObtezaService.Dtos
{
    public class LocationDepartmentAssignmentExtendDto
    {
        public long CompanyId { get; set; }
        public long LocationId { get; set; }
        public long DepartmentId { get; set; }
    }
}
