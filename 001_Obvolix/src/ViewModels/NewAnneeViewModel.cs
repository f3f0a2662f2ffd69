/*
 * Edits a school year and its holidays. Setting Id reads the year from storage and blocks until it
 * arrives, then reads that year's holidays into the bound collection; an unknown id gives a blank
 * year and an empty list. Holidays are added in memory through a popup and are written only when
 * save runs. Deleting a holiday removes it from storage at once. GetAnneeInfoCommand can replace
 * the whole year with one fetched from the remote API.
 */
using CommunityToolkit.Maui.Extensions;
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// The id arrives as a navigation query string. Setting IdStr goes through Id, so the year and
    /// its holidays load the same way.
    /// </summary>
    [QueryProperty(nameof(IdStr), nameof(IdStr))]
    public class NewAnneeViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays at its previous value when a lookup finds nothing, so Id only ever holds an id
        /// that loaded.
        /// </summary>
        private Guid _Id = Guid.Empty;

        public string IdStr
        {
            get => Id.ToString();
            set { if (Guid.TryParse(value, out Guid id)) Id = id; }
        }

        public Guid Id
        {
            get => _Id;
            set
            {
                // Blocks on Result, so the calling thread waits for storage before the setter
                // returns.
                Annee = BaseModel<Annee>.GetAsync(value).Result;
                if (Annee != null)
                {
                    _Id = value;
                    vacances = new ObservableCollection<Vacance>(Annee.GetVacancesAsync().Result);
                }
                else
                {
                    Annee = new Annee();
                    vacances = new ObservableCollection<Vacance>();
                }
                OnPropertyChanged("vacances");
                // An empty property name tells bindings that every property of the year changed.
                Annee.OnPropertyChanged(string.Empty);
            }
        }

        public Annee Annee { get; private set; } = new Annee();
        public Command GetAnneeInfoCommand { get; }
        public ObservableCollection<Vacance> vacances { get; set; } = new ObservableCollection<Vacance>();
        public Command SaveCommand { get; }
        public Command AddVacanceCommand { get; }
        public Command<Vacance> DeleteVacanceCommand { get; }

        public NewAnneeViewModel()
        {
            SaveCommand = new Command(save);
            AddVacanceCommand = new Command(addVacance);
            DeleteVacanceCommand = new Command<Vacance>(deleteVacance);
            GetAnneeInfoCommand = new Command(async () => await getAnneeInfo());
            IsBusy = false;
        }

        /// <summary>
        /// Goes through the Id setter, so the year and its holidays are read again from storage.
        /// </summary>
        public NewAnneeViewModel(Annee annee)
        {
            SaveCommand = new Command(save);
            AddVacanceCommand = new Command(addVacance);
            DeleteVacanceCommand = new Command<Vacance>(deleteVacance);
            Id = annee.Id;
        }

        private async Task getAnneeInfo()
        {
            IsBusy = true;
            var remote = await ApiRouterService.Instance.GetAnneeInfoAsync();
            // A null reply leaves the current year and its bindings unchanged.
            if (remote != null)
            {
                Annee = remote;
                Annee.OnPropertyChanged(string.Empty);
                // The Annee reference itself was replaced, so the view model notifies all of its
                // own properties.
                OnPropertyChanged(string.Empty);
            }
            IsBusy = false;
        }

        private async void save()
        {
            // The year is written first so that its Id exists before new holidays are stamped with
            // it.
            if (Annee.Id == Guid.Empty)
                await Annee.InsertAsync();
            else
                await Annee.UpdateItemAsync();

            foreach (var v in vacances)
            {
                // Only holidays with no id are inserted; holidays already stored are not
                // rewritten.
                if (v.Id == Guid.Empty)
                {
                    v.idannee = Annee.Id;
                    await v.InsertAsync();
                }
            }
        }

        private async void addVacance()
        {
            var dlg = new Views.NewVacancedialog();
            var result = await Shell.Current.ShowPopupAsync(dlg);
            if (result is not null)
            {
                // The popup's holiday is kept in memory until save inserts it.
                vacances.Add(dlg.vacance);
                OnPropertyChanged(nameof(vacances));
            }
        }

        private async void deleteVacance(Vacance vacance)
        {
            bool answer = await Application.Current.MainPage.DisplayAlert("حذف العطل", "هل تؤكدون حذف العطلة؟", "حذف", "إلغاء", FlowDirection.RightToLeft);
            if (answer)
            {
                // Deleted from storage right away, before and independently of save.
                await vacance.DeleteItemAsync();
                vacances.Remove(vacance);
                OnPropertyChanged(nameof(vacance));
            }
        }

        public override Task OnAppearing() => base.OnAppearing();
    }
}
