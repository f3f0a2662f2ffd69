/*
 * Lists the absences of the current school year, newest first, and opens the edit page for a new
 * or existing absence. OnAppearing only raises IsBusy when absences may have changed since the
 * last load; the query itself runs in refresh, reached through RefreshCommand, which clears IsBusy
 * whether or not a year is set.
 */
using Obvolix.Models;

namespace Obvolix.ViewModels
{
    public class AbscencesViewModel : BaseViewModel
    {

        public Command AddAbscenceCommand { get; }
        public Command<Abscence> EditAbscenceCommand { get; }
        public Command RefreshCommand { get; }
        public List<Abscence> Abscences { get; set; } = new List<Abscence>();
        public AbscencesViewModel()
        {
            AddAbscenceCommand = new Command(addAbscence);
            EditAbscenceCommand = new Command<Abscence>(edit);
            RefreshCommand = new Command(refresh);
        }

        private async void refresh()
        {
            if (Tools.AnneeEnCours == null)
            {
                IsBusy = false;
                return;
            }
            // Keeps absences dated from trim1 through datef inclusive.
            IEnumerable<Abscence> ls = await Abscence.WhereAsync(a => a.dated >= Tools.AnneeEnCours.trim1 && a.dated <= Tools.AnneeEnCours.datef);
            Abscences = ls.OrderByDescending(a => a.dated).ToList();
            OnPropertyChanged(nameof(Abscences));
            LastLoad = DateTime.Now;
            IsBusy = false;
        }

        private async void addAbscence()
        {
            await Shell.Current.GoToAsync($"{nameof(EditAbscencePage)}");
        }
        private async void edit(Abscence abs)
        {
            await Shell.Current.GoToAsync($"{nameof(EditAbscencePage)}?{nameof(EditAbscenceViewModel.idAbscenceStr)}={abs.Id}");
        }

        public override async Task OnAppearing()
        {
            // Uses <= so an update stamped at the same moment as the last load still counts as
            // stale.
            if (LastLoad <= Abscence.LastUpdate)
            {
                IsBusy = true;
            }
        }
    }
}
