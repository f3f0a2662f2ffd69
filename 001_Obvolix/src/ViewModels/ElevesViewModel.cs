/*
 * Loads the year's classes and picks the selected class, or the first one when none is set. It
 * lists that class's pupils, filtered by group and sorted by surname and then first name. Setting
 * strId or Groupe from the query clears LastLoad so the next OnAppearing reloads, while a picker
 * change reloads at once. The commands open the pupil pages with ids in the query string, move a
 * pupil between groups, or import pupils from a photo; the group move and the import then reload.
 */
using Microsoft.Maui.Media;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Pupils of one class (strId), all of them (Groupe 0) or one group (1 or 2). Opened without a
    /// class, it shows the first class of the year; the picker changes it.
    /// </summary>
    [QueryProperty(nameof(strId), nameof(strId))]
    [QueryProperty(nameof(Groupe), nameof(Groupe))]
    public class ElevesViewModel : BaseViewModel
    {
        Guid idClasse = Guid.Empty;
        public string strId
        {
            get => idClasse.ToString();
            set
            {
                // A string that does not parse leaves idClasse as Guid.Empty, and LoadAsync then
                // falls back to the first class.
                Guid.TryParse(value, out idClasse);
                // Resetting LastLoad makes the next OnAppearing reload for the new class.
                LastLoad = DateTime.MinValue;
            }
        }

        int groupe;
        public int Groupe
        {
            get => groupe;
            set
            {
                SetProperty(ref groupe, value);
                LastLoad = DateTime.MinValue;
            }
        }

        public List<Classe> Classes { get; set; } = new();
        public Classe Classe { get; set; }
        public List<Eleve> Eleves { get; set; } = new();

        public int SelectedIndexClasse
        {
            // Returns -1 while the selected class is not in Classes, for example before the first
            // load.
            get => Classes.FindIndex(c => c.Id == idClasse);
            set
            {
                // LoadAsync raises SelectedIndexClasse again. Ignoring the index of the class
                // already selected stops that from starting another load, and an out-of-range
                // index is ignored as well.
                if (value < 0 || value >= Classes.Count || Classes[value].Id == idClasse)
                    return;
                idClasse = Classes[value].Id;
                _ = LoadAsync();
            }
        }

        public Command RefreshCommand { get; }
        public Command AddEleveCommand { get; }
        public Command<Eleve> OpenEleveCommand { get; }
        public Command<Eleve> EditEleveCommand { get; }
        public Command<Eleve> ChangeGroupeCommand { get; }
        public Command ImportImageCommand { get; }

        public ElevesViewModel()
        {
            Title = "قوائم التلاميذ";
            RefreshCommand = new Command(async () => await LoadAsync());
            // The current class id and group go to the new pupil page in the query string.
            AddEleveCommand = new Command(async () => await Shell.Current.GoToAsync($"{nameof(NewElevePage)}?{nameof(NewEleveViewModel.idClaceStr)}={idClasse}&{nameof(NewEleveViewModel.groupe)}={Groupe}"));
            OpenEleveCommand = new Command<Eleve>(async e => await Shell.Current.GoToAsync($"{nameof(NotePage)}?{nameof(NoteViewModel.idEleveStr)}={e.Id}"));
            EditEleveCommand = new Command<Eleve>(async e => await Shell.Current.GoToAsync($"{nameof(NewElevePage)}?{nameof(NewEleveViewModel.idEleveStr)}={e.Id}"));
            ChangeGroupeCommand = new Command<Eleve>(async e => await ChangeGroupeAsync(e));
            ImportImageCommand = new Command(async () => await ImportImageAsync());
        }

        /// <summary>
        /// Moves a pupil to the other group (1 and 2; a pupil in no group goes to group 1).
        /// </summary>
        async Task ChangeGroupeAsync(Eleve eleve)
        {
            // Group 1 becomes 2, group 2 becomes 1, and group 0 becomes 1.
            eleve.Groupe = eleve.Groupe == 1 ? 2 : 1;
            await eleve.UpdateItemAsync();
            await LoadAsync();
        }

        /// <summary>
        /// Pupils read by the server from a photo of a class list are added to the class.
        /// </summary>
        async Task ImportImageAsync()
        {
            // Without a loaded class, or when the login check fails, nothing happens.
            if (Classe == null || !await Tools.EnsureUserLoggedInAsync())
                return;
            var photo = await MediaPicker.Default.PickPhotoAsync();
            if (photo == null)
                return;
            IsBusy = true;
            try
            {
                // A null result means the list could not be read; otherwise the alert shows how
                // many pupils were added.
                var eleves = await ApiRouterService.Instance.SendImageAndSaveElevesAsync(photo.FullPath, Classe);
                await Shell.Current.DisplayAlertAsync(Title, eleves == null ? "تعذرت قراءة القائمة" : $"تمت إضافة {eleves.Count} تلميذ", "موافق");
            }
            finally
            {
                IsBusy = false;
            }
            // The list reloads after the alert, whether or not the import succeeded.
            await LoadAsync();
        }

        public async Task LoadAsync()
        {
            if (Tools.AnneeEnCours == null)
                return;
            Classes = await Tools.AnneeEnCours.getClasses();
            // Without a selected class, the first class of the year is taken; a year with no
            // classes leaves Classe null and the list empty.
            if (idClasse == Guid.Empty && Classes.Count > 0)
                idClasse = Classes[0].Id;
            Classe = Classes.FirstOrDefault(c => c.Id == idClasse);
            var eleves = Classe == null ? new List<Eleve>() : await Classe.GetElevesAsync();
            // Groupe 0 keeps every pupil; 1 or 2 keeps only that group.
            Eleves = eleves.Where(e => Groupe == 0 || e.Groupe == Groupe).OrderBy(e => e.Nom).ThenBy(e => e.Prenom).ToList();
            Title = Classe == null ? "قوائم التلاميذ" : Groupe == 0 ? Classe.Text : $"{Classe.Text} - الفوج {Groupe}";
            // Classes, Classe and Eleves are plain properties, so their changes are raised here,
            // after all of them are set.
            OnPropertyChanged(nameof(Classes));
            OnPropertyChanged(nameof(SelectedIndexClasse));
            OnPropertyChanged(nameof(Classe));
            OnPropertyChanged(nameof(Eleves));
            LastLoad = DateTime.Now;
        }

        public override async Task OnAppearing()
        {
            // The static stamps are compared with this view model's last load. If the view model
            // loaded at 10:00 and a pupil was saved at 10:05, Eleve.LastUpdate is later and the
            // list reloads; a change to classes does the same.
            if (LastLoad <= Eleve.LastUpdate || LastLoad <= Classe.LastUpdate)
                await LoadAsync();
        }
    }
}
