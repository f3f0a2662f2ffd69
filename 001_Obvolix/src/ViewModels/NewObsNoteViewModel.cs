/*
 * Records an observation with a mark, either for one pupil or for every pupil of a class,
 * optionally limited to one group. OnApear loads the selectable observations and presets the
 * observation last used. It copies the subject into the note. In pupil mode it also loads the
 * pupil and that pupil's earlier notes, newest first; in class mode it builds the title from the
 * class. save inserts one note for the pupil, or one copy per pupil of the class, then goes back.
 * A static field carries the last observation from one page instance to the next.
 */
using Obvolix.Models;
using Obvolix.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(idEleveStr), nameof(idEleveStr))]
    [QueryProperty(nameof(idClaceStr), nameof(idClaceStr))]
    [QueryProperty(nameof(groupe), nameof(groupe))]
    [QueryProperty(nameof(matiere), nameof(matiere))]
    public class NewObsNoteViewModel : BaseViewModel
    {
        public Guid ideleve { get; set; } = Guid.Empty;
        public Guid idclace { get; set; } = Guid.Empty;
        /// <summary>
        /// Default subject until navigation supplies one.
        /// </summary>
        public string matiere { get; set; } = Tools.FirstMatieres;

        public string idEleveStr
        {
            get => ideleve.ToString();
            set { if (Guid.TryParse(value, out Guid id)) ideleve = id; }
        }

        public string idClaceStr
        {
            get => idclace.ToString();
            set { if (Guid.TryParse(value, out Guid id)) idclace = id; }
        }

        public Eleve Eleve { get; set; }
        public ObsNote ObsNote { get; set; } = new ObsNote();
        public List<ObsNote> AllObsNotes { get; set; } = new List<ObsNote>();
        /// <summary>
        /// In class mode 0 selects every pupil of the class.
        /// </summary>
        public int groupe { get; set; }
        public string[] Observations { get; private set; } = new string[0];
        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command IncNoteCommand { get; }
        public Command DecNoteCommand { get; }
        public Command SetNoteCommand { get; }
        public Command<ObsNote> DeleteObsNoteCommand { get; }

        public NewObsNoteViewModel()
        {
            SaveCommand = new Command(save);
            CancelCommand = new Command(cancel);
            IncNoteCommand = new Command(incNote);
            DecNoteCommand = new Command(decNote);
            SetNoteCommand = new Command(async () => await setNote());
            DeleteObsNoteCommand = new Command<ObsNote>(deleteObsNote);
        }

        private async void deleteObsNote(ObsNote obsNote)
        {
            bool answer = await Application.Current.MainPage.DisplayAlert("حذف ملاحظة", "هل تؤكدون حذف الملاحظة؟", "حذف", "إلغاء", FlowDirection.RightToLeft);
            if (answer)
            {
                await obsNote.DeleteItemAsync();
                // Reloads the page data so the deleted note leaves the list.
                await OnApear();
            }
        }

        private void incNote()
        {
            // No bounds are applied, so repeated presses can take the mark below zero.
            ObsNote.Note++;
            ObsNote.OnPropertyChanged(nameof(ObsNote.Note));
        }

        private void decNote()
        {
            ObsNote.Note--;
            ObsNote.OnPropertyChanged(nameof(ObsNote.Note));
        }

        private async Task setNote()
        {
            int note = ObsNote.Note;
            string nt = await Shell.Current.DisplayPromptAsync("إضافة ملاحظة", "يرجى كتابة النقطة", "OK", "Cancel", null, -1, Keyboard.Numeric, ObsNote.Note.ToString());
            // A cancelled prompt or non-numeric text fails to parse and leaves the mark unchanged.
            if (int.TryParse(nt, out note))
            {
                ObsNote.Note = note;
                ObsNote.OnPropertyChanged(nameof(ObsNote.Note));
            }
        }

        /// <summary>
        /// Static, so the next observation page starts with the observation saved here.
        /// </summary>
        private static string lastObs = "";

        private async void save()
        {
            // Pupil mode wins when both a pupil id and a class id are supplied.
            if (ideleve != Guid.Empty)
            {
                await ObsNote.InsertAsync();
                await Shell.Current.GoToAsync("..");
                // Recorded after navigation, and only once the insert has completed.
                lastObs = ObsNote.Observation;
            }
            else if (idclace != Guid.Empty)
            {
                // groupe 0 takes the whole class; groupe 2 takes only pupils in group 2.
                var eleves = await BaseModel<Eleve>.WhereAsync(e => e.idClasse == idclace && (groupe == 0 || e.Groupe == groupe));
                if (eleves.Count > 0)
                {
                    // Awaited one by one: a transaction's action cannot await, its inserts ran after the page closed.
                    {
                        foreach (var e in eleves)
                        {
                            // Each pupil gets a fresh note copying date, observation, mark and
                            // subject from the form.
                            var note = new ObsNote()
                            {
                                Date = ObsNote.Date,
                                idEleve = e.Id,
                                Observation = ObsNote.Observation,
                                Note = ObsNote.Note,
                                matiere = ObsNote.matiere
                            };
                            await note.InsertAsync();
                            lastObs = ObsNote.Observation;
                        }
                    }
                }
                await Shell.Current.GoToAsync("..");
            }
        }

        private async void cancel() => await Shell.Current.GoToAsync("..");

        public async Task OnApear()
        {
            var allObser = await BaseModel<ObsNoteStatic>.GetDataAsync();
            Observations = allObser.Select(n => n.observation).ToArray();
            OnPropertyChanged(nameof(Observations));
            // Prefers the last saved observation, then the first stored one, then "".
            ObsNote.Observation = string.IsNullOrEmpty(lastObs) ? Observations.Length > 0 ? Observations[0] : "" : lastObs;
            ObsNote.OnPropertyChanged(nameof(ObsNote.Observation));
            // The subject comes from the navigation query each time the page appears.
            ObsNote.matiere = matiere;

            if (ideleve != Guid.Empty)
            {
                Eleve = await BaseModel<Eleve>.GetAsync(ideleve);
                ObsNote.idEleve = ideleve;
                OnPropertyChanged(nameof(Eleve));
                Title = "ملاحظة للتلميذ : " + Eleve.NomPrenom;
                var allnotes = await BaseModel<ObsNote>.WhereAsync(o => o.idEleve == ideleve);
                AllObsNotes = allnotes.OrderByDescending(o => o.Date).ToList();
                OnPropertyChanged(nameof(AllObsNotes));
            }
            else if (idclace != Guid.Empty)
            {
                var classe = await BaseModel<Classe>.GetAsync(idclace);
                Title = "ملاحظة لتلاميذ القسم: " + classe.Text;
                // The group suffix is added only when a specific group was chosen.
                if (groupe > 0)
                    Title += " ف" + groupe.ToString();
            }
        }
    }
}
