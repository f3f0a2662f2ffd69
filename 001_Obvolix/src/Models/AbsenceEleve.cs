using System.Text.Json.Serialization;
using static Obvolix.Models.Settings;

namespace Obvolix.Models;

/// <summary>
/// Represents a student's absence for a specific course session (CoursFini).
/// </summary>
public class AbsenceEleve : BaseModel<AbsenceEleve>
{
    /// <summary>Foreign key to the student (Eleve Id).</summary>
    public Guid idEleve { get; set; }

    /// <summary>Foreign key to the course session (CoursFini Id).</summary>
    public Guid idCoursFini { get; set; }

    /// <summary>Date and time when this absence is recorded/observed.</summary>
    public DateTime Date { get; set; } = DateTime.Now;

    /// <summary>Optional observations or notes about the absence.</summary>
    public string observations { get; set; } = string.Empty;

}
