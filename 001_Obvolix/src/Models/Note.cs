/*
 * One student's marks in one subject over three trimesters, with TP, S, D and exam marks,
 * averages, observations and suggestions for each trimester. Changing an S, D or exam mark
 * recomputes that trimester's average. The SetNote helpers then refresh the trimester observation
 * from the ObservationPedago range that contains the new average. ObservationPedago maps ranges of
 * averages to observation text.
 */
using Obvolix.Services;
using SQLite;
using System.Linq.Expressions;

namespace Obvolix.Models;

public class Note : BaseModel<Note>
{

    public string matiere { get; set; } = Tools.FirstMatieres;

    public Guid ideleve { get; set; }

    /// <summary>
    /// Each mark setter recalculates only when the value actually changes, so assigning an equal
    /// value leaves MoyT as it is. TP marks also trigger the recalculation, though the formula does
    /// not use them.
    /// </summary>
    public float NoteTPT1
    {
        get => noteTPT1;
        set
        {
            if (noteTPT1 != value)
            {
                noteTPT1 = value;
                calculateMoyennes(1);
            }
        }
    }
    public float NoteST1
    {
        get => noteST1;
        set
        {
            if (noteST1 != value)
            {
                noteST1 = value;
                calculateMoyennes(1);
            }
        }
    }
    public float NoteDT1
    {
        get => noteDT1;
        set
        {
            if (noteDT1 != value)
            {
                noteDT1 = value;
                calculateMoyennes(1);
            }
        }
    }
    public float NoteExT1
    {
        get => noteExT1;
        set
        {
            if (noteExT1 != value)
            {
                noteExT1 = value;
                calculateMoyennes(1);
            }
        }
    }

    public float NoteTPT2
    {
        get => noteTPT2;
        set
        {
            if (noteTPT2 != value)
            {
                noteTPT2 = value;
                calculateMoyennes(2);
            }
        }
    }
    public float NoteST2
    {
        get => noteST2;
        set
        {
            if (noteST2 != value)
            {
                noteST2 = value;
                calculateMoyennes(2);
            }
        }
    }
    public float NoteDT2
    {
        get => noteDT2;
        set
        {
            if (noteDT2 != value)
            {
                noteDT2 = value;
                calculateMoyennes(2);
            }
        }
    }
    public float NoteExT2
    {
        get => noteExT2;
        set
        {
            if (noteExT2 != value)
            {
                noteExT2 = value;
                calculateMoyennes(2);
            }
        }
    }

    public float NoteTPT3
    {
        get => noteTPT3;
        set
        {
            if (noteTPT3 != value)
            {
                noteTPT3 = value;
                calculateMoyennes(3);
            }
        }

    }
    public float NoteST3
    {
        get => noteST3;
        set
        {
            if (noteST3 != value)
            {
                noteST3 = value;
                calculateMoyennes(3);
            }
        }
    }
    public float NoteDT3
    {
        get => noteDT3;
        set
        {
            if (noteDT3 != value)
            {
                noteDT3 = value;
                calculateMoyennes(3);
            }
        }
    }
    public float NoteExT3
    {
        get => noteExT3;
        set
        {
            if (noteExT3 != value)
            {
                noteExT3 = value;
                calculateMoyennes(3);
            }
        }
    }

    public string ObsT1 { get; set; }
    public string ObsT2 { get; set; }
    public string ObsT3 { get; set; }

    public string SuggestT1 { get; set; }
    public string SuggestT2 { get; set; }
    public string SuggestT3 { get; set; }

    private float noteTPT1;
    private float noteST1;
    private float noteDT1;
    private float noteExT1;

    private float noteTPT2;
    private float noteST2;
    private float noteDT2;
    private float noteExT2;

    private float noteTPT3;
    private float noteST3;
    private float noteDT3;
    private float noteExT3;


    /// <summary>
    /// Blocks on the student lookup on every read.
    /// </summary>
    public Eleve Eleve => Eleve.GetAsync(ideleve).Result;

    /// <summary>
    /// The exam mark counts twice against the mean of S and D: S 12, D 14 and exam 10 give (13 +
    /// 20) / 3 = 11. A trim other than 1 to 3 changes nothing.
    /// </summary>
    private void calculateMoyennes(int trim)
    {
        switch (trim)
        {
            default: break;
            case 1:
                MoyT1 = ((NoteST1 + NoteDT1) / 2 + (NoteExT1 * 2)) / 3;
                break;
            case 2:
                MoyT2 = ((NoteST2 + NoteDT2) / 2 + (NoteExT2 * 2)) / 3;
                break;
            case 3:
                MoyT3 = ((NoteST3 + NoteDT3) / 2 + (NoteExT3 * 2)) / 3;
                break;
        }
    }


    /// <summary>
    /// Stored averages written by calculateMoyennes. They can also be set directly, but the next
    /// change to a mark overwrites them.
    /// </summary>
    public float MoyT1 { get; set; }
    public float MoyT2 { get; set; }
    public float MoyT3 { get; set; }

    /// <summary>
    /// The mean of S and D only, computed on each read.
    /// </summary>
    public float MoyDT1 => (NoteST1 + NoteDT1) / 2;
    public float MoyDT2 => (NoteST2 + NoteDT2) / 2;
    public float MoyDT3 => (NoteST3 + NoteDT3) / 2;





    /// <summary>
    /// Blocks on a query by this note's student and subject.
    /// </summary>
    public List<ObsNote> ObsNotes => ObsNote.WhereAsync(o => o.idEleve == ideleve && o.matiere == matiere).Result;


    /// <summary>
    /// Sets NoteST{trim} by reflection, so the property setter runs and updates MoyT, and reads the
    /// average before and after. trim must be 1, 2 or 3 for the mark to be set; any other value
    /// skips the set and reads MoyT3. The observation refresh starts without being awaited, so ObsT
    /// may change after this method returns.
    /// </summary>
    public void SetNoteS(int trim, float note)
    {
        float old = 0;
        switch (trim)
        {
            case 2: old = MoyT2; break;
            case 1: old = MoyT1; break;
            default: old = MoyT3; break;
        }
        GetType().GetProperty($"NoteST{trim}")?.SetValue(this, note);
        
        float newMoy = 0;
        switch (trim)
        {
            case 2: newMoy = MoyT2; break;
            case 1: newMoy = MoyT1; break;
            default: newMoy = MoyT3; break;
        }
        _ = UpdateObservationForTrimAsync(trim, old, newMoy);
    }

    /// <summary>
    /// trim must be 1 to 3. Otherwise the lookup yields null, and unboxing null to float throws.
    /// </summary>
    public float GetNoteS(int trim)
    {
        return (float)GetType().GetProperty($"NoteST{trim}")?.GetValue(this);
    }


    /// <summary>
    /// Same steps as SetNoteS, applied to the D mark.
    /// </summary>
    public void SetNoteD(int trim, float note)
    {
        float old = 0;
        switch (trim)
        {
            case 2: old = MoyT2; break;
            case 1: old = MoyT1; break;
            default: old = MoyT3; break;
        }
        GetType().GetProperty($"NoteDT{trim}")?.SetValue(this, note);
        
        float newMoy = 0;
        switch (trim)
        {
            case 2: newMoy = MoyT2; break;
            case 1: newMoy = MoyT1; break;
            default: newMoy = MoyT3; break;
        }
        _ = UpdateObservationForTrimAsync(trim, old, newMoy);
    }

    public float GetNoteD(int trim)
    {
        return (float)GetType().GetProperty($"NoteDT{trim}")?.GetValue(this);
    }


    /// <summary>
    /// Same steps as SetNoteS, applied to the exam mark.
    /// </summary>
    public void SetNoteEx(int trim, float note)
    {
        float old = 0;
        switch (trim)
        {
            case 2: old = MoyT2; break;
            case 1: old = MoyT1; break;
            default: old = MoyT3; break;
        }
        GetType().GetProperty($"NoteExT{trim}")?.SetValue(this, note);
        
        float newMoy = 0;
        switch (trim)
        {
            case 2: newMoy = MoyT2; break;
            case 1: newMoy = MoyT1; break;
            default: newMoy = MoyT3; break;
        }
        _ = UpdateObservationForTrimAsync(trim, old, newMoy);
    }

    public float GetNoteEx(int trim)
    {
        return (float)GetType().GetProperty($"NoteExT{trim}")?.GetValue(this);
    }

    /// <summary>
    /// Sets ObsT{trim} directly. The value is replaced the next time a mark change refreshes that
    /// trimester.
    /// </summary>
    public void SetNoteObs(int trim, string obs)
    {
        GetType().GetProperty($"ObsT{trim}")?.SetValue(this, obs);
    }

    /// <summary>
    /// Returns an empty string when the trimester is out of range or the observation is null.
    /// </summary>
    public string GetObs(int trim)
    {
        return GetType().GetProperty($"ObsT{trim}")?.GetValue(this)?.ToString() ?? "";
    }


    /// <summary>
    /// Like GetNoteS, this throws for a trim outside 1 to 3.
    /// </summary>
    public float GetMoy(int trim)
    {
        return (float)GetType().GetProperty($"MoyT{trim}")?.GetValue(this);
    }

    /// <summary>
    /// The same in-memory trimester filter as Eleve.TotalNotesTrim, narrowed to this subject.
    /// </summary>
    public float TotalNotesTrim
    {
        get
        {
            var startTrim = Tools.AnneeEnCours.ActualStartTrim;
            var endTrim = Tools.AnneeEnCours.ActualEndTrim;
            return ObsNote.GetDataAsync().Result.Where(o => o.idEleve == ideleve && o.matiere == matiere && o.Date >= startTrim && o.Date <= endTrim).Sum(o => o.Note);
        }
    }

    /// <summary>
    /// Looks up the range that contains the trimester's current MoyT. If no range matches, the
    /// observation is set to empty; if any exception occurs, it stays as it was. Trim values other
    /// than 1 or 2 update trimester 3.
    /// </summary>
    public async Task UpdateObservationForTrimAsync(int trim, float oldMoy, float newMoy)
    {
        try
        {
            ObservationPedago pedago = await ObservationPedago.GetByNoteAsync(trim == 1 ? MoyT1 : trim == 2 ? MoyT2 : MoyT3);
            string observation = pedago?.observation ?? string.Empty;

            if (trim == 1) ObsT1 = observation;
            else if (trim == 2) ObsT2 = observation;
            else ObsT3 = observation;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// A note without a subject is not inserted, and the method returns 0. Otherwise it marks the
    /// Note table as updated and starts a Note sync without awaiting it.
    /// </summary>
    public async Task<int> InsertAsync()
    {
        if (string.IsNullOrEmpty(matiere))
        {
            return 0;
        }
        int res = await App.Database.InsertItemAsync(this);
        BaseModel<Note>.LastUpdate = DateTime.Now;
        _ = SyncService.Instance.SyncTableAsync<Note>();
        return res;
    }

}

/// <summary>
/// Maps an inclusive range of averages, from..to, to an observation text.
/// </summary>
public class ObservationPedago : BaseModel<ObservationPedago>
{
    public float from { get; set; }
    public float to { get; set; }
    public string observation { get; set; }

    /// <summary>
    /// Both bounds are inclusive, so a note on a shared boundary matches two ranges and the first
    /// one returned wins. Returns null when no range contains the note.
    /// </summary>
    public static async Task<ObservationPedago> GetByNoteAsync(float note)
    {
        var obs = await WhereAsync(o => o.from <= note && o.to >= note);
        return obs.FirstOrDefault();
    }
}
