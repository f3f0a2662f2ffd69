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
    protected override async void OnParentSet()
    {
        base.OnParentSet();
        if (Parent != null && Tools.AnneeEnCours != null)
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
