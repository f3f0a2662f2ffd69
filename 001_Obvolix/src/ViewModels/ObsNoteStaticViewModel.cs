/*
 * Lists the fixed evaluation observations and opens the editor page to add or edit one.
 * OnAppearing only sets IsBusy when the stored data changed at or after LastLoad. Refresh fetches
 * the list, notifies the binding, stamps LastLoad and clears IsBusy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Obvolix.Models;
using Obvolix.Views;
using UraniumUI.Dialogs;

namespace Obvolix.ViewModels
{
    public class ObsNoteStaticViewModel : BaseViewModel
    {
        public List<ObsNoteStatic> Observations { get; set; }
        public bool IsDialogOpened { get; set; }

        public Command AddObservationCommand { get; }

        public Command<ObsNoteStatic> EditObservationCommand { get; }

        public Command RefreshCommand { get; }

        public Command OpenDialogCommand { get; }

        public ObsNoteStaticViewModel()
        {
            AddObservationCommand = new Command(AddObservation);
            EditObservationCommand = new Command<ObsNoteStatic>(EditObservation);
            RefreshCommand = new Command(Refresh);

            OpenDialogCommand = new Command(() => { IsDialogOpened = true; OnPropertyChanged("IsDialogOpened"); });
        }

        async void Refresh()
        {
            Observations = await ObsNoteStatic.GetDataAsync();
            OnPropertyChanged("Observations");
            LastLoad = DateTime.Now;
            IsBusy = false;
        }

        async void AddObservation()
        {
            await Shell.Current.GoToAsync(nameof(EditObsNoteStaticPage));
        }

        async void EditObservation(ObsNoteStatic observation)
        {
            // The editor receives the observation's id through the IdObsStr query key.
            await Shell.Current.GoToAsync($"{nameof(EditObsNoteStaticPage)}?{nameof(EditObsNoteStaticViewModel.IdObsStr)}={observation.Id}");
        }

        public override async Task OnAppearing()
        {  
            // Uses >= so that an update stamped at the same instant as the last load still
            // triggers a reload.
            if (BaseModel<ObsNoteStatic>.LastUpdate >= LastLoad)
            {
                IsBusy = true;
            }  
        }
    }

    }
