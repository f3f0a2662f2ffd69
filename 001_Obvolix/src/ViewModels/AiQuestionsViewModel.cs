namespace Obvolix.ViewModels
{
    /// <summary>
    /// The assistant's clarifying questions. Submitting completes the task with the answered
    /// questions; skipping completes it with an empty list. Either closes the modal page.
    /// </summary>
    public class AiQuestionsViewModel : BaseViewModel
    {
        readonly TaskCompletionSource<List<AiQuestionAnswer>> _tcs;

        public List<AiQuestionItem> Questions { get; }
        public Command SubmitCommand { get; }
        public Command SkipCommand { get; }

        public AiQuestionsViewModel(List<AiQuestionItem> questions, TaskCompletionSource<List<AiQuestionAnswer>> tcs)
        {
            Title = "أسئلة المساعد";
            Questions = questions;
            _tcs = tcs;
            SubmitCommand = new Command(async () => await CloseAsync(Questions
                .Where(q => !string.IsNullOrWhiteSpace(q.EffectiveAnswer))
                .Select(q => new AiQuestionAnswer { Question = q.Question, Answer = q.EffectiveAnswer })
                .ToList()));
            SkipCommand = new Command(async () => await CloseAsync(new List<AiQuestionAnswer>()));
        }

        async Task CloseAsync(List<AiQuestionAnswer> answers)
        {
            if (_tcs.Task.IsCompleted)
                return;
            await Shell.Current.Navigation.PopModalAsync();
            _tcs.TrySetResult(answers);
        }
    }
}
