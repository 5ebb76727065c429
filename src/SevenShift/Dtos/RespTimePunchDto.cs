/*
 * Maps one time punch from JSON through Newtonsoft attributes and adds JsonIgnore properties that
 * turn the clock-in and clock-out text into local times, hour spans and display strings. The
 * ClockedInTime and ClockedOutTime setters rewrite the stored text and pass the whole object to
 * SevenShiftApp.UpdateTimePunches. SevenShiftApp must therefore be set before either setter gets a
 * non-empty value. Several display columns return a fixed "--", and breaks are carried as a nested
 * list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using DraveLia.MyProjectName.ObtezaService;
using DraveLia.MyProjectName.ObtezaService.Dtos;

namespace DraveLia.MyProjectName.SevenShift.Dtos;

public class RespTimePunchDto
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("company_id")] public long CompanyId { get; set; }

    [JsonProperty("shift_id")] public long ShiftId { get; set; }

    [JsonProperty("user_id")] public long UserId { get; set; }

    [JsonProperty("editable_punch")] public bool EditablePunch { get; set; }

    [JsonProperty("role_id")] public long RoleId { get; set; }

    [JsonProperty("location_id")] public long LocationId { get; set; }

    [JsonProperty("department_id")] public long DepartmentId { get; set; }

    [JsonProperty("hourly_wage")] public long HourlyWage { get; set; }

    [JsonProperty("approved")] public bool Approved { get; set; }

    [JsonProperty("clocked_in")] public string ClockedIn { get; set; }

    [JsonProperty("clocked_out")] public string ClockedOut { get; set; }

    [JsonProperty("notes")] public string Notes { get; set; }

    [JsonProperty("auto_clocked_out")] public bool AutoClockedOut { get; set; }

    [JsonProperty("clocked_in_offline")] public bool ClockedInOffline { get; set; }

    [JsonProperty("clocked_out_offline")] public bool ClockedOutOffline { get; set; }

    [JsonProperty("tips")] public int Tips { get; set; }

    [JsonProperty("created")] public DateTime Created { get; set; }

    [JsonProperty("modified")] public DateTime Modified { get; set; }

    [JsonProperty("deleted")] public bool Deleted { get; set; }

    [JsonProperty("pos_type")] public string PosType { get; set; }

    [JsonIgnore] public Service7ShiftApp SevenShiftApp { get; set; }

    /// <summary>
    /// The TryParse result is ignored, so null, empty or unparseable text yields DateTime.MinValue
    /// (midnight, year 1) instead of throwing.
    /// </summary>
    [JsonIgnore]
    public DateTime ClockedInDateTime 
    { 
        get
        {
            DateTime.TryParse(ClockedIn, out var clockedIn);
            return clockedIn;
        }
    }

    /// <summary>
    /// An open punch has no clock-out text, so this returns DateTime.MinValue.
    /// </summary>
    [JsonIgnore]
    public DateTime ClockedOutDateTime 
    { 
        get
        {
            DateTime.TryParse(ClockedOut, out var clockedOut);
            return clockedOut;
        }
    }

    /// <summary>
    /// Unlike the DateTime properties, this uses DateTime.Parse, so non-empty text that is not a
    /// date throws a FormatException from the getter.
    /// </summary>
    [JsonIgnore]
    public string ClockedInTime
    {
        get
        {
            if (string.IsNullOrEmpty(ClockedIn))
                return "";
            // Displayed in local time, e.g. a stored "2024-05-01T13:30:00Z" shows as "09:30" on
            // a machine four hours behind UTC.
            return DateTime.Parse(ClockedIn).ToString("HH:mm");
        }
        set
        {
            // An empty value leaves the punch untouched and sends nothing to the service.
            if (string.IsNullOrEmpty(value))
                return;
            // Takes the local date of the current clock-in and puts the local time value, which
            // must be "HH:mm", on it, with the local offset of that time; the new text is then
            // sent to the service straight away.
            var clockedIn = DateTime.Parse(ClockedIn).Date.Add(TimeSpan.Parse(value));
            // The "zzz" specifier writes the offset as "-04:00". Setting "10:15" on a punch four
            // hours behind UTC therefore stores text ending in "T10:15:00-04:00".
            ClockedIn = clockedIn.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            // The call runs on every non-empty set, so binding that writes the same value twice
            // sends the punch twice.
            SevenShiftApp.UpdateTimePunches(this);
        }
    }

    [JsonIgnore]
    public string ClockedOutTime
    {
        get
        {
            if (string.IsNullOrEmpty(ClockedOut))
                return "";
            return DateTime.Parse(ClockedOut).ToString("HH:mm");
        }
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            // An open punch has no clock-out yet, so the clock-in's local date is taken.
            var clockedOut = DateTime.Parse(string.IsNullOrEmpty(ClockedOut) ? ClockedIn : ClockedOut).Date.Add(TimeSpan.Parse(value));
            // When ClockedIn is also empty, DateTime.Parse gets null and throws, so a clock-out
            // can only be set once a clock-in exists.
            ClockedOut = clockedOut.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            SevenShiftApp.UpdateTimePunches(this);
        }
    }

    /// <summary>
    /// Returns "--" for an open punch; otherwise the span is formatted with two decimals in the
    /// current culture, e.g. 09:30 to 17:45 gives "8.25 Hrs".
    /// </summary>
    [JsonIgnore]
    public string ActualHrs
    {
        get
        {
            if (string.IsNullOrEmpty(ClockedOut))
                return "--";
            // For a closed punch with no clock-in, the ?? turns null into "", and Parse then
            // throws a FormatException.
            var start = DateTime.Parse(ClockedIn ?? "");
            var stop = DateTime.Parse(ClockedOut ?? "");
            return $"{(stop - start).TotalHours:F2} Hrs";
        }
    }

    /// <summary>
    /// Starts as an empty list, so a response without a "breaks" key still gives a usable
    /// collection.
    /// </summary>
    [JsonProperty("breaks")]
    public List<RespTimePunchBreakDto> Breaks { get; set; } = [];

    /// <summary>
    /// In defaults to an empty string while Out has no default. A missing "out" key therefore
    /// leaves Out null.
    /// </summary>
    public class RespTimePunchBreakDto
    {
        [JsonProperty("id")] public long Id { get; set; }

        [JsonProperty("user_id")] public long UserId { get; set; }

        [JsonProperty("custom_break_id")] public long? CustomBreakId { get; set; }

        [JsonProperty("paid")] public bool Paid { get; set; }

        [JsonProperty("out")] public string Out { get; set; }

        [JsonProperty("deleted")] public bool Deleted { get; set; }

        [JsonProperty("in")] public string In { get; set; } = string.Empty;
    }

    /// <summary>
    /// These five display columns have no data behind them and always show "--".
    /// </summary>
    [JsonIgnore]
    public string SchedPunchInOut { get { return "--"; } }
    [JsonIgnore]
    public string SchedHrs { get { return "--"; } }
    [JsonIgnore]
    public string Varlance { get { return "--"; } }
    [JsonIgnore]
    public string BreaksDesc { get { return "--"; } }
    [JsonIgnore]
    public string Warnings { get { return "--"; } }
    /// <summary>
    /// Built on the TryParse-based properties, so an open punch shows its start and then "00:00",
    /// e.g. "09:30 - 00:00".
    /// </summary>
    [JsonIgnore]
    public string InOutTime { get { return $"{ClockedInDateTime:HH:mm} - {ClockedOutDateTime:HH:mm}"; } }
    /// <summary>
    /// Gives unrounded hours as a double, e.g. 8.25 for 09:30 to 17:45, and 0 while the punch is
    /// still open.
    /// </summary>
    [JsonIgnore]
    public double InOutHours 
    { 
        get 
        {
            if (!string.IsNullOrEmpty(ClockedOut))
                return (ClockedOutDateTime - ClockedInDateTime).TotalHours;
            else
                return 0;
        } 
    }
}
