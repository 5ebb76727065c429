// Stand-in for the Obteza backend (the program's own ABP server), for runs and tests on this machine:
// the /api/app routes of src/ObtezaService/ServiceObtezaApp.cs that src/ calls. Uploads are stored
// (camelCase keys, as ABP writes them) and answered by the matching find-by/get routes; a missing single
// record answers 204.
using System.Text.Json.Nodes;
using static ServerStub.Store;
using static ServerStub.SevenShiftRoutes;

namespace ServerStub;

public static class ObtezaRoutes
{
    /// <summary>EmployeeExtendDto fields that 7shifts does not know: "employee/upload" keeps them, "upload-extend" sets them.</summary>
    static readonly string[] ExtendOnly = ["exempt", "joinDate", "leaveDate", "effDate", "endDate", "chineseName", "ssn", "sex", "title",
        "workPrice", "overUP", "tipPoint", "driverLicense", "childSup", "medDed", "eee40", "eer60", "contactInfo", "contactName",
        "contactPhone", "calsavers", "dep", "status"];

    public static void Map(WebApplication app, Store s)
    {
        var g = app.MapGroup("/api/app");

        g.MapPost("/location/upload", async (HttpRequest r) => Upload(s, await In(r, "id", "companyId"), "location", (o, old) =>
        {
            // Links made by department uploads survive a location upload that carries none.
            if (old != null && (o["departments"] as JsonArray)?.Count is null or 0) o["departments"] = old["departments"]?.DeepClone();
        }, "id"));
        g.MapGet("/location/find-by/{companyId:long}", (long companyId) => FindBy(s, "location", companyId));

        g.MapPost("/department/upload", async (HttpRequest r) => Upload(s, await In(r, "id", "companyId", "locationId"), "department", (o, _) =>
        {
            var location = Items(s, "location").FirstOrDefault(x => L(x["id"]) == L(o["locationId"]) && L(x["companyId"]) == L(o["companyId"]));
            if (location == null) return;
            var links = location["departments"] as JsonArray ?? (JsonArray)(location["departments"] = new JsonArray());
            if (!links.Any(x => L(x?["departmentId"]) == L(o["id"])))
                links.Add(new JsonObject { ["companyId"] = L(o["companyId"]), ["locationId"] = L(o["locationId"]), ["departmentId"] = L(o["id"]) });
        }, "id"));

        g.MapPost("/employee/upload", async (HttpRequest r) => Upload(s, await In(r, "id", "companyId"), "employee", (o, old) =>
        {
            foreach (var k in ExtendOnly)
                if (old?.ContainsKey(k) == true) o[k] = old[k]?.DeepClone();
        }, "id"));
        g.MapPost("/employee/upload-extend", async (HttpRequest r) => Upload(s, await In(r, "id", "companyId"), "employee", null, "id"));
        g.MapGet("/employee/find-by/{companyId:long}", (long companyId) => FindBy(s, "employee", companyId));

        g.MapPost("/employee-finger-print", async (HttpRequest r) =>
        {
            var o = await In(r, "companyId", "employeeId");
            if (string.IsNullOrEmpty(S(o["fingerPrint"]))) throw new ApiError(400, "FingerPrint is required.");
            return Upload(s, o, "fingerprint", null, "companyId", "employeeId", "fingerPosition");
        });
        g.MapGet("/employee-finger-print/find-all/{companyId:long}", (long companyId) =>
            Locked(s, () => List(Items(s, "fingerprint").Where(x => L(x["companyId"]) == companyId))));

        g.MapPost("/employee-role-assignment/upload", async (HttpRequest r) =>
            Upload(s, await In(r, "id", "companyId"), "role-assignment", null, "companyId", "employeeId", "id"));
        g.MapGet("/employee-role-assignment/find-by/{companyId:long}", (long companyId) => FindBy(s, "role-assignment", companyId));

        // Daily service charge and tips: one record a day and shift (0 breakfast, 1 lunch, 2 dinner as the program sends).
        const string tips = "daily-service-charge-and-tips";
        g.MapPost("/" + tips, async (HttpRequest r) =>
        {
            var o = await In(r, "companyId", "locationId", "year", "month", "day");
            if (L(o["month"]) is < 1 or > 12 || L(o["day"]) < 1 || L(o["day"]) > DateTime.DaysInMonth((int)L(o["year"]), (int)L(o["month"])))
                throw new ApiError(400, "Year, Month and Day do not name a date.");
            return Upload(s, o, tips, null, "companyId", "locationId", "year", "month", "day", "shifts");
        });
        g.MapGet($"/{tips}/find-by-report-week", (HttpRequest r) => Find(s, r, tips, false, "companyId", "locationId", "year", "reportWeek=week"));
        g.MapGet($"/{tips}/find-by-day", (HttpRequest r) => Find(s, r, tips, true, "companyId", "locationId", "year", "month", "day"));
        g.MapGet($"/{tips}/find-by-day-shifts", (HttpRequest r) => Find(s, r, tips, true, "companyId", "locationId", "year", "month", "day", "shifts"));

        // Sick hours: the create routes are spelled with dashes, the look-ups without (as the client calls them).
        // Each pay period record is kept beside the ones before: a period's hours are the sum of its records.
        const string sick = "sickhours-payperiod", balance = "sickhours-yearbalance";
        g.MapPost("/sick-hours-pay-period", async (HttpRequest r) =>
        {
            var o = await In(r, "companyId", "locationId", "employeeId", "year");
            return Locked(s, () => { Items(s, sick).Add(o); return Json(o.DeepClone()); });
        });
        g.MapGet($"/{sick}/find-by-year", (HttpRequest r) => Find(s, r, sick, false, "companyId", "locationId", "year"));

        g.MapPost("/sick-hours-year-balance", async (HttpRequest r) =>
            Upload(s, await In(r, "companyId", "locationId", "employeeId", "year"), balance, null, "companyId", "locationId", "employeeId", "year"));
        g.MapGet($"/{balance}/find-by-year", (HttpRequest r) => Find(s, r, balance, false, "companyId", "locationId", "year"));
    }

    /// <summary>The body with camelCase keys; each named field must be a number other than 0.</summary>
    static async Task<JsonObject> In(HttpRequest r, params string[] required)
    {
        var o = Camel(await Body(r));
        foreach (var k in required)
            if (L(o[k]) == 0) throw new ApiError(400, $"{char.ToUpperInvariant(k[0])}{k[1..]} is required.");
        return o;
    }

    static List<JsonObject> Items(Store s, string name) => s.Obteza.TryGetValue(name, out var l) ? l : s.Obteza[name] = [];

    /// <summary>Stores the record, replacing the one with the same key fields, and answers it.</summary>
    static IResult Upload(Store s, JsonObject o, string name, Action<JsonObject, JsonObject> merge, params string[] keys) => Locked(s, () =>
    {
        var items = Items(s, name);
        var i = items.FindIndex(x => keys.All(k => L(x[k]) == L(o[k])));
        merge?.Invoke(o, i < 0 ? null : items[i]);
        if (i < 0) items.Add(o); else items[i] = o;
        return Json(o.DeepClone());
    });

    static IEnumerable<JsonObject> Where(Store s, HttpRequest r, string name, params string[] keys)
    {
        var filters = keys.Select(k => k.Split('=')).Select(k => (field: k[0], value: long.TryParse(r.Query[k[^1]], out var v)
            ? v : throw new ApiError(400, $"{k[^1]} is required."))).ToList();
        return Items(s, name).Where(x => filters.All(f => L(x[f.field]) == f.value));
    }

    static IResult Find(Store s, HttpRequest r, string name, bool single, params string[] keys) => Locked(s, () =>
    {
        var items = Where(s, r, name, keys);
        if (!single) return List(items);
        var first = items.OrderBy(x => L(x["shifts"])).FirstOrDefault();
        return first == null ? Results.NoContent() : Json(first.DeepClone());
    });

    /// <summary>A company's records.</summary>
    static IResult FindBy(Store s, string name, long companyId) => Locked(s, () => List(Items(s, name).Where(x => L(x["companyId"]) == companyId)));

    static IResult List(IEnumerable<JsonObject> items) => Json(new JsonArray(items.Select(x => x.DeepClone()).ToArray()));
}
