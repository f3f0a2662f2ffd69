/*
 * Backs the editor for an ObservationPedago record. Parsing idObsStr sets idobs, whose setter
 * fetches the matching observation and, if one exists, swaps it into Observation and refreshes its
 * bindings. save updates a stored record or inserts a new one, and delete runs after a
 * confirmation; both then go back.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(idObsStr), nameof(idObsStr))]
    public class EditObservationPedagoViewModel : BaseViewModel
    {
        public string idObsStr
        {
            get => idobs.ToString();
            set
            {
                if (Guid.TryParse(value, out var id))
                {
                    idobs = id;
                }
            }
        }

        public Guid idobs
        {
            // Returns Guid.Empty when Observation is null.
            get => Observation?.Id ?? Guid.Empty;
            set
            {
                // Waits for the query and takes the first match; with no match, the default new
                // observation stays.
                var observation = ObservationPedago.WhereAsync(o => o.Id == value).Result.FirstOrDefault();
                if (observation != null)
                {
                    Observation = observation;
                    OnPropertyChanged(nameof(Observation));
                    Observation.OnPropertyChanged(string.Empty);
                }
                // Raised whether or not a record was found, since the delete button depends on the
                // Id.
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        public bool CanDelete
        {
            get => Observation.Id != Guid.Empty;
        }

        public Command SaveCommand
        {
            get;
        }

        public Command DeleteCommand
        {
            get;
        }

        public ObservationPedago Observation
        {
            get; set;
        } = new ObservationPedago();

        public EditObservationPedagoViewModel()
        {
            SaveCommand = new Command(save);
            DeleteCommand = new Command(delete);
        }

        async void delete()
        {
            bool conf = await Shell.Current.DisplayAlert("حدف ملاحظة", "هل تؤكدون حذف الملاحظة؟", "حذف", "إلغاء");

            if (conf)
            {
                await Observation.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }

        async void save()
        {
            // A stored record has a non-empty Id, so it is updated rather than inserted.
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
    }
}
