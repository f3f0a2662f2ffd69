/*
 * ViewModel for a page that builds an exam with the API router service. It loads the current
 * school year's lessons that match the exam's level, subject and optional stream, and preselects
 * those with a CoursFini row dated inside the exam's term window. Generate or update then sends
 * the selected lessons and the exam metadata to the router. The JSON reply is turned into HTML
 * content and solution stored on the shared Exam instance. Saving inserts or updates that exam and
 * navigates back. IsGenerating is the busy flag shared by generate, update and save.
 */
using Obvolix.Custom;
using Obvolix.DTO;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Users;
using System;
using static Obvolix.Services.Tools;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obvolix.ViewModels
{
    public class GenerateExamAIViewModel : BaseViewModel
    {
        private bool _isGenerating;
        private string _userPromptAddition;
        private List<SelectableCours> _courses;
        private Exam _actualExam;
        private string userPromptUpdate;
        /// <summary>
        /// Setting a new exam also raises Filiere, because Filiere reads straight from the exam
        /// object and has no field of its own.
        /// </summary>
        public Exam ActualExam
        {
            get => _actualExam;
            set
            {
                _actualExam = value;
                OnPropertyChanged(nameof(ActualExam));
                OnPropertyChanged(nameof(Filiere));
            }
        }
        /// <summary>
        /// Returns empty text when there is no exam. The setter does nothing when ActualExam is
        /// null, and it stores null as empty text so the course filter treats it as "any stream".
        /// </summary>
        public string Filiere
        {
            get => ActualExam?.filiere ?? string.Empty;
            set
            {
                if (ActualExam != null)
                {
                    ActualExam.filiere = value ?? string.Empty;
                    OnPropertyChanged(nameof(Filiere));
                }
            }
        }
        public List<SelectableCours> Courses
        {
            get => _courses;
            set
            {
                _courses = value;
                OnPropertyChanged(nameof(Courses));
            }
        }
        public string UserPromptAddition
        {
            get => _userPromptAddition;
            set
            {
                _userPromptAddition = value;
                OnPropertyChanged(nameof(UserPromptAddition));
            }
        }
        public string UserPromptUpdate { get => userPromptUpdate; set => userPromptUpdate = value; }

        /// <summary>
        /// Generate and update use this flag as their can-execute condition, so the setter calls
        /// ChangeCanExecute on each command to let bound buttons re-read it. Save was built without
        /// a condition, so the flag does not block it.
        /// </summary>
        public bool IsGenerating
        {
            get => _isGenerating;
            set
            {
                _isGenerating = value;
                OnPropertyChanged(nameof(IsGenerating));
                (GenerateExamCommand as Command)?.ChangeCanExecute();
                (UpdateExamCommand as Command)?.ChangeCanExecute();
                (SaveExamCommand as Command)?.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Computed from the exam's content, so it raises no change event of its own. Callers raise
        /// IsExamExists by hand after the content changes.
        /// </summary>
        public bool IsExamExists => !string.IsNullOrEmpty(ActualExam?.examContent);
        public float CurrentPoints => 0;

        #region COMMANDS
        public ICommand GenerateExamCommand { get; }
        public ICommand UpdateExamCommand { get; }
        public ICommand SaveExamCommand { get; }
        private readonly ApiRouterService _apiRouterService;
        #endregion
        /// <summary>
        /// Payload shapes for the router request. JsonPropertyName maps each property to the
        /// lowercase key sent in the JSON, such as titre, objectif and details.
        /// </summary>
        private class CourseContext { [System.Text.Json.Serialization.JsonPropertyName("titre")] public string Titre { get; set; } [System.Text.Json.Serialization.JsonPropertyName("objectif")] public string Objectif { get; set; } [System.Text.Json.Serialization.JsonPropertyName("details")] public List<CourseDetailContext> Details { get; set; } }
        private class CourseDetailContext { [System.Text.Json.Serialization.JsonPropertyName("titre")] public string Titre { get; set; } [System.Text.Json.Serialization.JsonPropertyName("detail")] public string Detail { get; set; } }
        /// <summary>
        /// When a property is absent from the JSON, num and note keep their defaults of 1.
        /// </summary>
        private class ExamDetailContext { [System.Text.Json.Serialization.JsonPropertyName("exercise_content")] public string question { get; set; } [System.Text.Json.Serialization.JsonPropertyName("exercise_response")] public string reponse { get; set; } [System.Text.Json.Serialization.JsonPropertyName("exercise_number")] public int num { get; set; } = 1; [System.Text.Json.Serialization.JsonPropertyName("exercise_note")] public float note { get; set; } = 1f; }

        public GenerateExamAIViewModel()
        {
            Title = "إنشاء اختبار بالذكاء الاصطناعي";
            _apiRouterService = ApiRouterService.Instance;

            // The lambda awaits the task, so an exception that escapes GenerateExamViaRouterAsync
            // would surface from the command's async handler. The method catches its own errors to
            // keep that from happening.
            GenerateExamCommand = new Command(async () => await GenerateExamViaRouterAsync(), () => !IsGenerating);

            UpdateExamCommand = new Command(async () => await UpdateExamViaRouterAsync(), () => !IsGenerating);

            SaveExamCommand = new Command(async () => await SaveExamAsync());
            // This must run before LoadCoursesAsync starts on the next line, because the loader
            // dereferences _actualExam for its term, level, subject and stream.
            ActualExam = new Exam();

            _ = Task.Run(LoadCoursesAsync);
        }

        /// <summary>
        /// Asks the router to revise the current exam. The request sends the existing examContent
        /// under "exam", the free text from UserPromptUpdate, and no follow-up questions. The term,
        /// duration and detail fields that generation sends are left out here.
        /// </summary>
        private async Task UpdateExamViaRouterAsync()
        {
            // === 1. Valider la sélection des cours ===
            var selectedCourses = Courses?.Where(c => c.IsSelected).Select(c => c.Item).ToList();

            // This check runs before IsGenerating is set, so an empty selection only shows an
            // alert and leaves the busy flag untouched.
            if (selectedCourses == null || !selectedCourses.Any())
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "الرجاء اختيار درس واحد على الأقل.", "موافق");
                return;
            }

            IsGenerating = true;

            // The finally block resets IsGenerating on every exit path, including the early return
            // when the user is not logged in.
            try
            {
                // === 2. Vérifier l'authentification ===
                if (!await Tools.EnsureUserLoggedInAsync())
                    return;

                // === 3. Extraire les contextes de cours ===
                var courseTasks = selectedCourses.Select(async (c) => new CourseContext { Titre = c.titre, Objectif = c.objectif, Details = (await c.GetDetailAsync()).Select(d => new CourseDetailContext() { Titre = d.titre, Detail = d.detail }).ToList() });
                // Each course loads its details at the same time. Task.WhenAll returns results in
                // the same order as selectedCourses, so the contexts follow the list order,
                // highest num first.
                var courseContexts = await Task.WhenAll(courseTasks);

                // === 5. Lancer la demande modification via l'API Router ===
                var request = new
                {
                    matiere = ActualExam.matiere,
                    niveau = Tools.StrNiveau(ActualExam.niveau),
                    filiere = ActualExam.filiere ?? "",
                    module = $"الثلاثي {NumToString(ActualExam.trim)}",
                    courses = courseContexts,
                    exam = ActualExam?.examContent
                };

                var response = await _apiRouterService.MakeAuthenticatedQueryAsync<JsonElement>(
                    "exam_update",
                    request,
                    userPromptUpdate,
                    null
                );

                // ApplyExamResponse changes ActualExam in place without replacing the reference,
                // so the property-changed events are raised by hand to refresh bindings.
                if (response != null && response.IsSuccess)
                {
                    ApplyExamResponse(response.Response, ActualExam);

                    OnPropertyChanged(nameof(ActualExam));
                    OnPropertyChanged(nameof(IsExamExists));
                }
                else
                {
                    // The server's own error message is shown when it is not blank. Otherwise a
                    // fixed message is used.
                    string errorMsg = !string.IsNullOrWhiteSpace(response?.ErrorMessage)
                        ? response.ErrorMessage
                        : "لم يتمكن الخادم من إنشاء الاختبار. حاول مرة أخرى.";

                    await Application.Current.MainPage.DisplayAlert("خطأ", errorMsg, "موافق");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ في الاتصال بالخادم: " + ex.Message, "موافق");
            }
            finally
            {
                IsGenerating = false;
                OnPropertyChanged(nameof(IsExamExists));
            }
        }
        /// <summary>
        /// Generates a new exam. It differs from update by sending the term, the duration in
        /// minutes, and UserPromptAddition as "detail". Before the query it lets the router ask for
        /// follow-up answers, which are then passed along.
        /// </summary>
        private async Task GenerateExamViaRouterAsync()
        {
            // === 1. Valider la sélection des cours ===
            var selectedCourses = Courses?.Where(c => c.IsSelected).Select(c => c.Item).ToList();

            if (selectedCourses == null || !selectedCourses.Any())
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "الرجاء اختيار درس واحد على الأقل.", "موافق");
                return;
            }

            IsGenerating = true;

            try
            {
                // === 2. Vérifier l'authentification ===
                if (!await Tools.EnsureUserLoggedInAsync())
                    return;

                // === 3. Extraire les contextes de cours ===
                var courseTasks = selectedCourses.Select(async (c) => new CourseContext { Titre = c.titre, Objectif = c.objectif, Details = (await c.GetDetailAsync()).Select(d => new CourseDetailContext() { Titre = d.titre, Detail = d.detail }).ToList() });
                var courseContexts = await Task.WhenAll(courseTasks);

                // === 4. Vérifier si des questions sont nécessaires ===
                var examContext = new
                {
                    matiere = ActualExam.matiere,
                    niveau = Tools.StrNiveau(ActualExam.niveau),
                    filiere = ActualExam.filiere ?? "",
                    module = $"الثلاثي {NumToString(ActualExam.trim)}",
                    trim = ActualExam.trim,
                    duration = ActualExam.duree,
                    temps_imparti = $"{ActualExam.duree} دقيقة",
                    courses = courseContexts,
                    detail = UserPromptAddition ?? "",
                };

                // The same examContext object goes to both calls, so any answers collected here
                // belong to the exact request that is sent next.
                var Questions = await _apiRouterService.PromptForQuestionsIfNeededAsync("exam", examContext, UserPromptAddition);

                // === 5. Lancer la génération via l'API Router ===
                var response = await _apiRouterService.MakeAuthenticatedQueryAsync<JsonElement>(
                    "exam",
                    examContext,
                    UserPromptAddition,
                    Questions
                );

                if (response != null && response.IsSuccess)
                {
                    // When the reply has none of the expected shapes, the previous content stays
                    // in place but the events are still raised.
                    ApplyExamResponse(response.Response, ActualExam);

                    OnPropertyChanged(nameof(ActualExam));
                    OnPropertyChanged(nameof(IsExamExists));
                }
                else
                {
                    string errorMsg = !string.IsNullOrWhiteSpace(response?.ErrorMessage)
                        ? response.ErrorMessage
                        : "لم يتمكن الخادم من إنشاء الاختبار. حاول مرة أخرى.";

                    await Application.Current.MainPage.DisplayAlert("خطأ", errorMsg, "موافق");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ في الاتصال بالخادم: " + ex.Message, "موافق");
            }
            finally
            {
                IsGenerating = false;
                OnPropertyChanged(nameof(IsExamExists));
            }
        }

        /// <summary>
        /// The term window runs from the start of the exam's term to the start of the next term, or
        /// to datef for the third term. For example, trim 2 gives trim2 to trim3. Any trim value
        /// other than 1 or 2 falls into the third-term window.
        /// </summary>
        private async Task LoadCoursesAsync()
        {
            IsBusy = true;
            var date1 = _actualExam.trim switch
            {
                1 => Tools.AnneeEnCours.trim1,
                2 => Tools.AnneeEnCours.trim2,
                _ => Tools.AnneeEnCours.trim3,
            };

            var date2 = _actualExam.trim switch
            {
                1 => Tools.AnneeEnCours.trim2,
                2 => Tools.AnneeEnCours.trim3,
                _ => Tools.AnneeEnCours.datef
            };

            // The stream filter applies only when the exam has a filiere. An empty one matches
            // lessons of every stream.
            var allCourses = await Cours.WhereAsync(c => c.idannee == Tools.AnneeEnCours.Id && c.niveau == _actualExam.niveau && c.matiere == _actualExam.matiere && (string.IsNullOrEmpty(_actualExam.filiere) || c.filiere == _actualExam.filiere));

            // Only the lesson ids of finished rows matter. Distinct removes repeats when a lesson
            // was marked finished more than once in the window.
            var allCoursFiniFull = await CoursFini.WhereAsync(cf => cf.date >= date1 && cf.date <= date2);
            var allCoursFini = allCoursFiniFull.Select(cf => cf.idcours).Distinct();
            // A lesson starts selected when it is the lesson of a CoursFini row dated inside the
            // window, bounds included. The list is ordered by num, highest first.
            Courses = allCourses.Select((c) => new SelectableCours(c) { IsSelected = allCoursFini.Contains(c.Id) }).OrderByDescending(c => c.Item.num).ToList();
            OnPropertyChanged(nameof(Courses));

            IsBusy = false;
        }
        /// <summary>
        /// Insert or update is chosen by Id. After the call, an Id that is still empty is read as a
        /// failed insert and shown as an error. Otherwise the page pops two levels with the
        /// relative route "../..". IsGenerating disables generate and update while the save runs.
        /// </summary>
        private async Task SaveExamAsync()
        {
            IsGenerating = true;
            try
            {
                if (ActualExam.Id == Guid.Empty)
                    await ActualExam.InsertAsync();
                else
                    await ActualExam.UpdateItemAsync();

                if (ActualExam.Id == Guid.Empty)
                {
                    await Application.Current.MainPage.DisplayAlert("خطأ", "لم يتم حفظ الاختبار بنجاح.", "موافق");
                }
                else
                    await Shell.Current.GoToAsync("../..");
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ أثناء الحفظ: " + ex.Message, "موافق");
            }
            finally
            {
                IsGenerating = false;
            }
        }
        /// <summary>
        /// Reloads the course list and its preselection every time the page appears, so changes to
        /// the exam's term, level, subject or stream since the last load are picked up.
        /// </summary>
        public async void Appearing()
        {
           await LoadCoursesAsync();
        }
        // Définition du DTO en tête de votre fichier ou dans votre classe ViewModel
        public class ExamExerciseDto
        {
            [System.Text.Json.Serialization.JsonPropertyName("exercise_number")]
            public int ExerciseNumber { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("exercise_content")]
            public string ExerciseContent { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("exercise_response")]
            public string ExerciseResponse { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("exercise_note")]
            public double ExerciseNote { get; set; }
        }

        /// <summary>
        /// Builds two parallel right-to-left HTML documents: the questions, and the answer key with
        /// its grading scale. Exercises are sorted by number, so inputs numbered 3, 1 and 2 come
        /// out as 1, 2, 3 in both outputs. Each exercise becomes one card showing its title and
        /// points. Content and response text are inserted as they are, without escaping.
        /// </summary>
        private static (string html, string solution) FormatExercisesHtml(List<ExamExerciseDto> exercises)
        {
            var contentHtml = new StringBuilder();
            var solutionHtml = new StringBuilder();

            // Enveloppe principale des deux colonnes avec rendu RTL
            contentHtml.AppendLine(@"<div style=""direction: rtl; font-family: 'Tajawal', sans-serif; font-size: 15px; line-height: 1.6; color: #1e293b; padding: 10px;"">");
            solutionHtml.AppendLine(@"<div style=""direction: rtl; font-family: 'Tajawal', sans-serif; font-size: 15px; line-height: 1.6; color: #1e293b; padding: 10px;"">");

            foreach (var ex in exercises.OrderBy(e => e.ExerciseNumber))
            {
                // Génération dynamique du titre
                var titreExercice = "التمرين " + Tools.NumToString(ex.ExerciseNumber);

                if (string.IsNullOrWhiteSpace(titreExercice))
                    titreExercice = $"التمرين {ex.ExerciseNumber}";

                // === PARTIE SUJET ===
                contentHtml.AppendLine($@"
            <div style=""margin-bottom: 20px; border: 1px solid #cbd5e1; border-radius: 10px; padding: 15px; background-color: #ffffff; box-shadow: 0 1px 3px rgba(0,0,0,0.05);"">
                <div style=""display: flex; justify-content: space-between; align-items: center; border-bottom: 2px solid #3b82f6; padding-bottom: 8px; margin-bottom: 12px;"">
                    <strong style=""color: #1e40af; font-size: 16px;"">{titreExercice}</strong>
                    <span style=""background-color: #eff6ff; color: #1d4ed8; padding: 3px 10px; border-radius: 15px; font-weight: bold; font-size: 13px;"">{ex.ExerciseNote} نقاط</span>
                </div>
                <div style=""white-space: pre-wrap;"">{ex.ExerciseContent}</div>
            </div>");

                // === PARTIE CORRECTION ===
                solutionHtml.AppendLine($@"
            <div style=""margin-bottom: 20px; border: 1px solid #cbd5e1; border-radius: 10px; padding: 15px; background-color: #ffffff; box-shadow: 0 1px 3px rgba(0,0,0,0.05);"">
                <div style=""display: flex; justify-content: space-between; align-items: center; border-bottom: 2px solid #10b981; padding-bottom: 8px; margin-bottom: 12px;"">
                    <strong style=""color: #065f46; font-size: 16px;"">عناصر الإجابة وسلم التنقيط - {titreExercice}</strong>
                    <span style=""background-color: #ecfdf5; color: #047857; padding: 3px 10px; border-radius: 15px; font-weight: bold; font-size: 13px;"">{ex.ExerciseNote} نقاط</span>
                </div>
                <div style=""white-space: pre-wrap;"">{ex.ExerciseResponse}</div>
            </div>");
            }

            contentHtml.AppendLine("</div>");
            solutionHtml.AppendLine("</div>");

            return (contentHtml.ToString(), solutionHtml.ToString());
        }

        /// <summary>
        /// Accepts two reply shapes, an object or an array. Any other JSON kind, such as a bare
        /// string or null, leaves the exam unchanged. Both branches assign the results only at the
        /// end, and the catch discards any exception, so a malformed reply also leaves the previous
        /// content in place.
        /// </summary>
        private static void ApplyExamResponse(System.Text.Json.JsonElement element, Exam actualExam)
        {
            try
            {
                if (element.ValueKind == System.Text.Json.JsonValueKind.Object)
                {
                    string content = "";
                    // Keys are tried in order, and the first one present wins, even if its value
                    // is null. GetString throws on a non-string value, and the outer catch absorbs
                    // that.
                    if (element.TryGetProperty("exam_content", out var examContentProp)) content = examContentProp.GetString();
                    else if (element.TryGetProperty("examContent", out var examContentCamelProp)) content = examContentCamelProp.GetString();
                    else if (element.TryGetProperty("content", out var examProp)) content = examProp.GetString();
                    else if (element.TryGetProperty("exam", out var examGenericProp)) content = examGenericProp.GetString();
                    string solution = "";
                    if (element.TryGetProperty("exam_solution", out var examSolutionProp)) solution = examSolutionProp.GetString();
                    else if (element.TryGetProperty("examSolution", out var examSolCamelProp)) solution = examSolCamelProp.GetString();
                    else if (element.TryGetProperty("solution", out var solProp)) solution = solProp.GetString();
                    else if (element.TryGetProperty("reponse", out var repProp)) solution = repProp.GetString();

                    // "result" is consulted only when none of the content keys gave non-empty
                    // text. It is never used for the solution.
                    if (string.IsNullOrEmpty(content) && element.TryGetProperty("result", out var resProp)) content = resProp.GetString();

                    // Text that does not start with "<" after leading whitespace is treated as
                    // Markdown and converted with Markdig. For example, "# Title" becomes heading
                    // HTML, while "<p>x</p>" is kept as it is.
                    if (!string.IsNullOrEmpty(content) && !content.TrimStart().StartsWith("<")) content = Markdig.Markdown.ToHtml(content);
                    if (!string.IsNullOrEmpty(solution) && !solution.TrimStart().StartsWith("<")) solution = Markdig.Markdown.ToHtml(solution);

                    actualExam.examContent = content;
                    actualExam.examSolution = solution;
                }
                else if (element.ValueKind == System.Text.Json.JsonValueKind.Array)
                {
                    var examHtml = new System.Text.StringBuilder();
                    var solutionHtml = new System.Text.StringBuilder();
                    // Exercises are numbered by their position in the array, starting at 1, and
                    // any number field in the items is ignored.
                    int count = 1;
                    foreach (var item in element.EnumerateArray())
                    {
                        string q = item.TryGetProperty("question", out var qp) ? qp.GetString() : "";
                        string r = item.TryGetProperty("reponse", out var rp) ? rp.GetString() : "";
                        double note = 0;
                        // A numeric note is read directly. A string note goes through
                        // double.TryParse, and a missing or unparsable note shows as 0 points.
                        if (item.TryGetProperty("note", out var notep))
                        {
                            if (notep.ValueKind == System.Text.Json.JsonValueKind.Number) note = notep.GetDouble();
                            else double.TryParse(notep.GetString(), out note);
                        }
                        examHtml.AppendLine($"<div style='margin-bottom:15px; padding:12px; border:1px solid #cbd5e1; border-radius:8px;'><strong>التمرين {count} ({note} نقاط):</strong><br/>{q}</div>");
                        solutionHtml.AppendLine($"<div style='margin-bottom:15px; padding:12px; border:1px solid #cbd5e1; border-radius:8px;'><strong>إجابة التمرين {count} ({note} نقاط):</strong><br/>{r}</div>");
                        count++;
                    }
                    actualExam.examContent = examHtml.ToString();
                    actualExam.examSolution = solutionHtml.ToString();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Wraps a lesson for the checkbox list. It always starts unselected, and LoadCoursesAsync sets
    /// the initial selection afterwards.
    /// </summary>
    public class SelectableCours : SelectableItem<Cours>
    {
        public SelectableCours(Cours item) : base(item, false)
        {
        }
    }
    /// <summary>
    /// A string wrapped the same way, also starting unselected.
    /// </summary>
    public class SelectableString : SelectableItem<string>
    {
        public SelectableString(string item) : base(item, false)
        {
        }
    }
}
