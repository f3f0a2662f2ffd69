using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// The school year's tests and exams; a tap opens one, the button adds one.
/// </summary>
public partial class ExamsPage : ContentView
{
    public ExamsPage()
    {
        InitializeComponent();
    }
    /// <summary>
    /// In a page of its own (CommandHelper.openView) the list is loaded each time the page shows, so it
    /// follows the exams added, edited or deleted meanwhile.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();
        if (Parent is Page page)
            page.Appearing += (s, e) => Load();
        else if (Parent != null)
            Load();
    }

    private async void Load()
    {
        if (Tools.AnneeEnCours != null)
            examsList.ItemsSource = (await Exam.WhereAsync(e => e.idannee == Tools.AnneeEnCours.Id)).OrderByDescending(e => e.date).ToList();
    }

    private async void OnAddClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync(nameof(EditExamPage));
    }

    private async void OnExamTapped(object sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is Exam exam)
            await Shell.Current.GoToAsync($"{nameof(ExamViewPage)}?{nameof(ExamViewViewModel.ExamIdStr)}={exam.Id}");
    }
}
