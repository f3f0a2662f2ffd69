/*
 * Copies chosen lessons from an earlier school year into the current one for a single level.
 * Loaded fills the list of other years and selects the first, and that selection triggers refresh,
 * which loads that year's lessons for the level as selectable rows. Changing the level or the year
 * reloads the rows. Import inserts a copy of each checked lesson and of its details into the
 * current year, then navigates back.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Lets Shell navigation set Niveau from a query parameter of the same name, which reloads the
    /// list.
    /// </summary>
    [QueryProperty(nameof(Niveau), nameof(Niveau))]
    public class ImportCoursViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at -1, so the first assignment of 0 in Loaded differs from the stored value and
        /// fires refresh.
        /// </summary>
        private int _selectedAnneeIndex = -1;
        private int _niveau = 1;

        public int Niveau
        {
            get => _niveau;
            set
            {
                if (_niveau != value)
                {
                    _niveau = value;
                    OnPropertyChanged(nameof(Niveau));
                    OnPropertyChanged(nameof(SelectedIndexNiveau));
                    refresh();
                }
            }
        }
        /// <summary>
        /// Zero-based view of the one-based Niveau, for a picker: Niveau 3 corresponds to index 2.
        /// The setter raises only this property's change event.
        /// </summary>
        public int SelectedIndexNiveau
        {
            get => _niveau - 1 ;
            set
            {
                if (_niveau - 1 != value)
                {
                    _niveau = value + 1;
                    OnPropertyChanged(nameof(SelectedIndexNiveau));
                    refresh();
                }
            }
        }
        /// <summary>
        /// Pairs a lesson with the checkbox state the user toggles before importing. IsSelected
        /// starts false.
        /// </summary>
        public class SelectedCours
        {
            public Obvolix.Models.Cours Cours { get; set; }
            public bool IsSelected { get; set; }

            public SelectedCours(Obvolix.Models.Cours cours)
            {
                Cours = cours;
            }
        };
        /// <summary>
        /// The id of the year picked in Annees, or Guid.Empty while no years are loaded.
        /// </summary>
        public Guid idannee => (Annees == null || Annees.Count == 0) ? Guid.Empty: Annees[_selectedAnneeIndex].Id;
        public List<SelectedCours> CoursList { get; set; }
        public List<Annee> Annees { get; set; }
        public int SelectedAnneeIndex
        {
            get => _selectedAnneeIndex;
            set
            {
                if (_selectedAnneeIndex != value)
                {
                    _selectedAnneeIndex = value;
                    OnPropertyChanged(nameof(SelectedAnneeIndex));
                    OnPropertyChanged(nameof(idannee));
                    refresh();
                }
            }
        }
        public Command ImportCommand { get; }
        public ImportCoursViewModel()
        {
            Title = "استيراد الدروس";
            ImportCommand = new Command(async () => await Import());
        }

        private async void refresh()
        {
            if (idannee != Guid.Empty)
            {
                // Loads only the lessons of the picked year and the current level, ordered by
                // lesson number.
                var liste = await Obvolix.Models.Cours.WhereAsync(c => c.idannee == idannee && c.niveau == Niveau);
                // The whole list is rebuilt on each refresh, so earlier checkbox choices are lost.
                CoursList = liste.OrderBy(c => c.num).Select(c => new SelectedCours(c)).ToList();
                OnPropertyChanged(nameof(CoursList));
                OnPropertyChanged(nameof(Annees));
            }
            IsBusy = false;

        }
        private async Task Import()
        {
            // Checks run in order: a year is chosen, that year has lessons, and at least one
            // lesson is checked. Each failure shows its own alert and stops.
            if (idannee == Guid.Empty) { await Shell.Current.DisplayAlert("خطأ", "المرجو اختيار السنة الدراسية", "حسنا"); return; }
            if (CoursList.Count == 0) { await Shell.Current.DisplayAlert("خطأ", "لا يوجد دروس للاستيراد", "حسنا"); return; }
            var selectedCours = CoursList.Where(c => c.IsSelected).ToList();
            if (selectedCours.Count == 0) { await Shell.Current.DisplayAlert("خطأ", "يرجى اختيار دروس للاستيراد", "حسنا"); return; }
            try
            {
                foreach (var cours in selectedCours)
                {
                    Obvolix.Models.Cours newCours = new Obvolix.Models.Cours
                    {
                        niveau = cours.Cours.niveau,
                        matiere = cours.Cours.matiere,
                        num = cours.Cours.num,
                        idannee = Tools.AnneeEnCours != null ? Tools.AnneeEnCours.Id : Guid.Empty,
                        duree = cours.Cours.duree,
                        materiel = cours.Cours.materiel,
                        objectif = cours.Cours.objectif,
                        titre = cours.Cours.titre,
                        Divisions = cours.Cours.Divisions
                    };
                    // The course must be inserted before its details, because each detail takes
                    // newCours.Id as its idcours.
                    await newCours.InsertAsync();
                    foreach (var item in cours.Cours.Details)
                    {
                        DetailCours detail = new DetailCours
                        {
                            idcours = newCours.Id,
                            duree = item.duree,
                            stategie = item.stategie,
                            detail = item.detail,
                            titre = item.titre
                        };
                        await detail.InsertAsync();
                    }
                }
                // Navigation back happens only after every course and detail has been inserted.
                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                // This method does nothing to undo courses inserted before the failure.
                await Shell.Current.DisplayAlert("خطأ", ex.Message, "حسنا");
            }
           
            
        }
        public async void Loaded()
        {
            var idAnneeEnCours = Tools.AnneeEnCours != null ? Tools.AnneeEnCours.Id : Guid.Empty;
            // Lists every year except the current one, because the current year is the import
            // target.
            Annees = await Obvolix.Models.Annee.WhereAsync(a => a.Id != idAnneeEnCours);
            OnPropertyChanged(nameof(Annees));
            if (Annees.Count > 0)
            {
                // Selecting the first year runs refresh through the SelectedAnneeIndex setter.
                SelectedAnneeIndex = 0;
            }
        }
    }
}
