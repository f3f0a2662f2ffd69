/*
 * Edits one timetable slot chosen by day and hour. Setting jour or heure triggers setEmp. setEmp
 * looks up a stored slot at that day and hour in the current year. If it finds one, it copies that
 * slot's fields and Id onto the edited object, which switches the page to update mode. Otherwise
 * it clears the Id so save inserts. The class list is empty until RefreshCommand loads the current
 * year's classes. SelectedClasseIndex maps picker positions onto that list. Three boolean flags
 * expose the group as radio buttons.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(jour), nameof(jour))]
    [QueryProperty(nameof(heure), nameof(heure))]
    public class NewEmploieViewModel : BaseViewModel
    {
        /// <summary>
        /// Update mode follows the Id that setEmp writes after each day or hour change.
        /// </summary>
        public bool IsUpdating => Emploie?.Id != Guid.Empty;

        public int jour
        {
            get => Emploie.jour;
            // The value is written before the lookup because setEmp reads jour and heure back
            // through these properties.
            set { Emploie.jour = value; OnPropertyChanged("jour"); setEmp(); }
        }

        public int heure
        {
            get => Emploie.heure;
            set { Emploie.heure = value; OnPropertyChanged("heure"); setEmp(); }
        }

        public Emploie Emploie { get; set; }

        public string Matiere
        {
            get => Emploie.matiere;
            // The slot lookup does not run here, so the typed subject is kept.
            set { Emploie.matiere = value; }
        }

        public List<Classe> Classes { get; private set; }

        public int SelectedClasseIndex
        {
            get
            {
                // -1 when no class is set or the class is not in the loaded list, which is empty
                // before refresh.
                if (Emploie.Classe == null) return -1;
                var cl = Classes.Where(c => c.Id == Emploie.idclace).FirstOrDefault();
                if (cl == null) return -1;
                int index = Classes.IndexOf(cl);
                return index;
            }
            set
            {
                // An out-of-range index, such as -1 from a cleared picker, removes the class.
                if (value >= 0 && value < Classes.Count)
                    Emploie.Classe = Classes[value];
                else
                    Emploie.Classe = null;
                OnPropertyChanged(nameof(SelectedClasseIndex));
            }
        }


        public bool IsGroupe1
        {
            get => Emploie.groupe == 1;
            // Only true is applied, so the false a radio button sends when it is unchecked cannot
            // overwrite the group; 0 means no group.
            set { if (value) Emploie.groupe = 1; }
        }

        public bool IsGroupe2
        {
            get => Emploie.groupe == 2;
            set { if (value) Emploie.groupe = 2; }
        }

        public bool IsNoGroupe
        {
            get => Emploie.groupe == 0;
            set { if (value) Emploie.groupe = 0; }
        }

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command RefreshCommand { get; }
        public Command DeleteEmploieCommand { get; }

        public NewEmploieViewModel()
        {
            Emploie = new Emploie();
            Classes = new List<Classe>();
            SaveCommand = new Command(save);
            CancelCommand = new Command(cancel);
            RefreshCommand = new Command(refresh);
            DeleteEmploieCommand = new Command(deleteEmploie);
        }

        private async void save()
        {
            if (Emploie.Classe == null)
            {
                await Shell.Current.DisplayAlert("خطأ", "يرجى اختيار قسم", "موافق");
                return;
            }

            // Day and hour must both be positive before anything is written.
            if (Emploie.jour <= 0 || Emploie.heure <= 0)
            {
                await Shell.Current.DisplayAlert("خطأ", "يرجى اختيار اليوم والساعة", "موافق");
                return;
            }

            // The Id left by setEmp decides between insert and update.
            if (!IsUpdating)
                await Emploie.InsertAsync();
            else
                await Emploie.UpdateItemAsync();

            await Shell.Current.GoToAsync("..");
        }

        private async void cancel() => await Shell.Current.GoToAsync("..");

        private async void refresh()
        {
            Classes = await Tools.AnneeEnCours.getClasses();
            OnPropertyChanged(nameof(Classes));
            OnPropertyChanged(nameof(SelectedClasseIndex));
        }

        /// <summary>
        /// Runs after every day or hour change. It completes after the setter returns.
        /// </summary>
        private async void setEmp()
        {
            // Only the first slot found for this day, hour and year is used.
            var list = await BaseModel<Emploie>.WhereAsync(e => e.jour == jour && e.heure == heure && e.idannee == Tools.AnneeEnCours.Id);
            var item = list.FirstOrDefault();
            if (item != null)
            {
                // Fields are copied onto the same Emploie instance, so the day and hour just set
                // stay in place and existing bindings keep pointing at it.
                Emploie.idclace = item.idclace;
                Emploie.groupe = item.groupe;
                Emploie.matiere = item.matiere;
                Emploie.salle = item.salle;
                Emploie.emploieType = item.emploieType;
                Emploie.Id = item.Id;
                Emploie.OnPropertyChanged(string.Empty);
                OnPropertyChanged("SelectedClasseIndex");
                OnPropertyChanged(nameof(IsGroupe1));
                OnPropertyChanged(nameof(IsGroupe2));
                OnPropertyChanged(nameof(IsNoGroupe));
            }
            else
            {
                // With no stored slot only the Id is cleared; fields copied from a previous slot
                // remain in the form.
                Emploie.Id = Guid.Empty;
            }
            OnPropertyChanged(nameof(IsUpdating));
        }
        private async void deleteEmploie()
        {
            bool answer = await Application.Current.MainPage.DisplayAlert("حذف حصة", "هل تؤكدون حذف الحصة؟", "حذف", "إلغاء", FlowDirection.RightToLeft);
            if (answer)
            {
                // The delete runs at once, and the page then returns without saving.
                await Emploie.DeleteItemAsync();
                IsBusy = true;
                await Shell.Current.GoToAsync("..");
            }
        }
    }
}
