/*
 * Lets a teacher pick a class and trimester, lists each student's average for the current subject,
 * asks the AI service for observations and suggestions for all of them at once, and writes the
 * edited text back to each student's Note. Changing SelectedClasse or SelectedTrimestreIndex
 * reloads StudentItems through LoadStudentsAsync, and a one-slot semaphore keeps two of those
 * loads from running at the same time. LoadStudentsAsync creates any missing Note so that every
 * row carries a NoteId. SaveObservationsAsync uses that id to find the record again. Generated
 * text lives only in StudentItems until save runs, and a successful save then closes the page.
 */
using System.Linq.Expressions;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using Microsoft.Maui.Controls;
using System.Text.Json;
using System.Windows.Input;

namespace Obvolix.ViewModels
{
    public class GenerateObservationsViewModel : BaseViewModel
    {
        private readonly ApiRouterService _apiRouterService;
        /// <summary>
        /// Held for the whole of each LoadStudentsAsync run, so reloads fired back to back by the
        /// two setters wait for each other instead of clearing and filling StudentItems at the same
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _loadStudentsLock = new(1, 1);

        /// <summary>
        /// Read from Tools on every access; SaveObservationsAsync writes suggestions only when this
        /// is true.
        /// </summary>
        public bool IsSecondaryCycle => Tools.IsSecondaryCycle;

        private Classe? _selectedClasse;
        public Classe? SelectedClasse
        {
            get => _selectedClasse;
            set
            {
                _selectedClasse = value;
                OnPropertyChanged(nameof(SelectedClasse));
                // Started without awaiting, so the setter returns at once while the list reloads;
                // errors inside the load are swallowed there.
                _ = LoadStudentsAsync();
            }
        }

        private int _selectedTrimestreIndex;
        public int SelectedTrimestreIndex
        {
            get => _selectedTrimestreIndex;
            set
            {
                _selectedTrimestreIndex = value;
                OnPropertyChanged(nameof(SelectedTrimestreIndex));
                _ = LoadStudentsAsync();
            }
        }

        /// <summary>
        /// Turns the zero-based picker index into the trimester number used by the switches below;
        /// index 2 gives trimester 3.
        /// </summary>
        public int Trimestre => SelectedTrimestreIndex + 1;

        private bool _hasGeneratedResults;
        public bool HasGeneratedResults
        {
            get => _hasGeneratedResults;
            set
            {
                _hasGeneratedResults = value;
                OnPropertyChanged(nameof(HasGeneratedResults));
            }
        }

        public ObservableCollection<Classe> Classes { get; } = new();
        public ObservableCollection<EleveObservationItem> StudentItems { get; } = new();

        public ICommand GenerateWithAiCommand { get; }
        public ICommand SaveObservationsCommand { get; }

        public GenerateObservationsViewModel()
        {
            Title = "توليد التقديرات بالذكاء الاصطناعي";
            _apiRouterService = ApiRouterService.Instance;

            // Default trimestre to current year trimestre
            SelectedTrimestreIndex = (Tools.AnneeEnCours?.ActualTrim ?? 1) - 1;
            // With ActualTrim 2 the index becomes 1; with no current year it is 0, and this guard
            // catches an ActualTrim of 0 or less. Each assignment also starts a load, which at
            // this point finds no class and only clears StudentItems.
            if (SelectedTrimestreIndex < 0) SelectedTrimestreIndex = 0;

            // Both commands wrap async methods that catch their own exceptions and report them in
            // an alert.
            GenerateWithAiCommand = new Command(async () => await GenerateWithAiAsync());
            SaveObservationsCommand = new Command(async () => await SaveObservationsAsync());
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // Classes are reloaded every time the page appears.
            await LoadClassesAsync();
        }

        public async Task LoadClassesAsync()
        {
            try
            {
                // Uses the cached current year and fetches it only if none is cached; without a
                // year the class list is left as it was.
                var annee = Tools.AnneeEnCours ?? await Tools.GetAnneeAsync();
                if (annee == null) return;

                var dbClasses = await annee.getClasses();
                Classes.Clear();
                foreach (var cl in dbClasses)
                {
                    Classes.Add(cl);
                }

                // An earlier choice is kept when the page reappears; only a first load picks the
                // first class, and that setter then starts the student load.
                if (SelectedClasse == null && Classes.Count > 0)
                {
                    SelectedClasse = Classes[0];
                }
            }
            catch (Exception)
            {
            }
        }

        public async Task LoadStudentsAsync()
        {
            await _loadStudentsLock.WaitAsync();
            if (SelectedClasse == null)
            {
                StudentItems.Clear();
                // The early return comes before the try, so the lock has to be released here by
                // hand.
                _loadStudentsLock.Release();
                return;
            }

            IsBusy = true;
            try
            {
                // Only the first subject from Tools is handled; notes are read and created for
                // that subject alone.
                var matiere = Tools.FirstMatieres ?? "";
                var eleves = await BaseModel<Eleve>.WhereAsync(e => e.idClasse == SelectedClasse.Id);
                var eleveIds = eleves.Select(e => e.Id).ToHashSet();

                // Notes for the subject are fetched for all classes and then narrowed to this
                // class's students through the id set.
                var notes = await BaseModel<Note>.WhereAsync(n => n.matiere == matiere);
                var classeNotes = notes.Where(n => eleveIds.Contains(n.ideleve)).ToList();

                // One note per student and subject is expected: a second note for the same student
                // makes ToDictionary throw, the empty catch swallows it, and StudentItems keeps
                // its previous rows because Clear has not run yet.
                var noteDict = classeNotes.ToDictionary(n => n.ideleve, n => n);

                StudentItems.Clear();
                int order = 1;
                foreach (var el in eleves.OrderBy(e => e.Nom).ThenBy(e => e.Prenom))
                {
                    Note note;
                    // A student without a note gets one inserted now, so the row has a stored
                    // NoteId that SaveObservationsAsync can look up later.
                    if (!noteDict.TryGetValue(el.Id, out note!))
                    {
                        note = new Note
                        {
                            ideleve = el.Id,
                            matiere = matiere
                        };
                        await note.InsertAsync();
                    }

                    float moyenne = 0;
                    string? observation = "";
                    string? suggestion = "";
                    // Picks the average, observation and suggestion of the chosen trimester; a
                    // trimester outside 1–3 leaves an average of 0 and empty text.
                    switch (Trimestre)
                    {
                        case 1:
                            moyenne = note.MoyT1;
                            observation = note.ObsT1;
                            suggestion = note.SuggestT1;
                            break;
                        case 2:
                            moyenne = note.MoyT2;
                            observation = note.ObsT2;
                            suggestion = note.SuggestT2;
                            break;
                        case 3:
                            moyenne = note.MoyT3;
                            observation = note.ObsT3;
                            suggestion = note.SuggestT3;
                            break;
                    }

                    // Order numbers follow the name sort and start at 1.
                    StudentItems.Add(new EleveObservationItem
                    {
                        Order = order++,
                        EleveId = el.Id,
                        NoteId = note.Id,
                        NomPrenom = el.NomPrenom,
                        Moyenne = moyenne,
                        Observation = observation ?? "",
                        Suggestion = suggestion ?? ""
                    });
                }
                // Freshly loaded rows show stored text, not generated text.
                HasGeneratedResults = false;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
                _loadStudentsLock.Release();
            }
        }

        private async Task GenerateWithAiAsync()
        {
            if (SelectedClasse == null || StudentItems.Count == 0)
            {
                await Shell.Current.DisplayAlert("تنبيه", "يرجى اختيار قسم يحتوي على تلاميذ أولاً.", "موافق");
                return;
            }

            // Stops silently if the user is still not logged in.
            var loggedIn = await Tools.EnsureUserLoggedInAsync();
            if (!loggedIn)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Each student goes out as id (the Guid as text), name and average, and the whole
                // list is serialized into one JSON string inside the context object.
                var studentsPayload = StudentItems.Select(s => new { id = s.EleveId.ToString(), name = s.NomPrenom, moyenne = s.Moyenne }).ToList();

                // cycle_code falls back to 2 when no establishment is loaded.
                var context = new
                {
                    cycle_code = Tools.Etablissement?.cycle_code ?? 2,
                    matiere = Tools.FirstMatieres ?? "",
                    niveau = SelectedClasse.Niveau,
                    filiere = SelectedClasse.filiere ?? "",
                    trimestre = Trimestre,
                    students = JsonSerializer.Serialize(studentsPayload)
                };

                // May ask the user follow-up questions first; their answers travel with the query.
                var questions = await _apiRouterService.PromptForQuestionsIfNeededAsync("observations", context, "تقديرات بيداغوجية");

                var request = "قم بتوليد التقديرات البيداغوجية والنصائح والتوجيهات لجميع هؤلاء التلاميذ بناءً على معدلاتهم المرفقة وفق المعايير الرسمية الجزائرية.";
                var aiResponse = await _apiRouterService.MakeAuthenticatedQueryAsync<ObservationGenerationResult>("observations", context, request, questions);

                // Only a successful reply with at least one result is applied; anything else shows
                // the server's error message or a generic one.
                if (aiResponse != null && aiResponse.IsSuccess && aiResponse.Response?.Results != null && aiResponse.Response.Results.Count > 0)
                {
                    // Ids are matched ignoring case, so a Guid that comes back in upper case still
                    // finds its row. A reply that lists the same id twice makes ToDictionary
                    // throw, and the catch below reports it.
                    var responseDict = aiResponse.Response.Results.ToDictionary(r => r.Id, r => r, StringComparer.OrdinalIgnoreCase);

                    foreach (var item in StudentItems)
                    {
                        // Students missing from the reply keep their current text.
                        if (responseDict.TryGetValue(item.EleveId.ToString(), out var dto))
                        {
                            item.Observation = dto.Observation ?? "";
                            item.Suggestion = dto.Suggestion ?? "";
                        }
                    }
                    // Nothing is stored yet; the user reviews the text and then saves.
                    HasGeneratedResults = true;
                    await Shell.Current.DisplayAlert("تم التوليد", "تم توليد التقديرات والنصائح لجميع التلاميذ بنجاح. يمكنك مراجعتها ثم النقر على 'حفظ التقديرات'.", "موافق");
                }
                else
                {
                    var err = !string.IsNullOrWhiteSpace(aiResponse?.ErrorMessage)
                        ? aiResponse.ErrorMessage
                        : "تعذر توليد التقديرات من الخادم، يرجى المحاولة مجدداً.";
                    await Shell.Current.DisplayAlert("تنبيه", err, "موافق");
                }
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", "حدث خطأ أثناء الاتصال بالذكاء الاصطناعي: " + ex.Message, "موافق");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task SaveObservationsAsync()
        {
            if (StudentItems.Count == 0) return;

            IsBusy = true;
            try
            {
                foreach (var item in StudentItems)
                {
                    // Each row re-reads its note by the id kept at load time; a note that no
                    // longer exists is skipped.
                    var note = await BaseModel<Note>.FindAsync(n => n.Id == item.NoteId);
                    if (note != null)
                    {
                        // Observation is always written; suggestion is written only in the
                        // secondary cycle, so in other cycles the stored suggestion stays
                        // unchanged.
                        switch (Trimestre)
                        {
                            case 1:
                                note.ObsT1 = item.Observation;
                                if (IsSecondaryCycle) note.SuggestT1 = item.Suggestion;
                                break;
                            case 2:
                                note.ObsT2 = item.Observation;
                                if (IsSecondaryCycle) note.SuggestT2 = item.Suggestion;
                                break;
                            case 3:
                                note.ObsT3 = item.Observation;
                                if (IsSecondaryCycle) note.SuggestT3 = item.Suggestion;
                                break;
                        }
                        // Notes are updated one at a time, so an error part way leaves the earlier
                        // notes saved and the later ones untouched.
                        await note.UpdateItemAsync();
                    }
                }
                await Shell.Current.DisplayAlert("تم الحفظ", "تم حفظ جميع التقديرات والنصائح بنجاح في سجل العلامات.", "موافق");
                // The page is left only after every note has been written.
                await Shell.Current.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("خطأ", "تعذر الحفظ: " + ex.Message, "موافق");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// One table row. Only Observation and Suggestion raise change notifications, so text
        /// filled in by the AI shows at once; the other values are set once when the row is built.
        /// </summary>
        public class EleveObservationItem : BaseViewModel
        {
            public int Order { get; set; }
            public Guid EleveId { get; set; }
            public Guid NoteId { get; set; }
            public string NomPrenom { get; set; } = "";
            public float Moyenne { get; set; }

            private string _observation = "";
            public string Observation
            {
                get => _observation;
                set
                {
                    _observation = value;
                    OnPropertyChanged(nameof(Observation));
                }
            }

            private string _suggestion = "";
            public string Suggestion
            {
                get => _suggestion;
                set
                {
                    _suggestion = value;
                    OnPropertyChanged(nameof(Suggestion));
                }
            }
        }

        /// <summary>
        /// Shape the AI reply is deserialized into: an object with a results array of id, name,
        /// observation and suggestion.
        /// </summary>
        public class ObservationGenerationResult
        {
            [JsonPropertyName("results")]
            public List<StudentObsDto> Results { get; set; } = new();
        }

        public class StudentObsDto
        {
            [JsonPropertyName("id")]
            public string Id { get; set; } = "";

            [JsonPropertyName("name")]
            public string Name { get; set; } = "";

            [JsonPropertyName("observation")]
            public string Observation { get; set; } = "";

            [JsonPropertyName("suggestion")]
            public string Suggestion { get; set; } = "";
        }
    }
}
