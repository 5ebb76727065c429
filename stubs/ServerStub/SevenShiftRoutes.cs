// Stand-in for the 7shifts API (api host and app host), for runs and tests on this machine:
// the routes that src/SevenShift/Service7ShiftApp.cs calls, with the JSON names its DTOs read.
using System.Globalization;
using System.Text.Json.Nodes;
using MiniExcelLibs;
using static ServerStub.Store;

namespace ServerStub;

public static class SevenShiftRoutes
{
    static readonly System.Text.Json.JsonSerializerOptions Plain = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(node.ToJsonString(Plain), "application/json; charset=utf-8", null, status);

    public static void Map(WebApplication app, Store s)
    {
        var c = app.MapGroup("/v2/company/{companyId:long}");
        c.AddEndpointFilter(async (ctx, next) => ctx.HttpContext.Request.RouteValues["companyId"]?.ToString() == s.CompanyId.ToString()
            ? await next(ctx) : throw new ApiError(404, "Company not found."));

        c.MapGet("/locations", (HttpRequest r) => Locked(s, () => Page(r, "locations", s.Locations)));

        c.MapGet("/departments", (HttpRequest r) => Locked(s, () =>
        {
            var loc = QL(r, "location_id");
            return Page(r, "departments", s.Departments.Where(d => loc is not > 0 || L(d["location_id"]) == loc));
        }));

        c.MapGet("/users", (HttpRequest r) => Locked(s, () =>
        {
            long? loc = QL(r, "location_id"), dep = QL(r, "department_id");
            bool In(JsonObject u, string list, long? id) => id is not > 0 ||
                (s.AssignmentOf(L(u["id"]))?[list] as JsonArray ?? []).Any(x => L(x) == id);
            return Page(r, "users", s.Users.Where(u => In(u, "locations", loc) && In(u, "departments", dep)));
        }));

        c.MapGet("/users/{userId:long}/assignments", (long userId) => Locked(s, () =>
        {
            var user = s.User(userId) ?? throw new ApiError(404, "User not found.");
            var a = s.AssignmentOf(userId);
            var locations = (a?["locations"] as JsonArray ?? []).Select(x => s.Location(L(x))).Where(x => x != null)
                .Select(x => (JsonNode)new JsonObject { ["id"] = L(x["id"]), ["name"] = S(x["name"]) });
            var departments = (a?["departments"] as JsonArray ?? []).Select(x => s.Department(L(x))).Where(x => x != null)
                .Select(x => (JsonNode)new JsonObject
                {
                    ["id"] = L(x["id"]), ["company_id"] = s.CompanyId, ["location_id"] = L(x["location_id"]), ["name"] = S(x["name"]),
                });
            var roles = (a?["roles"] as JsonArray ?? []).Select(x => (x, role: s.Role(L(x["id"])))).Where(x => x.role != null)
                .Select(x => (JsonNode)new JsonObject
                {
                    ["id"] = L(x.role["id"]), ["company_id"] = s.CompanyId, ["location_id"] = L(x.role["location_id"]),
                    ["department_id"] = L(x.role["department_id"]), ["name"] = S(x.role["name"]), ["is_primary"] = B(x.x["is_primary"]),
                    ["skill_level"] = L(x.x["skill_level"]), ["sort"] = L(x.role["sort"]),
                });
            return Json(new JsonObject
            {
                ["object"] = "user_assignments",
                ["data"] = new JsonObject
                {
                    ["locations"] = new JsonArray(locations.ToArray()), ["departments"] = new JsonArray(departments.ToArray()),
                    ["roles"] = new JsonArray(roles.ToArray()),
                },
            });
        }));

        c.MapGet("/roles", (HttpRequest r) => Locked(s, () =>
        {
            long? loc = QL(r, "location_id"), dep = QL(r, "department_id");
            return Page(r, "roles", s.Roles.Where(x => (loc is not > 0 || L(x["location_id"]) == loc) && (dep is not > 0 || L(x["department_id"]) == dep)));
        }));

        c.MapGet("/shifts", (HttpRequest r) => Locked(s, () =>
        {
            var items = s.Shifts.Where(x => !B(x["deleted"]) && Match(r, x, "location_id", "department_id") && InRange(s, r, x, "start"));
            return Page(r, "shifts", Sort(s, items, null, "start.asc"));
        }));

        c.MapGet("/schedule_shifts", (HttpRequest r) => Locked(s, () =>
        {
            if (!DateTime.TryParseExact(r.Query["week"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                throw new ApiError(400, "week must be a date (yyyy-MM-dd).");
            var first = s.StartOfWeek(day);
            var items = s.Shifts.Where(x => !B(x["deleted"]) && Match(r, x, "location_id") && s.Local(s.Time(x["start"])).Date >= first
                && s.Local(s.Time(x["start"])).Date < first.AddDays(7)).OrderBy(x => s.Time(x["start"]));
            return Json(new JsonObject { ["object"] = "schedule_shifts", ["data"] = new JsonArray(items.Select(x => Scheduled(s, x)).ToArray()) });
        }));

        c.MapGet("/time_punches", (HttpRequest r) => Locked(s, () =>
        {
            var localWall = QB(r, "localize_search_time");
            DateTimeOffset? gte = QT(s, r, "clocked_in[gte]", localWall), lte = QT(s, r, "clocked_in[lte]", localWall);
            var items = s.Punches.Where(p => !B(p["deleted"]) && Match(r, p, "location_id", "department_id", "role_id", "user_id")
                && (gte is null || s.Time(p["clocked_in"]) >= gte) && (lte is null || s.Time(p["clocked_in"]) <= lte));
            return Page(r, "time_punches", Sort(s, items, r.Query["sort_by"], "clocked_in.desc"));
        }));

        c.MapPost("/time_punches", async (HttpRequest r) =>
        {
            var body = await Body(r);
            return Locked(s, () =>
            {
                var p = ApplyPunch(s, null, body);
                s.Punches.Add(p);
                return Json(new JsonObject { ["object"] = "time_punch", ["data"] = p.DeepClone() }, 201);
            });
        });

        c.MapPut("/time_punches/{id:long}", async (long id, HttpRequest r) =>
        {
            var body = await Body(r);
            return Locked(s, () =>
            {
                var i = s.Punches.FindIndex(p => L(p["id"]) == id && !B(p["deleted"]));
                if (i < 0) throw new ApiError(404, "Time punch not found.");
                s.Punches[i] = ApplyPunch(s, s.Punches[i], body);
                return Json(new JsonObject { ["object"] = "time_punch", ["data"] = s.Punches[i].DeepClone() });
            });
        });

        c.MapDelete("/time_punches/{id:long}", (long id) => Locked(s, () =>
        {
            var p = s.Punches.FirstOrDefault(p => L(p["id"]) == id && !B(p["deleted"])) ?? throw new ApiError(404, "Time punch not found.");
            p["deleted"] = true;
            p["modified"] = Iso(DateTimeOffset.UtcNow);
            return Results.NoContent();
        }));

        app.MapGet("/v2/reports/hours_and_wages", (HttpRequest r) => Locked(s, () =>
        {
            if (QL(r, "company_id") is not { } company) throw new ApiError(400, "company_id is required.");
            if (company != s.CompanyId) throw new ApiError(404, "Company not found.");
            var (loc, from, to) = ReportArgs(s, r);
            return Json(Report(s, Lines(s, loc, from, to), from, to));
        }));

        // The export lives on the app host (app.7shifts.com); here both hosts are this server.
        app.MapGet("/api/v2/company/{companyId:long}/worked_hours_and_wages_report", (long companyId, HttpRequest r) => Locked(s, () =>
        {
            if (companyId != s.CompanyId) throw new ApiError(404, "Company not found.");
            if (r.Query["export_type"] != "excel") throw new ApiError(400, "export_type must be excel.");
            var (loc, from, to) = ReportArgs(s, r);
            var lines = Lines(s, loc, from, to);
            var rows = lines.Select(x => Row(s, x.User, x.Role, [x], x)).ToList();
            if (rows.Count == 0) rows.Add(Row(s, null, null, [], null)); // a sheet with headers and one empty row
            using var ms = new MemoryStream();
            ms.SaveAs(rows, sheetName: "Hours and Wages", excelType: ExcelType.XLSX);
            return Results.File(ms.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                $"worked_hours_and_wages_{from:yyyy-MM-dd}_{to:yyyy-MM-dd}.xlsx");
        }));
    }

    #region time punches
    static readonly string[] IdFields = ["user_id", "location_id", "department_id", "role_id", "shift_id", "hourly_wage", "tips"];
    static readonly string[] FlagFields = ["approved", "auto_clocked_out", "clocked_in_offline", "clocked_out_offline"];

    /// <summary>
    /// Creates (old is null) or updates a punch from a body in the 7shifts names; fields that are absent stay as they were,
    /// "breaks" replaces the list (a break keeps its id when the body names it). Invalid input answers 422.
    /// </summary>
    public static JsonObject ApplyPunch(Store s, JsonObject old, JsonObject body)
    {
        var now = Iso(DateTimeOffset.UtcNow);
        var p = old?.DeepClone().AsObject() ?? new JsonObject
        {
            ["id"] = 0, ["company_id"] = s.CompanyId, ["shift_id"] = 0, ["user_id"] = 0, ["editable_punch"] = true, ["role_id"] = 0,
            ["location_id"] = 0, ["department_id"] = 0, ["hourly_wage"] = 0, ["approved"] = false, ["clocked_in"] = null,
            ["clocked_out"] = null, ["notes"] = "", ["auto_clocked_out"] = false, ["clocked_in_offline"] = false,
            ["clocked_out_offline"] = false, ["tips"] = 0, ["created"] = now, ["modified"] = now, ["deleted"] = false,
            ["pos_type"] = null, ["breaks"] = new JsonArray(),
        };
        foreach (var k in IdFields.Where(body.ContainsKey))
            p[k] = body[k] is null ? 0 : decimal.TryParse(S(body[k]), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)
                ? (long)v : throw new ApiError(422, $"{k} must be a number.");
        foreach (var k in FlagFields.Where(body.ContainsKey)) p[k] = B(body[k]);
        if (body.ContainsKey("notes")) p["notes"] = S(body["notes"]) ?? "";
        foreach (var k in new[] { "clocked_in", "clocked_out" }.Where(body.ContainsKey))
            p[k] = string.IsNullOrEmpty(S(body[k])) ? null
                : s.TryTime(S(body[k]), true, out var t) ? Iso(t) : throw new ApiError(422, $"{k} is not a valid date-time.");

        var userId = L(p["user_id"]);
        if (s.User(userId) is null) throw new ApiError(422, "user_id does not name a user of the company.");
        if (s.Location(L(p["location_id"])) is null) throw new ApiError(422, "location_id does not name a location of the company.");
        if (L(p["department_id"]) > 0 && (s.Department(L(p["department_id"])) is not { } dep || L(dep["location_id"]) != L(p["location_id"])))
            throw new ApiError(422, "department_id does not name a department of the location.");
        if (L(p["role_id"]) > 0 && s.Role(L(p["role_id"])) is null) throw new ApiError(422, "role_id does not name a role of the company.");
        if (p["clocked_in"] is null) throw new ApiError(422, "clocked_in is required.");
        var clockedIn = s.Time(p["clocked_in"]);
        if (p["clocked_out"] is not null && s.Time(p["clocked_out"]) < clockedIn) throw new ApiError(422, "clocked_out is before clocked_in.");

        if (body["breaks"] is JsonArray breaks)
        {
            var oldIds = (old?["breaks"] as JsonArray ?? []).Select(b => L(b?["id"])).ToHashSet();
            var list = new JsonArray();
            foreach (var n in breaks)
            {
                if (n is not JsonObject b) throw new ApiError(422, "Each break must be an object.");
                if (B(b["deleted"])) continue;
                if (!s.TryTime(S(b["in"]), true, out var bin)) throw new ApiError(422, "Each break needs a valid \"in\" time.");
                string bout = null;
                if (!string.IsNullOrEmpty(S(b["out"])))
                    bout = s.TryTime(S(b["out"]), true, out var o) && o >= bin ? Iso(o) : throw new ApiError(422, "A break's \"out\" must be a time after its \"in\".");
                var id = L(b["id"]);
                list.Add(new JsonObject
                {
                    ["id"] = id > 0 && oldIds.Contains(id) ? id : s.NextId(), ["user_id"] = userId,
                    ["custom_break_id"] = b["custom_break_id"] is null ? null : L(b["custom_break_id"]), ["paid"] = B(b["paid"]),
                    ["out"] = bout, ["deleted"] = false, ["in"] = Iso(bin),
                });
            }
            p["breaks"] = list;
        }
        else if (body["breaks"] is not null) throw new ApiError(422, "breaks must be a list.");
        foreach (var b in p["breaks"].AsArray()) b["user_id"] = userId;

        if (old is null)
        {
            if (!body.ContainsKey("hourly_wage")) p["hourly_wage"] = s.WageCents(userId, L(p["role_id"]), s.Local(clockedIn).Date);
            p["id"] = s.NextId();
        }
        p["modified"] = now;
        return p;
    }
    #endregion

    #region hours and wages
    record Line(JsonObject Punch, JsonObject User, JsonObject Role, DateTimeOffset In, DateTimeOffset Out, DateTime Week,
        double Hours, double Regular, double Overtime, double Wage, double RegularPay, double OvertimePay, double Tips, List<string> Breaks);

    static (long Location, DateTime From, DateTime To) ReportArgs(Store s, HttpRequest r)
    {
        DateTime Day(string k) => DateTime.TryParseExact(r.Query[k], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d : throw new ApiError(400, $"{k} must be a date (yyyy-MM-dd).");
        var (from, to) = (Day("from"), Day("to"));
        if (to < from) throw new ApiError(400, "to is before from.");
        var loc = QL(r, "location_id") ?? 0;
        if (loc > 0 && s.Location(loc) is null) throw new ApiError(404, "Location not found.");
        return (loc, from, to);
    }

    /// <summary>
    /// One line per closed punch clocked in from "from" to the end of "to" (location days). Hours exclude unpaid breaks;
    /// hours past 40 in a user's week (counted from the week's first punch) are overtime at 1.5 times the punch's wage.
    /// </summary>
    static List<Line> Lines(Store s, long location, DateTime from, DateTime to)
    {
        DateTimeOffset start = s.At(from, "00:00"), end = s.At(to.AddDays(1), "00:00");
        var lines = new List<Line>();
        var closed = s.Punches.Where(p => !B(p["deleted"]) && p["clocked_out"] is not null && (location <= 0 || L(p["location_id"]) == location))
            .Select(p => (p, tin: s.Time(p["clocked_in"]), tout: s.Time(p["clocked_out"]))).OrderBy(x => x.tin);
        foreach (var week in closed.GroupBy(x => (L(x.p["user_id"]), s.StartOfWeek(s.Local(x.tin).Date))))
        {
            double worked = 0;
            foreach (var (p, tin, tout) in week)
            {
                var breaks = (p["breaks"] as JsonArray ?? []).Select(b => (paid: B(b["paid"]), bin: s.Time(b["in"]), bout: b["out"] is null ? (DateTimeOffset?)null : s.Time(b["out"]))).ToList();
                var unpaid = breaks.Where(b => !b.paid && b.bout != null).Sum(b => (b.bout.Value - b.bin).TotalHours);
                var hours = Math.Round(Math.Max(0, (tout - tin).TotalHours - unpaid), 2);
                var regular = Math.Round(Math.Max(0, Math.Min(hours, 40 - worked)), 2);
                worked += hours;
                if (tin < start || tin >= end) continue;
                var wage = L(p["hourly_wage"]) / 100.0;
                var ot = Math.Round(hours - regular, 2);
                lines.Add(new Line(p, s.User(L(p["user_id"])), s.Role(L(p["role_id"])), tin, tout, week.Key.Item2, hours, regular, ot, wage,
                    Math.Round(regular * wage, 2), Math.Round(ot * wage * 1.5, 2), L(p["tips"]) / 100.0,
                    breaks.Select(b => $"{s.Local(b.bin):HH:mm} - {(b.bout is { } o ? s.Local(o).ToString("HH:mm") : "...")} ({(b.paid ? "paid" : "unpaid")})").ToList()));
            }
        }
        return lines;
    }

    static readonly string[] ZeroTotals = ["holiday_hours"];

    static JsonObject Total(IEnumerable<Line> lines)
    {
        var l = lines.ToList();
        double Sum(Func<Line, double> f) => Math.Round(l.Sum(f), 2);
        var t = new JsonObject
        {
            ["regular_hours"] = Sum(x => x.Regular), ["regular_pay"] = Sum(x => x.RegularPay), ["overtime_hours"] = Sum(x => x.Overtime),
            ["premium_overtime_hours"] = Sum(x => x.Overtime), ["overtime_pay"] = Sum(x => x.OvertimePay),
            ["premium_overtime_pay"] = Sum(x => x.OvertimePay), ["total_hours"] = Sum(x => x.Hours),
            ["total_pay"] = Sum(x => x.RegularPay + x.OvertimePay), ["total_tips"] = Sum(x => x.Tips), ["declared_tips"] = Sum(x => x.Tips),
            ["tips_to_be_paid"] = Sum(x => x.Tips), ["shifts_count"] = l.Count,
        };
        foreach (var k in ZeroTotals) t[k] = 0;
        return t;
    }

    static JsonObject Report(Store s, List<Line> lines, DateTime from, DateTime to)
    {
        var users = lines.GroupBy(x => L(x.Punch["user_id"])).OrderBy(g => S(g.First().User?["last_name"])).Select(u => (JsonNode)new JsonObject
        {
            ["salaried"] = false,
            ["user"] = new JsonObject
            {
                ["id"] = u.Key, ["employee_id"] = S(u.First().User?["employee_id"]), ["first_name"] = S(u.First().User?["first_name"]),
                ["last_name"] = S(u.First().User?["last_name"]),
            },
            ["weeks"] = new JsonArray(u.GroupBy(x => x.Week).Select(w => (JsonNode)new JsonObject
            {
                ["week"] = w.Key.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ["salaried"] = false,
                ["shifts"] = new JsonArray(w.Select(x => (JsonNode)new JsonObject
                {
                    ["user_id"] = u.Key, ["date"] = s.LocalIso(x.In), ["location_id"] = L(x.Punch["location_id"]), ["role_id"] = L(x.Punch["role_id"]),
                    ["wage"] = L(x.Punch["hourly_wage"]), ["status"] = 1, ["salaried"] = false, ["breaks"] = new JsonArray(x.Breaks.Select(b => (JsonNode)b).ToArray()),
                    ["compliance_exceptions"] = new JsonArray(),
                }).ToArray()),
                ["lone_compliance_exceptions"] = new JsonArray(),
            }).ToArray()),
            ["roles"] = new JsonArray(u.GroupBy(x => L(x.Punch["role_id"])).Select(g => (JsonNode)new JsonObject
            {
                ["role_id"] = g.Key, ["role_label"] = S(g.First().Role?["name"]) ?? "",
                ["location_label"] = S(s.Location(L(g.First().Punch["location_id"]))?["name"]), ["total"] = Total(g),
            }).ToArray()),
            ["total"] = Total(u),
        });
        return new JsonObject
        {
            ["show_exception_costs"] = false, ["tip_tracking_enabled"] = true, ["show_tips"] = true,
            ["start"] = from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), ["end"] = to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["users"] = new JsonArray(users.ToArray()), ["total"] = Total(lines),
        };
    }

    /// <summary>One spreadsheet row: a shift.</summary>
    static Dictionary<string, object> Row(Store s, JsonObject user, JsonObject role, List<Line> lines, Line shift)
    {
        var row = new Dictionary<string, object>
        {
            ["Employee ID"] = S(user?["employee_id"]) ?? "", ["First Name"] = S(user?["first_name"]) ?? "", ["Last Name"] = S(user?["last_name"]) ?? "",
            ["Role"] = S(role?["name"]) ?? "",
        };
        row["Date"] = shift == null ? "" : s.Local(shift.In).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        row["Clocked In"] = shift == null ? "" : s.Local(shift.In).ToString("HH:mm", CultureInfo.InvariantCulture);
        row["Clocked Out"] = shift == null ? "" : s.Local(shift.Out).ToString("HH:mm", CultureInfo.InvariantCulture);
        row["Breaks"] = shift == null ? "" : string.Join("; ", shift.Breaks);
        row["Regular Hours"] = Math.Round(lines.Sum(x => x.Regular), 2);
        row["Overtime Hours"] = Math.Round(lines.Sum(x => x.Overtime), 2);
        row["Total Hours"] = Math.Round(lines.Sum(x => x.Hours), 2);
        row["Wage"] = lines.FirstOrDefault()?.Wage ?? 0;
        row["Regular Pay"] = Math.Round(lines.Sum(x => x.RegularPay), 2);
        row["Overtime Pay"] = Math.Round(lines.Sum(x => x.OvertimePay), 2);
        row["Total Pay"] = Math.Round(lines.Sum(x => x.RegularPay + x.OvertimePay), 2);
        row["Tips"] = Math.Round(lines.Sum(x => x.Tips), 2);
        return row;
    }
    #endregion

    #region helpers
    public static IResult Locked(Store s, Func<IResult> f)
    {
        lock (s.Sync) return f();
    }

    public static async Task<JsonObject> Body(HttpRequest r)
    {
        try
        {
            return (await JsonNode.ParseAsync(r.Body)) as JsonObject ?? throw new ApiError(400, "The body must be a JSON object.");
        }
        catch (System.Text.Json.JsonException)
        {
            throw new ApiError(400, "The body is not valid JSON.");
        }
    }

    static long? QL(HttpRequest r, string k)
    {
        var v = r.Query[k].ToString();
        return v == "" ? null : long.TryParse(v, out var l) ? l : throw new ApiError(400, $"{k} must be a number.");
    }

    static bool QB(HttpRequest r, string k) => bool.TryParse(r.Query[k], out var b) && b;

    static DateTimeOffset? QT(Store s, HttpRequest r, string k, bool localWall)
    {
        var v = r.Query[k].ToString();
        return v == "" ? null : s.TryTime(v, localWall, out var t) ? t : throw new ApiError(400, $"{k} is not a valid date-time.");
    }

    /// <summary>Each id filter given with a value above 0 must match; 0 or absent means any.</summary>
    static bool Match(HttpRequest r, JsonObject x, params string[] keys) => keys.All(k => QL(r, k) is not { } v || v <= 0 || L(x[k]) == v);

    static bool InRange(Store s, HttpRequest r, JsonObject x, string field)
    {
        DateTimeOffset? gte = QT(s, r, field + "[gte]", true), lte = QT(s, r, field + "[lte]", true);
        var t = s.Time(x[field]);
        return (gte is null || t >= gte) && (lte is null || t <= lte);
    }

    static IEnumerable<JsonObject> Sort(Store s, IEnumerable<JsonObject> items, string sortBy, string fallback)
    {
        var parts = (string.IsNullOrEmpty(sortBy) ? fallback : sortBy).Split('.');
        var field = parts[0];
        var desc = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
        Func<JsonObject, IComparable> key = field is "clocked_in" or "clocked_out" or "created" or "modified" or "start" or "end"
            ? x => s.Time(x[field]) : field is "id" or "user_id" or "role_id" or "department_id" or "location_id"
            ? x => L(x[field]) : throw new ApiError(400, $"sort_by {field} is not supported.");
        return desc ? items.OrderByDescending(key).ThenByDescending(x => L(x["id"])) : items.OrderBy(key).ThenBy(x => L(x["id"]));
    }

    /// <summary>A list with 7shifts' cursor paging: limit (default 100, at most 500) and an opaque cursor from meta.cursor.next.</summary>
    static IResult Page(HttpRequest r, string name, IEnumerable<JsonObject> items)
    {
        var limit = (int)Math.Clamp(QL(r, "limit") ?? 100, 1, 500);
        var cursor = r.Query["cursor"].ToString();
        var offset = 0;
        if (cursor != "")
        {
            try { offset = int.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(cursor.Replace('-', '+').Replace('_', '/') + new string('=', (4 - cursor.Length % 4) % 4)))[2..]); }
            catch (Exception e) when (e is FormatException or ArgumentException) { throw new ApiError(400, "cursor is not valid."); }
        }
        static string Cursor(int o) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"o:{o}")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var all = items.ToList();
        var page = all.Skip(offset).Take(limit).Select(x => x.DeepClone()).ToArray();
        return Json(new JsonObject
        {
            ["object"] = name, ["data"] = new JsonArray(page),
            ["meta"] = new JsonObject
            {
                ["cursor"] = new JsonObject
                {
                    ["current"] = cursor == "" ? null : cursor, ["prev"] = offset > 0 ? Cursor(Math.Max(0, offset - limit)) : null,
                    ["next"] = offset + limit < all.Count ? Cursor(offset + limit) : null, ["count"] = page.Length,
                },
            },
        });
    }

    /// <summary>A shift in the older schedule shape (RespScheduledShiftDto): times as location wall time with offset.</summary>
    static JsonNode Scheduled(Store s, JsonObject x) => new JsonObject
    {
        ["location_id"] = L(x["location_id"]), ["user_id"] = L(x["user_id"]), ["role_id"] = L(x["role_id"]),
        ["department_id"] = L(x["department_id"]), ["start"] = s.LocalIso(s.Time(x["start"])), ["end"] = s.LocalIso(s.Time(x["end"])),
        ["notes"] = S(x["notes"]), ["draft"] = B(x["draft"]), ["open"] = B(x["open"]), ["station_name"] = S(x["station_name"]) ?? "",
        ["company_id"] = L(x["company_id"]),
    };
    #endregion
}
