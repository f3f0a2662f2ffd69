/*
 * Lists pedagogic observations, each covering an inclusive grade range, and applies them in bulk
 * to the chosen term's grades. setObs loads the notes of the current year's students and reads
 * each term average by reflection. It then finds the first observation whose from–to range
 * contains that average, writes its text into the matching term observation property, saves the
 * note and reports how many notes were filled. Loading follows the LastUpdate/LastLoad check in
 * OnAppearing, with refresh clearing IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using UraniumUI.Dialogs;

namespace Obvolix.ViewModels
{
    public class ObservationPedagoViewModel : BaseViewModel
    {
        public List<ObservationPedago> Observations { get; set; }

        /// <summary>
        /// Zero-based picker index, while ActualTrim is one-based; a current term of 2 selects
        /// index 1.
        /// </summary>
        public int SelectedIndexTrim { get; set; } = Tools.AnneeEnCours.ActualTrim - 1;

        public bool IsDialogOpened { get; set; }

        public Command AddObservationCommand { get; }

        public Command<ObservationPedago> EditObservationCommand { get; }

        public Command RefreshCommand { get; }

        public Command OpenDialogCommand { get; }

        public Command SetObservationsCommand { get; }

        public Command OpenGenerateObservationsCommand { get; }


        public ObservationPedagoViewModel()
        {
            AddObservationCommand = new Command(addObservation);
            EditObservationCommand = new Command<ObservationPedago>(editObservation);
            RefreshCommand = new Command(refresh);

            OpenDialogCommand = new Command(() => { IsDialogOpened = true; OnPropertyChanged("IsDialogOpened"); });

            SetObservationsCommand = new Command(setObs);
            OpenGenerateObservationsCommand = new Command(async () =>
            {
                // The generation page opens only for a logged-in user; otherwise the command
                // returns without navigating.
                var isLoggedIn = await Tools.EnsureUserLoggedInAsync();

                if (!isLoggedIn)
                {
                    return;
                }

                await Shell.Current.Navigation.PushAsync(new GenerateObservationsPage());
            });

        }

        private async void setObs()
        {
        
            // Converts back to a term number, which builds the property names; term 2 reads MoyT2
            // and writes ObsT2.
            var trim = SelectedIndexTrim + 1;

            var eleves = await Tools.AnneeEnCours.getEleves();

            var elevesid = eleves.Select(e => e.Id).ToList();
            // Restricted to notes whose ideleve belongs to a student of the current year.
            var notes = await Note.WhereAsync(n => elevesid.Contains(n.ideleve));

            int count = 0;
            foreach (var note in notes)
            {
                // Reads the term average by property name, so only terms with a matching MoyT
                // property can be processed.
                var moy = (float)note.GetType().GetProperty("MoyT" + trim).GetValue(note);
                // Rounded to two decimals before the range test, so 9.996 becomes 10 and matches a
                // range whose from is 10.
                moy = (float)Math.Round(moy, 2);

                // Both bounds are inclusive, and when ranges overlap the first one in the list
                // wins. A note with no matching range is left unchanged and is not counted.
                var obs = Observations.Where(o=>o.from<=moy && o.to >= moy).FirstOrDefault();
                if (obs != null)
                {
                    note.GetType().GetProperty("ObsT" + trim).SetValue(note, obs.observation);
                    await note.UpdateItemAsync();
                    count ++;
                }
                
            }
            // The summary alert is posted to the main thread; count is the number of notes
            // actually updated.
            MainThread.BeginInvokeOnMainThread(async () =>
                 {
                           await  Shell.Current.DisplayAlert("صب الملاحظات", $"تم صب {count} ملاحظة", "موافق", FlowDirection.RightToLeft);
                 });
    

        }

        async void refresh()
        {
            Observations = await ObservationPedago.GetDataAsync();
            OnPropertyChanged("Observations");
            LastLoad = DateTime.Now;
            IsBusy = false;

        }

        async void addObservation()
        {
            await Shell.Current.GoToAsync(nameof(EditObservationPedagoPage));
        }

        async void editObservation(ObservationPedago obs)
        {
            await Shell.Current.GoToAsync($"{nameof(EditObservationPedagoPage)}?{nameof(EditObservationPedagoViewModel.idObsStr)}={obs.Id}");
        }

        public override async Task OnAppearing()
        {
            if (BaseModel<ObservationPedago>.LastUpdate >= LastLoad)
            {
                IsBusy = true;
            }
        }
    }
}
