/*
 * Shows one exam loaded by its id when the page appears, and offers edit, delete and print
 * commands. Printing builds a right-to-left HTML page from the title and the Markdown content.
 * Deleting asks for confirmation first and then returns to the previous page.
 */
namespace Obvolix.ViewModels
{
    /// <summary>
    /// One test or exam (query ExamIdStr): shown, printed as HTML, edited or deleted.
    /// </summary>
    [QueryProperty(nameof(ExamIdStr), nameof(ExamIdStr))]
    public class ExamViewViewModel : BaseViewModel
    {
        public string ExamIdStr { get; set; }

        Exam actualExam;
        public Exam ActualExam
        {
            get => actualExam;
            set
            {
                // FormattedTitle is computed from ActualExam, so bindings are told it changed as
                // well.
                SetProperty(ref actualExam, value);
                OnPropertyChanged(nameof(FormattedTitle));
            }
        }

        public string FormattedTitle => ActualExam == null ? string.Empty
            : $"{new Services.ExamTypeToTextConverter().Convert(ActualExam.ExamType, typeof(string), null, null)} - {ActualExam.matiere}";

        public Command EditCommand { get; }
        public Command DeleteCommand { get; }
        public Command PrintCommand { get; }

        public ExamViewViewModel()
        {
            Title = "التقويم";
            EditCommand = new Command(async () => await Shell.Current.GoToAsync($"{nameof(EditExamPage)}?{nameof(EditExamViewModel.ExamIdStr)}={ActualExam?.Id}"));
            DeleteCommand = new Command(async () => await DeleteAsync());
            PrintCommand = new Command(async () => await PrintAsync());
        }

        async Task DeleteAsync()
        {
            // Returns when nothing is loaded or the user cancels. Navigation back happens only
            // after the deletion has finished.
            if (ActualExam == null || !await Shell.Current.DisplayAlertAsync("حذف", "هل تؤكدون حذف هذا التقويم؟", "حذف", "إلغاء"))
                return;
            await ActualExam.DeleteItemAsync();
            await Shell.Current.GoToAsync("..");
        }

        async Task PrintAsync()
        {
            if (ActualExam == null)
                return;
            // The title is HTML-encoded, but the content is passed through the Markdown converter
            // as it is.
            var html = $"<html dir=\"rtl\"><body><h2>{System.Net.WebUtility.HtmlEncode(FormattedTitle)}</h2>{Tools.MarkdownToHtml(ActualExam.examContent)}</body></html>";
            await Shell.Current.Navigation.PushAsync(new PrintPage(html, FormattedTitle));
        }

        public override async Task OnAppearing()
        {
            // An id that does not parse leaves the exam already shown in place.
            if (Guid.TryParse(ExamIdStr, out var id))
                ActualExam = await Exam.GetAsync(id);
        }
    }
}
