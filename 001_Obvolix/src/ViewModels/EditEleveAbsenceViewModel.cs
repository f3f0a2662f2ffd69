/*
 * Backs the screen that records or edits a pupil's absence. Shell navigation sets idAbsenceStr,
 * and OnAppearing then runs InitializeAsync, which fills Classes from the current year. When an id
 * is present, InitializeAsync also loads the stored absence, its pupil, that pupil's class and the
 * class's pupil list, so the pickers show the saved choice. Picking another class reloads Eleves.
 * SaveAsync joins the date and time pickers into one DateTime and either inserts a new
 * AbsenceEleve or updates the loaded one before popping the page. DeleteAsync acts only on a
 * loaded absence.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Shell copies the query value into idAbsenceStr before the page appears, so _idAbsence is
    /// already set when InitializeAsync reads it.
    /// </summary>
    [QueryProperty(nameof(idAbsenceStr), nameof(idAbsenceStr))]
    public class EditEleveAbsenceViewModel : BaseViewModel
    {
        private Guid _idAbsence = Guid.Empty;
        /// <summary>
        /// Stays null for a new entry; SaveAsync and DeleteAsync branch on it, and after the first
        /// insert it holds the new record, so a second save updates rather than inserting again.
        /// </summary>
        private AbsenceEleve? _existingAbsence = null;

        private Classe? _selectedClasse;
        private Eleve? _selectedEleve;
        /// <summary>
        /// Date and time start at the current moment and are kept apart so each picker edits its
        /// own part.
        /// </summary>
        private DateTime _absenceDate = DateTime.Now;
        private TimeSpan _absenceTime = DateTime.Now.TimeOfDay;
        private string _observations = string.Empty;
        private bool _isEditing = false;

        public string idAbsenceStr
        {
            get => _idAbsence.ToString();
            set
            {
                // A value that does not parse is ignored and the previous id is kept; Guid.Empty
                // parses but leaves IsEditing false.
                if (Guid.TryParse(value, out var id))
                {
                    _idAbsence = id;
                    IsEditing = _idAbsence != Guid.Empty;
                }
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
                // The header text follows the mode, switching between the edit wording and the
                // new-entry wording.
                Title = _isEditing ? "تعديل غياب تلميذ" : "تسجيل غياب جديد";
            }
        }

        public ObservableCollection<Classe> Classes { get; set; } = new();
        public Classe? SelectedClasse
        {
            get => _selectedClasse;
            set
            {
                // Reloads only on a real change, so assigning the same class again does not clear
                // the chosen pupil.
                if (_selectedClasse != value)
                {
                    _selectedClasse = value;
                    OnPropertyChanged(nameof(SelectedClasse));
                    // The load is not awaited, but Eleves.Clear runs before its first await, so
                    // the old pupils disappear at once and the new ones arrive later.
                    _ = LoadElevesForClasseAsync(value);
                }
            }
        }

        public ObservableCollection<Eleve> Eleves { get; set; } = new();
        public Eleve? SelectedEleve
        {
            get => _selectedEleve;
            set
            {
                _selectedEleve = value;
                OnPropertyChanged(nameof(SelectedEleve));
            }
        }

        public DateTime AbsenceDate
        {
            get => _absenceDate;
            set { _absenceDate = value; OnPropertyChanged(nameof(AbsenceDate)); }
        }

        public TimeSpan AbsenceTime
        {
            get => _absenceTime;
            set { _absenceTime = value; OnPropertyChanged(nameof(AbsenceTime)); }
        }

        public string Observations
        {
            get => _observations;
            set { _observations = value; OnPropertyChanged(nameof(Observations)); }
        }

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command DeleteCommand { get; }

        public EditEleveAbsenceViewModel()
        {
            Title = "تسجيل غياب تلميذ";

            SaveCommand = new Command(async () => await SaveAsync());
            CancelCommand = new Command(async () => await Shell.Current.Navigation.PopAsync());
            DeleteCommand = new Command(async () => await DeleteAsync());
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            await InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            // OnAppearing fires each time the page is shown; the IsBusy flag drops a call that
            // starts while an earlier load is still running.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // With no current year, Classes is left untouched, which means empty on the first
                // show.
                if (Tools.AnneeEnCours != null)
                {
                    var classes = await Tools.AnneeEnCours.getClasses();
                    Classes.Clear();
                    foreach (var classe in classes)
                    {
                        Classes.Add(classe);
                    }
                    OnPropertyChanged(nameof(Classes));
                }

                if (_idAbsence != Guid.Empty)
                {
                    _existingAbsence = await AbsenceEleve.GetAsync(_idAbsence);
                    if (_existingAbsence != null)
                    {
                        // The stored moment is split for the pickers: a stored time of 08:30 gives
                        // AbsenceDate that day at midnight and AbsenceTime 08:30; SaveAsync adds
                        // them back together.
                        AbsenceDate = _existingAbsence.Date.Date;
                        AbsenceTime = _existingAbsence.Date.TimeOfDay;
                        Observations = _existingAbsence.observations;

                        var eleve = await Eleve.GetAsync(_existingAbsence.idEleve);
                        if (eleve != null)
                        {
                            var targetClasse = Classes.FirstOrDefault(c => c.Id == eleve.idClasse);
                            if (targetClasse != null)
                            {
                                // The field is set directly instead of through SelectedClasse, so
                                // the setter starts no second, unawaited load; the awaited load
                                // below fills Eleves before the pupil is matched.
                                _selectedClasse = targetClasse;
                                OnPropertyChanged(nameof(SelectedClasse));
                                await LoadElevesForClasseAsync(targetClasse);
                                // The pupil is picked from the reloaded list by Id; the result is
                                // null if the class list no longer contains that pupil.
                                SelectedEleve = Eleves.FirstOrDefault(e => e.Id == eleve.Id);
                            }
                        }
                    }
                }
                else if (Classes.Count > 0 && SelectedClasse == null)
                {
                    // For a new entry the first class is preselected through the setter, which
                    // also loads its pupils; the null check keeps an earlier choice when the page
                    // reappears.
                    SelectedClasse = Classes.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", "تعذر تحميل البيانات: " + ex.Message, "موافق");
            }
            finally
            {
                // IsBusy is cleared even after a failure, so the next appearance can load again.
                IsBusy = false;
            }
        }

        private async Task LoadElevesForClasseAsync(Classe? classe)
        {
            // The list is cleared before the null check, so a null class leaves an empty list.
            Eleves.Clear();
            if (classe == null) return;

            try
            {
                var eleves = await classe.GetElevesAsync();
                // Pupils are ordered by Nom and then by Prenom.
                var sortedEleves = eleves.OrderBy(e => e.Nom).ThenBy(e => e.Prenom).ToList();
                foreach (var eleve in sortedEleves)
                {
                    Eleves.Add(eleve);
                }
                OnPropertyChanged(nameof(Eleves));
            }
            catch (Exception) { }
        }

        private async Task SaveAsync()
        {
            // Saving needs a pupil; the alert returns without touching the database.
            if (SelectedEleve == null)
            {
                await Shell.Current.DisplayAlert("تنبيه", "يرجى اختيار التلميذ أولاً.", "موافق");
                return;
            }

            try
            {
                // The date's midnight plus the picked time of day; for example, that day with
                // 10:15 gives that day at 10:15.
                DateTime absenceDateTime = AbsenceDate.Date + AbsenceTime;

                if (_existingAbsence == null)
                {
                    _existingAbsence = new AbsenceEleve
                    {
                        idEleve = SelectedEleve.Id,
                        Date = absenceDateTime,
                        observations = Observations?.Trim() ?? string.Empty
                    };
                    await _existingAbsence.InsertAsync();
                    await CommunityToolkit.Maui.Alerts.Toast.Make("تم تسجيل الغياب بنجاح", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                }
                else
                {
                    _existingAbsence.idEleve = SelectedEleve.Id;
                    _existingAbsence.Date = absenceDateTime;
                    // Observations are trimmed, and null is stored as an empty string.
                    _existingAbsence.observations = Observations?.Trim() ?? string.Empty;
                    await _existingAbsence.UpdateItemAsync();
                    await CommunityToolkit.Maui.Alerts.Toast.Make("تم تحديث بيانات الغياب بنجاح", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                }

                // The page is popped only after a successful write; on an exception the alert
                // shows and the page stays open.
                await Shell.Current.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", "تعذر حفظ الغياب: " + ex.Message, "موافق");
            }
        }

        private async Task DeleteAsync()
        {
            // A new, unsaved entry has nothing to delete.
            if (_existingAbsence == null) return;

            bool confirm = await Shell.Current.DisplayAlert("تأكيد الحذف", "هل أنت متأكد من رغبتك في حذف هذا الغياب؟", "حذف", "إلغاء");
            if (confirm)
            {
                try
                {
                    await _existingAbsence.DeleteItemAsync();
                    await CommunityToolkit.Maui.Alerts.Toast.Make("تم حذف الغياب", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                    await Shell.Current.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("خطأ", "تعذر الحذف: " + ex.Message, "موافق");
                }
            }
        }
    }
}
