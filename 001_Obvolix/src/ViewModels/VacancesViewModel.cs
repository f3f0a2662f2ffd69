/*
 * Lists the current school year's holidays sorted by start date, and sends the user to the edit
 * page to add or change one. OnAppearing only sets IsBusy when stored holidays changed since
 * LastLoad. LoadVacancesAsync does the loading and clears IsBusy again.
 */
using Obvolix.Models;
using Obvolix.Services;
using System.Linq.Expressions;

namespace Obvolix.ViewModels
{
    public class VacancesViewModel : BaseViewModel
    {
        private List<Vacance> _vacances = new List<Vacance>();
        public List<Vacance> Vacances { get => _vacances; set => SetProperty(ref _vacances, value); }

        public Command AddVacanceCommand { get; }
        public Command<Vacance> EditVacanceCommand { get; }
        public Command RefreshCommand { get; }

        public VacancesViewModel()
        {
            Title = "العطل المدرسية";
            AddVacanceCommand = new Command(OnAddVacance);
            EditVacanceCommand = new Command<Vacance>(OnEditVacance);
            RefreshCommand = new Command(async () => await LoadVacancesAsync());
        }

        private async Task LoadVacancesAsync()
        {
            // Without a current year, the busy flag is cleared and the existing list is kept.
            if (Tools.AnneeEnCours == null) { IsBusy = false; return; }
            var vacances = await BaseModel<Vacance>.WhereAsync(v => v.idannee == Tools.AnneeEnCours.Id);

            // Assigning through SetProperty replaces the whole list, so bindings see a new
            // collection.
            Vacances = vacances.OrderBy(v => v.start).ToList();

            LastLoad = DateTime.Now;
            IsBusy = false;
        }

        private async void OnAddVacance()
        {
            await Shell.Current.GoToAsync(nameof(EditVacancePage));
        }

        private async void OnEditVacance(Vacance vacance)
        {
            if (vacance == null)
                return;

            // The holiday's Id is passed as the VacanceId query value. Adding navigates with no
            // query at all.
            await Shell.Current.GoToAsync($"{nameof(EditVacancePage)}?{nameof(EditVacanceViewModel.VacanceId)}={vacance.Id}");
        }

        public async override Task OnAppearing()
        {
            // If nothing changed since the last load, the busy flag is left as it is.
            if (LastLoad <= BaseModel<Vacance>.LastUpdate)
                IsBusy = true;
        }
    }
}
