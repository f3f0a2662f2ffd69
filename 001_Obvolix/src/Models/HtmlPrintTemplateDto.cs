/*
 * A print template exchanged as JSON under snake_case names. It adds two computed Arabic labels
 * that are not serialized.
 */
using System.Text.Json.Serialization;

namespace Obvolix.Models;

public class HtmlPrintTemplateDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; } = 0;
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
    [JsonPropertyName("template_type")]
    public string TemplateType { get; set; } = string.Empty;

    [JsonPropertyName("matiere")]
    public string? Matiere { get; set; }
    [JsonPropertyName("niveau")]
    public string? Niveau { get; set; }
    [JsonPropertyName("filiere")]
    public string? Filiere { get; set; }

    [JsonPropertyName("html_content")]
    public string HtmlContent { get; set; } = string.Empty;

    [JsonPropertyName("is_default")]
    public bool IsDefault { get; set; } = false;

    /// <summary>
    /// Maps the four known template_type values to fixed labels. Any other value, including an
    /// empty one, gets the general label.
    /// </summary>
    [JsonIgnore]
    public string DisplayType
    {
        get
        {
            return TemplateType switch
            {
                "cours" => "مذكرات الدروس",
                "exam" => "مواضيع الاختبارات والتقويم",
                "plan_annuel" => "التوزيع السنوي",
                "cahier_journal" => "دفتر النصوص / اليومي",
                _ => "عام",
            };
        }
    }

    /// <summary>
    /// Joins the non-blank subject, level and branch with " | ", putting a label before the level
    /// and the branch. For example, Matiere "X" and Niveau "2" give "X | " followed by the level
    /// label and 2. When all three are blank it returns a fixed fallback text.
    /// </summary>
    [JsonIgnore]
    public string SubtitleInfo
    {
        get
        {
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(Matiere))
                parts.Add(Matiere);
            if (!string.IsNullOrWhiteSpace(Niveau))
                parts.Add($"المستوى: {Niveau}");
            if (!string.IsNullOrWhiteSpace(Filiere))
                parts.Add($"الشعبة: {Filiere}");

            return parts.Count > 0 ? string.Join(" | ", parts) : "قالب عام لجميع المواد";
        }
    }
}
