/*
 * A student record that owns one Note row per subject and reads its own ObsNote entries. Inserting
 * a student also creates the per-subject notes. GetNotesAsync backfills any subject in
 * Tools.Matieres that still lacks a note. Classe and TotalNotesTrim block on async database calls
 * through Result.
 */
using Obvolix.Attributes;
using Obvolix.Services;
using SQLite;
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

public class Eleve : BaseModel<Eleve>
{
    public string NumInsNat { get; set; }
    public string Nom { get; set; }
    public string Prenom { get; set; }

    [JsonDateOnly("yyyy-MM-dd")]
    public DateTime DateNais { get; set; }
    public Sexe Sexe { get; set; }
    public int Groupe { get; set; } = 0;
    public string observation { get; set; } = string.Empty;

    public Guid idClasse { get; set; }

    public int column { get; set; }
    public int row { get; set; }

    public int rightsit { get; set; }//0 left, 1 right

    /// <summary>
    /// Two views of the same rightsit field, neither one stored. Setting IsSittingLeft to false
    /// stores 1, and setting it to true stores 0.
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public bool IsSittingRight
    {
        get => rightsit == 1;
        set => rightsit = value ? 1 : 0;
    }

    [JsonIgnore]
    [Ignore]
    public bool IsSittingLeft
    {
        get => rightsit == 0;
        set => rightsit = value ? 0 : 1;
    }

    /// <summary>
    /// Returns the first note matching the subject, or null when there is none.
    /// </summary>
    public async Task<Note> GetNoteAsync(string mat)
    {
        return (await Note.WhereAsync(n => n.matiere == mat && n.ideleve == Id)).FirstOrDefault();
    }

    [JsonIgnore]
    public Classe Classe => GetClasse().Result;

    /// <summary>
    /// Inserts a blank Note for each subject in Tools.Matieres that has none. It queries again only
    /// if something was inserted, so the returned list covers every subject.
    /// </summary>
    public async Task<List<Note>> GetNotesAsync()
    {

        var notes = await Note.WhereAsync(n => n.ideleve == Id);

        bool added = false;
        foreach (var mat in Tools.Matieres)
        {
            if (notes.Count(m => m.matiere == mat) <= 0)
            {
                await (new Note
                {
                    ideleve = Id,
                    matiere = mat
                }).InsertAsync();
                added = true;
            }
        }
        if (!added)
        {
            return notes;
        }

        return await Note.WhereAsync(n => n.ideleve == Id);
    }



    public Task<Classe> GetClasse()
    {
        return Classe.GetAsync(idClasse);
    }

    [JsonIgnore]
    public string NomPrenom => Nom + " " + Prenom;

    /// <summary>
    /// An empty subject returns all of the student's observations. Both paths sort newest first.
    /// </summary>
    public async Task<List<ObsNote>> getObsNotes(string matiere = "")
    {
        if (matiere == "")
        {
            return (await ObsNote.WhereAsync(o => o.idEleve == Id)).OrderByDescending(o => o.Date).ToList();
        }
        var obsnotes = await ObsNote.WhereAsync(o => o.idEleve == Id && o.matiere == matiere);
        var list_obsnotes = obsnotes.OrderByDescending(o => o.Date);

        return new List<ObsNote>(list_obsnotes);
    }



    /// <summary>
    /// Loads every ObsNote row, then filters in memory by this student and the current trimester
    /// window. Both ends of the window are inclusive.
    /// </summary>
    [JsonIgnore]
    public float TotalNotesTrim
    {
        get
        {

            var startTrim = Tools.AnneeEnCours.ActualStartTrim;
            var endTrim = Tools.AnneeEnCours.ActualEndTrim;
            return ObsNote.GetDataAsync().Result.Where(o => o.idEleve == Id && o.Date >= startTrim && o.Date <= endTrim).Sum(o => o.Note);
        }
    }

    /// <summary>
    /// Counts calendar years only: a student born 2010-12-01 gets 14 on 2024-01-15.
    /// </summary>
    [JsonIgnore]
    public int Age => DateTime.Today.Year - DateNais.Year;

    /// <summary>
    /// Inserts the student, then one blank Note per subject in Tools.Matieres, and returns the
    /// result of the student insert.
    /// </summary>
    public async Task<int> InsertAsync()
    {
        var res = await App.Database.InsertItemAsync(this);
        foreach (var mat in Tools.Matieres)
        {
            await (new Note
            {
                ideleve = Id,
                matiere = mat
            }).InsertAsync();
        }
        return res;
    }

}
