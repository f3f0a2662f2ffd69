/*
 * Records that a course was finished for one class and group, as a CoursFini record that can be
 * created, edited or deleted. Shell navigation sets the string query properties, which are parsed
 * into Guids. Setting the course id loads the classes of that course's level, and setting the
 * schedule id fills in the class, date and hour. Changing the group, the selected class or the
 * record id calls refreshCours, which swaps the model for a stored record with the same course,
 * class and group, or resets it to a blank one. Save inserts or updates the record depending on
 * whether its Id is empty, then navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Shell assigns these properties from the query keys of the same names, and each string setter
    /// ignores a value that does not parse as a Guid.
    /// </summary>
    [QueryProperty(nameof(idCoursStr), nameof(idCoursStr))]
    [QueryProperty(nameof(idClasseStr), nameof(idClasseStr))]
    [QueryProperty(nameof(Groupe), nameof(Groupe))]
    [QueryProperty(nameof(idEmpStr), nameof(idEmpStr))]






    public class FiniCoursViewModel : BaseViewModel
    {
        public string idCoursStr
        {
            get => idcours.ToString();
            set
            {
                // A value that does not parse leaves the course id as it was, so an unparsable
                // parameter cannot clear an id that was already set.
                if (Guid.TryParse(value, out Guid result))
                {
                    idcours = result; // الخاصية الحقيقية
                }
            }
        }

        public string idClasseStr
        {
            get => idclasse.ToString();
            set
            {
                if (Guid.TryParse(value, out Guid result))
                {
                    idclasse = result; // الخاصية الحقيقية
                }
            }
        }


        public string idEmpStr { 
            get => idemp.ToString();
            set
            {
                if (Guid.TryParse(value, out Guid result))
                {
                    idemp = result;

                }
            }
                
                
        }

        Guid _idemp=Guid.Empty;
        /// <summary>
        /// Setting a schedule id blocks on the lookup and copies the entry's class and hour. Date
        /// is set before Time, so model.date ends up as today at the scheduled hour; for example,
        /// HeureJour 10 gives today at 10:00:00. SelectedIndexClasse finds the class only if
        /// idcours has already filled Classes. If no entry matches, only the id is stored.
        /// </summary>
        public Guid idemp
        {
            set
            {
                _idemp=value;
               Emploie em=Models.BaseModel<Emploie>.WhereAsync(e=>e.Id==_idemp).Result.FirstOrDefault();
                if (em!=null)
                {
                    idclasse = em.idclace;
                    Date=DateTime.Now; 
                    Time = TimeSpan.FromHours(em.HeureJour);
                   OnPropertyChanged("SelectedIndexClasse");
                    OnPropertyChanged("Date");
                    OnPropertyChanged("Time");
                    OnPropertyChanged("Groupe");

                }
            }
            get { return _idemp; }
        }
        /// <summary>
        /// The course id is stored on the model. Classes then becomes the current year's classes
        /// whose Niveau matches the course's niveau, or an empty list when the id matches no
        /// course.
        /// </summary>
        public Guid idcours
        {
            get { return Model.idcours; }
            set
            {
                Model.idcours = value;
                Cours cours = Models.BaseModel<Cours>.GetDataAsync().Result.Where((c) => { return c.Id == value; }).FirstOrDefault();
                if (cours != null)
                {
                    Classes = (from c in Tools.AnneeEnCours.getClasses().Result where c.Niveau == cours.niveau select c).ToList();




                }
                else
                {
                    Classes = new List<Classe>();

                }
                OnPropertyChanged("Classes");
            }
        }
        DateTime _date;
        CoursFini model;
        TimeSpan _time;
        /// <summary>
        /// True only when the model has a stored Id, meaning an existing record was loaded or
        /// adopted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return model.Id != Guid.Empty;
            }
        }

        /// <summary>
        /// Changing the group looks again for a stored record with the current course and class and
        /// the new group.
        /// </summary>
        public int Groupe
        {
            get
            {
                return model?.groupe ?? 0;
            }
            set
            {
                model.groupe = value;
                refreshCours(model.idclasse);
            }
        }
        /// <summary>
        /// The getter does a linear search of Classes and returns -1 when the model's class is not
        /// listed. The setter ignores out-of-range indexes such as -1.
        /// </summary>
        public int SelectedIndexClasse
        {
            get
            {
                for (int i = 0; i < Classes.Count; i++)
                {
                    if (Classes[i].Id == model.idclasse)
                    {
                        return i;
                    }
                }
                return -1;
            }
            set
            {
                if (value < 0 || value >= Classes.Count)
                {
                    return;
                }
                Classe cl=Classes[value];
                idclasse = cl.Id;
                refreshCours(cl.Id);

            }
        }


        /// <summary>
        /// Date and Time each rebuild model.date from the calendar day in _date and the hours,
        /// minutes and seconds in _time, so either half can change without losing the other.
        /// Fractions of a second are dropped.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                this._date = value;
                model.date = new DateTime(_date.Year, _date.Month, _date.Day, _time.Hours, _time.Minutes, _time.Seconds);
            }
        }

        public TimeSpan Time
        {
            get
            {
                return _time;
            }
            set
            {
                this._time = value;
                model.date = new DateTime(_date.Year, _date.Month, _date.Day, _time.Hours, _time.Minutes, _time.Seconds); ;

            }
        }
        /// <summary>
        /// After the Id is set, refreshCours may replace the whole model if a different record
        /// matches the current course, class and group.
        /// </summary>
        public Guid idCoursFini
        {
            get => Model.Id; set
            {
                Model.Id = value;
                refreshCours(model.idclasse);
            }
        }
        public List<Classe> Classes { get; private set; }
        public CoursFini Model
        {
            get
            {
                return model;
            }
            set
            {
                this.model = value;
                OnPropertyChanged("Model");
            }
        }

        public Guid idclasse
        {
            get
            {
                return Model.idclasse;
            }
            set
            {
                Model.idclasse = value;

            }
        }
        public string obs
        {
            get
            {
                return Model.obs;
            }
            set
            {
                Model.obs = value;
                OnPropertyChanged("obs");
            }
        }
        /// <summary>
        /// _time and _date are set directly from the new model's date so that the first Date or
        /// Time edit combines matching halves.
        /// </summary>
        public FiniCoursViewModel()
        {
            Model = new CoursFini() { date = DateTime.Now};
            _time=model.date.TimeOfDay;
            _date = model.date;
            SaveCommand = new Command(async () => await save());
            CancelCommand = new Command(async () => await cancel());

            DeleteCommand = new Command(async () => await delete());
            Classes = new List<Classe>();





        }
        /// <summary>
        /// Finds a stored record for the current course, the given class and the model's group. If
        /// one is found with another Id, it is adopted. If none is found and the model was a stored
        /// record, it is replaced by a blank one dated today at midnight. A blank model with no
        /// match keeps the user's unsaved edits.
        /// </summary>
        private void refreshCours(Guid idclasse)
        {
            CoursFini existing = Models.BaseModel<CoursFini>.GetDataAsync().Result.Where((cf) => { return cf.idcours == idcours && cf.idclasse == idclasse && cf.groupe == model.groupe; }).FirstOrDefault();
            if (existing != null)
            {
                if (model.Id != existing.Id)
                {
                    // The field is assigned directly, so the notifications below are raised by
                    // hand for every dependent binding.
                    model = existing;
                    _time = model.date.TimeOfDay;
                    _date = model.date;

                    OnPropertyChanged("Model");
                    OnPropertyChanged("obs");
                    OnPropertyChanged("CanDelete");
                    OnPropertyChanged("obs");
                    OnPropertyChanged("Groupe");
                    OnPropertyChanged("SelectedIndexClasse");
                    OnPropertyChanged("Date");
                    OnPropertyChanged("Time");

                }
            }
            else
            {
                if (model.Id != Guid.Empty)
                {
                    // Groupe is read before the replacement, so the new record keeps the previous
                    // group.
                    Model = new CoursFini() { date = DateTime.Today, idclasse = idclasse, idcours = idcours, groupe = Groupe };
                    _time = model.date.TimeOfDay;
                    _date = model.date;
                    OnPropertyChanged("Model");
                    OnPropertyChanged("obs");
                    OnPropertyChanged("CanDelete");
                    OnPropertyChanged("obs");
                    OnPropertyChanged("Groupe");
                    OnPropertyChanged("SelectedIndexClasse");
                    OnPropertyChanged("Date");
                    OnPropertyChanged("Time");
                }

            }
        }
        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command DeleteCommand { get; }
        /// <summary>
        /// An empty Id means the record was never stored, so it is inserted; otherwise the existing
        /// row is updated.
        /// </summary>
        private async Task save()
        {
            if (model.Id == Guid.Empty)
            {
                await model.InsertAsync();
            }
            else
            {
                await model.UpdateItemAsync();
            }


            await Shell.Current.GoToAsync("..");
        }
        private async Task cancel()
        {
            await Shell.Current.GoToAsync("..");
        }
        private async Task delete()
        {
            // The record is deleted and the page popped only if the user accepts the right-to-left
            // confirmation dialog.
            bool confirmed = await Application.Current.MainPage.DisplayAlert("حذف اتمام الدرس", "هل تؤكدون حذف اتمام الدرس؟", "حذف", "إلغاء",FlowDirection.RightToLeft);
            if (confirmed)
            {
                await Model.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }

        }
    }
}
