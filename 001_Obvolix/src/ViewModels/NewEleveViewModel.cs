/*
 * Adds or edits a pupil: class, group and seat. Navigation supplies a class id, a group and, for
 * edits, a pupil id. OnApear either loads the stored pupil or applies the group to the new one.
 * Row and Column show the seat one-based and store it zero-based. After saving, any other pupil
 * already in that seat moves to the first free seat of the class, scanning rows of three columns.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(idClaceStr), nameof(idClaceStr))]
    [QueryProperty(nameof(groupe), nameof(groupe))]
    [QueryProperty(nameof(idEleveStr), nameof(idEleveStr))]
    public class NewEleveViewModel : BaseViewModel
    {
        public Guid ideleve { get; set; } = Guid.Empty;
        public int groupe { get; set; } = 1;

        public string idClaceStr
        {
            get => idclace.ToString();
            set
            {
                if (Guid.TryParse(value, out Guid id))
                {
                    idclace = id;
                    OnPropertyChanged(nameof(SelectedIndexClasse));
                }
            }
        }

        public List<Classe> Classes { get; private set; }

        public string idEleveStr
        {
            get => ideleve.ToString();
            set { if (Guid.TryParse(value, out Guid id)) ideleve = id; }
        }

        public int SelectedIndexClasse
        {
            // Gives -1 when Classes is null or no class has idclace, because IndexOf then receives
            // null.
            get => Classes?.IndexOf(Classes.FirstOrDefault(c => c.Id == idclace)) ?? -1;
            // Writes through idClaceStr, so the index change is notified to the view.
            set => idClaceStr = Classes[value].Id.ToString();
        }

        public Guid idclace { get; set; }

        public int Row
        {
            // Stored row 0 shows as 1; shows 0 when there is no pupil.
            get => Eleve?.row + 1 ?? 0;
            set { if (Eleve != null) Eleve.row = value - 1; }
        }

        public int Column
        {
            get => Eleve?.column + 1 ?? 0;
            set { if (Eleve != null) Eleve.column = value - 1; }
        }

        public Eleve Eleve { get; set; }
        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        public NewEleveViewModel()
        {
            SaveCommand = new Command(save);
            CancelCommand = new Command(cancel);
            Title = "إضافة تلميذ";
            Eleve = new Eleve();
            // Query properties are applied only after construction, so these are still the
            // defaults; save and OnApear copy the real values later.
            Eleve.idClasse = idclace;
            Eleve.Groupe = groupe;
            Eleve.DateNais = DateTime.Today.AddYears(-13);
            Classes = BaseModel<Classe>.GetDataAsync().Result;
        }

        public void OnApear()
        {
            if (ideleve != Guid.Empty)
            {
                Title = "تعديل تلميذ";
                // Reads every pupil and filters in memory to find the one being edited.
                Eleve = BaseModel<Eleve>.GetDataAsync().Result.Where(e => e.Id == ideleve).FirstOrDefault();
                idclace = Eleve.idClasse;
                OnPropertyChanged("Title");
                OnPropertyChanged("Eleve");
                OnPropertyChanged(nameof(Row));
                OnPropertyChanged(nameof(Column));
            }
            else
            {
                Eleve.Groupe = groupe;
            }
            OnPropertyChanged("SelectedIndexClasse");
        }

        private async void save()
        {
            if (ideleve == Guid.Empty)
            {
                // Only a new pupil takes its class from the current selection.
                Eleve.idClasse = idclace;
                await Eleve.InsertAsync();
            }
            else
            {
                await Eleve.UpdateItemAsync();
            }

            int newRow = Eleve.row;
            int newCol = Eleve.column;
            var eleves = await Eleve.Classe.GetElevesAsync();
            // Other pupils whose seat matches the saved one, found in a list read after the save.
            var conflictingEleves = eleves.Where(e => e.row == newRow && e.column == newCol && e.Id != Eleve.Id).ToList();

            foreach (var conflicting in conflictingEleves)
            {
                // Searches from row 0, column 0 across columns 0 to 2 and then the next row: with
                // (0,0), (0,1) and (0,2) taken, the pupil moves to (1,0).
                int row = 0;
                int col = 0;
                while (true)
                {
                    if (eleves.Where(e => e.row == row && e.column == col).Count() <= 0)
                    {
                        conflicting.row = row;
                        conflicting.column = col;
                        await conflicting.UpdateItemAsync();
                        break;
                    }
                    col++;
                    if (col > 2)
                    {
                        col = 0;
                        row++;
                    }
                }
            }

            await Shell.Current.GoToAsync("..");
        }

        private async void cancel() => await Shell.Current.GoToAsync("..");
    }
}
