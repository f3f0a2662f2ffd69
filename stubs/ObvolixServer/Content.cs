// Stands in for the Obvolix server's content endpoints, served from the files of a data folder (data/ beside the
// program, or --data FOLDER): /api/get-courses/ (courses.json: lessons by subject, level and stream),
// /api/cours-resources/ (cours-resources.json, the files in resources/ under /media/cours-resources/) and
// /api/html-templates/ (html-templates.json). /api/subscription/redeem/ is a plain stand-in of the billing side:
// the account is unpaid and no code is valid. Lesson resources need a subscription; only a test's own call
// (Subscribers.Add) makes a user subscribed.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ObvolixServer;

/// <summary>The users with a subscription. No request makes one: only a test adds a user here.</summary>
public class Subscribers
{
    readonly ConcurrentDictionary<string, bool> users = new();
    public void Add(string user) => users[user] = true;
    public bool Contains(string user) => users.ContainsKey(user);
}

public record CoursesQuery(string? Matiere, int Niveau, string? Filiere);

public static class Content
{
    public static void Map(WebApplication app, Func<HttpRequest, string?> userOf, string data)
    {
        var subscribers = app.Services.GetRequiredService<Subscribers>();
        var refused = Results.Json(new { detail = "Invalid token." }, statusCode: 401);
        var unpaid = Results.Json(new { detail = "يجب أن تكون مشتركاً للوصول إلى الموارد التعليمية." }, statusCode: 403);

        JsonArray Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, file)))!.AsArray();
        static string Text(JsonNode? item, string name) => item?[name]?.ToString() ?? "";
        static bool Blank(string? value) => string.IsNullOrWhiteSpace(value);

        // A level's lessons of a subject; a lesson with no stream is for every stream.
        app.MapPost("/api/get-courses/", (HttpRequest request, CoursesQuery query) =>
        {
            if (userOf(request) == null) return refused;
            var lessons = Read("courses.json").Where(c => Text(c, "matiere") == query.Matiere && Text(c, "niveau") == query.Niveau.ToString()
                && (Blank(query.Filiere) || Blank(Text(c, "filiere")) || Text(c, "filiere") == query.Filiere));
            return Results.Json(lessons.Select(c => c!.DeepClone()).ToList());
        });

        // A lesson's resources: those named for its title and those of its whole level.
        app.MapGet("/api/cours-resources/", (HttpRequest request, string? matiere, string? niveau, string? cours_title, string? filiere) =>
        {
            var user = userOf(request);
            if (user == null) return refused;
            if (!subscribers.Contains(user)) return unpaid;
            var resources = Read("cours-resources.json").Where(r => Text(r, "matiere") == matiere && Text(r, "niveau") == niveau
                && (Blank(Text(r, "cours_title")) || Text(r, "cours_title") == cours_title)
                && (Blank(filiere) || Blank(Text(r, "filiere")) || Text(r, "filiere") == filiere));
            return Results.Json(resources.Select(r => new
            {
                id = (int)r!["id"]!,
                name = Text(r, "name"),
                resource_type = Text(r, "resource_type"),
                file = "/media/cours-resources/" + Text(r, "file"),
            }));
        });

        app.MapGet("/media/cours-resources/{name}", (HttpRequest request, string name) =>
        {
            var user = userOf(request);
            if (user == null) return refused;
            if (!subscribers.Contains(user)) return unpaid;
            var path = Path.Combine(data, "resources", Path.GetFileName(name));
            return File.Exists(path) ? Results.File(path) : Results.NotFound();
        });

        // Print templates, of a subject (with those for every subject) and of a type when asked.
        app.MapGet("/api/html-templates/", (string? matiere, string? template_type) =>
        {
            var templates = Read("html-templates.json").Where(t => (Blank(matiere) || Blank(Text(t, "matiere")) || Text(t, "matiere") == matiere)
                && (Blank(template_type) || Text(t, "template_type") == template_type));
            return Results.Json(templates.Select(t => t!.DeepClone()).ToList());
        });

        app.MapPost("/api/subscription/redeem/", (HttpRequest request, JsonElement body) =>
            userOf(request) == null ? refused : Results.Json(new { error = "رمز التفعيل غير صالح." }, statusCode: 400));
    }
}
