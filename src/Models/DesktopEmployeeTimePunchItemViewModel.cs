/*
 * Wraps one time punch record in an observable view model whose properties read and write the
 * record's fields directly, raising change notifications only when a value actually changes. The
 * record's breaks are wrapped one by one in a nested break view model when the object is built.
 * Local clock times, the break list text and the worked, break and net durations are computed
 * again on every read from timestamp strings parsed with DateTimeOffset.Parse. When a punch or
 * break has no end, the current UTC time is used as its end, so those values keep growing, but no
 * change notification is raised as time passes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DraveLia.MyProjectName.SevenShift.Dtos;

namespace DraveLia.MyProjectName.Models;

public partial class DesktopEmployeeTimePunchItemViewModel : ObservableObject
{
    /// <summary>
    /// Backing record for every pass-through property. Setters change this instance in place, so
    /// anything else holding the same record sees the edits.
    /// </summary>
    private readonly RespTimePunchDto timePunchesItem;

    public DesktopEmployeeTimePunchItemViewModel(RespTimePunchDto timePunchesItem)
    {
        this.timePunchesItem = timePunchesItem;
        // With no breaks, Breaks stays the empty list it was initialised with. Adding to that list
        // here raises no notification, which causes no problem because nothing can be bound to the
        // object while it is being constructed.
        if (timePunchesItem.Breaks != null)
        {
            foreach (var timePunchesBreak in timePunchesItem.Breaks)
            {
                var breakViewModel = new ListTimePunchesBreaksViewModel(timePunchesBreak);
                Breaks.Add(breakViewModel);
            }
        }
    }

    /// <summary>
    /// Observable wrapper around one break record. It uses the same write-through pattern as the
    /// outer class.
    /// </summary>
    public class ListTimePunchesBreaksViewModel(RespTimePunchDto.RespTimePunchBreakDto timePunchesBreak) : ObservableObject
    {
        public RespTimePunchDto.RespTimePunchBreakDto ListTimePunchesBreaksRespDto { get; } = timePunchesBreak;

        public long Id
        {
            get => ListTimePunchesBreaksRespDto.Id;
            // This SetProperty overload compares the old and new values with the default equality
            // comparer. Only when they differ does it write through the lambda and raise
            // PropertyChanged.
            set => SetProperty(ListTimePunchesBreaksRespDto.Id, value, ListTimePunchesBreaksRespDto, (u, n) => u.Id = n);
        }

        public long UserId
        {
            get => ListTimePunchesBreaksRespDto.UserId;
            set => SetProperty(ListTimePunchesBreaksRespDto.UserId, value, ListTimePunchesBreaksRespDto, (u, n) => u.UserId = n);
        }

        public long? CustomBreakId
        {
            get => ListTimePunchesBreaksRespDto.CustomBreakId;
            set => SetProperty(ListTimePunchesBreaksRespDto.CustomBreakId, value, ListTimePunchesBreaksRespDto, (u, n) => u.CustomBreakId = n);
        }

        public bool Paid
        {
            get => ListTimePunchesBreaksRespDto.Paid;
            set => SetProperty(ListTimePunchesBreaksRespDto.Paid, value, ListTimePunchesBreaksRespDto, (u, n) => u.Paid = n);
        }

        public string In
        {
            get => ListTimePunchesBreaksRespDto.In;
            set
            {
                // SetProperty returns true only on a real change. That keeps a bound BreakMinutes
                // display from being refreshed when the same In value is assigned again.
                if (SetProperty(ListTimePunchesBreaksRespDto.In, value, ListTimePunchesBreaksRespDto, (u, n) => u.In = n))
                {
                    OnPropertyChanged(nameof(BreakMinutes));
                }
            }
        }

        public string? Out
        {
            get => ListTimePunchesBreaksRespDto.Out;
            set
            {
                if (SetProperty(ListTimePunchesBreaksRespDto.Out, value, ListTimePunchesBreaksRespDto, (u, n) => u.Out = n))
                {
                    OnPropertyChanged(nameof(BreakMinutes));
                }
            }
        }

        public bool Deleted
        {
            get => ListTimePunchesBreaksRespDto.Deleted;
            set => SetProperty(ListTimePunchesBreaksRespDto.Deleted, value, ListTimePunchesBreaksRespDto, (u, n) => u.Deleted = n);
        }

        public double BreakMinutes
        {
            get
            {
                // Parse throws if In is null or cannot be read as a date. The subtraction compares
                // UTC instants, so different offsets in In and Out still give the right length.
                var inDate = DateTimeOffset.Parse(In);
                // An open break is measured up to now. For example, In 12:00Z with Out 12:30Z
                // gives 30, and with Out null at 12:10Z it gives 10.
                var outDate = Out != null ? DateTimeOffset.Parse(Out) : DateTimeOffset.UtcNow;
                return (outDate - inDate).TotalMinutes;
            }
        }
    }

    /// <summary>
    /// These one-line properties read from the record and write back through SetProperty. They
    /// raise a notification only for their own name.
    /// </summary>
    public long Id { get => timePunchesItem.Id; set => SetProperty(timePunchesItem.Id, value, timePunchesItem, (u, n) => u.Id = n); }

    public long CompanyId { get => timePunchesItem.CompanyId; set => SetProperty(timePunchesItem.CompanyId, value, timePunchesItem, (u, n) => u.CompanyId = n); }

    public long ShiftId { get => timePunchesItem.ShiftId; set => SetProperty(timePunchesItem.ShiftId, value, timePunchesItem, (u, n) => u.ShiftId = n); }

    public long UserId { get => timePunchesItem.UserId; set => SetProperty(timePunchesItem.UserId, value, timePunchesItem, (u, n) => u.UserId = n); }

    public bool EditablePunch { get => timePunchesItem.EditablePunch; set => SetProperty(timePunchesItem.EditablePunch, value, timePunchesItem, (u, n) => u.EditablePunch = n); }

    public long RoleId { get => timePunchesItem.RoleId; set => SetProperty(timePunchesItem.RoleId, value, timePunchesItem, (u, n) => u.RoleId = n); }

    public long LocationId { get => timePunchesItem.LocationId; set => SetProperty(timePunchesItem.LocationId, value, timePunchesItem, (u, n) => u.LocationId = n); }

    public long DepartmentId { get => timePunchesItem.DepartmentId; set => SetProperty(timePunchesItem.DepartmentId, value, timePunchesItem, (u, n) => u.DepartmentId = n); }

    public long HourlyWage { get => timePunchesItem.HourlyWage; set => SetProperty(timePunchesItem.HourlyWage, value, timePunchesItem, (u, n) => u.HourlyWage = n); }

    public bool Approved { get => timePunchesItem.Approved; set => SetProperty(timePunchesItem.Approved, value, timePunchesItem, (u, n) => u.Approved = n); }

    /// <summary>
    /// Changing the clock-in also notifies the local display string and the duration properties,
    /// because those are recomputed from this value.
    /// </summary>
    public string ClockedIn { get => timePunchesItem.ClockedIn ?? null!; set { if (SetProperty(timePunchesItem.ClockedIn, value, timePunchesItem, (u, n) => u.ClockedIn = n)) { OnPropertyChanged(nameof(ClockedInLocal)); OnPropertyChanged(nameof(TodayWorkingMinutes)); OnPropertyChanged(nameof(TodayBreakMinutes)); OnPropertyChanged(nameof(TodayTotalMinutes)); OnPropertyChanged(nameof(TotalHours)); } } }

    public string? ClockedInLocal
    {
        get
        {
            string? clockedIn = null;
            if (ClockedIn != null)
            {
                // ToLocalTime converts to this machine's time zone before formatting. The
                // invariant culture keeps the slashes and colons literal, so the result is always
                // a two-digit month/day/year followed by a 24-hour time.
                var dt = DateTimeOffset.Parse(ClockedIn);
                dt = dt.ToLocalTime();
                clockedIn = dt.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return clockedIn;
        }
    }

    /// <summary>
    /// Clearing ClockedOut back to null makes the punch open again. The duration properties then
    /// run up to the current time.
    /// </summary>
    public string? ClockedOut { get => timePunchesItem.ClockedOut; set { if (SetProperty(timePunchesItem.ClockedOut, value, timePunchesItem, (u, n) => u.ClockedOut = n)) { OnPropertyChanged(nameof(ClockedOutLocal)); OnPropertyChanged(nameof(TodayWorkingMinutes)); OnPropertyChanged(nameof(TodayBreakMinutes)); OnPropertyChanged(nameof(TodayTotalMinutes)); OnPropertyChanged(nameof(TotalHours)); } } }

    public string? ClockedOutLocal
    {
        get
        {
            string? clockedOut = null;
            if (ClockedOut != null)
            {
                // Parsed the same way as ClockedInLocal, so both columns share one local-time
                // format.
                var dt = DateTimeOffset.Parse(ClockedOut);
                dt = dt.ToLocalTime();
                clockedOut = dt.ToString("MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return clockedOut;
        }
    }

    public string? Notes { get => timePunchesItem.Notes; set => SetProperty(timePunchesItem.Notes, value, timePunchesItem, (u, n) => u.Notes = n); }

    public bool AutoClockedOut { get => timePunchesItem.AutoClockedOut; set => SetProperty(timePunchesItem.AutoClockedOut, value, timePunchesItem, (u, n) => u.AutoClockedOut = n); }

    public bool ClockedInOffline { get => timePunchesItem.ClockedInOffline; set => SetProperty(timePunchesItem.ClockedInOffline, value, timePunchesItem, (u, n) => u.ClockedInOffline = n); }

    public bool ClockedOutOffline { get => timePunchesItem.ClockedOutOffline; set => SetProperty(timePunchesItem.ClockedOutOffline, value, timePunchesItem, (u, n) => u.ClockedOutOffline = n); }

    public int Tips { get => timePunchesItem.Tips; set => SetProperty(timePunchesItem.Tips, value, timePunchesItem, (u, n) => u.Tips = n); }

    public DateTime Created { get => timePunchesItem.Created; set => SetProperty(timePunchesItem.Created, value, timePunchesItem, (u, n) => u.Created = n); }

    public DateTime Modified { get => timePunchesItem.Modified; set => SetProperty(timePunchesItem.Modified, value, timePunchesItem, (u, n) => u.Modified = n); }

    public bool Deleted { get => timePunchesItem.Deleted; set => SetProperty(timePunchesItem.Deleted, value, timePunchesItem, (u, n) => u.Deleted = n); }

    public string? PosType { get => timePunchesItem.PosType; set => SetProperty(timePunchesItem.PosType, value, timePunchesItem, (u, n) => u.PosType = n); }

    /// <summary>
    /// The generated Breaks property notifies ListTimePuncheBreaks only when a whole new list is
    /// assigned. Adding to or removing from the existing list notifies neither.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(ListTimePuncheBreaks))]
    private List<ListTimePunchesBreaksViewModel> breaks = [];

    /// <summary>
    /// Each break becomes one line of local start and end times joined by " - ". A break with no
    /// Out shows nothing after the dash, and an empty Breaks list gives an empty string.
    /// </summary>
    public string ListTimePuncheBreaks => string.Join("\n", Breaks.Select(timePuncheBreak =>
    {
        var inLocal = string.IsNullOrEmpty(timePuncheBreak?.In) ? string.Empty : DateTimeOffset.Parse(timePuncheBreak.In).ToLocalTime().ToString("HH:mm");
        var outLocal = string.IsNullOrEmpty(timePuncheBreak?.Out) ? string.Empty : DateTimeOffset.Parse(timePuncheBreak.Out).ToLocalTime().ToString("HH:mm");
        return $"{inLocal} - {outLocal}";
    }));

    /// <summary>
    /// Sums each break's BreakMinutes, so an open break counts up to now. An empty list gives 0.
    /// </summary>
    public double TodayBreakMinutes => Breaks.Sum(x => x.BreakMinutes);

    public double TodayWorkingMinutes
    {
        get
        {
            // Stays 0 when there is no clock-in, rather than calling Parse on a null string.
            double workingMinutes = 0;
            if (ClockedIn != null)
            {
                var clockedIn = DateTimeOffset.Parse(ClockedIn);
                // An open punch is measured to the current UTC time. For example, 09:00 to 17:00
                // gives 480 minutes.
                workingMinutes = ((ClockedOut != null ? DateTimeOffset.Parse(ClockedOut) : DateTimeOffset.UtcNow) - clockedIn).TotalMinutes;
            }

            return workingMinutes;
        }
    }

    /// <summary>
    /// Net time on the clock. 480 worked minutes minus 30 break minutes gives 450.
    /// </summary>
    public double TodayTotalMinutes => TodayWorkingMinutes - TodayBreakMinutes;

    /// <summary>
    /// Converts the net minutes to fractional hours, so 450 minutes gives 7.5.
    /// </summary>
    public double TotalHours => TodayTotalMinutes / 60;
}
