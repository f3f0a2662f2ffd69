/*
 * Backs the exam editor. ExamIdStr from the Shell query sets ExamId, whose setter starts LoadExam;
 * LoadExam either fetches the Exam or creates a new one. SelectedIndexNiveau and TrimestreIndex
 * translate 0-based picker indexes to the Exam's 1-based niveau and trim. Changing niveau rebuilds
 * FilieresList through UpdateFilieres. Save is enabled only while matiere is non-blank, and OnSave
 * inserts or updates depending on whether the Exam has an Id, then navigates back.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.ViewModels;
using Obvolix.Views;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(ExamIdStr), nameof(ExamIdStr))]
    public class EditExamViewModel : BaseViewModel
    {
        private Exam _exam;
        string _examId;

        public Func<Task<string>>? GetHtmlContentAsync
        {
            get; set;
        }

        public Action<string>? SetHtmlContentAction
        {
            get; set;
        }

        public string ExamIdStr
        {
            // Empty when no Exam is loaded.
            get => Exam?.Id.ToString() ?? string.Empty;
            set
            {
                if (Guid.TryParse(value, out var id))
                {
                    ExamId = id.ToString();
                }
            }
        }

        public bool CanDelete
        {
            get => Exam?.Id != Guid.Empty;
        }

        public Exam Exam
        {
            get => _exam;
            set
            {
                _exam = value;
                OnPropertyChanged(nameof(Exam));
                // These properties are computed from Exam, so their bindings must be told to
                // re-read it.
                OnPropertyChanged(nameof(SelectedIndexNiveau));
                OnPropertyChanged(nameof(TrimestreIndex));
                OnPropertyChanged(nameof(CanDelete));
                // An empty property name tells Exam's bindings that all its properties changed,
                // which refreshes fields bound directly to the new instance.
                Exam.OnPropertyChanged(string.Empty);
            }
        }

        public bool IsFiliereVisible => Tools.IsSecondaryCycle;

        public string SelectedFiliere
        {
            get => Exam?.filiere ?? "";
            set
            {
                if (Exam != null)
                {
                    Exam.filiere = value ?? "";
                    OnPropertyChanged(nameof(SelectedFiliere));
                }
            }
        }

        public ObservableCollection<string> FilieresList { get; } = new();

        public void UpdateFilieres()
        {
            FilieresList.Clear();

            // Filières exist only in the secondary cycle, and the options depend on the exam's
            // niveau.
            if (IsFiliereVisible && Exam != null)
            {
                foreach (var f in Tools.GetFilieresForNiveau(Exam.niveau))
                {
                    FilieresList.Add(f);
                }

                // The current filière is kept if it is still valid for the niveau; otherwise the
                // first option is used, or an empty string if there are none.
                if (!FilieresList.Contains(SelectedFiliere))
                {
                    SelectedFiliere = FilieresList.FirstOrDefault() ?? "";
                }
            }
            else if (Exam != null)
            {
                // Outside the secondary cycle the filière is cleared.
                SelectedFiliere = "";
            }

            OnPropertyChanged(nameof(SelectedFiliere));
            OnPropertyChanged(nameof(IsFiliereVisible));
        }

        public int SelectedIndexNiveau
        {
            // niveau 3 maps to picker index 2; with no Exam the index is 0.
            get => Exam != null ? Exam.niveau - 1 : 0;
            set
            {
                if (Exam != null)
                {
                    Exam.niveau = value + 1;
                    // A new niveau changes the valid filières, so the list is rebuilt at once.
                    UpdateFilieres();
                    OnPropertyChanged(nameof(SelectedIndexNiveau));
                }
            }
        }

        public int TrimestreIndex
        {
            // trim 2 maps to index 1; with no Exam the index falls back to 1.
            get => Exam != null ? Exam.trim - 1 : 1;
            set
            {
                if (Exam != null)
                {
                    Exam.trim = value + 1;
                    OnPropertyChanged(nameof(TrimestreIndex));
                }
            }
        }

        public ICommand SaveCommand
        {
            get;
        }

        public ICommand CancelCommand
        {
            get;
        }

        public ICommand GenerateAICommand
        {
            get;
        }

        public ICommand DeleteExamCommand
        {
            get;
        }

        public EditExamViewModel()
        {
            SaveCommand = new Command(OnSave, ValidateSave);
            CancelCommand = new Command(OnCancel);
            GenerateAICommand = new Command(generateAI);
            DeleteExamCommand = new Command(deleteExam);

            // Each change notification from this view model re-queries ValidateSave; notifications
            // raised only by Exam itself do not reach this handler.
            PropertyChanged += (_, __) => ((Command)SaveCommand).ChangeCanExecute();
        }

        public string ExamId
        {
            get => _examId;
            set
            {
                _examId = value;
                // Setting the id starts the load immediately; LoadExam is async void, so the
                // setter returns before the fetch completes.
                LoadExam(value);
            }
        }

        private async void deleteExam()
        {
            bool conf = await Shell.Current.DisplayAlert("حذف التقويم", "هل تؤكدون حذف التقويم؟", "حذف", "إلغاء");

            if (conf)
            {
                await Exam.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }

        async void generateAI()
        {
            GenerateExamPage page = new();

            // The current Exam is handed to the generator page's view model through its
            // BindingContext before the page is pushed.
            GenerateExamAIViewModel vm = page.BindingContext as GenerateExamAIViewModel;

            vm.ActualExam = Exam;

            await Shell.Current.Navigation.PushAsync(page);
        }

        public override async Task OnAppearing()
        {
            // For a stored exam, the filière list is rebuilt and its saved filière is reapplied;
            // otherwise an Exam is created if none exists yet.
            if (Exam != null && Exam.Id != Guid.Empty)
            {
                UpdateFilieres();
                SelectedFiliere = Exam.filiere ?? "";
            }
            else
            {
                Exam ??= new Exam();
                UpdateFilieres();
            }
        }

        private bool ValidateSave()
        {
            return Exam != null && !string.IsNullOrWhiteSpace(Exam.matiere);
        }

        private async void LoadExam(string examId)
        {
            if (string.IsNullOrEmpty(examId))
            {
                Title = "إضافة اختبار جديد";
                Exam = new Exam();
                UpdateFilieres();
            }
            else
            {
                Title = "تعديل التقويم";

                try
                {
                    // A parse or fetch failure falls to the catch, which switches to a new, empty
                    // exam.
                    var id = Guid.Parse(examId);

                    Exam = await Exam.GetAsync(id);

                    UpdateFilieres();
                    SelectedFiliere = Exam?.filiere ?? "";
                }
                catch
                {
                    Title = "إضافة اختبار جديد";
                    Exam = new Exam();
                }
            }
        }

        private async void OnSave()
        {
            // The filière is blanked before writing when the cycle has none.
            if (!IsFiliereVisible && Exam != null)
            {
                Exam.filiere = "";
            }

            try
            {
                // An Exam with an empty Id has never been stored, so it is inserted.
                if (Exam.Id == Guid.Empty)
                {
                    await Exam.InsertAsync();
                }
                else
                {
                    await Exam.UpdateItemAsync();
                }

                await Shell.Current.GoToAsync("..");
            }
            catch (Exception ex)
            {
                // On failure the error message is shown and the editor stays open.
                await Shell.Current.DisplayAlert("خطأ", ex.Message, "حسنا");
            }
        }

        private async void OnCancel()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
