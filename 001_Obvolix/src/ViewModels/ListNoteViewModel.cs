/*
 * Lists one class's grade rows for the chosen subject and term and lets the user edit them.
 * Navigation supplies the class id and group. OnAppearing loads the class list and decides whether
 * to reload. Changing class, subject or term goes through LoadData to refresh, which queries the
 * database, ranks rows by term average, applies the search text, sorts by name and fills Notes.
 * The static Note.Trimestre is shared by every row and tells each row's per-term properties which
 * term to read, so it must be updated before rows are reloaded. The set commands prompt for a
 * value, write it by property name and save the row.
 */
namespace Obvolix.ViewModels;

using Obvolix.Models;
using Obvolix.Services;
using SQLite;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using UraniumUI.Material.Controls;
using CommunityToolkit.Maui.Alerts;

[QueryProperty(nameof(idClasseStr), nameof(idClasseStr))]
[QueryProperty(nameof(groupe), nameof(groupe))]
public class ListNoteViewModel : BaseViewModel
{

    private string _searchText;
    private Guid? _pendingIdClasse;
    public int groupe { get; set; }
    public bool IsSecondaryCycle => Tools.IsSecondaryCycle;
    public bool IsNotSecondaryCycle => !IsSecondaryCycle;

    public float GreatestMoy
    {
        get
        {
            // Highest current-term average among the loaded rows, or 0 when there are none; a
            // Trimestre outside 1 to 3 reads each row as 0.
            return Notes != null && Notes.Count > 0 ? Notes?.Max(n => Trimestre == 1 ? n.MoyT1 : Trimestre == 2 ? n.MoyT2 : Trimestre == 3 ? n.MoyT3 : 0) ?? 0 : 0;
        }
    }
    public float MoyenneClasse
    {
        get
        {
            // Mean of the current term's averages over all loaded rows, e.g. 10, 12 and 17 give
            // 13; 0 when the list is empty.
            return Notes != null && Notes.Count > 0 ? Notes?.Average(n => Trimestre == 1 ? n.MoyT1 : Trimestre == 2 ? n.MoyT2 : Trimestre == 3 ? n.MoyT3 : 0) ?? 0 : 0;
        }
    }
    public int SelectedIndexClasse
    {
        get
        {
            if (Classes == null || Classes.Count == 0 || Classe == null)
                return -1;

            // Matches by Id rather than by reference, so a Classe from a reloaded list still finds
            // its position; -1 when it is absent.
            for (int i = 0; i < Classes.Count; i++)
            {
                if (Classes[i].Id == Classe.Id)
                    return i;
            }
            return -1;
        }
        set
        {
            // Setting the current index is ignored, and out-of-range values change nothing; the
            // setter raises no change notification itself, so callers raise it.
            if (value == SelectedIndexClasse) return;
            if (Classes != null && value >= 0 && value < Classes.Count)
            {
                Classe = Classes[value];
                LoadData();
            }
        }
    }

    public List<Classe> Classes { get; private set; }
    public string idClasseStr
    {
        get => Classe?.Id.ToString() ?? Guid.Empty.ToString();
        set
        {
            // Text that is not a Guid is ignored and leaves the current class as it was.
            if (Guid.TryParse(value, out Guid Id))
            {
                // Before the class list is loaded, the id is kept for OnAppearing to apply.
                if (Classes == null)
                {
                    _pendingIdClasse = Id;
                    return;
                }
                // An id not in the list leaves Classe null, which makes LoadData fall back to the
                // first class.
                Classe = Classes?.FirstOrDefault(c => c.Id == Id);
                OnPropertyChanged(nameof(Classe));
                OnPropertyChanged(nameof(SelectedIndexClasse));
                LoadData();
            }
        }
    }
    public Classe? Classe { get; private set; }
    public ObservableCollection<Note> Notes { get; private set; }
    public string SearchText
    {
        get => _searchText;
        // Changing the text does not reload; it is applied at the next refresh, such as the one
        // FilterCommand runs.
        set
        {
            if (_searchText == value) return;
            _searchText = value;
        }
    }

    private string _matiere = Tools.FirstMatieres;
    public string Matiere
    {
        get => _matiere;
        set
        {
            // Each real change of subject reloads the rows for the new subject.
            if (_matiere == value) return;
            _matiere = value;

            LoadData();
        }
    }
    /// <summary>
    /// Zero-based index of the term picker; Trimestre adds one, so a current term of 2 gives index
    /// 1.
    /// </summary>
    private int selectedIndexTrim = Tools.AnneeEnCours.ActualTrim - 1;
    public int SelectedIndexTrim
    {
        get => selectedIndexTrim;
        set
        {
            if (selectedIndexTrim == value) return;
            selectedIndexTrim = value;
            // The shared Note.Trimestre is updated before LoadData so the reloaded rows expose the
            // new term's grades.
            OnPropertyChanged(nameof(Trimestre));
            Note.Trimestre = Trimestre;
            LoadData();
        }
    }
    public int Trimestre => selectedIndexTrim + 1;

    public Command RefreshCommand { get; }
    public Command AddEleveCommand { get; }
    public Command FilterCommand { get; }
    public Command StatsCommand { get; }
    public Command ExportNoteNumCommand { get; }
    public Command ObsAllCommand { get; }
    public Command<object> DetailEleveCommand { get; }
    public Command<Note> SetNoteSCommand { get; }
    public Command<Note> SetNoteDCommand { get; }
    public Command<Note> SetNoteExCommand { get; }
    public Command<Note> SetNoteObsCommand { get; }
    public Command<Note> SetNoteTPCommand { get; }
    public Command<Note> SetNoteSuggestCommand { get; }

    public ListNoteViewModel()
    {
        Notes = [];
        RefreshCommand = new Command(async () => await refresh());
        AddEleveCommand = new Command(addEleve);
        FilterCommand = new Command(async () => await filter());
        DetailEleveCommand = new Command<object>(detailEleve);
        StatsCommand = new Command(showStats);
        ObsAllCommand = new Command(obsAll);
        ExportNoteNumCommand = new Command(async () => await exportNoteNum());
        // Each property name is built when the command runs, so it follows the current term: term
        // 2 gives NoteST2.
        SetNoteSCommand = new Command<Note>(async (orderedNote) => await setNote(orderedNote, $"NoteST{Trimestre}"));
        SetNoteDCommand = new Command<Note>(async (orderedNote) => await setNote(orderedNote, $"NoteDT{Trimestre}"));
        SetNoteExCommand = new Command<Note>(async (orderedNote) => await setNote(orderedNote, $"NoteExT{Trimestre}"));
        SetNoteObsCommand = new Command<Note>(async (orderedNote) => await setObs(orderedNote, $"ObsT{Trimestre}"));
        SetNoteTPCommand = new Command<Note>(async (orderedNote) => await setNote(orderedNote, $"NoteTPT{Trimestre}"));
        SetNoteSuggestCommand = new Command<Note>(async (orderedNote) => await setSuggest(orderedNote, $"SuggestT{Trimestre}"));
        // Aligns the shared row term with this view model's starting term.
        Note.Trimestre = Trimestre;
    }



    public override async Task OnAppearing()
    {
        // The class list is fetched again only when class data changed at or after this view
        // model's last completed load.
        if (Classe.LastUpdate >= LastLoad)
        {
            Classes = await Tools.AnneeEnCours.getClasses();
            OnPropertyChanged(nameof(Classes));
        }
        bool classeRequested = false;
        // An id that arrived before the class list existed is applied now and forces a load even
        // if no grades changed.
        if (_pendingIdClasse != null && Classes != null)
        {
            Classe = Classes.FirstOrDefault(c => c.Id == _pendingIdClasse.Value);
            _pendingIdClasse = null;
            classeRequested = true;
            OnPropertyChanged(nameof(Classe));
            OnPropertyChanged(nameof(SelectedIndexClasse));
        }
        // Without a new class request, rows are reloaded only when grade data changed at or after
        // the last completed load.
        if (classeRequested || LastLoad <= Note.LastUpdate)
        {
            LoadData();
        }
    }
    private async Task setNote(Note note, string propName)
    {
        string txt = "";
        float val = (float)Tools.GetProperty(note, propName);
        // A stored 0 is shown as an empty box rather than as 0.
        if (val > 0)
            txt = val.ToString();
        var result = await Shell.Current.DisplayPromptAsync("صب النقاط", "يرجى إدخال النقطة", "OK", "Cancel", null, 10, Keyboard.Numeric, txt);
        // Cancel returns null, and text that does not parse under the current culture fails
        // TryParse, so both leave the grade untouched.
        if (float.TryParse(result, out var n))
        {
            Tools.SetProperty(note, propName, n);
            // The old and new values are passed so the observation for this term can be updated
            // before the row is saved.
            await note.UpdateObservationForTrimAsync(Trimestre, val, n);
            await note.UpdateItemAsync();
            // An empty property name tells bindings that every property of the row changed, so its
            // per-term values are read again.
            note.OnPropertyChanged(string.Empty);
            // The class maximum and mean are re-raised because the edited grade can change both.
            OnPropertyChanged(nameof(GreatestMoy));
            OnPropertyChanged(nameof(MoyenneClasse));
        }
    }
    private async Task setObs(Note note, string propName)
    {
        string txt = "";
        var obj = (Tools.GetProperty(note, propName));

        txt = (obj != null ? obj.ToString() : null) ?? "";
        var result = await Shell.Current.DisplayPromptAsync("صب النقاط", "يرجى إدخال الملاحظة", "OK", "Cancel", null, 10, Keyboard.Text, txt);
        // Only Cancel, which returns null, skips the save; an empty entry is stored, and Obs then
        // reads as empty.
        if (result != null)
        {
            Tools.SetProperty(note, propName, result);
            await note.UpdateItemAsync();
            note.OnPropertyChanged(string.Empty);
        }
    }
    private async Task setSuggest(Note note, string propName)
    {
        string txt = "";
        var obj = Tools.GetProperty(note, propName);

        txt = (obj != null ? obj.ToString() : null) ?? "";
        // Same flow as setObs, but with its own title and a 100-character limit for the advice
        // text instead of 10.
        var result = await Shell.Current.DisplayPromptAsync("النصائح والإرشادات", "يرجى إدخال التوجيه أو النصيحة", "OK", "Cancel", null, 100, Keyboard.Text, txt);
        if (result != null)
        {
            Tools.SetProperty(note, propName, result);
            await note.UpdateItemAsync();
            note.OnPropertyChanged(string.Empty);
        }
    }
    private async void detailEleve(object elv)
    {
        // Any argument other than an Eleve or a Guid navigates with the empty Guid.
        Guid eleveId = Guid.Empty;
        // Handle case where the ListView provides an Eleve object instead of Guid
        if (elv is Eleve eleve)
        {
            eleveId = eleve.Id;
        }
        else if (elv is Guid sel)
        {
            eleveId = sel;
        }

        await Shell.Current.GoToAsync($"{nameof(NotePage)}?{nameof(NoteViewModel.idEleveStr)}={eleveId}");
    }
    private async void showStats()
    {
        // With no class chosen, the id part of the query is empty.
        await Shell.Current.GoToAsync($"{nameof(StatsPage)}?{nameof(StatsViewModel.idClaceStr)}={Classe?.Id}");
    }
    private async void obsAll()
    {
        await Shell.Current.GoToAsync($"{nameof(NewObsNotePage)}?{nameof(NewObsNoteViewModel.idClaceStr)}={Classe?.Id}");
    }
    private async Task exportNoteNum()
    {
        CommandHelper.OpenExportNoteCommand.Execute(null);
    }
    private async void addEleve()
    {
        string URLEleve = $"{nameof(NewElevePage)}?{nameof(NewEleveViewModel.idClaceStr)}={Classe.Id.ToString()}";
        // The group is forwarded only when this list is limited to one group, so the next page
        // receives it.
        if (groupe > 0)
        {
            URLEleve += $"&{nameof(groupe)}={groupe}";
        }
        await Shell.Current.GoToAsync(URLEleve);
    }
    private async void LoadData()
    {
        // With no class but a loaded list, choosing index 0 sets Classe and calls LoadData again,
        // which then refreshes; the return avoids a second refresh.
        if (Classe == null && Classes.Count > 0)
        {
            SelectedIndexClasse = 0;
            OnPropertyChanged(nameof(SelectedIndexClasse));   // refresh picker
            return;
        }
        // No query runs without a class, a subject and a term.
        if (Classe == null || Classe?.Id == Guid.Empty || Matiere == string.Empty || Trimestre <= 0)
        {
            return;
        }
        await refresh();
    }
    /// <summary>
    /// Ranks rows by current term average, 1 for the highest; OrderByDescending is stable, so ties
    /// keep list order, e.g. averages 15, 12, 15 get ranks 1, 3, 2. Each row then announces its new
    /// Order.
    /// </summary>
    private async Task reorder()
    {
        var noteOrderMap = Notes
            .OrderByDescending(n => (Trimestre == 1 ? n.MoyT1 : Trimestre == 2 ? n.MoyT2 : n.MoyT3))
            .Select((n, index) => new { note = n, order = index + 1 })
            .ToDictionary(x => x.note.Id, x => x.order);
        foreach (var note in Notes)
        {
            note.Order = noteOrderMap[note.Id];
            note.OnPropertyChanged(nameof(note.Order));
        }
    }
    private int loads;
    private async Task refresh()
    {
        // A later load supersedes this one (OnAppearing may run twice on opening): it stops adding rows.
        var load = ++loads;
        if (Classe == null || Classe?.Id == Guid.Empty || Matiere == string.Empty || Trimestre <= 0)
        {
            IsBusy = false;
            return;
        }
        // Rows are cleared before the query, so the list is empty while it runs.
        Notes.Clear();
        // The subject is a query parameter while the class id and group are written into the text;
        // with groupe 0 the test reads 0=0 and every student of the class matches, while groupe 2
        // keeps only students of group 2.
        string sql = $"select * from {nameof(Note)} where {nameof(Note.matiere)}=? and {nameof(Note.ideleve)} in " +
                    $"(select {nameof(Eleve.Id)} from {nameof(Eleve)} where {nameof(Eleve.idClasse)}='{Classe.Id}' and ({groupe}=0 or {nameof(Eleve.Groupe)}={groupe}))";
        var data = await App.Database._database.QueryAsync<Note>(sql, Matiere);
        // Ranks are computed over every row of the class or group before the search filter, so a
        // filtered list still shows class-wide ranks.
        var noteOrderMap = data
            .OrderByDescending(n => (Trimestre == 1 ? n.MoyT1 : Trimestre == 2 ? n.MoyT2 : n.MoyT3))
            .Select((n, index) => new { note = n, order = index + 1 })
            .ToDictionary(x => x.note.Id, x => x.order);

        // Select is lazy: Order is assigned as the rows are enumerated in the loop below.
        var result = data.Select(n =>
        {
            n.Order = noteOrderMap[n.Id];
            return n;
        });
        Title = "تلاميذ";
        if (!string.IsNullOrEmpty(SearchText))
        {
            // String.Contains is ordinal and case-sensitive here.
            result = result.Where(n => n.Eleve.NomPrenom.Contains(SearchText));
        }
        // Display order is by surname, then first name, independent of rank.
        result = result.OrderBy(n => n.Eleve.Nom).ThenBy(n => n.Eleve.Prenom);

        Title += " القسم : " + Classe?.ToString();
        if (groupe > 0)
            Title += " ف" + groupe.ToString();
        foreach (var note in result)
        {
            if (load != loads) return;
            Notes.Add(note);
            // Yielding after each row lets the list draw progressively and lets a newer refresh
            // bump loads and stop this loop.
            await Task.Delay(1);
        }
        // Reached only by a load that was not superseded, so LastLoad marks a completed load.
        OnPropertyChanged(nameof(Notes));
        OnPropertyChanged(nameof(Classe));
        OnPropertyChanged(nameof(GreatestMoy));
        OnPropertyChanged(nameof(MoyenneClasse));
        LastLoad = DateTime.Now;
        IsBusy = false;
    }
    private async Task filter()
    {
        await refresh();
    }


    /// <summary>
    /// Row type for this list: it adds a display rank and exposes the current term's grades, chosen
    /// by the shared static Trimestre and read by reflection from properties named like NoteST1; a
    /// missing or non-float property reads as 0, and missing text reads as empty.
    /// </summary>
    public class Note : Models.Note
    {
        /// <summary>
        /// Ignored by SQLite and JSON, so the rank is never stored or serialized.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int Order { get; set; }

        public float NoteS
        {
            get
            {
                object value = GetType().GetProperty($"NoteST{Trimestre}")?.GetValue(this);
                return value is float ? (float)value : 0;
            }
        }
        public float NoteD
        {
            get
            {
                object value = GetType().GetProperty($"NoteDT{Trimestre}")?.GetValue(this);
                return value is float ? (float)value : 0;
            }
        }
        public float NoteEx
        {
            get
            {
                object value = GetType().GetProperty($"NoteExT{Trimestre}")?.GetValue(this);
                return value is float ? (float)value : 0;
            }
        }
        public float NoteTP
        {
            get
            {
                object value = GetType().GetProperty($"NoteTPT{Trimestre}")?.GetValue(this);
                return value is float ? (float)value : 0;
            }
        }
        public float Moy
        {
            get
            {
                object value = GetType().GetProperty($"MoyT{Trimestre}")?.GetValue(this);
                return value is float ? (float)value : 0;
            }
        }
        public string Obs
        {
            get => GetType().GetProperty($"ObsT{Trimestre}")?.GetValue(this) as string ?? string.Empty;
        }
        public string Suggest
        {
            get => GetType().GetProperty($"SuggestT{Trimestre}")?.GetValue(this) as string ?? string.Empty;
        }
        /// <summary>
        /// Static, so one term value is shared by every row instance and every view model that uses
        /// this class.
        /// </summary>
        public static int Trimestre { get; set; } = 1;
    }
}
