/*
 * Backs a page for creating or editing one annual plan entry, which is filled in from Shell query
 * parameters: an existing plan id, a subject, a level and a stream. Every bindable property reads
 * and writes straight through to the single PlanAnnuel instance, creating a blank one on demand.
 * Changing the subject or level recomputes the week number in the background. Changing the level
 * through NiveauIndex rebuilds the stream list, which is only filled when the current cycle is
 * secondary. Save, delete and cancel each end by navigating back one page.
 */
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(IdPlan), nameof(IdPlan))]
    [QueryProperty(nameof(Matiere), nameof(Matiere))]
    [QueryProperty(nameof(NiveauPlan), nameof(NiveauPlan))]
    [QueryProperty(nameof(FiliereParam), "filiere")]
    public class EditPlanAnnuelViewModel : BaseViewModel
    {
        public int NiveauPlan
        {
            get => PlanAnnuel?.niveau ?? 0;
            set
            {
                // A query parameter can arrive before IdPlan has loaded anything, so a blank plan
                // is created to hold the value.
                if (PlanAnnuel == null) PlanAnnuel = new PlanAnnuel();
                PlanAnnuel.niveau = value;
                OnPropertyChanged(nameof(NiveauIndex));
                // The next week number depends on both subject and level, so it is recomputed
                // whenever either one changes.
                setSemaine();
            }
        }

        public string Matiere
        {
            get => PlanAnnuel?.matiere ?? string.Empty;
            set
            {
                if (PlanAnnuel == null) PlanAnnuel = new PlanAnnuel();
                PlanAnnuel.matiere = value;
                OnPropertyChanged(nameof(Matiere));
                setSemaine();
            }
        }

        public string IdPlan
        {
            get => PlanAnnuel?.Id.ToString() ?? string.Empty;
            set
            {
                // The plan is fetched synchronously by the parsed id, and Guid.Parse throws on a
                // malformed string. A missing record gives a new, unsaved plan instead of null.
                PlanAnnuel = PlanAnnuel.GetAsync(Guid.Parse(value)).Result ?? new PlanAnnuel();
                // The stream list depends on the loaded plan's level. Rebuilding it can replace a
                // stream that is not valid for that level.
                UpdateFilieres();
                SelectedFiliere = PlanAnnuel.filiere ?? "";
                // An empty property name tells bindings that every property changed, on both the
                // plan and this view model. This is needed because the PlanAnnuel setter raises no
                // notification of its own.
                PlanAnnuel.OnPropertyChanged(string.Empty);
                OnPropertyChanged(string.Empty);
            }
        }

        private PlanAnnuel _planAnnuel;

        /// <summary>
        /// Streams only apply in the secondary cycle. When this is false, UpdateFilieres and save
        /// both blank the stream.
        /// </summary>
        public bool IsFiliereVisible => Tools.IsSecondaryCycle;

        public string SelectedFiliere
        {
            get => PlanAnnuel?.filiere ?? "";
            set
            {
                // Without a plan there is nowhere to store the value, so the assignment is
                // silently dropped.
                if (PlanAnnuel != null)
                {
                    PlanAnnuel.filiere = value ?? "";
                    OnPropertyChanged(nameof(SelectedFiliere));
                }
            }
        }
        public string FiliereParam
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (PlanAnnuel == null)
                        PlanAnnuel = new PlanAnnuel();
                    // The query value arrives URL-encoded, so for example "a%20b" is stored as "a
                    // b". Null or empty values leave the current stream untouched.
                    PlanAnnuel.filiere = Uri.UnescapeDataString(value);
                    SelectedFiliere = PlanAnnuel.filiere;
                }
            }
        }
        public ObservableCollection<string> FilieresList { get; } = new();

        public void UpdateFilieres()
        {
            FilieresList.Clear();
            if (IsFiliereVisible && PlanAnnuel != null)
            {
                foreach (var f in Tools.GetFilieresForNiveau(PlanAnnuel.niveau))
                {
                    FilieresList.Add(f);
                }

                // The current stream is kept only if it is valid for the level. Otherwise the
                // first stream in the list is chosen, or "" when the level has none.
                if (!FilieresList.Contains(SelectedFiliere))
                {
                    SelectedFiliere = FilieresList.FirstOrDefault() ?? "";
                }
            }
            else
            {
                if (PlanAnnuel != null) SelectedFiliere = "";
            }

            OnPropertyChanged(nameof(SelectedFiliere));
            OnPropertyChanged(nameof(IsFiliereVisible));
        }
        public int NiveauIndex
        {
            // Maps the 1-based level to a 0-based picker index. Level 1 gives index 0, and a
            // missing plan also gives index 0.
            get => (PlanAnnuel?.niveau ?? 1) - 1;
            set
            {
                if (PlanAnnuel == null) PlanAnnuel = new PlanAnnuel();
                // Index 2 becomes level 3. Unlike NiveauPlan, this setter rebuilds the streams but
                // does not recompute the week number.
                PlanAnnuel.niveau = value + 1;
                UpdateFilieres();
                OnPropertyChanged(nameof(NiveauIndex));
            }
        }
        /// <summary>
        /// Id is compared through the null-conditional operator, so this is true only when a plan
        /// exists and has a non-empty id, meaning it is already stored.
        /// </summary>
        public bool CanDelete => PlanAnnuel?.Id != null && PlanAnnuel.Id != Guid.Empty;

        public PlanAnnuel PlanAnnuel
        {
            get => _planAnnuel;
            set => _planAnnuel = value;
        }



        /// <summary>
        /// These are expression-bodied properties, so each read creates a new Command instance.
        /// </summary>
        public Command SaveCommand => new Command(async () => await save());
        public Command DeleteCommand => new Command(async () => await delete());
        public Command CancelCommand => new Command(cancel);

        async void setSemaine()
        {
            await Task.Run(async () =>
            {
                // The week count is meaningless without both a subject and a level, so the lookup
                // is skipped until both are set.
                if (Matiere == string.Empty || NiveauPlan == 0) return;
                var existingSemaines = await PlanAnnuel.WhereAsync(p => p.matiere == Matiere && p.niveau == NiveauPlan && p.idannee == Tools.AnneeEnCours.Id);
                int nextSemaine = 1;
                if (existingSemaines.Count > 0)
                {
                    // The new entry goes after the highest week already stored for this subject,
                    // level and current year. Weeks 1, 2 and 5 give 6, and no rows gives 1.
                    nextSemaine = existingSemaines.Max(p => p.semaine) + 1;
                }
                PlanAnnuel.semaine = nextSemaine;
                OnPropertyChanged(nameof(PlanAnnuel));
            });
        }

        async Task delete()
        {
            // A plan that was never stored has nothing to delete.
            if (PlanAnnuel == null || PlanAnnuel.Id == Guid.Empty) return;

            if (await Shell.Current.DisplayAlert("حذف", "هل تؤكدون حذف التوزيع السنوي المختار?", "حذف", "لا"))
            {
                await PlanAnnuel.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }

        async Task save()
        {
            // If the level hasn't specific stream, clear the Filiere
            if (!IsFiliereVisible && PlanAnnuel != null)
            {
                PlanAnnuel.filiere = "";
            }

            // An empty id marks a plan that is not stored yet. It gets a fresh id before
            // insertion, so a later save takes the update branch.
            if (PlanAnnuel.Id == Guid.Empty)
            {
                PlanAnnuel.Id = Guid.NewGuid();
                await PlanAnnuel.InsertAsync();
            }
            else
            {
                await PlanAnnuel.UpdateItemAsync();
            }

            await Shell.Current.GoToAsync("..");
        }

        private async void cancel()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
