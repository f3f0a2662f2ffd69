/*
 * Backs the editor for an ObsNoteStatic note. IdObsStr from the Shell query is parsed into IdObs,
 * whose setter looks up the note and replaces Observation when it is found. Save updates the note
 * if it has an Id and inserts it otherwise; Delete asks for confirmation first. Both return to the
 * previous page.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(IdObsStr), nameof(IdObsStr))]
    public class EditObsNoteStaticViewModel : BaseViewModel
    {
        public string IdObsStr
        {
            get => IdObs.ToString();
            set
            {
                if (Guid.TryParse(value, out var id))
                {
                    IdObs = id;
                }
            }
        }

        public Guid IdObs
        {
            get => Observation.Id;
            set
            {
                // The setter waits for the lookup, so Observation is replaced before it returns;
                // an unknown id leaves the default new note in place.
                var observation = ObsNoteStatic.FindAsync(o => o.Id == value).Result;
                if (observation != null)
                {
                    Observation = observation;
                    OnPropertyChanged(nameof(Observation));
                    // Tells bindings on the note's fields to re-read the replacement instance.
                    Observation.OnPropertyChanged(string.Empty);
                }
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        public bool CanDelete
        {
            get => Observation.Id > Guid.Empty;
        }

        public ICommand SaveCommand
        {
            get;
        }

        public ICommand DeleteCommand
        {
            get;
        }

        public ObsNoteStatic Observation
        {
            get; set;
        } = new ObsNoteStatic();

        public EditObsNoteStaticViewModel()
        {
            SaveCommand = new Command(Save);
            DeleteCommand = new Command(Delete);
        }

        async void Save()
        {
            // A non-empty Id means the note is already stored.
            if (Observation.Id != Guid.Empty)
            {
                await Observation.UpdateItemAsync();
            }
            else
            {
                await Observation.InsertAsync();
            }

            await Shell.Current.GoToAsync("..");
        }

        async void Delete()
        {
            bool conf = await Shell.Current.DisplayAlert("حذف ملاحظة", "هل تؤكدون حذف الملاحظة؟", "حذف", "إلغاء");

            if (conf)
            {
                await Observation.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }
    }
}
