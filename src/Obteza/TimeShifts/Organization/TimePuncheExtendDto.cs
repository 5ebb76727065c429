/*
 * Describes one clock-in and clock-out record for a user's shift, role, location and department,
 * with approval, offline and auto clock-out flags, tips and notes.
 */
namespace Obteza.TimeShifts.Organization;

public class TimePuncheExtendDto
{
    public long Id { get; set; }
    public long CompanyId { get; set; }
    public long ShiftId { get; set; }
    public long UserId { get; set; }
    public bool EditablePunch { get; set; }
    public long RoleId { get; set; }
    public long LocationId { get; set; }
    public long DepartmentId { get; set; }
    public long HourlyWage { get; set; }
    public bool Approved { get; set; }
    /// <summary>
    /// Clock times are optional strings, while Created and Modified are DateTime values.
    /// </summary>
    public string? ClockedIn { get; set; }
    public string? ClockedOut { get; set; }
    public string? Notes { get; set; }
    public bool AutoClockedOut { get; set; }
    public bool ClockedInOffline { get; set; }
    public bool ClockedOutOffline { get; set; }
    public int? Tips { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public bool Deleted { get; set; }
    public string? PosType { get; set; }

    /// <summary>
    /// Starts as an empty list, so a new punch never has a null Breaks.
    /// </summary>
    public ICollection<TimePuncheBreakExtendDto> Breaks { get; set; } =
        new List<TimePuncheBreakExtendDto>();
}
