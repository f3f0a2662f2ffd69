using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// Represents a single clarifying question returned by the AI during input collection.
/// </summary>
public class AiQuestionItem
{
    /// <summary>
    /// Sequential identifier for the question (0, 1, 2, etc.)
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// The question text to display to the teacher.
    /// </summary>
    [JsonPropertyName("question")]
    public string Question { get; set; } = string.Empty;

    /// <summary>
    /// List of suggested answer options for quick selection.
    /// </summary>
    [JsonPropertyName("options")]
    public List<string> Options { get; set; } = [];

    /// <summary>
    /// The answer selected by the user (either from options or custom input).
    /// </summary>
    [JsonIgnore]
    public string SelectedOption { get; set; } = string.Empty;

    /// <summary>
    /// Custom response typed by the user if "Autre" (Other) was selected.
    /// </summary>
    [JsonIgnore]
    public string CustomResponse { get; set; } = string.Empty;

    /// <summary>
    /// Gets the effective answer (CustomResponse takes priority over SelectedOption).
    /// </summary>
    [JsonIgnore]
    public string EffectiveAnswer =>
        !string.IsNullOrWhiteSpace(CustomResponse) ? CustomResponse.Trim() : (SelectedOption ?? string.Empty);
}

/// <summary>
/// Response structure from the AI when requesting clarifying questions.
/// </summary>
public class AiQuestionsResponseDto
{
    /// <summary>
    /// Indicates whether the AI has questions to ask before generating the lesson plan.
    /// </summary>
    [JsonPropertyName("has_questions")]
    public bool HasQuestions { get; set; }

    /// <summary>
    /// List of clarifying questions to collect teacher preferences.
    /// </summary>
    [JsonPropertyName("questions")]
    public List<AiQuestionItem> Questions { get; set; } = [];
}

/// <summary>
/// Represents an answered question to be sent back to the AI.
/// </summary>
public class AiQuestionAnswer
{
    /// <summary>
    /// The question text (context for the AI).
    /// </summary>
    [JsonPropertyName("question")]
    public string Question { get; set; } = string.Empty;

    /// <summary>
    /// The answer provided by the teacher.
    /// </summary>
    [JsonPropertyName("answer")]
    public string Answer { get; set; } = string.Empty;
}
