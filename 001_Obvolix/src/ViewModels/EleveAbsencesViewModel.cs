/*
 * Lists every student absence, newest first, and filters it by class and free text. Absences and
 * students are loaded together and joined by student id into display items that carry
 * ready-to-show text. The full joined list is kept privately, and each change to the search text
 * or class filter rebuilds the visible collection from it. Deleting removes the absence from
 * storage and from both lists without reloading. Adding or editing navigates to the edit page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Obvolix.Models;
using Obvolix.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Joins an absence with its student so the list can show names, class and formatted text
    /// without further lookups.
    /// </summary>
    public class EleveAbsenceDisplayItem
    {
        public AbsenceEleve Absence { get; set; }
        public Eleve Eleve { get; set; }
        
        /// <summary>
        /// An absence whose student record is missing still gets a displayable name.
        /// </summary>
        public string StudentFullName => Eleve != null ? $"{Eleve.Nom} {Eleve.Prenom}" : "تلميذ غير معروف";
        public string ClasseName => Eleve?.Classe?.Text ?? "";
        /// <summary>
        /// Formatted as year/month/day followed by a 24-hour time.
        /// </summary>
        public string DateStr => Absence.Date.ToString("yyyy/MM/dd HH:mm");
        /// <summary>
        /// Because the placeholder text is returned here, a search that matches the placeholder
        /// also matches every absence without observations.
        /// </summary>
        public string Observations => string.IsNullOrWhiteSpace(Absence.observations) ? "لا توجد ملاحظة" : Absence.observations;
    }

    public class EleveAbsencesViewModel : BaseViewModel
    {
        private string _searchText = string.Empty;
        private Classe? _selectedFilterClasse;
        private bool _isEmpty;
        
        /// <summary>
        /// This is the unfiltered, date-sorted source. FilteredAbsences is always rebuilt from it,
        /// never edited on its own except on delete.
        /// </summary>
        private List<EleveAbsenceDisplayItem> _allAbsences = new();
        
        public ObservableCollection<EleveAbsenceDisplayItem> FilteredAbsences { get; set; } = new();
        public ObservableCollection<Classe> FilterClasses { get; set; } = new();

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
                ApplyFilter();
            }
        }

        public Classe? SelectedFilterClasse
        {
            get => _selectedFilterClasse;
            set
            {
                _selectedFilterClasse = value;
                OnPropertyChanged(nameof(SelectedFilterClasse));
                ApplyFilter();
            }
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set
            {
                _isEmpty = value;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public Command RefreshCommand { get; }
        public Command AddAbsenceCommand { get; }
        public Command<EleveAbsenceDisplayItem> EditAbsenceCommand { get; }
        public Command<EleveAbsenceDisplayItem> DeleteAbsenceCommand { get; }

        public EleveAbsencesViewModel()
        {
            Title = "غيابات التلاميذ";
            
            RefreshCommand = new Command(async () => await LoadDataAsync());

            AddAbsenceCommand = new Command(async () =>
            {
                await Shell.Current.GoToAsync("EditEleveAbsencePage");
            });

            EditAbsenceCommand = new Command<EleveAbsenceDisplayItem>(async (item) =>
            {
                if (item?.Absence == null) return;
                // Navigate passing the ID
                await Shell.Current.GoToAsync($"EditEleveAbsencePage?idAbsenceStr={item.Absence.Id}");
            });

            DeleteAbsenceCommand = new Command<EleveAbsenceDisplayItem>(async (item) =>
            {
                if (item?.Absence == null) return;
                
                bool answer = await Shell.Current.DisplayAlert("تأكيد الحذف", $"هل أنت متأكد من حذف غياب التلميذ {item.StudentFullName}؟", "حذف", "إلغاء");
                if (answer)
                {
                    // The storage delete runs first. The item is then removed from both lists,
                    // which avoids a full reload.
                    await item.Absence.DeleteItemAsync();
                    _allAbsences.Remove(item);
                    FilteredAbsences.Remove(item);
                    IsEmpty = FilteredAbsences.Count == 0;
                    
                    await Toast.Make("تم حذف الغياب بنجاح", ToastDuration.Short, 14).Show();
                }
            });
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // Data is reloaded every time the page appears, so changes made on the edit page show
            // up on return.
            await LoadDataAsync();
        }

        public async Task LoadDataAsync()
        {
            // The IsBusy guard drops a refresh that starts while a load is still running.
            if (IsBusy) return;
            IsBusy = true;
            
            try
            {
                // Load classes for filter if needed
                if (Tools.AnneeEnCours != null && FilterClasses.Count == 0)
                {
                    var classes = await Tools.AnneeEnCours.getClasses();
                    FilterClasses.Clear();
                    foreach (var c in classes) FilterClasses.Add(c);
                    OnPropertyChanged(nameof(FilterClasses));
                }

                // Fetch absences
                var absences = await AbsenceEleve.GetDataAsync();
                
                // Fetch students to attach to displays
                var eleves = await Eleve.GetDataAsync();
                // Keyed by student id for the join below. ToDictionary throws if two students
                // share an id, and the catch block then reports that as a load error.
                var eleveDict = eleves.ToDictionary(e => e.Id);

                _allAbsences.Clear();
                foreach (var abs in absences.OrderByDescending(a => a.Date))
                {
                    // When no student matches, eleve stays null and the item shows the
                    // unknown-student name.
                    eleveDict.TryGetValue(abs.idEleve, out var eleve);
                    _allAbsences.Add(new EleveAbsenceDisplayItem { Absence = abs, Eleve = eleve });
                }

                ApplyFilter();
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", $"تعذر تحميل الغيابات: {ex.Message}", "موافق");
            }
            finally
            {
                // Runs even after a failure, so later refreshes are not blocked.
                IsBusy = false;
            }
        }

        private void ApplyFilter()
        {
            var query = _allAbsences.AsEnumerable();

            if (SelectedFilterClasse != null)
            {
                // Items without a student can never match a class, so they disappear whenever a
                // class filter is set.
                query = query.Where(a => a.Eleve != null && a.Eleve.idClasse == SelectedFilterClasse.Id);
            }

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // The search term is trimmed and lower-cased, and both sides are lower-cased, so "
                // Ali " matches "ali" anywhere in the name or observations.
                var term = SearchText.Trim().ToLower();
                query = query.Where(a => 
                    a.StudentFullName.ToLower().Contains(term) ||
                    a.Observations.ToLower().Contains(term));
            }

            FilteredAbsences.Clear();
            foreach (var item in query)
            {
                FilteredAbsences.Add(item);
            }

            // IsEmpty reflects the filtered result, so a filter that matches nothing also shows
            // the empty state.
            IsEmpty = FilteredAbsences.Count == 0;
        }
    }
}
