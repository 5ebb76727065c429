/*
 * Records one break within a time punch, referenced both by TimePuncheId and by a TimePunche
 * object; Out may be null while In defaults to empty.
 */
namespace Obteza.TimeShifts.Organization;

public class TimePuncheBreakExtendDto
{
    public long Id { get; set; }
    public TimePuncheExtendDto TimePunche { get; set; }
    public long TimePuncheId { get; set; }
    public long UserId { get; set; }
    public long? CustomBreakId { get; set; }
    public bool Paid { get; set; }
    public string? Out { get; set; }
    public bool Deleted { get; set; }
    public string In { get; set; } = string.Empty;
}
