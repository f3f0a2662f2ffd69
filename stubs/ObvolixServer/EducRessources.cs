// Stands in for the Obvolix server's resource library (part of the stand-in in Program.cs): answers
// api/educ_ressources/by-matiere-niveau/ from a folder of PDFs given at start (`--ressources FOLDER`), laid out
// FOLDER/<subject>/<level>/<name>.pdf, and serves each listed file for download.
using System.Text.Json;

namespace ObvolixServer;

public record MatiereNiveau(string? Matiere, string? Niveau);

public static class EducRessources
{
    const string FilesPath = "/media/educ_ressources";

    /// <summary>Maps the list and the files of the folder (no folder: every list is empty).</summary>
    public static void Map(WebApplication app, string? folder)
    {
        var root = folder == null ? null : Path.GetFullPath(folder);
        var json = new JsonSerializerOptions { PropertyNamingPolicy = null };

        // The app sends {"matiere": ..., "niveau": ...} and reads the resources of the answer.
        app.MapPost("/api/educ_ressources/by-matiere-niveau/", (HttpRequest request, MatiereNiveau query) =>
        {
            if (string.IsNullOrWhiteSpace(query.Matiere) || string.IsNullOrWhiteSpace(query.Niveau))
                return Results.BadRequest(new { detail = "matiere and niveau are required." });
            var dir = Inside(root, query.Matiere, query.Niveau);
            var files = dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf").Order(StringComparer.Ordinal).ToList() : [];
            var resources = files.Select(file => new
            {
                id = $"{query.Matiere}/{query.Niveau}/{Path.GetFileName(file)}",
                name = Path.GetFileNameWithoutExtension(file),
                matiere = query.Matiere,
                niveau = query.Niveau,
                filiere = "",
                resource_type = "pdf",
                file = $"{request.Scheme}://{request.Host}{FilesPath}/{Uri.EscapeDataString(query.Matiere)}/{Uri.EscapeDataString(query.Niveau)}/{Uri.EscapeDataString(Path.GetFileName(file))}",
                description = "",
            }).ToList();
            return Results.Json(new { matiere = query.Matiere, niveau = query.Niveau, count = resources.Count, resources }, json);
        });

        app.MapGet(FilesPath + "/{matiere}/{niveau}/{name}", (string matiere, string niveau, string name) =>
            Inside(root, matiere, niveau, name) is { } file && File.Exists(file)
                ? Results.File(file, "application/pdf", name)
                : Results.NotFound());
    }

    /// <summary>The path of the parts under the folder; null when the server has no folder.</summary>
    static string? Inside(string? root, params string[] parts) => root == null ? null : Path.Combine([root, .. parts]);
}
