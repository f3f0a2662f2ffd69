using SQLite;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// A lesson of a level and subject; its steps are DetailCours rows (idcours).
/// </summary>
public class Cours : BaseModel<Cours>
{
    public int niveau { get; set; } = 1;
    public int num { get; set; }
    public string matiere { get; set; } = Tools.FirstMatieres;
    public string filiere { get; set; } = string.Empty;
    public string titre { get; set; }
    public int duree { get; set; } = 1;
    public string materiel { get; set; }
    public string objectif { get; set; }
    public string courDivision { get; set; } = string.Empty;
    public Guid idannee { get; set; } = Tools.AnneeEnCours?.Id ?? Guid.Empty;

    /// <summary>
    /// The lesson's parts, one a line of courDivision.
    /// </summary>
    [Ignore][JsonIgnore]
    public List<string> Divisions
    {
        get => string.IsNullOrEmpty(courDivision) ? new List<string>() : courDivision.Split('\n').ToList();
        set => courDivision = value == null ? string.Empty : string.Join('\n', value);
    }

    public Task<List<DetailCours>> GetDetailAsync() => DetailCours.WhereAsync(d => d.idcours == Id);

    [JsonIgnore]
    public List<DetailCours> Details => GetDetailAsync().Result;

    /// <summary>
    /// True once the lesson was done in any class.
    /// </summary>
    [JsonIgnore]
    public bool isFinished => CoursFini.FindAsync(cf => cf.idcours == Id).Result != null;
}
