// Stand-in for the 7shifts API and the Obteza backend, for runs and tests on this machine.
// Start: dotnet run --project stubs/ServerStub -- --urls http://127.0.0.1:5199 [--DataFile path/to/data.json]
// Tokens: POST /oauth2/token (7shifts, client credentials) and POST /connect/token (Obteza, password grant).
// Every other route needs "Authorization: Bearer <token>" from the matching token route, else 401.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using ServerStub;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5199");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var store = Store.Load(builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
var app = builder.Build();

static string KindOf(PathString path) =>
    path.StartsWithSegments("/api/app") ? "obteza" : path.StartsWithSegments("/v2") || path.StartsWithSegments("/api/v2") ? "7shifts" : null;

static IResult Error(string kind, int status, string message) => kind == "obteza"
    ? SevenShiftRoutes.Json(new JsonObject { ["error"] = new JsonObject { ["code"] = null, ["message"] = message, ["details"] = null, ["validationErrors"] = null } }, status)
    : SevenShiftRoutes.Json(new JsonObject { ["object"] = "error", ["code"] = status, ["message"] = message }, status);

app.Use(async (ctx, next) =>
{
    var kind = KindOf(ctx.Request.Path);
    var auth = ctx.Request.Headers.Authorization.ToString();
    if (kind != null && !(auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && store.TokenValid(auth[7..].Trim(), kind)))
    {
        ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
        await Error(kind, 401, "A valid bearer token is required.").ExecuteAsync(ctx);
        return;
    }
    try
    {
        await next(ctx);
    }
    catch (ApiError e)
    {
        await Error(kind, e.Status, e.Message).ExecuteAsync(ctx);
    }
});

static IResult OAuthError(string error, string description) =>
    SevenShiftRoutes.Json(new JsonObject { ["error"] = error, ["error_description"] = description }, 400);

// Client id and secret from the form, or from a Basic header (form-encoded id:secret), as IdentityModel may send them.
static async Task<(IFormCollection Form, string Id, string Secret)> ReadTokenRequest(HttpRequest r)
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    string id = form["client_id"], secret = form["client_secret"];
    var auth = r.Headers.Authorization.ToString();
    if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..].Trim())).Split(':', 2);
            id = WebUtility.UrlDecode(pair[0]);
            secret = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : null;
        }
        catch (FormatException) { }
    }
    return (form, string.IsNullOrEmpty(id) ? null : id, string.IsNullOrEmpty(secret) ? null : secret);
}

IResult Token(string kind, IFormCollection form) => SevenShiftRoutes.Json(new JsonObject
{
    ["access_token"] = store.IssueToken(kind), ["token_type"] = "Bearer", ["expires_in"] = store.TokenLifetime,
    ["scope"] = form["scope"].ToString(),
});

// 7shifts: client credentials; the path after the host of Option7Shifts.WebServiceOptions.Url.
app.MapPost("/oauth2/token", async (HttpRequest r) =>
{
    var (form, id, secret) = await ReadTokenRequest(r);
    if (form["grant_type"] != "client_credentials")
        return OAuthError("unsupported_grant_type", "Only client_credentials is supported.");
    var ok = (store.Data["seven_shifts_clients"] as JsonArray ?? []).Any(c =>
        c?["client_id"]?.ToString() == id && id != null && c?["client_secret"]?.ToString() == secret);
    return ok ? Token("7shifts", form) : OAuthError("invalid_client", "Unknown client or wrong secret.");
});

// Obteza: password grant at {OptionObteza.Url}/connect/token with the client secret of OptionObteza.AppKey; only a
// client marked "public" may leave it out; a secret that is sent must match.
app.MapPost("/connect/token", async (HttpRequest r) =>
{
    var (form, id, secret) = await ReadTokenRequest(r);
    if (form["grant_type"] != "password")
        return OAuthError("unsupported_grant_type", "Only the password grant is supported.");
    var client = (store.Data["obteza"]?["clients"] as JsonArray ?? []).FirstOrDefault(c => c?["client_id"]?.ToString() == id && id != null);
    if (client == null || (secret == null ? !Store.B(client["public"]) : client["client_secret"]?.ToString() != secret))
        return OAuthError("invalid_client", "Unknown client or wrong secret.");
    var user = (store.Data["obteza"]?["users"] as JsonArray ?? []).Any(u =>
        u?["user_name"]?.ToString() == form["username"] && u?["password"]?.ToString() == form["password"]);
    return user ? Token("obteza", form) : OAuthError("invalid_grant", "Invalid username or password!");
});

SevenShiftRoutes.Map(app, store);
ObtezaRoutes.Map(app, store);
app.Run();
