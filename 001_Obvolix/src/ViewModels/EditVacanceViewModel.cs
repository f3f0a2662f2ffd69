/*
 * Drives the add/edit page for a holiday period. LoadData reads VacanceId, so it has to run after
 * that query parameter has been applied. A valid id whose record exists switches to edit mode; any
 * other id starts a new holiday. The name and dates are edited as separate working fields and are
 * copied into the holiday record only when saving. Saving is enabled only while the validation
 * rule holds.
 */
using Obvolix.Models;
using Obvolix.Services;
using System;
using Command = Microsoft.Maui.Controls.Command;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(VacanceId), nameof(VacanceId))]
    public class EditVacanceViewModel : BaseViewModel
    {
        private Vacance _vacance;
        private string _nom;
        /// <summary>
        /// New holidays default to a one-week span starting today.
        /// </summary>
        private DateTime _start = DateTime.Today;
        private DateTime _end = DateTime.Today.AddDays(7);

        public string Nom
        {
            get => _nom;
            set => SetProperty(ref _nom, value);
        }

        public DateTime Start
        {
            get => _start;
            set => SetProperty(ref _start, value);
        }

        public DateTime End
        {
            get => _end;
            set => SetProperty(ref _end, value);
        }

        public string VacanceId { get; set; }

        public bool CanDelete => _vacance != null && _vacance.Id != Guid.Empty;

        public Command SaveCommand { get; }
        public Command DeleteCommand { get; }

        public EditVacanceViewModel()
        {
            SaveCommand = new Command(OnSave, ValidateSave);
            DeleteCommand = new Command(OnDelete);

            // Any property change, including Nom, Start or End, re-evaluates whether saving is
            // allowed, so the button follows the validation rule.
            this.PropertyChanged += (_, __) => SaveCommand.ChangeCanExecute();
        }

        public async void LoadData()
        {
            if (Guid.TryParse(VacanceId, out var id))
            {
                // Edit Mode
                try
                {
                    _vacance = await Vacance.GetAsync(id);
                    // A null result means the id parsed but no record matched.
                    if (_vacance != null)
                    {
                        Title = "تعديل: " + _vacance.nom;
                        Nom = _vacance.nom;
                        Start = _vacance.start;
                        End = _vacance.end;
                    }
                    else
                    {
                        // The holiday no longer exists, so the page falls back to add mode.
                        Title = "إضافة عطلة جديدة";
                        _vacance = new Vacance();
                    }
                    // CanDelete depends on the loaded record, so bindings are refreshed once it is
                    // known.
                    OnPropertyChanged(nameof(CanDelete));
                }
                catch (Exception ex)
                {
                    // A load failure is reported and the page is left, so the user never edits a
                    // half-loaded record.
                    await Application.Current.MainPage.DisplayAlert("خطأ", ex.Message, "موافق");
                    await Shell.Current.GoToAsync("..");
                }
            }
            else
            {
                // Add Mode
                Title = "إضافة عطلة جديدة";
                _vacance = new Vacance();
            }
        }

        private bool ValidateSave()
        {
            // Requires a non-blank name and a start no later than the end. A holiday starting and
            // ending on the same day passes.
            return !string.IsNullOrWhiteSpace(Nom)
                && Start <= End;
        }

        private async void OnSave()
        {
          
            // This check is repeated here because the command can still run if the button state is
            // stale.
            if (!ValidateSave()) {
                await Application.Current.MainPage.DisplayAlert("خطأ", "الرجاء التأكد من إدخال اسم صحيح وأن تاريخ البداية قبل تاريخ النهاية.", "موافق");
                return;
            }
                _vacance.nom = Nom;
                _vacance.start = Start;
                _vacance.end = End;

                // An empty id means the record has never been stored, so it is inserted; otherwise
                // the existing row is updated.
                if (_vacance.Id == Guid.Empty)
                {
                    await _vacance.InsertAsync();
                }
                else
                {
                    await _vacance.UpdateItemAsync();
                }

            // Navigate back
            await Shell.Current.GoToAsync("..");
        }

        private async void OnDelete()
        {
            // An unsaved holiday has nothing to delete.
            if (_vacance.Id == Guid.Empty) return;
            bool confirmed = await Application.Current.MainPage.DisplayAlert(
                    "تأكيد الحذف",
                    $"هل أنت متأكد من حذف '{_vacance.nom}'؟",
                    "نعم", "لا");
            ;
            if (confirmed)
            {
                await _vacance.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }
    }
}
