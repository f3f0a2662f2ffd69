/*
 * Builds the home page state: today's lessons and the pupils whose birthday is today, both for the
 * current school year, plus the current date shown in the Hijri calendar. OnAppearing reloads the
 * two lists only when lessons, pupils or courses changed after LastLoad, and the isLoading flag
 * makes a call that arrives while a load is running return at once. Tapping a lesson runs
 * EnCoursCommand, which opens the class page with the lesson id and group in the query string.
 */
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Obvolix.Models;
using Buffer = System.Buffer;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace Obvolix.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public List<Emploie> TodayLessons { get; set; }
        public List<Eleve> TodayEleveAnniv { get; set; }
        public string ActualAnneeStr { get; set; }
        /// <summary>
        /// Formats Date with the ar-DZ culture after its calendar is swapped for HijriCalendar, so
        /// the day, month name and year come out as Hijri values.
        /// </summary>
        public string HijriDate
        {
            get
            {
                System.Globalization.HijriCalendar HijriCalendar = new System.Globalization.HijriCalendar();
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("ar-DZ");
                culture.DateTimeFormat.Calendar = HijriCalendar;
                string[] arabMonths = new string[]
                {
                "محرم", "صفر", "ربيع الأول", "ربيع الثاني", "جمادى الأولى", "جمادى الثانية", "رجب", "شعبان", "رمضان", "شوال", "ذو القعدة", "ذو الحجة"

                };
                return Date.ToString("الموافق لـ dd MMMM yyyy", culture);
            }
        }
        /// <summary>
        /// Set once at construction, so HijriDate keeps showing the day the view model was created.
        /// </summary>
        public System.DateTime Date { get; private set; } = System.DateTime.Now;
        public AboutViewModel()
        {
            Title = "الصفحة الرئيسية";
            TodayLessons = new List<Emploie>();
            TodayEleveAnniv = new List<Eleve>();
            EnCoursCommand = new Command<Emploie>(enCours);

        }
        #region fieldes
        bool isLoading = false;


        #endregion
        #region Commands
        public Command<Emploie> EnCoursCommand { get;  }
        #endregion
        #region methodes
        public override async Task OnAppearing()
        {
            if (isLoading)
            { return; }

            isLoading = true;
            // The year text is only re-raised when it changed, which avoids a needless binding
            // refresh on every appearance.
            var anneeStr = Tools.AnneeEnCours?.StringValue;
            if (anneeStr != ActualAnneeStr)
            {
                ActualAnneeStr = anneeStr;
                OnPropertyChanged(nameof(ActualAnneeStr));
            }
            if (Emploie.LastUpdate > LastLoad || Obvolix.Models.Eleve.LastUpdate > LastLoad || Cours.LastUpdate > LastLoad)
            {
                try
                {
                    int dayNum = 0;
                    // Maps Sunday to Thursday onto 1 to 5, e.g. Tuesday gives 3; on Friday and
                    // Saturday dayNum stays 0, so only lessons stored with jour 0 match.
                    switch (System.DateTime.Today.DayOfWeek)
                    {
                        case System.DayOfWeek.Sunday: dayNum = 1; break;
                        case System.DayOfWeek.Monday: dayNum = 2; break;
                        case System.DayOfWeek.Tuesday: dayNum = 3; break;
                        case System.DayOfWeek.Wednesday: dayNum = 4; break;
                        case System.DayOfWeek.Thursday: dayNum = 5; break;

                    }
                    int day = System.DateTime.Today.Day;
                    int month = System.DateTime.Today.Month;
                    List<Emploie> AllEmploie = await Emploie.GetDataAsync();
                    // If the year still cannot be loaded, both lists keep their previous contents.
                    if (Tools.AnneeEnCours == null)
                    {
                        await Tools.GetAnneeAsync();
                    }
                    if (Tools.AnneeEnCours != null)
                    {

                        IEnumerable<Emploie> tLessons = await Emploie.WhereAsync(e => e.jour == dayNum && e.idannee == Tools.AnneeEnCours.Id);
                        TodayLessons = tLessons.OrderBy(e => e.heure).ToList();
                        List<Eleve> elevesList = await Tools.AnneeEnCours.getEleves();
                        // Matches on day and month only, so a pupil born on 14 March of any year
                        // appears every 14 March.
                        TodayEleveAnniv = elevesList.Where(e => e.DateNais.Day == day && e.DateNais.Month == month).ToList();
                        OnPropertyChanged(nameof(TodayLessons));
                        OnPropertyChanged(nameof(TodayEleveAnniv));
                    }

                }
                catch (Exception)
                {

                }


            }
            // LastLoad advances even when nothing was reloaded, so later changes are measured from
            // this call.
            LastLoad = DateTime.Now;
            isLoading = false;
            IsBusy = false;
        }

        private async void enCours(Emploie emploie)
        {
            await Shell.Current.GoToAsync($"{nameof(EnClassePage)}?{nameof(EnClasseViewModel.idEmpStr)}={emploie.Id}&{nameof(EnClasseViewModel.groupe)}={emploie.groupe}");

        }

        #endregion
    }
}
