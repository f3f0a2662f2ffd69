using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// Wire shape of a lesson resource from /api/cours-resources/. File_Url, when set, is preferred over File.
/// </summary>
public class CoursResourceDto
{
    [JsonPropertyName("id")]
    public int Id { get; set; }
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("resource_type")]
    public string ResourceType { get; set; }
    [JsonPropertyName("file")]
    public string File { get; set; }
    [JsonPropertyName("file_url")]
    public string File_Url { get; set; }
}
