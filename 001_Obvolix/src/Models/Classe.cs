/*
 * Maps a class row and derives its display values from it: a short and a long label, a colour
 * picked by level, and pupil counts. Every count goes through Eleves, which blocks on a new query
 * of the pupils table. Each count property therefore costs a database read on every access, and
 * the difference properties cost two.
 */
using SQLite;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// A class of the school year idannee: level, number and (secondary cycle) stream. The pupil counts
/// are read from the pupils' table on each access.
/// </summary>
public class Classe : BaseModel<Classe>
{
    public int Niveau { get; set; } = 1;
    public int Num { get; set; } = 1;
    public string filiere { get; set; } = string.Empty;
    /// <summary>
    /// A new class defaults to the current school year, or to Guid.Empty when no year is loaded.
    /// </summary>
    public Guid idannee { get; set; } = Tools.AnneeEnCours?.Id ?? Guid.Empty;

    public Task<List<Eleve>> GetElevesAsync() => Eleve.WhereAsync(e => e.idClasse == Id);

    List<Eleve> Eleves => GetElevesAsync().Result;

    [JsonIgnore]
    public string Text => string.IsNullOrEmpty(filiere)
        ? $"{Niveau}م{Num}"
        : $"{Niveau} {Tools.Filieres.FirstOrDefault(f => f.name == filiere)?.abv ?? filiere} {Num}";

    [JsonIgnore]
    public string LongText => $"{Tools.StrNiveau(Niveau)} {filiere} - القسم {Num}".Replace("  ", " ");

    static readonly Color[] NiveauColors = [Colors.SteelBlue, Colors.SeaGreen, Colors.DarkOrange, Colors.MediumPurple, Colors.IndianRed];

    [JsonIgnore]
    public Color Color => NiveauColors[Math.Abs(Niveau - 1) % NiveauColors.Length];

    [JsonIgnore] public int NBEleves => Eleves.Count;
    [JsonIgnore] public int NBElevesM => Eleves.Count(e => e.Sexe == Sexe.Male);
    /// <summary>
    /// Any pupil whose Sexe is not Male is counted here, as NBEleves minus NBElevesM.
    /// </summary>
    [JsonIgnore] public int NBElevesF => NBEleves - NBElevesM;
    [JsonIgnore] public int NBElevesG1 => Eleves.Count(e => e.Groupe == 1);
    [JsonIgnore] public int NBElevesG1M => Eleves.Count(e => e.Groupe == 1 && e.Sexe == Sexe.Male);
    [JsonIgnore] public int NBElevesG1F => NBElevesG1 - NBElevesG1M;
    [JsonIgnore] public int NBElevesG2 => Eleves.Count(e => e.Groupe == 2);
    [JsonIgnore] public int NBElevesG2M => Eleves.Count(e => e.Groupe == 2 && e.Sexe == Sexe.Male);
    [JsonIgnore] public int NBElevesG2F => NBElevesG2 - NBElevesG2M;

    public override string ToString() => Text;
}
