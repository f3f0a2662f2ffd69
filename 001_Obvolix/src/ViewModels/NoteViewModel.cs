/*
 * Shows one student's record, observation notes and grades, with commands to save, delete, add
 * notes or go to the student's edit page. The student id arrives as a Shell query value through
 * idEleveStr. A valid Guid is stored and triggers RefreshCommand, which fetches Eleve, refills
 * ObsNotes and Notes, and recomputes TotalNote and MoyA. Other commands reuse ideleve in
 * navigation queries or go back with "..".
 */
using System.Collections.ObjectModel;
using Obvolix.Models;
using Obvolix.Views;

namespace Obvolix.ViewModels;

/// <summary>
/// Binds the query parameter named idEleveStr to the property of the same name, so any navigation
/// to this page must pass that exact key.
/// </summary>
[QueryProperty(nameof(idEleveStr), nameof(idEleveStr))]
public class NoteViewModel : BaseViewModel
{
    public string idEleveStr
    {
        get { return ideleve.ToString(); }
        set
        {
            // A value that fails to parse is ignored, so the previous id and loaded data stay in
            // place.
            if (Guid.TryParse(value, out Guid id))
            {
                ideleve = id;
				RefreshCommand.Execute(null);
			}
               
        }
    }

    public ObservableCollection<ObsNote> ObsNotes { get; set; }


    public Guid ideleve { get; set; }

    public Eleve Eleve { get; private set; }

    public float TotalNote { get; private set; }

    public float MoyA { get; private set; }

    public ObservableCollection<Note> Notes { get; set; }

    public Command SaveCommand { get; }
    public Command CancelCommand { get; }
    public Command RefreshCommand { get; }

    public Command AddObsNoteCommand { get; }

    public Command<ObsNote> DeleteObsNoteCommand { get; }

    public Command<ObsNote> EditObsNoteCommand { get; }

    public Command DeleteEleveCommand { get; }

    public Command UpdateEleveCommand { get; }

    public NoteViewModel()
    {
        SaveCommand = new Command(save);
        CancelCommand = new Command(cancel);
        RefreshCommand = new Command(async () => await refresh());
        AddObsNoteCommand = new Command(addNote);
        DeleteEleveCommand = new Command(deleteEleve);
       
        ObsNotes = new ObservableCollection<ObsNote>();
        Notes = new ObservableCollection<Note>();

        DeleteObsNoteCommand = new Command<ObsNote>(async (n) => await deleteObsNote(n));

        UpdateEleveCommand = new Command(updateEleve);


    }

    private async void updateEleve()
    {
		await Shell.Current.GoToAsync($"{nameof(NewElevePage)}?{nameof(NewEleveViewModel.idEleveStr)}={ideleve}");

	}

    /// <summary>
    /// After the user confirms, the note is deleted and the whole view is reloaded so that
    /// TotalNote no longer counts it.
    /// </summary>
    async Task deleteObsNote(ObsNote obsNote)
    {
        var delete = await Application.Current.MainPage.DisplayAlert("حذف ملاحظة", "هل تؤكدون حذف الملاحظة؟", "حذف", "إلغاء", FlowDirection.RightToLeft);

        if (delete)
        {
            await obsNote.DeleteItemAsync();
            await refresh();
        }
	
	}

    /// <summary>
    /// Uses the Eleve loaded by refresh, so it needs a completed refresh first. After deleting, it
    /// leaves the page.
    /// </summary>
    async void deleteEleve()
    {
        var delete = await Application.Current.MainPage.DisplayAlert("حذف تلميذ", "هل تؤكدون حذف التلميذ؟", "حذف", "إلغاء", FlowDirection.RightToLeft);

        if (delete)
        {
            await Eleve.DeleteItemAsync();
            await Shell.Current.GoToAsync("..");
        }
        
    }

    async void addNote()
    {
        await Shell.Current.GoToAsync($"{nameof(NewObsNotePage)}?{nameof(NewObsNoteViewModel.idEleveStr)}={ideleve}");
    }

    /// <summary>
    /// Static, so one command is shared by every instance. It saves the given Note, then raises
    /// PropertyChanged with an empty name, which signals bindings that all of that note's
    /// properties changed.
    /// </summary>
    public static Command<Note> UpdateNoteCommand { get; } = new Command<Note>(updateNote);

    static async void updateNote(Note note)
    {
        await note.UpdateItemAsync();
        note.OnPropertyChanged(string.Empty);
    }

    async void save()
    {
        await Eleve.UpdateItemAsync();

        await Shell.Current.GoToAsync("..");
    }

    async void cancel()
    {
        await Shell.Current.GoToAsync("..");
    }

    async Task refresh()
    {
        // Skips overlapping refreshes, for example one started by the query setter while another
        // is still running.
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        // An empty Guid means no student id has been received yet. Loading is skipped, but IsBusy
        // is still cleared below.
        if (ideleve != Guid.Empty)
        {
            Eleve = await BaseModel<Eleve>.GetAsync(ideleve);


            OnPropertyChanged(nameof(Eleve));
            Title = "نقاط التلميذ : " + Eleve.NomPrenom;
            OnPropertyChanged(nameof(Title));

            var observations = await Eleve.getObsNotes("");

            ObsNotes.Clear();

            foreach (var observation in observations)
            {
                ObsNotes.Add(observation);
            }

            // Plain sum of the note values; for example, notes of 2 and 1.5 give a TotalNote of
            // 3.5.
            TotalNote = ObsNotes.Sum(o => o.Note);

            OnPropertyChanged(nameof(TotalNote));

            var notes = await Eleve.GetNotesAsync();

            Notes.Clear();

            foreach (var note in notes)
            {
                Notes.Add(note);
            }

            // Each grade row is averaged over its three terms, then the rows are averaged
            // together. Rows (12,14,16) and (10,10,10) give 14 and 10, so MoyA is 12. An empty
            // list yields 0 because Average throws on an empty sequence.
            MoyA = Notes.Count > 0 ? Notes.Average(n => (n.MoyT1 + n.MoyT2 + n.MoyT3) / 3) : 0;

            OnPropertyChanged(nameof(MoyA));
        }

        IsBusy = false;
    }


}
