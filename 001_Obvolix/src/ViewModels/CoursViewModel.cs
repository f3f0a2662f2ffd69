/*
 * Lists the lessons of the current school year for one level, one subject and, in the secondary
 * cycle, one stream, along with the percentage of finished lessons. Changing the level, subject or
 * stream only sets IsBusy; refresh is the method that queries Cours, updates the list and
 * percentage, and clears IsBusy. The remaining commands navigate with the current filters as query
 * parameters to add, import, view or download lessons.
 */
using CommunityToolkit.Maui.Alerts;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace Obvolix.ViewModels;

public class CoursViewModel : BaseViewModel
{
    private int niveau = 1;

    public bool IsCoursesEmpty
    {
        // Evaluates to false while CoursList is still null, so the empty state appears only after
        // a load.
        get { return CoursList?.Count == 0; }
    }

    public int ProgressPercentage { get; set; }
    public List<Cours> CoursList { get; set; }

    /// <summary>
    /// Maps the 0-based picker index to the 1-based niveau, so index 2 selects level 3. Setting it
    /// also rebuilds the stream list for the new level.
    /// </summary>
    public int NiveauIndex
    {
        get
        {
            return niveau - 1;
        }
        set
        {
            niveau = value + 1;
            OnPropertyChanged(nameof(NiveauIndex));
            UpdateFilieres();
            IsBusy = true;
        }
    }

    private string _matiere = Tools.FirstMatieres;
    public string matiere
    {
        get => _matiere;
        set
        {
            _matiere = value;
            IsBusy = true;
        }
    }

    public bool IsFiliereVisible => Tools.IsSecondaryCycle;

    public ObservableCollection<string> FilieresList { get; } = new();

    private string _selectedFiliere = "";
    public string SelectedFiliere
    {
        get => _selectedFiliere;
        set
        {
            _selectedFiliere = value;
            OnPropertyChanged(nameof(SelectedFiliere));
            IsBusy = true;
        }
    }

    /// <summary>
    /// Keeps the current stream if the new level still offers it, otherwise picks the first one or
    /// an empty string; outside the secondary cycle the stream is cleared. The backing field is
    /// written directly, so unlike the SelectedFiliere setter this does not set IsBusy.
    /// </summary>
    public void UpdateFilieres()
    {
        FilieresList.Clear();
        if (IsFiliereVisible)
        {
            var fils = Tools.GetFilieresForNiveau(niveau);
            foreach (var f in fils) FilieresList.Add(f);

            if (!FilieresList.Contains(SelectedFiliere))
            {
                _selectedFiliere = FilieresList.FirstOrDefault() ?? "";
                OnPropertyChanged(nameof(SelectedFiliere));
            }
        }
        else
        {
            _selectedFiliere = "";
            OnPropertyChanged(nameof(SelectedFiliere));
        }
    }

    /// <summary>
    /// Static and shared by every instance, since detail uses no instance state.
    /// </summary>
    public static Command<Guid> DetailCommand { get; } = new Command<Guid>(detail);
    public Command RefreshCommand { get; }
    public Command AddCoursCommand { get; }
    public Command ImportCoursCommand { get; }
    public Command DownloadCoursesCommand { get; }

    public CoursViewModel()
    {
        Title = "الدروس";
        UpdateFilieres();
        RefreshCommand = new Command(async () => await refresh());
        AddCoursCommand = new Command(async () => await addCours());
        ImportCoursCommand = new Command(importCours);
        DownloadCoursesCommand = new Command(async () => await download());
    }

    private async void importCours()
    {
        // Passes the 1-based niveau, whereas addCours passes the 0-based NiveauIndex.
        await Shell.Current.GoToAsync($"{nameof(ImportCoursPage)}?{nameof(ImportCoursViewModel.Niveau)}={niveau}");
    }

    private async Task addCours()
    {
        string filToSend = IsFiliereVisible ? (SelectedFiliere ?? "") : "";
        await Shell.Current.GoToAsync($"{nameof(EditCoursPage)}?{nameof(EditCoursPage.NiveauIndex)}={NiveauIndex}&filiere={Uri.EscapeDataString(filToSend)}");
    }

    private async Task refresh()
    {
        // With no current year there is nothing to query, so only the busy state is cleared.
        if (Tools.AnneeEnCours == null) { IsBusy = false; return; }
        // The stream condition is skipped outside the secondary cycle or when no stream is
        // selected.
        CoursList = await Cours.WhereAsync(c =>
            c.idannee == Tools.AnneeEnCours.Id &&
            c.niveau == niveau &&
            c.matiere == matiere &&
            (!IsFiliereVisible || string.IsNullOrEmpty(SelectedFiliere) || c.filiere == SelectedFiliere));

        // The finished share is truncated to a whole percent: 7 finished out of 9 gives 77. An
        // empty list gives 0 instead of dividing by zero.
        ProgressPercentage = CoursList.Count > 0 ? (int)(CoursList.Count(c => c.isFinished) * 100d / CoursList.Count) : 0;
        OnPropertyChanged(nameof(CoursList));
        OnPropertyChanged(nameof(ProgressPercentage));
        OnPropertyChanged(nameof(IsCoursesEmpty));
        LastLoad = DateTime.Now;
        IsBusy = false;
    }

    private static async void detail(Guid idcours)
    {
        await Shell.Current.GoToAsync($"{nameof(CoursViewPage)}?idCoursStr={idcours}");
    }

    private async Task download()
    {
        bool loggedIn = await Tools.EnsureUserLoggedInAsync();
        if (!loggedIn) return;

        string filToSend = IsFiliereVisible ? (SelectedFiliere ?? "") : "";
        await Shell.Current.GoToAsync($"{nameof(DownloadCoursPreviewPage)}?matiere={matiere}&niveau={niveau}&filiere={Uri.EscapeDataString(filToSend)}");
    }

    public override async Task OnAppearing()
    {
        UpdateFilieres();
        // Marks the view busy when Cours changed at or after the last load; the query itself runs
        // in refresh.
        if (LastLoad <= Cours.LastUpdate)
        {
            IsBusy = true;
        }
    }
}
