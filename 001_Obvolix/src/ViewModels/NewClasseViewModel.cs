/*
 * Adds or edits a class, made of a level, a number and, in the secondary cycle, a stream. The
 * picker works with a zero-based NiveauIndex that maps onto the one-based level, and every level
 * change rebuilds the stream list. refresh runs on appearing. It lists the numbers 1 to 19 still
 * free at the current level and preselects the first one. In edit mode it then overwrites the form
 * with the stored class. save rejects a new class that duplicates level, number, year and stream,
 * updates an existing one in place, and returns to the previous page.
 */
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(StrId), nameof(StrId))]
    public class NewClasseViewModel : BaseViewModel
    {
        /// <summary>
        /// One-based level; NiveauIndex shows it as niveau - 1, so picker index 2 means level 3.
        /// </summary>
        private int niveau = 1;
        private string _selectedFiliere = "";

        public string StrId
        {
            get => Id != Guid.Empty ? Id.ToString() : string.Empty;
            // A value that does not parse puts the form into add mode with Guid.Empty.
            set { if (Guid.TryParse(value, out Guid id)) Id = id; else Id = Guid.Empty; }
        }

        public Guid Id { get; set; } = Guid.Empty;
        public int Num { get; set; }

        public int NiveauIndex
        {
            get => niveau - 1;
            set
            {
                niveau = value + 1;
                OnPropertyChanged("NiveauIndex");
                UpdateFilieres();
            }
        }

        public bool IsFiliereVisible => Tools.IsSecondaryCycle;

        public ObservableCollection<string> FilieresList { get; } = new ObservableCollection<string>();

        public string SelectedFiliere
        {
            get => _selectedFiliere;
            set { _selectedFiliere = value; OnPropertyChanged("SelectedFiliere"); }
        }

        public void UpdateFilieres()
        {
            FilieresList.Clear();
            if (!IsFiliereVisible)
            {
                SelectedFiliere = "";
                return;
            }
            foreach (var f in Tools.GetFilieresForNiveau(niveau))
                FilieresList.Add(f);
            // A selection that is still valid for the new level is kept; otherwise the first
            // stream is picked, or "" when the level has none.
            if (string.IsNullOrEmpty(SelectedFiliere) || !FilieresList.Contains(SelectedFiliere))
                SelectedFiliere = FilieresList.FirstOrDefault() ?? "";
        }

        public ObservableCollection<int> NumClasses { get; private set; } = new();
        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        public NewClasseViewModel()
        {
            Title = "إضافة قسم";
            CancelCommand = new Command(cancel);
            SaveCommand = new Command(save);
        }

        private async void cancel() => await Shell.Current.GoToAsync("..");

        private async void save()
        {
            // Outside the secondary cycle the stream is stored as "", so the duplicate check
            // compares against "".
            string filiereToSave = IsFiliereVisible ? (SelectedFiliere ?? "") : "";

            if (Id == Guid.Empty)
            {
                // A class counts as a duplicate when level, number, current year and stream all
                // match.
                var existing = await BaseModel<Classe>.FindAsync(c => c.Niveau == niveau && c.Num == Num && c.idannee == Tools.AnneeEnCours.Id && c.filiere == filiereToSave);
                if (existing != null)
                {
                    await Shell.Current.DisplayAlert("تنبيه", "هذا القسم موجود مسبقاً", "موافق");
                    return;
                }
                Classe cl = new Classe { Niveau = niveau, Num = Num, filiere = filiereToSave };
                await cl.InsertAsync();
            }
            else
            {
                var cl = await BaseModel<Classe>.FindAsync(c => c.Id == Id);
                cl.Niveau = niveau;
                cl.Num = Num;
                cl.filiere = filiereToSave;
                await cl.UpdateItemAsync();
            }

            await Shell.Current.GoToAsync("..");
        }

        public async Task refresh()
        {
            UpdateFilieres();
            var list = await Tools.AnneeEnCours.getClasses();
            NumClasses.Clear();
            // Scans numbers 1 to 19 at the current level, ignoring stream: with classes 1 and 2
            // taken, the list starts at 3 and Num becomes 3.
            for (int i = 1; i < 20; i++)
                if (list.Where(c => c.Niveau == niveau && c.Num == i).Count() <= 0)
                    NumClasses.Add(i);
            if (NumClasses.Count > 0) { Num = NumClasses[0]; OnPropertyChanged(nameof(Num)); }
            OnPropertyChanged("NumClasses");

            if (Id != Guid.Empty)
            {
                var cl = await BaseModel<Classe>.FindAsync(c => c.Id == Id);
                if (cl != null)
                {
                    Num = cl.Num;
                    // The level is set first because that rebuilds the streams; the stored stream
                    // is then applied, so the rebuild cannot replace it.
                    NiveauIndex = cl.Niveau - 1;
                    SelectedFiliere = cl.filiere ?? "";
                    OnPropertyChanged("Num");
                    OnPropertyChanged("NiveauIndex");
                    OnPropertyChanged("SelectedFiliere");
                }
            }
            IsBusy = false;
        }

        public override async Task OnAppearing() => await refresh();
    }
}
