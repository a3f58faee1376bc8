// Stand-in server on 127.0.0.1 for what the app calls over the network:
//  - the brand data API: the brands file (/files/brands.json) and the categories (/api/categories),
//    answered only for the Basic credentials the server is started with (--user, --password);
//  - the Mailchimp API v3 paths that the MailChimp.Net stand-in calls (/3.0/lists, a list's
//    members, PUT of a member by the MD5 of its lower-cased address), only for --api-key;
//  - WiKoi: takes the report of a scanned code that matched no brand (/wikoi/report).
// Its data is read from --data (by default the data folder beside it); it prints each request.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace RentaVik.Stubs.Server;

public class StubServer
{
    public record Report(string Upc, int PictureBytes);

    private readonly string _dataFolder;
    private readonly string _brandCredentials;
    private readonly string _apiKey;
    private readonly Dictionary<string, JsonObject> _lists = new();
    private readonly Dictionary<string, Dictionary<string, JsonObject>> _members = new();
    private readonly object _lock = new();

    private StubServer(WebApplication app)
    {
        App = app;
        var config = app.Configuration;
        _dataFolder = config["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
        _brandCredentials = Required(config, "user") + ":" + Required(config, "password");
        _apiKey = Required(config, "api-key");

        var mailchimp = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataFolder, "mailchimp.json")))!;
        foreach (JsonObject list in mailchimp["lists"]!.AsArray())
        {
            var id = (string)list["id"];
            _lists[id] = list;
            _members[id] = new Dictionary<string, JsonObject>();
            foreach (JsonObject member in list["members"]?.AsArray() ?? new JsonArray())
            {
                var hash = Hash((string)member["email_address"]);
                var copy = member.DeepClone().AsObject();
                copy["id"] = hash;
                _members[id][hash] = copy;
            }
        }
    }

    public WebApplication App { get; }

    /// <summary>The WiKoi reports received, oldest first.</summary>
    public ConcurrentQueue<Report> Reports { get; } = new();

    public static StubServer Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
        var server = new StubServer(builder.Build());
        server.Map();
        return server;
    }

    private static string Required(IConfiguration config, string name) =>
        config[name] ?? throw new ArgumentException($"Start the server with --{name} <value>.");

    public static string Hash(string email) =>
        Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant())));

    private void Map()
    {
        var app = App;
        app.Use(async (context, next) =>
        {
            await next();
            Console.WriteLine($"{context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}");
        });

        app.MapGet("/files/brands.json", (HttpRequest request) => BrandData(request, "brands.json"));
        app.MapGet("/api/categories", (HttpRequest request) => BrandData(request, "categories.json"));

        app.MapGet("/3.0/lists", (HttpRequest request) =>
        {
            if (!HasApiKey(request)) return ApiKeyMissing();
            lock (_lock)
            {
                // Each list carries only id, name and stats.member_count, and member_count counts
                // every stored member whatever its status. The Mailchimp API sends many more
                // fields and counts only subscribed members.
                var lists = new JsonArray(_lists.Values.Select(l => (JsonNode)new JsonObject
                {
                    ["id"] = (string)l["id"],
                    ["name"] = (string)l["name"],
                    ["stats"] = new JsonObject { ["member_count"] = _members[(string)l["id"]].Count },
                }).ToArray());
                // All lists come in one answer, whereas the Mailchimp API pages them, ten by
                // default.
                return Results.Json(new JsonObject { ["lists"] = lists, ["total_items"] = lists.Count });
            }
        });

        app.MapGet("/3.0/lists/{listId}/members", (HttpRequest request, string listId) =>
        {
            if (!HasApiKey(request)) return ApiKeyMissing();
            lock (_lock)
            {
                if (!_members.TryGetValue(listId, out var members)) return ListNotFound();
                // Every member of the list is returned at once, unlike the API's pages of ten by
                // default.
                var array = new JsonArray(members.Values.Select(m => m.DeepClone()).ToArray());
                return Results.Json(new JsonObject { ["members"] = array, ["list_id"] = listId, ["total_items"] = array.Count });
            }
        });

        app.MapPut("/3.0/lists/{listId}/members/{hash}", async (HttpRequest request, string listId, string hash) =>
        {
            if (!HasApiKey(request)) return ApiKeyMissing();
            var body = (await JsonNode.ParseAsync(request.Body))?.AsObject();
            var email = (string)body?["email_address"];
            if (string.IsNullOrWhiteSpace(email) || Hash(email) != hash.ToLowerInvariant())
                return Problem(400, "Invalid Resource", "The email address does not match the member's MD5 hash.");
            lock (_lock)
            {
                if (!_members.TryGetValue(listId, out var members)) return ListNotFound();
                var forgotten = _lists[listId]["forgotten"]?.AsArray().Select(f => ((string)f).ToLowerInvariant()) ?? [];
                if (forgotten.Contains(email.ToLowerInvariant()))
                    return Problem(400, "Forgotten Email Not Subscribed", $"{email} was permanently deleted and cannot be re-imported.");

                var isNew = !members.TryGetValue(hash, out var member);
                // Any status text is stored as sent, whereas the Mailchimp API rejects values
                // outside its set of statuses.
                var status = (string)body["status"] ?? (isNew ? (string)body["status_if_new"] : null);
                if (isNew && status == null)
                    return Problem(400, "Invalid Resource", "A new member needs status or status_if_new.");
                member ??= new JsonObject { ["id"] = hash, ["email_address"] = email };
                if (status != null) member["status"] = status;
                if (body["email_type"] != null) member["email_type"] = (string)body["email_type"];
                if (body["merge_fields"] != null) member["merge_fields"] = body["merge_fields"]!.DeepClone();
                member["list_id"] = listId;
                members[hash] = member;
                Console.WriteLine(isNew ? $"Mailchimp: new member {email} ({member["status"]}) on list {listId}" : $"Mailchimp: member {email} updated on list {listId}");
                return Results.Json(member.DeepClone());
            }
        });

        app.MapPost("/wikoi/report", async (HttpRequest request) =>
        {
            var body = (await JsonNode.ParseAsync(request.Body))?.AsObject();
            var upc = (string)body?["upc"];
            if (string.IsNullOrEmpty(upc)) return Results.BadRequest();
            var picture = (string)body["image"];
            var report = new Report(upc, picture == null ? 0 : Convert.FromBase64String(picture).Length);
            Reports.Enqueue(report);
            Console.WriteLine($"WiKoi: report of UPC {report.Upc}, picture of {report.PictureBytes} bytes");
            return Results.Ok();
        });
    }

    private IResult BrandData(HttpRequest request, string file)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ") || Decode(header[6..]) != _brandCredentials)
            return Results.Unauthorized();
        return Results.File(Path.Combine(_dataFolder, file), "application/json");
    }

    private bool HasApiKey(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ")) return false;
        var credentials = Decode(header[6..]);
        return credentials != null && credentials[(credentials.IndexOf(':') + 1)..] == _apiKey;
    }

    private static string Decode(string base64)
    {
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
        catch (FormatException) { return null; }
    }

    private static IResult Problem(int status, string title, string detail) =>
        Results.Json(new JsonObject { ["title"] = title, ["status"] = status, ["detail"] = detail }, statusCode: status);

    private static IResult ApiKeyMissing() => Problem(401, "API Key Missing", "Your request did not include a valid API key.");

    private static IResult ListNotFound() => Problem(404, "Resource Not Found", "The requested list could not be found.");
}
