/*
 * An exam record whose year, trimester, date and subject default from the current school year and
 * Tools at construction. ExamType wraps the stored integer, and Annee resolves idannee.
 */
using Obvolix.Attributes;
using Obvolix.Models;
using Obvolix.Services;
using SQLite;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Obvolix.Models;
public class Exam : BaseModel<Exam>
{
    public Guid idannee { get; set; } = Services.Tools.AnneeEnCours.Id;
    public DateTime date { get; set; } = DateTime.Today;
    public int trim { get; set; } = Services.Tools.AnneeEnCours.ActualTrim;
    public int niveau { get; set; } = 1;

    public string matiere { get; set; } = Services.Tools.FirstMatieres;
    public string filiere { get; set; } = string.Empty;
    public int examtype { get; set; }
    public int duree { get; set; } = 60;

    public string examContent { get; set; }
    public string examSolution { get; set; }

    /// <summary>
    /// Not stored: it reads and writes examtype, so only the integer reaches the database.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public ExamType ExamType
    {
        get => (ExamType)examtype;
        set => examtype = (int)value;
    }
    /// <summary>
    /// Blocks on the year lookup on every read.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public Annee Annee => Annee.GetAsync(idannee).Result;

}
