/*
 * Drives a classroom screen for one class session. Shell navigation passes a group number and a
 * schedule-entry id, and the refresh method then works out the schedule entry and the class from
 * them. It loads that class's students, filtered by group when one is given, and marks anyone with
 * an absence record dated today. It lays the students out as a grid of columns, rows and two-seat
 * desks. It then picks a course for the class level and builds a timed list of its steps starting
 * at BeginTime, which a five-second timer keeps re-announcing so progress bindings advance.
 * Commands move to other pages, record absences or query the AI service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Views;
using Obvolix.Services;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Shell copies the query parameters named groupe and idEmpStr into the properties of the same
    /// name when this page is the navigation target.
    /// </summary>
    [QueryProperty(nameof(groupe), nameof(groupe))]
    [QueryProperty(nameof(idEmpStr), nameof(idEmpStr))]
    public class EnClasseViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor but started only at the end of a complete refresh, and
        /// stopped at the start of each refresh, so progress notifications pause while data
        /// reloads.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Taken once, when the view model is constructed; this time of day anchors the start time
        /// of the first course step.
        /// </summary>
        private TimeSpan _beginTime = DateTime.Now.TimeOfDay;
        private int _groupe = 0;
        private Cours _cours;
        private string _inClassAiQuestion = string.Empty;
        private string _inClassAiAnswer = string.Empty;
        private bool _isAiThinking;
        private Classe _selectedClasse;

        /// <summary>
        /// Bridge for the navigation query string: a value that does not parse as a Guid is ignored
        /// and idemp keeps its previous value.
        /// </summary>
        public string idEmpStr
        {
            get => idemp.ToString();
            set
            {
                if (Guid.TryParse(value, out var gid))
                {
                    idemp = gid;
                }
            }
        }

        /// <summary>
        /// Read by refresh only while Emploie is still null; OnClasseChanged overwrites it when it
        /// finds a stored schedule entry for a newly chosen class.
        /// </summary>
        public Guid idemp { get; set; }
        public Emploie Emploie { get; private set; }

        public ObservableCollection<Classe> Classes { get; set; } = new ObservableCollection<Classe>();

        /// <summary>
        /// Zero means no group filter, because refresh narrows the students only when this is
        /// greater than zero. Setting it also flags the view model busy until a refresh finishes.
        /// </summary>
        public int groupe
        {
            get { return _groupe; }
            set
            {
                _groupe = value;
                OnPropertyChanged(nameof(groupe));
                IsBusy = true;
            }
        }

        public DateTime Date { get; private set; } = DateTime.Now;

        /// <summary>
        /// Changing the start time re-times the already loaded Details in place rather than
        /// reloading them.
        /// </summary>
        public TimeSpan BeginTime
        {
            get { return _beginTime; }
            set
            {
                _beginTime = value;
                OnPropertyChanged(nameof(BeginTime));
                UpdateDetailsTiming();
            }
        }

        /// <summary>
        /// The class-change handler runs only for a real change to a non-null class. Refresh writes
        /// _selectedClasse directly so it can align the selection without starting this handler and
        /// a nested refresh.
        /// </summary>
        public Classe SelectedClasse
        {
            get => _selectedClasse;
            set
            {
                if (_selectedClasse != value)
                {
                    _selectedClasse = value;
                    OnPropertyChanged(nameof(SelectedClasse));
                    if (value != null)
                    {
                        OnClasseChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// The setter starts LoadCourseDetailsAsync without awaiting it, so several loads can
        /// overlap. The loader checks the course id again after each await to drop stale results.
        /// Setting null clears Details.
        /// </summary>
        public Cours Cours
        {
            get
            {
                return _cours;
            }
            set
            {
                _cours = value;
                OnPropertyChanged(nameof(Cours));
                _ = LoadCourseDetailsAsync();
            }
        }

        public ObservableCollection<Cours> AvailableCourses { get; set; } = new ObservableCollection<Cours>();

        /// <summary>
        /// A structure holding columns, and within each column, a sequence of rows.
        /// Each row has 2 seats (left and right).
        /// </summary>
        public List<ClassroomColumn> GridColumns { get; set; } = new List<ClassroomColumn>();

        /// <summary>
        /// Set only by BuildSeatingGrid, and left at its previous value when the class has no
        /// students.
        /// </summary>
        public int TotalRowCount { get; private set; }

        public int TotalColumnCount { get; private set; }

        // Set of student identifiers who are already absent in the current period (today's session).
        public HashSet<Guid> AbsentStudentIds { get; } = new HashSet<Guid>();

        public string InClassAiQuestion
        {
            get => _inClassAiQuestion;
            set
            {
                _inClassAiQuestion = value;
                OnPropertyChanged(nameof(InClassAiQuestion));
            }
        }

        public string InClassAiAnswer
        {
            get => _inClassAiAnswer;
            set
            {
                _inClassAiAnswer = value;
                OnPropertyChanged(nameof(InClassAiAnswer));
                OnPropertyChanged(nameof(HasAiAnswer));
            }
        }

        /// <summary>
        /// Not stored; the InClassAiAnswer setter raises its change notification.
        /// </summary>
        public bool HasAiAnswer => !string.IsNullOrWhiteSpace(InClassAiAnswer);

        public bool IsAiThinking
        {
            get => _isAiThinking;
            set
            {
                _isAiThinking = value;
                OnPropertyChanged(nameof(IsAiThinking));
            }
        }

        public List<DetailCoursWithTime> Details { get; private set; } = new List<DetailCoursWithTime>();

        /// <summary>
        /// Formats Date with the Hijri calendar under the ar-DZ culture. The pattern mixes literal
        /// text with day, month and year fields. Any exception, such as the culture refusing this
        /// calendar, yields an empty string instead of failing the binding.
        /// </summary>
        public string HijriDate
        {
            get
            {
                try
                {
                    var hijri = new System.Globalization.HijriCalendar();
                    var daCulture = new System.Globalization.CultureInfo("ar-DZ");
                    daCulture.DateTimeFormat.Calendar = hijri;
                    return Date.ToString("الموافق لـ dd MMMM yyyy", daCulture);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public Command FinCoursCommand { get; }
        public Command RefreshCommand { get; }
        public Command AddObsCommand { get; }
        public Command<Eleve> ActionEleveCommand { get; }
        public Command AskInClassAiCommand { get; }
        public Command OpenResourcesCommand { get; }

        public EnClasseViewModel()
        {
            FinCoursCommand = new Command(finCours);
            RefreshCommand = new Command(async () => await refresh());
            AddObsCommand = new Command(addObs);
            ActionEleveCommand = new Command<Eleve>(actionEleve);
            AskInClassAiCommand = new Command(async () => await ExecuteAskInClassAiAsync());
            // Each value falls back step by step: the subject goes from the schedule entry to the
            // first taught subject, then to empty; the level goes from the selected class to the
            // entry's class, then to 0. Text values are escaped for the query string.
            OpenResourcesCommand = new Command(async () =>
            {
                string matiere = Emploie?.matiere ?? Tools.FirstMatieres ?? "";
                int niveau = SelectedClasse?.Niveau ?? Emploie?.Classe?.Niveau ?? 0;
                string coursTitle = Cours?.titre ?? "";
                string filiere = Cours?.filiere ?? "";
                await Shell.Current.GoToAsync($"{nameof(CoursResourcesPage)}?matiere={Uri.EscapeDataString(matiere)}&niveau={niveau}&coursTitle={Uri.EscapeDataString(coursTitle)}&filiere={Uri.EscapeDataString(filiere)}");
            });
            
            timer = new System.Timers.Timer(TimeSpan.FromSeconds(5));
            timer.AutoReset = true;
            // RestPours and IsEnd are computed from the current clock on every read, so nothing
            // changes them; this re-announces them every five seconds so bound progress indicators
            // move.
            timer.Elapsed += (sender, e) =>
            {
                foreach (var detail in Details)
                {
                    detail.OnPropertyChanged(nameof(DetailCoursWithTime.RestPours));
                    detail.OnPropertyChanged(nameof(DetailCoursWithTime.IsEnd));
                }
            };
        }

        /// <summary>
        /// Does nothing unless both a course and a schedule entry are known; otherwise it passes
        /// the course id, the group and the entry id to the end-of-course page.
        /// </summary>
        private async void finCours()
        {
            if (Cours != null && Emploie != null)
            {
                await Shell.Current.GoToAsync($"{nameof(FiniCoursPage)}?{nameof(FiniCoursViewModel.idCoursStr)}={Cours.Id}&{nameof(FiniCoursViewModel.Groupe)}={groupe}&{nameof(FiniCoursViewModel.idEmpStr)}={Emploie.Id}");
            }
        }

        /// <summary>
        /// Acts only when the chosen class differs from the current schedule entry's class. The
        /// lookup filters on class id alone, so the first stored entry for that class is used
        /// whatever its day. With no match, an in-memory entry is built for today with the first
        /// taught subject, and idemp is left unchanged.
        /// </summary>
        private async void OnClasseChanged(Classe newClasse)
        {
            if (newClasse == null) return;

            if (Emploie == null || Emploie.idclace != newClasse.Id)
            {
                var matchingEmploie = (await Emploie.WhereAsync(e => e.idclace == newClasse.Id)).FirstOrDefault();
                if (matchingEmploie != null)
                {
                    Emploie = matchingEmploie;
                    idemp = matchingEmploie.Id;
                }
                else
                {
                    // Emploie du jour introuvable pour cette classe : utiliser la 1ère matière enseignée
                    Emploie = new Emploie
                    {
                        Id = Guid.NewGuid(),
                        idclace = newClasse.Id,
                        Classe = newClasse,
                        matiere = Tools.FirstMatieres ?? "",
                        jour = (int)DateTime.Now.DayOfWeek
                    };
                }
                OnPropertyChanged(nameof(Emploie));
                
                // Demander un rafraîchissement complet des cours associés à la classe
                _cours = null;
                Cours = null;
                await refresh();
            }
        }

        /// <summary>
        /// Title is reset on each call, so class and group suffixes do not accumulate. The early
        /// returns leave the timer stopped.
        /// </summary>
        private async Task refresh()
        {
            timer.Stop();
            Title = "في القسم ";
            
            // Charger la liste des classes si elle est vide
            if (Tools.AnneeEnCours != null && Classes.Count == 0)
            {
                var mClasses = await Tools.AnneeEnCours.getClasses();
                Classes.Clear();
                foreach (var c in mClasses)
                {
                    Classes.Add(c);
                }
                OnPropertyChanged(nameof(Classes));
            }

            if (idemp != Guid.Empty && Emploie == null)
            {
                Emploie = await Emploie.GetAsync(idemp);
            }

            Classe currentClasse;

            // With a schedule entry, the selection is matched to its class, falling back to the
            // entry's own Classe object. Without one, selecting the first class runs
            // OnClasseChanged, which creates an entry and calls refresh again, so this call stops
            // here.
            if (Emploie != null)
            {
                if (_selectedClasse == null || _selectedClasse.Id != Emploie.idclace)
                {
                    _selectedClasse = Classes.FirstOrDefault(c => c.Id == Emploie.idclace) ?? Emploie.Classe;
                    OnPropertyChanged(nameof(SelectedClasse));
                }
                currentClasse = SelectedClasse ?? Emploie.Classe;
            }
            else if (Classes.Count > 0)
            {
                SelectedClasse = Classes[0];
                return;
            }
            else
            {
                currentClasse = SelectedClasse ?? Emploie?.Classe;
            }
            
            // With no class to show, only the busy flag is cleared; the grid, courses and timer
            // stay as they were.
            if (currentClasse == null)
            {
                IsBusy = false;
                return;
            }

            Title += currentClasse?.Text;
            var eleves = await currentClasse.GetElevesAsync();
            if (groupe > 0)
            {
                eleves = eleves.Where(e => e.Groupe == groupe).ToList();
                Title += " ف" + groupe;
            }
            // Populate absent student set: any extra entries whose Date falls within the current day.
            AbsentStudentIds.Clear();
            var todayStart = DateTime.Today;
            var todayEnd = DateTime.Today.AddDays(1);
            var todayAbsences = await AbsenceEleve.WhereAsync(a => a.Date >= todayStart && a.Date < todayEnd);
            foreach (var absence in todayAbsences)
            {
                AbsentStudentIds.Add(absence.idEleve);
            }
            // Built after the absence set is filled, because each seat copies its absent flag from
            // that set when it is created.
            BuildSeatingGrid(eleves);
            
            // Charger la liste des cours du niveau et filière, avec un tri par 'num'
            var anneeId = Tools.AnneeEnCours?.Id ?? Guid.Empty;
            string matiereName = Emploie?.matiere ?? Tools.FirstMatieres ?? "";
            var allCourses = await Cours.GetDataAsync();
            var courses = allCourses
                .Where(c => c.niveau == currentClasse.Niveau && 
                            (anneeId == Guid.Empty || c.idannee == anneeId || c.idannee == Guid.Empty) && 
                            (string.IsNullOrEmpty(matiereName) || string.IsNullOrEmpty(c.matiere) || c.matiere == matiereName) &&
                            (string.IsNullOrEmpty(currentClasse.filiere) || string.IsNullOrEmpty(c.filiere) || c.filiere == currentClasse.filiere))
                .OrderBy(x => x.num).ToList();
            
            // Fallback: if strict matching yields 0 courses, retry lighter filter without matched subject
            if (courses.Count == 0)
            {
                courses = (await Cours.GetDataAsync())
                    .Where(c => c.niveau == currentClasse.Niveau && 
                                (anneeId == Guid.Empty || c.idannee == anneeId || c.idannee == Guid.Empty))
                    .OrderBy(x => x.num).ToList();
            }
            
            AvailableCourses.Clear();
            foreach (var c in courses)
            {
                AvailableCourses.Add(c);
            }
            OnPropertyChanged(nameof(AvailableCourses));

            // Sélection initiale des cours
            if (Cours != null && !courses.Any(c => c.Id == Cours.Id))
            {
                _cours = null;
                Cours = null;
            }

            // Assigning through the setter loads the details, or clears them when the list is
            // empty. A kept course never passes through the setter, so its details are reloaded
            // explicitly.
            if (Cours == null)
            {
                Cours = courses.FirstOrDefault();
            }
            else
            {
                await LoadCourseDetailsAsync();
            }

            timer.Start();
            IsBusy = false;
        }

        /// <summary>
        /// Positions are zero-based, so the grid size is the highest column and row plus one. For
        /// example, students in columns 0–2 and rows 0–4 give 3 columns of 5 rows, which is 30
        /// seats. Negative positions or a rightsit other than 0 or 1 leave a student unplaced. If
        /// two students share a seat, only the first is shown.
        /// </summary>
        private void BuildSeatingGrid(List<Eleve> students)
        {
            if (students.Count == 0)
            {
                GridColumns = new List<ClassroomColumn>();
                OnPropertyChanged(nameof(GridColumns));
                return;
            }

            int maxColumn = students.Max(e => e.column) + 1;
            int maxRow = students.Max(e => e.row) + 1;

            // Ensure defaults if empty
            if (maxColumn < 1) maxColumn = 1;
            if (maxRow < 1) maxRow = 1;

            TotalColumnCount = maxColumn;
            TotalRowCount = maxRow;
            OnPropertyChanged(nameof(TotalColumnCount));
            OnPropertyChanged(nameof(TotalRowCount));

            var gridColumns = new List<ClassroomColumn>();

            for (int c = 0; c < maxColumn; c++)
            {
                var col = new ClassroomColumn
                {
                    ColumnName = $"الصف {c + 1}",
                    Rows = new List<ClassroomRow>()
                };

                for (int r = 0; r < maxRow; r++)
                {
                    // In each row, the first seat holds the student whose rightsit is 1 and the
                    // second holds rightsit 0, and both seats are created even when empty.
                    var leftStudent = students.FirstOrDefault(e => e.row == r && e.column == c && e.rightsit == 1);
                    var rightStudent = students.FirstOrDefault(e => e.row == r && e.column == c && e.rightsit == 0);

                    col.Rows.Add(new ClassroomRow
                    {
                        Seats = new List<Seat>
                        {
                            new Seat { Row = r, Column = c, RightSit = 1, Student = leftStudent, IsAbsent = leftStudent != null && AbsentStudentIds.Contains(leftStudent.Id) },
                            new Seat { Row = r, Column = c, RightSit = 0, Student = rightStudent, IsAbsent = rightStudent != null && AbsentStudentIds.Contains(rightStudent.Id) }
                        }
                    });
                }
                gridColumns.Add(col);
            }

            GridColumns = gridColumns;
            OnPropertyChanged(nameof(GridColumns));
        }
        /// <summary>
        /// Plain containers without change notification, so the whole grid is replaced and
        /// GridColumns is announced again rather than edited in place.
        /// </summary>
        public class ClassroomColumn
        {
            public string ColumnName { get; set; }
            public List<ClassroomRow> Rows { get; set; } = new List<ClassroomRow>();
        }

        public class ClassroomRow
        {
            public List<Seat> Seats { get; set; } = new List<Seat>();
        }

        /// <summary>
        /// Derives from BaseViewModel so that IsAbsent can notify after the grid exists; the other
        /// members are fixed when the seat is built.
        /// </summary>
        public class Seat : BaseViewModel
        {
            public int Row { get; set; }
            public int Column { get; set; }
            public int RightSit { get; set; }
            public Eleve Student { get; set; }

            public bool IsEmpty => Student == null;
            public bool IsOccupied => Student != null;
            public string SitLabel => RightSit == 1 ? "يمين" : "يسار";

            // Lets the view render absent students differently.
            private bool _isAbsent;
            public bool IsAbsent
            {
                get => _isAbsent;
                set
                {
                    // The extra notification is raised only when SetProperty reports that the
                    // value changed.
                    if (SetProperty(ref _isAbsent, value))
                    {
                        OnPropertyChanged(nameof(IsAbsent));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the steps of the current course, collapses rows with the same title, text and
        /// duration into the first one, and chains their start times. For example, BeginTime 08:00
        /// with durations 10, 15 and 20 minutes gives starts of 08:00, 08:10 and 08:25, and the
        /// last step ends at 08:45.
        /// </summary>
        private async Task LoadCourseDetailsAsync()
        {
            var c = Cours;
            if (c == null || c.Id == Guid.Empty)
            {
                Details = new List<DetailCoursWithTime>();
                OnPropertyChanged(nameof(Details));
                return;
            }

            Guid courseId = c.Id;
            var details = await DetailCours.WhereAsync(d => d.idcours == courseId);
            // Grouper les doublons d'exercices
            var distinctDetails = details
                .GroupBy(d => new { d.titre, d.detail, d.duree })
                .Select(g => g.First())
                .ToList();

            // The course may have changed while the query ran; returning here keeps an older load
            // from overwriting the Details of the newer course.
            if (Cours == null || Cours.Id != courseId) return;

            var detailsList = new List<DetailCoursWithTime>();
            int cumulativeDuration = 0;

            // Date is fixed at construction, so a view model kept open past midnight still anchors
            // to the day it was created.
            var anchorDate = Date.Date + BeginTime;

            foreach (var d in distinctDetails)
            {
                detailsList.Add(new DetailCoursWithTime
                {
                    DetailCours = d,
                    StartTime = anchorDate.AddMinutes(cumulativeDuration)
                });

                cumulativeDuration += d.duree;
            }

            if (Cours == null || Cours.Id != courseId) return;

            Details = detailsList;
            OnPropertyChanged(nameof(Details));
        }

        /// <summary>
        /// Wraps one course step with its start time. EndTime adds the duration in minutes, or
        /// nothing when there is no step, and RestPours is the elapsed fraction clamped to 0..1.
        /// For example, start 08:10, end 08:25 and now 08:16 gives 360 / 900 = 0.4. A zero-length
        /// step counts as finished.
        /// </summary>
        public class DetailCoursWithTime : INotifyPropertyChanged
        {
            public DetailCours DetailCours { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime => StartTime.AddMinutes(DetailCours?.duree ?? 0);

            public bool IsEnd => RestPours >= 1.0;

            public event PropertyChangedEventHandler PropertyChanged;
            public void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public double RestPours
            {
                get
                {
                    var now = DateTime.Now;
                    if (now >= EndTime) return 1.0;
                    if (now <= StartTime) return 0.0;

                    double totalSeconds = (EndTime - StartTime).TotalSeconds;
                    if (totalSeconds <= 0) return 1.0;
                    
                    double elapsedSeconds = (now - StartTime).TotalSeconds;
                    return elapsedSeconds / totalSeconds;
                }
            }
        }
        /// <summary>
        /// Repeats the cumulative timing of LoadCourseDetailsAsync on the existing objects, so
        /// bindings to each item update without replacing the list.
        /// </summary>
        private void UpdateDetailsTiming()
        {
            if (Details == null || Details.Count == 0) return;

            var anchorDate = Date.Date + BeginTime;
            int cumulativeDuration = 0;

            foreach (var detail in Details)
            {
                detail.StartTime = anchorDate.AddMinutes(cumulativeDuration);
                cumulativeDuration += detail.DetailCours?.duree ?? 0;

                // Notify UI to reevaluate time-dependent properties
                detail.OnPropertyChanged(nameof(DetailCoursWithTime.StartTime));
                detail.OnPropertyChanged(nameof(DetailCoursWithTime.EndTime));
                detail.OnPropertyChanged(nameof(DetailCoursWithTime.RestPours));
                detail.OnPropertyChanged(nameof(DetailCoursWithTime.IsEnd));
            }
        }

        /// <summary>
        /// Needs a schedule entry for the class id and subject; the group is passed as it stands,
        /// including 0 for no group.
        /// </summary>
        private async void addObs()
        {
            if (Emploie == null) return;
            await Shell.Current.GoToAsync($"{nameof(NewObsNotePage)}?{nameof(NewObsNoteViewModel.idClaceStr)}={Emploie.idclace}&{nameof(NewObsNoteViewModel.groupe)}={groupe}&{nameof(NewObsNoteViewModel.matiere)}={Emploie.matiere}");
        }

        private async void actionEleve(Eleve elv)
        {
            if (elv == null) return;
            string[] buttons = { "صب النقاط", "إضافة ملاحظة", "تسجيل غياب" };
            // The chosen button text is compared with the array entries. Cancel returns the cancel
            // text and dismissing may return null, and neither matches, so nothing happens.
            string action = await Shell.Current.DisplayActionSheet("التلميذ: " + elv.Nom + " " + elv.Prenom, "إلغاء", null, buttons);
            if (action == buttons[0])
            {
                await Shell.Current.GoToAsync($"{nameof(NotePage)}?{nameof(NoteViewModel.idEleveStr)}={elv.Id}");
            }
            else if (action == buttons[1])
            {
                await Shell.Current.GoToAsync($"{nameof(NewObsNotePage)}?{nameof(NewObsNoteViewModel.idEleveStr)}={elv.Id}");
            }
            else if (action == buttons[2])
            {
                // Prevent duplicate absence for the same student within the current period.
                if (AbsentStudentIds.Contains(elv.Id))
                {
                    await Application.Current.MainPage.DisplayAlert("تنبيه", $"التلميذ {elv.Nom} {elv.Prenom} مسجل غائب بالفعل في هذه الحصة.", "موافق");
                    return;
                }
                try
                {
                    // No finished-course record is linked, so the observation text carries the
                    // course title, with a generic fallback, and the session date.
                    var absence = new AbsenceEleve
                    {
                        idEleve = elv.Id,
                        idCoursFini = Guid.Empty,
                        Date = DateTime.Now,
                        observations = $"غياب في حصة {Cours?.titre ?? "الدرس"} بتاريخ {Date:yyyy/MM/dd}"
                    };
                    await absence.InsertAsync();
                    
                    // Track the absence in the local set and refresh seat grid bindings
                    AbsentStudentIds.Add(elv.Id);
                    UpdateSeatsAbsenceStatus();
                    
                    await Toast.Make($"تم تسجيل غياب التلميذ {elv.Nom} {elv.Prenom} بنجاح", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("خطأ", "تعذر تسجيل الغياب: " + ex.Message, "موافق");
                }
            }
        }

        /// <summary>
        /// Reapplies the absence set to every occupied seat; through the IsAbsent setter, only
        /// seats whose value actually changes notify the view.
        /// </summary>
        private void UpdateSeatsAbsenceStatus()
        {
            if (GridColumns == null) return;
            foreach (var col in GridColumns)
            {
                if (col.Rows == null) continue;
                foreach (var row in col.Rows)
                {
                    if (row.Seats == null) continue;
                    foreach (var seat in row.Seats)
                    {
                        if (seat.Student != null)
                        {
                            seat.IsAbsent = AbsentStudentIds.Contains(seat.Student.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires a non-blank question and a logged-in user. It first sends an ask_course query
        /// carrying the subject, lesson title and objective. If that fails or returns blank text,
        /// it sends a free_ask query with the question alone. The first non-blank text becomes the
        /// answer; otherwise a fixed apology is shown, and an exception shows its message.
        /// </summary>
        private async Task ExecuteAskInClassAiAsync()
        {
            if (string.IsNullOrWhiteSpace(InClassAiQuestion))
            {
                await Application.Current.MainPage.DisplayAlert("تنبيه", "يرجى كتابة السؤال أو الموقف الصفي أولاً.", "موافق");
                return;
            }

            var loggedIn = await Tools.EnsureUserLoggedInAsync();
            if (!loggedIn)
                return;

            IsAiThinking = true;
            try
            {
                var parameters = new
                {
                    subject = Emploie?.matiere ?? "",
                    lessonTitle = Cours?.titre ?? "",
                    lessonObjective = Cours?.objectif ?? "",
                    question = InClassAiQuestion
                };

                var queryResult = await ApiRouterService.Instance.MakeAuthenticatedQueryAsync<AIChatViewModel.TranslationResponse>(
                    "ask_course",
                    parameters,
                    $"أنت مستشار بيداغوجي وتوجيهي داخل القسم. السؤال: '{InClassAiQuestion}'. الدرس الحالي: '{Cours?.titre}'. المعارف المستهدفة: '{Cours?.objectif}'. قدّم نصيحة بيداغوجية عملية فورية ومباشرة للأستاذ (في 2-4 نقاط)."
                );

                if (queryResult != null && queryResult.IsSuccess)
                {
                    if (!string.IsNullOrWhiteSpace(queryResult.Response?.Text))
                    {
                        InClassAiAnswer = queryResult.Response.Text;
                        return;
                    }
                }

                var chatResult = await ApiRouterService.Instance.MakeAuthenticatedQueryAsync<AIChatViewModel.TranslationResponse>(
                    "free_ask",
                    new { history = "{}", question = InClassAiQuestion },
                    $"أنت مستشار بيداغوجي داخل القسم. السؤال: '{InClassAiQuestion}'. قدم إرشاداً بيداغوجياً فورياً للأستاذ."
                );

                if (chatResult != null && chatResult.IsSuccess)
                {
                    if (!string.IsNullOrWhiteSpace(chatResult.Response?.Text))
                    {
                        InClassAiAnswer = chatResult.Response.Text;
                        return;
                    }
                }

                InClassAiAnswer = "عذراً، لم أتمكن من الحصول على الإجابة. يرجى المحاولة لاحقاً.";
            }
            catch (Exception ex)
            {
                InClassAiAnswer = "حدث خطأ أثناء التواصل مع المساعد: " + ex.Message;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns after a successful
                // answer, so the thinking indicator never stays on.
                IsAiThinking = false;
            }
        }

        /// <summary>
        /// Only flags the view model busy; loading happens through refresh.
        /// </summary>
        public void Apear()
        {
            IsBusy = true;
        }
    }
}
