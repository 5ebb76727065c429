/*
 * Holds one employee role row for the desktop view. The constructor's employee record is exposed
 * through a generated observable Employee property, while the location, department and ranking
 * values are plain settable properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace DraveLia.MyProjectName.Models.Desktop
{
    public partial class DesktopEmployeeRoleViewModel(EmployeeExtendDto employeeExtendDto) : ObservableObject
    {
        public long Id { get; set; }
        public long CompanyId { get; set; }
        public long LocationId { get; set; }
        /// <summary>
        /// Location and department names read N/A until a caller assigns them.
        /// </summary>
        public string LocationName { get; set; } = "N/A";

        public long DepartmentId { get; set; }
        public string DepartmentName { get; set; } = "N/A";

        public string? Name { get; set; }
        public bool IsPrimary { get; set; }
        public int SkillLevel { get; set; }
        public int Sort { get; set; }

        [ObservableProperty] private EmployeeExtendDto employee = employeeExtendDto;
    }
}
