/*
 * Builds the class list screen. Each class becomes a ClassesItem with student counts by sex and by
 * group, and the screen totals are summed from these rows. GetDataAsync does the loading and is
 * called by RefreshCommand, and by OnAppearing when Classe or Eleve changed since LastLoad. With a
 * non-blank SearchText, only classes holding a student whose name matches are kept, and their
 * counts are recomputed from the matching students. Navigation and per-class actions are handed to
 * CommandHelper and Shell.
 */
using CommunityToolkit.Maui.Views;
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using UraniumUI.Dialogs;

namespace Obvolix.ViewModels
{
    public class ClassesViewModel : BaseViewModel
    {
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Summed over the rows shown, so while a search is active they count matching students
        /// only, not whole classes. These setters are private and raise no notification, so
        /// GetDataAsync raises the change events itself.
        /// </summary>
        public int TotalStudents { get; private set; }
        public int TotalStudentsM { get; private set; }
        public int TotalStudentsF { get; private set; }

        public Command RefreshCommand { get; }
        public Command AddClasseCommand { get; }
        public Command ImportElevesCommand { get; }
        /// <summary>
        /// Expression-bodied, so each read returns whatever instance CommandHelper holds at that
        /// moment; these four commands keep no state here.
        /// </summary>
        public Command OpenClasseCommand => CommandHelper.OpenClasseActionsCommand;
        /// <summary>
        /// Built in the initializer; it forwards the bound parameter to CommandHelper.updateClasse
        /// as an untyped object.
        /// </summary>
        public Command EditClasseCommand { get; } = new Command<object>(async c => await CommandHelper.updateClasse(c));
        public Command OpenStudentsCommand => CommandHelper.OpenClasseCommand;
        public Command OpenGroup1Command => CommandHelper.OpenClasseGroup1Command;
        public Command OpenGroup2Command => CommandHelper.OpenClasseGroup2Command;

        /// <summary>
        /// Guards GetDataAsync against overlapping runs. A call made while a load is in progress
        /// returns at once and is not queued.
        /// </summary>
        private bool _isLoading = false;

        public string SearchText { get; set; } = string.Empty;
        public ObservableCollection<ClassesItem> Classes { get; set; } = new();

        public ClassesViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            Title = "الأقسام";

            RefreshCommand = new Command(async () => await GetDataAsync());
            AddClasseCommand = new Command(async () => await AddClasseAsync());
            ImportElevesCommand = new Command(async () => await ImportElevesAsync());
        }

        public override async Task OnAppearing()
        {
            // Reloads when either model changed at or after the last successful load. LastLoad is
            // set only once a load succeeds, so a failed load is retried the next time the page
            // appears.
            if (Classe.LastUpdate >= LastLoad || Eleve.LastUpdate >= LastLoad)
            {
                await GetDataAsync();
            }
        }

        private async Task ImportElevesAsync()
        {
            int result = await CommandHelper.ImportElevesAsync();
            // A result of zero or below shows the nothing-loaded alert instead of a count.
            if (result > 0)
                await Shell.Current.DisplayAlert("تحميل التلاميذ", $"تم تحميل {result} تلميذ", "موافق", FlowDirection.RightToLeft);
            else
                await Shell.Current.DisplayAlert("تحميل التلاميذ", "لم بتم تحميل أي تلميذ","موافق", FlowDirection.RightToLeft);
        }

        private async Task AddClasseAsync()
        { 
            await Shell.Current.GoToAsync(nameof(Views.NewClassePage));
        }

        private async Task GetDataAsync()
        {
            if (_isLoading)
                return;

            _isLoading = true;
            IsBusy = true;

            try
            {
                // Fetching and counting run on a thread-pool thread, and only the row list and the
                // three totals come back to the caller.
                var (resultItems, sTotal, sTotalM, sTotalF) = await Task.Run(async () =>
                {
                    var classes = await Tools.AnneeEnCours.getClasses();

                    var resultItems = new List<ClassesItem>(classes.Count);
                    int sTotal = 0;
                    int sTotalM = 0;
                    int sTotalF = 0;

                    // Read property inside Task.Run once
                    bool hasSearch = !string.IsNullOrWhiteSpace(SearchText);

                    foreach (var c in classes)
                    {
                        if (hasSearch)
                        {
                            // Students are fetched only when searching; without a search, the
                            // counts stored on each Classe are used.
                            var eleves = await c.GetElevesAsync();
                            var eleves2 = eleves.Where(e => !string.IsNullOrEmpty(e.NomPrenom) && e.NomPrenom.Contains(SearchText, StringComparison.OrdinalIgnoreCase)).ToList();
                            // Classes with no matching student are left out of the list entirely.
                            if (eleves2.Count != 0)
                            {
                                int m = 0, f = 0;
                                int g1 = 0, g1m = 0, g1f = 0;
                                int g2 = 0, g2m = 0, g2f = 0;

                                foreach (var e in eleves2)
                                {
                                    // Any Sexe other than Male counts as female. A student whose
                                    // Groupe is neither 1 nor 2 counts toward m or f but toward no
                                    // group. Example: matches of two males in group 1 and one
                                    // female with Groupe 0 give NBEleves 3, M 2, F 1, G1 2, G1M 2,
                                    // G2 0.
                                    bool isMeleCondition = e.Sexe == Sexe.Male;
                                    if (isMeleCondition) m++; else f++;

                                    if (e.Groupe == 1)
                                    {
                                        g1++;
                                        if (isMeleCondition) g1m++; else g1f++;
                                    }
                                    else if (e.Groupe == 2)
                                    {
                                        g2++;
                                        if (isMeleCondition) g2m++; else g2f++;
                                    }
                                }

                                var item = new ClassesItem
                                {
                                    Classe = c,
                                    NBEleves = eleves2.Count,
                                    NBElevesM = m,
                                    NBElevesF = f,
                                    NBElevesG1 = g1, NBElevesG1M = g1m, NBElevesG1F = g1f,
                                    NBElevesG2 = g2, NBElevesG2M = g2m, NBElevesG2F = g2f
                                };
                                resultItems.Add(item);
                                sTotal += item.NBEleves;
                                sTotalM += item.NBElevesM;
                                sTotalF += item.NBElevesF;

                            }

                        }else
                        {
                            // With no search, every class is listed with a copy of its stored
                            // counts.
                            var item = new ClassesItem(c);
                            resultItems.Add(item);
                            sTotal += c.NBEleves;
                            sTotalM += c.NBElevesM;
                            sTotalF += c.NBElevesF;
                        }
                    }
                    return (resultItems, sTotal, sTotalM, sTotalF);
                });

                // Final UI update on main thread
                Classes.Clear();
                // Classes is cleared and refilled item by item rather than replaced, so the bound
                // ObservableCollection instance stays the same.
                foreach (var item in resultItems)
                    Classes.Add(item);

                TotalStudents = sTotal;
                TotalStudentsM = sTotalM;
                TotalStudentsF = sTotalF;

                OnPropertyChanged(nameof(TotalStudents));
                OnPropertyChanged(nameof(TotalStudentsM));
                OnPropertyChanged(nameof(TotalStudentsF));

                // This is the moment OnAppearing compares against Classe.LastUpdate and
                // Eleve.LastUpdate.
                LastLoad = DateTime.Now;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Both flags are released even after a failure. An exception thrown inside
                // Task.Run leaves Classes, the totals and LastLoad as they were.
                IsBusy = false;
                _isLoading = false;
            }
        }
    }

    /// <summary>
    /// A row snapshot: the counts are copied once, so later changes to the Classe show only after
    /// GetDataAsync builds new rows.
    /// </summary>
    public class ClassesItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Used for search results, where the counts are filled in from the matching students
        /// instead of from the Classe.
        /// </summary>
        public ClassesItem() { }
        public ClassesItem(Classe classe)
        {
            Classe = classe;
            NBEleves = classe.NBEleves;
            NBElevesM = classe.NBElevesM;
            NBElevesF = classe.NBElevesF;
            NBElevesG1 = classe.NBElevesG1;
            NBElevesG1M = classe.NBElevesG1M;
            NBElevesG1F = classe.NBElevesG1F;
            NBElevesG2 = classe.NBElevesG2;
            NBElevesG2M = classe.NBElevesG2M;
            NBElevesG2F = classe.NBElevesG2F;
        }
        public Classe Classe { get; set; }
        public int NBEleves { get; set; }
        public int NBElevesM { get; set; }
        public int NBElevesF { get; set; }
        
        public int NBElevesG1 { get; set; }
        public int NBElevesG1M { get; set; }
        public int NBElevesG1F { get; set; }
        public int NBElevesG2 { get; set; }
        public int NBElevesG2M { get; set; }
        public int NBElevesG2F { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
