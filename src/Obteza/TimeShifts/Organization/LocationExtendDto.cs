/*
 * Holds a company location: address and coordinates, flags, and opening and closing hours for each
 * weekday, plus its department assignments. String members without an initializer start as null.
 * The others start empty or take the shared defaults.
 */
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace Obteza.TimeShifts.Organization;

public class LocationExtendDto
{
    public long CompanyId { get; set; }
    public long Id { get; set; }
    public string State { get; set; }
    public string City { get; set; }
    public string FormattedAddress { get; set; }
    /// <summary>
    /// Coordinates stay null until set; default on a nullable decimal is null.
    /// </summary>
    public decimal? Lat { get; set; } = default;
    public decimal? Lng { get; set; } = default;
    public string PlaceId { get; set; }
    public bool? TimezoneUpdated { get; set; }
    public string MappingId { get; set; }
    public bool? DepartmentBasedBudget { get; set; }
    public bool HolidayPay { get; set; } = false;
    public string AutoSendLogBookTime { get; set; }
    /// <summary>
    /// Each weekday has its own closed flag; all of them start as false.
    /// </summary>
    public bool MonIsClosed { get; set; } = false;
    public bool TueIsClosed { get; set; } = false;
    public bool WedIsClosed { get; set; } = false;
    public bool ThuIsClosed { get; set; } = false;
    public bool FriIsClosed { get; set; } = false;
    public bool SatIsClosed { get; set; } = false;
    public bool SunIsClosed { get; set; } = false;
    public bool ShiftFeedback { get; set; }
    public string Message { get; set; }
    public bool? Deleted { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string TimeZone { get; set; } = string.Empty;
    public string Hash { get; set; } = string.Empty;
    /// <summary>
    /// Each day's closing and opening times start from the same shared constants, so a new location
    /// begins with identical hours on every day.
    /// </summary>
    public string MonHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string TueHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string WedHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string ThuHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string FriHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string SatHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string SunHoursClose { get; set; } = TimeShiftsSharedConsts.HoursClose;
    public string MonHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string TueHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string WedHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string ThuHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string FriHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string SatHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    public string SunHoursOpen { get; set; } = TimeShiftsSharedConsts.HoursOpen;
    /// <summary>
    /// Timestamps are kept as strings and start empty.
    /// </summary>
    public string Created { get; set; } = string.Empty;
    public string Modified { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty collection, so a new instance never has a null Departments.
    /// </summary>
    public ICollection<LocationDepartmentAssignmentExtendDto> Departments { get; set; } = [];
}
