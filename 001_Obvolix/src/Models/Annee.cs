using SQLite;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// A school year: term 1 starts on trim1, term 2 on trim2, term 3 on trim3, and the year ends on datef.
/// </summary>
public class Annee : BaseModel<Annee>
{
    public DateTime trim1 { get; set; }
    public DateTime trim2 { get; set; }
    public DateTime trim3 { get; set; }
    public DateTime datef { get; set; }

    [JsonIgnore]
    public DateTime DateFin => datef;

    [JsonIgnore]
    public string StringValue => $"{trim1.Year}/{datef.Year}";

    /// <summary>
    /// A date before term 2 is in term 1, one before term 3 in term 2, any later one in term 3.
    /// </summary>
    public int TrimestreOfDate(DateTime date) => date < trim2 ? 1 : date < trim3 ? 2 : 3;

    [JsonIgnore]
    public int ActualTrim => TrimestreOfDate(DateTime.Now);

    [JsonIgnore]
    public DateTime ActualStartTrim => ActualTrim switch { 1 => trim1, 2 => trim2, _ => trim3 };

    [JsonIgnore]
    public DateTime ActualEndTrim => ActualTrim switch { 1 => trim2, 2 => trim3, _ => datef };

    public Task<List<Classe>> getClasses() => Classe.WhereAsync(c => c.idannee == Id);

    public async Task<List<Eleve>> getEleves()
    {
        var ids = (await getClasses().ConfigureAwait(false)).Select(c => c.Id).ToList();
        return await Eleve.WhereAsync(e => ids.Contains(e.idClasse)).ConfigureAwait(false);
    }

    public Task<List<Vacance>> GetVacancesAsync() => Vacance.WhereAsync(v => v.idannee == Id);

    /// <summary>
    /// The teacher's absences that start within the year.
    /// </summary>
    public Task<List<Abscence>> GetAbscences() => Abscence.WhereAsync(a => a.dated >= trim1 && a.dated <= datef);

    public override string ToString() => StringValue;
}
