// Stand-in for the 7shifts API and the Obteza backend, for runs and tests on this machine:
// the in-memory data (started from data.json), the bearer tokens and small JSON/time helpers.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ServerStub;

/// <summary>An error answered as JSON with the given status; the shape depends on which server is asked.</summary>
public class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

public class Store
{
    public readonly object Sync = new();
    public JsonObject Data;
    public long CompanyId;
    public TimeZoneInfo Zone = TimeZoneInfo.Utc;
    public DayOfWeek WeekStart = DayOfWeek.Sunday;
    public int TokenLifetime = 3600;
    public List<JsonObject> Locations = [], Departments = [], Roles = [], Users = [], Assignments = [], Wages = [], Shifts = [], Punches = [];
    /// <summary>Obteza records by collection name ("location", "employee", ...), with camelCase keys as ABP answers.</summary>
    public Dictionary<string, List<JsonObject>> Obteza = [];
    readonly Dictionary<string, (string Kind, DateTime Expires)> _tokens = [];
    long _nextId = 50_000_000;

    public long NextId() => ++_nextId;

    public static Store Load(string path)
    {
        var s = new Store { Data = JsonNode.Parse(File.ReadAllText(path)).AsObject() };
        var d = s.Data;
        var now = Iso(DateTimeOffset.UtcNow);
        s.CompanyId = L(d["company"]?["id"]);
        s.TokenLifetime = (int)(L(d["token_lifetime_seconds"]) is > 0 and var t ? t : 3600);
        if (Enum.TryParse<DayOfWeek>(S(d["week_start"]) ?? "Sunday", true, out var ws)) s.WeekStart = ws;
        List<JsonObject> Objects(string name) => (d[name] as JsonArray ?? []).Select(x => x.DeepClone().AsObject()).ToList();

        s.Locations = Objects("locations");
        var tz = S(s.Locations.FirstOrDefault()?["timezone"]);
        if (!string.IsNullOrEmpty(tz))
            try { s.Zone = TimeZoneInfo.FindSystemTimeZoneById(tz); } catch (TimeZoneNotFoundException) { }
        foreach (var l in s.Locations)
        {
            Defaults(l, ("company_id", s.CompanyId), ("timezone", s.Zone.Id), ("timezone_updated", false), ("hash", "stub"),
                ("mapping_id", null), ("deleted", false), ("created", now), ("modified", now), ("department_based_budget", false),
                ("holiday_pay", false), ("auto_send_logbook_time", null), ("shift_feedback", false), ("message", null));
            foreach (var day in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" })
                Defaults(l, ($"{day}_hours_open", "07:00:00"), ($"{day}_hours_close", "00:00:00"), ($"{day}_is_closed", false));
        }
        s.Departments = Objects("departments");
        foreach (var x in s.Departments)
            Defaults(x, ("company_id", s.CompanyId), ("default", false), ("deleted", false), ("created", now), ("modified", now));
        s.Roles = Objects("roles");
        foreach (var x in s.Roles)
            Defaults(x, ("company_id", s.CompanyId), ("color", "#607d8b"), ("num_stations", 0), ("job_code", ""), ("sort", 0),
                ("stations", new JsonArray()), ("created", now), ("modified", now));
        s.Assignments = Objects("assignments");

        var today = s.Today();
        s.Wages = Objects("wages");
        foreach (var w in s.Wages)
        {
            if (w["effective_date"] is null)
                w["effective_date"] = today.AddDays(L(w["effective_in_days"])).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            w.Remove("effective_in_days");
            Defaults(w, ("role_id", null), ("wage_type", "hourly"), ("created", now), ("modified", now));
        }
        s.Users = Objects("users");
        foreach (var u in s.Users)
        {
            var a = s.AssignmentOf(L(u["id"]));
            var primary = (a?["roles"] as JsonArray ?? []).FirstOrDefault(r => B(r?["is_primary"])) ?? (a?["roles"] as JsonArray)?.FirstOrDefault();
            Defaults(u, ("company_id", s.CompanyId), ("identity_id", L(u["id"]) + 10_000_000), ("preferred_first_name", null),
                ("preferred_last_name", null), ("pronouns", null), ("email", null), ("mobile_number", null), ("home_number", null),
                ("birth_date", null), ("address", null), ("postal_zip", null), ("city", null), ("prov_state", null),
                ("invite_status", "accepted"), ("last_login", now), ("active", true), ("photo", null), ("notes", ""),
                ("hire_date", null), ("timezone", s.Zone.Id), ("type", "employee"), ("punch_id", null), ("employee_id", null),
                ("max_weekly_hours", "40"), ("invited", now), ("invite_accepted", now), ("is_new", false), ("language", "en"),
                ("appear_as_employee", true), ("subscribe_to_updates", false), ("skill_level", (int)L(primary?["skill_level"])),
                ("hourly_wage", (int)s.WageCents(L(u["id"]), L(primary?["id"]), today)), ("wage_type", "hourly"),
                ("sms_me_schedules", false), ("notify_ot_risk", false), ("push", true), ("permissions_template_id", null),
                ("onboarding_required", false), ("created", now), ("modified", now));
        }

        // A week of scheduled shifts in the current week, and punches relative to its first day.
        var weekStart = s.StartOfWeek(today);
        foreach (var x in Objects("schedule"))
        {
            var date = weekStart.AddDays(L(x["day"]));
            var start = s.At(date, S(x["start"]));
            var end = s.At(date, S(x["end"]));
            if (end <= start) end = end.AddDays(1);
            var loc = x["location_id"] is null ? L(s.Locations[0]["id"]) : L(x["location_id"]);
            s.Shifts.Add(new JsonObject
            {
                ["id"] = L(x["id"]), ["user_id"] = L(x["user_id"]), ["department_id"] = L(x["department_id"]), ["location_id"] = loc,
                ["company_id"] = s.CompanyId, ["role_id"] = L(x["role_id"]), ["station"] = 0, ["station_name"] = null, ["station_id"] = 0,
                ["start"] = Iso(start), ["end"] = Iso(end), ["close"] = false, ["business_decline"] = false,
                ["hourly_wage"] = s.WageCents(L(x["user_id"]), L(x["role_id"]), date), ["notes"] = S(x["notes"]) ?? "",
                ["draft"] = false, ["notified"] = true, ["open"] = false, ["unassigned"] = false, ["unassigned_skill_level"] = 0,
                ["open_offer_type"] = "none", ["publish_status"] = "published", ["attendance_status"] = "none", ["late_minutes"] = 0,
                ["created"] = now, ["modified"] = now, ["soft_deleted"] = null, ["deleted"] = false, ["breaks"] = new JsonArray(),
            });
        }
        foreach (var x in Objects("punches"))
        {
            var date = weekStart.AddDays(L(x["day"]));
            var p = new JsonObject
            {
                ["location_id"] = x["location_id"] is null ? L(s.Locations[0]["id"]) : L(x["location_id"]),
                ["department_id"] = L(x["department_id"]), ["role_id"] = L(x["role_id"]), ["user_id"] = L(x["user_id"]),
                ["clocked_in"] = Iso(s.At(date, S(x["in"]))), ["tips"] = L(x["tips"]),
                ["breaks"] = new JsonArray((x["breaks"] as JsonArray ?? []).Select(b => (JsonNode)new JsonObject
                {
                    ["in"] = Iso(s.At(date, S(b["in"]))), ["out"] = b["out"] is null ? null : Iso(s.At(date, S(b["out"]))), ["paid"] = B(b["paid"]),
                }).ToArray()),
            };
            if (x["out"] is not null) p["clocked_out"] = Iso(s.At(date, S(x["out"])));
            s.Punches.Add(SevenShiftRoutes.ApplyPunch(s, null, p));
        }

        foreach (var (name, items) in d["obteza"]?["seed"] as JsonObject ?? [])
            s.Obteza[name] = (items as JsonArray ?? []).Select(x => Camel(x.AsObject())).ToList();
        return s;
    }

    #region tokens and credentials
    public string IssueToken(string kind)
    {
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        lock (Sync) _tokens[token] = (kind, DateTime.UtcNow.AddSeconds(TokenLifetime));
        return token;
    }

    public bool TokenValid(string token, string kind)
    {
        lock (Sync) return _tokens.TryGetValue(token, out var t) && t.Kind == kind && t.Expires > DateTime.UtcNow;
    }
    #endregion

    #region 7shifts lookups
    public JsonObject AssignmentOf(long userId) => Assignments.FirstOrDefault(a => L(a["user_id"]) == userId);
    public JsonObject User(long id) => Users.FirstOrDefault(u => L(u["id"]) == id);
    public JsonObject Location(long id) => Locations.FirstOrDefault(u => L(u["id"]) == id);
    public JsonObject Department(long id) => Departments.FirstOrDefault(u => L(u["id"]) == id);
    public JsonObject Role(long id) => Roles.FirstOrDefault(u => L(u["id"]) == id);

    /// <summary>The wage in cents in force on a day: the role's own wage first, else the user's wage without a role.</summary>
    public long WageCents(long userId, long roleId, DateTime day)
    {
        var key = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        var current = Wages.Where(w => L(w["user_id"]) == userId && string.CompareOrdinal(S(w["effective_date"]), key) <= 0)
            .OrderByDescending(w => S(w["effective_date"])).ToList();
        var w = current.FirstOrDefault(w => roleId > 0 && L(w["role_id"]) == roleId) ?? current.FirstOrDefault(w => w["role_id"] is null);
        return L(w?["wage_cents"]);
    }
    #endregion

    #region time
    public DateTime Today() => TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, Zone).Date;
    public DateTime StartOfWeek(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek - (int)WeekStart + 7) % 7));
    public DateTimeOffset Local(DateTimeOffset t) => TimeZoneInfo.ConvertTime(t, Zone);

    /// <summary>A wall-clock time of the location on a day ("HH:mm").</summary>
    public DateTimeOffset At(DateTime day, string hhmm)
    {
        var wall = day.Date + TimeSpan.Parse(hhmm, CultureInfo.InvariantCulture);
        return new DateTimeOffset(wall, Zone.GetUtcOffset(wall));
    }

    /// <summary>Reads a time; one without an offset is a wall-clock time of the location, or UTC when <paramref name="localWall"/> is false.</summary>
    public bool TryTime(string text, bool localWall, out DateTimeOffset time)
    {
        time = default;
        if (string.IsNullOrWhiteSpace(text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt))
            return false;
        if (dt.Kind != DateTimeKind.Unspecified)
            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time);
        time = localWall ? new DateTimeOffset(dt, Zone.GetUtcOffset(dt)) : new DateTimeOffset(dt, TimeSpan.Zero);
        return true;
    }

    public DateTimeOffset Time(JsonNode n) => TryTime(S(n), true, out var t) ? t : DateTimeOffset.MinValue;
    public string LocalIso(DateTimeOffset t) => Local(t).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
    public static string Iso(DateTimeOffset t) => t.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
    #endregion

    #region JSON helpers
    public static long L(JsonNode n) => n is JsonValue v && decimal.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (long)d : 0;
    public static bool B(JsonNode n) => n is JsonValue v && bool.TryParse(v.ToString(), out var b) && b;
    public static string S(JsonNode n) => n?.ToString();

    public static void Defaults(JsonObject o, params (string Key, object Value)[] values)
    {
        foreach (var (k, v) in values)
            if (!o.ContainsKey(k))
                o[k] = v is JsonNode n ? n : JsonSerializer.SerializeToNode(v);
    }

    /// <summary>The same object with camelCase keys, as an ABP backend writes its DTOs.</summary>
    public static JsonObject Camel(JsonObject o)
    {
        var r = new JsonObject();
        foreach (var (k, v) in o)
            r[JsonNamingPolicy.CamelCase.ConvertName(k)] = v switch
            {
                JsonObject c => Camel(c),
                JsonArray a => new JsonArray(a.Select(x => x is JsonObject c ? Camel(c) : x?.DeepClone()).ToArray()),
                _ => v?.DeepClone(),
            };
        return r;
    }
    #endregion
}
