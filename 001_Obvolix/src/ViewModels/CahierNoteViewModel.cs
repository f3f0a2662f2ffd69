/*
 * Builds a term grade sheet for one class and subject, and lets the user edit its cells.
 * LoadTableData joins the class's students with their Note records for the subject and with the
 * ObsNote entries dated within the chosen term, then builds one StudentRow per student and Note
 * pair, computes class statistics and renders everything to HTMLCahier. Setting Classe or
 * SelectedIndexTrim runs RefreshCommand, so either change reloads the sheet. UpdateNoteCommand
 * prompts for a new cell value, writes it to a Note or replaces the term's ObsNote entries, then
 * reloads. OnAppearing fills in a default class and term before loading.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obvolix.ViewModels
{
    public class CahierNoteViewModel : BaseViewModel
    {
        public List<Classe> Classes { get; set; }

        private Classe classe;

        public Classe Classe
        {
            get => classe;
            set
            {
                classe = value;
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// One-based term number. While selectedIndexTrim is still -1 this yields 0, and
        /// LoadTableData returns without loading anything.
        /// </summary>
        public int Trimestre => selectedIndexTrim + 1;
        private int selectedIndexTrim = -1;

        /// <summary>
        /// Changing Matiere does not reload the sheet by itself; the next refresh uses the new
        /// value.
        /// </summary>
        public string Matiere { get; set; } = Tools.FirstMatieres;

        public string HTMLCahier { get; private set; }

        public int SelectedIndexTrim
        {
            get => selectedIndexTrim;
            set
            {
                selectedIndexTrim = value;
                OnPropertyChanged(nameof(Trimestre));
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Replaced with a new list on every load, so any StudentRow held from an earlier load goes
        /// stale.
        /// </summary>
        public List<StudentRow> Students = new List<StudentRow>();

        public Command RefreshCommand { get; }
        public Command<object[]> UpdateNoteCommand { get; }

        public CahierNoteViewModel()
        {
            RefreshCommand = new Command(async () => await LoadTableData());

            // 👇 Handle edits of a cell value
            UpdateNoteCommand = new Command<object[]>(async parameters =>
            {
                // Expects [studentId, columnName]; any other length is ignored.
                if (parameters.Length == 2)
                {
                    var studentId = parameters[0]?.ToString();
                    var columnName = parameters[1]?.ToString();

                    // Matches by the string form of StudentId, because the id arrives as an object
                    // from the view.
                    var student = Students.FirstOrDefault(s => s.StudentId.ToString() == studentId);
                    // The prompt's initial value comes only from the observation dictionary.
                    // Columns that are not among its keys start empty.
                    string currentValue = student != null && student.ContinuousAssessmentValues.TryGetValue(columnName, out var val) ? val : string.Empty;
                    var displayNames = new Dictionary<string, string>
                    {
                        { "ContinuousAssessmentAverage", "معدل التقويم المستمر" },
                        { "Test1", "الفرض" },
                        { "Exam", "الاختبار" },
                        { "Remarks", "الملاحظات" }
                    };

                    // Observation columns have no entry here, so their own name is shown.
                    string displayName = displayNames.TryGetValue(columnName, out var dname) ? dname : columnName;
                    string newValue = await Application.Current.MainPage.DisplayPromptAsync("تعديل البيانات", $"أدخل القيمة الجديدة لـ {displayName} للطالب {student.Name}:", "OK", "Cancel", initialValue: currentValue);

                    // An empty answer, or a cancelled prompt, leaves the data unchanged.
                    if (!string.IsNullOrEmpty(newValue))
                    {
                        // Remarks are stored as text on an existing Note. If the student has none,
                        // nothing is written, but the table still reloads.
                        if (columnName == "Remarks")
                        {
                            var note = await BaseModel<Note>.GetAsync(n => n.ideleve == student.StudentId && n.matiere == Matiere);
                            if (note != null)
                            {
                                note.SetNoteObs(Trimestre, newValue);
                                await note.UpdateItemAsync();
                            }
                            await LoadTableData();
                        }
                        else
                        {
                            // 👇 Numeric note update
                            var note = await BaseModel<Note>.GetAsync(n => n.ideleve == student.StudentId && n.matiere == Matiere);
                            // A Note row is created up front so the numeric setters below have a
                            // record to update. It stays inserted even if the input then fails to
                            // parse.
                            if (note == null)
                            {
                                note = new Note { ideleve = student.StudentId, matiere = Matiere };
                                await note.InsertAsync();
                            }

                            // Input that does not parse as a float skips both the update and the
                            // reload.
                            if (float.TryParse(newValue, out var newNote) && note != null)
                            {
                                switch (columnName)
                                {
                                    case "ContinuousAssessmentAverage":
                                        note.SetNoteS(Trimestre, newNote);
                                        await note.UpdateItemAsync();
                                        break;

                                    case "Test1":
                                        note.SetNoteD(Trimestre, newNote);
                                        await note.UpdateItemAsync();
                                        break;

                                    case "Exam":
                                        note.SetNoteEx(Trimestre, newNote);
                                        await note.UpdateItemAsync();
                                        break;

                                    // Any column other than the three fixed ones is treated as an
                                    // observation name.
                                    default:
                                        // Observation column — replace this term's entries with a single ObsNote
                                        var trimStartDate = Trimestre == 1 ? Tools.AnneeEnCours.trim1 : Trimestre == 2 ? Tools.AnneeEnCours.trim2 : Tools.AnneeEnCours.trim3;
                                        // A term ends where the next one starts; term 3 ends at
                                        // datef. For example, term 2 spans trim2 to trim3, with
                                        // both bounds inclusive in the query below.
                                        var trimEndDate = Trimestre == 1 ? Tools.AnneeEnCours.trim2 : Trimestre == 2 ? Tools.AnneeEnCours.trim3 : Tools.AnneeEnCours.datef;
                                        var oldObs = await BaseModel<ObsNote>.WhereAsync(o => o.idEleve == student.StudentId && o.matiere == Matiere && o.Observation == columnName && o.Date >= trimStartDate && o.Date <= trimEndDate);
                                        foreach (var oldO in oldObs)
                                        {
                                            await oldO.DeleteItemAsync();
                                        }

                                        // Dating the entry one day before the term end keeps it
                                        // off the boundary date shared with the next term's start,
                                        // where both terms' inclusive windows would count it. The
                                        // (int) cast truncates, so 7.8 is stored as 7.
                                        var newObs = new ObsNote
                                        {
                                            Date = trimEndDate.AddDays(-1),
                                            idEleve = student.StudentId,
                                            matiere = Matiere,
                                            Note = (int)newNote,
                                            Observation = columnName
                                        };
                                        await newObs.InsertAsync();
                                        break;
                                }

                                await LoadTableData();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Class list is fetched again only when the last load is not newer than the last change to
        /// Classe data.
        /// </summary>
        public override async Task OnAppearing()
        {
            // Ensure we have a valid class selected before loading data
            if (LastLoad <= BaseModel<Classe>.LastUpdate)
            {
                Classes = await Tools.AnneeEnCours.getClasses();
                OnPropertyChanged(nameof(Classes));
            }
            if (Classe == null)
            {
                // Assigning through the property also runs RefreshCommand, so on a first
                // appearance the sheet may be loaded twice.
                Classe = Classes.FirstOrDefault();
                OnPropertyChanged(nameof(Classe));
            }
            if (selectedIndexTrim == -1)
            {
                // Writes the backing field so no refresh runs yet; ActualTrim is one-based, hence
                // the -1.
                selectedIndexTrim = Tools.AnneeEnCours.ActualTrim - 1;
                OnPropertyChanged(nameof(SelectedIndexTrim));
            }
            await LoadTableData();
            LastLoad = DateTime.Now;
        }

        private async Task LoadTableData()
        {
            if (Classe == null)
                return;
            if (selectedIndexTrim == -1)
                return;

            // Same term bounds as in the edit handler; both ends are inclusive in the filters
            // below.
            var trimStartDate = Trimestre == 1 ? Tools.AnneeEnCours.trim1 : Trimestre == 2 ? Tools.AnneeEnCours.trim2 : Tools.AnneeEnCours.trim3;
            var trimEndDate = Trimestre == 1 ? Tools.AnneeEnCours.trim2 : Trimestre == 2 ? Tools.AnneeEnCours.trim3 : Tools.AnneeEnCours.datef;

            // Fetch Static Observations
            var staticObsList = await BaseModel<ObsNoteStatic>.GetDataAsync();
            // Observation names from every ObsNoteStatic row become columns, even when no student
            // has a value for them.
            var staticObs = staticObsList.Select(s => s.observation).Where(s => !string.IsNullOrWhiteSpace(s));

            // Fetch Dynamic Observations
            var obsList = await BaseModel<ObsNote>.GetDataAsync();
            var dynamicObs = obsList.Where(o => o.matiere == Matiere && o.Date >= trimStartDate && o.Date <= trimEndDate)
                                    .Select(o => o.Observation)
                                    .Where(s => !string.IsNullOrWhiteSpace(s));

            // Static names come first, then names found only in this term's entries, in the order
            // they first appear.
            var dynamicColumns = staticObs.Union(dynamicObs).Distinct().ToList();

            var eleves = await Classe.GetElevesAsync();

            var notes = await BaseModel<Note>.WhereAsync(nn => nn.matiere == Matiere);
            // Pairs each student with all of their Notes for the subject, including students who
            // have none.
            var studentNotes = eleves.GroupJoin(
                notes,
                eleve => eleve.Id,
                note => note.ideleve,
                 (eleve, en) => new { e = eleve, en }
               );

            // Only entries for this subject and term feed the per-student observation values.
            var obsNotes = await BaseModel<ObsNote>.WhereAsync(oo => oo.matiere == Matiere && oo.Date >= trimStartDate && oo.Date <= trimEndDate);
            var studentObsNotes = studentNotes.GroupJoin(
                 obsNotes,
                 sn => sn.e.Id,
                 o => o.idEleve,
                  (sn, eo) => new { sn, eo }
                );
            // DefaultIfEmpty yields one row with empty grade fields for a student with no Note,
            // and one row per Note for a student with several. Entries that share an observation
            // name are summed: notes 3 and 4 under one name show "7". A null observation name
            // becomes the empty-string key.
            Students = studentObsNotes.SelectMany(a => a.sn.en.DefaultIfEmpty(), (a, nn) => new StudentRow
            {
                Number = "1",
                Name = a.sn.e.NomPrenom,
                StudentId = a.sn.e.Id,
                ContinuousAssessmentValues = a.eo != null 
                        ? a.eo.GroupBy(g => g.Observation).ToDictionary(g => g.Key ?? string.Empty, g => g.Sum(x => x.Note).ToString()) 
                        : new Dictionary<string, string>(),
                ContinuousAssessmentAverage = nn != null ? nn.GetNoteS(Trimestre).ToString("0.00") : string.Empty,
                Test1 = nn != null ? nn.GetNoteD(Trimestre).ToString("0.00") : string.Empty,
                Exam = nn != null ? nn.GetNoteEx(Trimestre).ToString("0.00") : string.Empty,
                TermAverage = nn != null ? nn.GetMoy(Trimestre).ToString("0.00") : string.Empty,
                Remarks = nn != null ? nn.GetObs(Trimestre) ?? "" : string.Empty
            }).ToList();
            // Numbers rows in list order as "01", "02" and so on. From 100 up the numbers get
            // three digits.
            for (int i = 0; i < Students.Count; i++)
            {
                Students[i].Number = (i + 1).ToString("D2");
            }

            // ✅ Compute class statistics
            var classStats = new ClassStats();
            // With no students the statistics stay at their defaults, which also avoids Average,
            // Max and Min throwing on an empty sequence.
            if (Students.Count > 0)
            {
                // Reads the backing field, which holds the same class that passed the null check
                // above.
                classStats.ClassName = classe.LongText;
                classStats.NotebookName = Trimestre == 1 ? "الأول" : Trimestre == 2 ? "الثاني" : "الثالث";
                // Rows with an empty or unparsable TermAverage are left out of both counts but
                // count as 0 below. For averages 12, 8 and one empty row: above 1, below 1, class
                // average (12 + 8 + 0) / 3 = 6.67, minimum 0.
                classStats.AboveTenCount = Students.Count(s => float.TryParse(s.TermAverage, out var avg) && avg >= 10).ToString();
                classStats.BelowTenCount = Students.Count(s => float.TryParse(s.TermAverage, out var avg) && avg < 10).ToString();
                classStats.ClassAverage = Students.Average(s => float.TryParse(s.TermAverage, out var avg) ? avg : 0).ToString("0.00");
                classStats.MaxAverage = Students.Max(s => float.TryParse(s.TermAverage, out var avg) ? avg : 0).ToString("0.00");
                classStats.MinAverage = Students.Min(s => float.TryParse(s.TermAverage, out var avg) ? avg : 0).ToString("0.00");
            }

            // Generate HTML:
            HTMLCahier = HtmlGenerator.GenerateAssessmentHtml(Students, dynamicColumns, classStats);
            // The view binds to HTMLCahier, which has a private setter and only changes here, so
            // this notification is what makes the view show the new sheet.
            OnPropertyChanged(nameof(HTMLCahier));
        }
    }
}
