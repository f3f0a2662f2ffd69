// Stands in for the Obvolix app's server (the base address written in LoadingPage.xaml.cs and App.BaseUrl).
// Sign-in (/api-token-auth/) is a plain stand-in: it signs in any user name with any password and gives
// that user one token. /api/sync/push/ and /api/sync/pull/ keep each user's pushed rows in memory and give
// back the rows changed since a time. Lessons, lesson resources and print templates are served from the files of
// the data folder (Content.cs); the AI service is a plain stand-in (Assistant.cs).
// Start: dotnet run --project stubs/ObvolixServer [-- --urls URL] [--data FOLDER]
using System.Collections.Concurrent;
using System.Text.Json;

namespace ObvolixServer;

public record SignIn(string? Username, string? Password);

public record SyncRow(Guid Id, string TableName, bool IsDeleted, JsonElement Data, DateTimeOffset? ServerUpdatedAt);

public static class Server
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    public static void Main(string[] args)
    {
        var url = args.Length == 1 && !args[0].StartsWith("--") ? args[0] : DefaultUrl;
        Create(url, args).Run();
    }

    /// <summary>Builds the server listening on url (port 0: a free port, read back from Urls after StartAsync).</summary>
    public static WebApplication Create(string url, string[]? args = null)
    {
        var builder = WebApplication.CreateBuilder(args ?? []);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls(url);
        builder.Services.AddSingleton<Subscribers>();
        var app = builder.Build();
        EducRessources.Map(app, builder.Configuration["ressources"]);

        var tokens = new ConcurrentDictionary<string, string>();          // user name -> token
        var rows = new ConcurrentDictionary<string, Dictionary<(string, Guid), SyncRow>>(); // user -> rows
        var clock = DateTimeOffset.MinValue;
        var gate = new object();

        string? UserOf(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Token ")) return null;
            var token = header["Token ".Length..].Trim();
            return tokens.FirstOrDefault(t => t.Value == token).Key;
        }

        var refused = Results.Json(new { detail = "Invalid token." }, statusCode: 401);

        app.MapPost("/api-token-auth/", (SignIn body) =>
        {
            if (string.IsNullOrWhiteSpace(body.Username) || string.IsNullOrEmpty(body.Password))
                return Results.BadRequest(new { non_field_errors = new[] { "Unable to log in with provided credentials." } });
            var token = tokens.GetOrAdd(body.Username, _ => Guid.NewGuid().ToString("N"));
            return Results.Ok(new { token, user = new { username = body.Username, full_name = body.Username } });
        });

        app.MapPost("/api/sync/push/", (HttpRequest request, List<SyncRow> batch) =>
        {
            var user = UserOf(request);
            if (user == null) return refused;
            var mine = rows.GetOrAdd(user, _ => new());
            lock (gate)
            {
                foreach (var row in batch)
                {
                    // Each change gets its own, strictly later time, so "changed since" never skips one.
                    var now = DateTimeOffset.UtcNow;
                    clock = now > clock ? now : clock.AddTicks(1);
                    mine[(row.TableName, row.Id)] = row with { Data = row.Data.Clone(), ServerUpdatedAt = clock };
                }
            }
            return Results.Ok(new { count = batch.Count });
        });

        app.MapGet("/api/sync/pull/", (HttpRequest request, string? last_sync, int? page, int? page_size) =>
        {
            var user = UserOf(request);
            if (user == null) return refused;
            var since = DateTimeOffset.TryParse(last_sync, out var s) ? s : DateTimeOffset.MinValue;
            int number = page ?? 1, size = page_size ?? 100;
            List<SyncRow> changed;
            lock (gate)
                changed = rows.GetValueOrDefault(user)?.Values.Where(r => r.ServerUpdatedAt > since)
                    .OrderBy(r => r.ServerUpdatedAt).ToList() ?? [];
            var results = changed.Skip((number - 1) * size).Take(size).ToList();
            string? next = changed.Count > number * size
                ? $"{request.Scheme}://{request.Host}{request.Path}?last_sync={Uri.EscapeDataString(last_sync ?? "")}&page={number + 1}&page_size={size}"
                : null;
            return Results.Ok(new { count = changed.Count, next, previous = (string?)null, results });
        });

        var data = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
        Content.Map(app, UserOf, data);
        Assistant.Map(app, UserOf, data);
        return app;
    }
}
