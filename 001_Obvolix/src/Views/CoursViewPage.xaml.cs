using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Read-only view of a lesson and its steps.
/// </summary>
[QueryProperty(nameof(idCoursStr), nameof(idCoursStr))]
public partial class CoursViewPage : ContentPage
{
    public CoursViewPage()
    {
        InitializeComponent();
        BindingContext = new EditCoursViewModel();
    }
    public string idCoursStr
    {
        get => ((EditCoursViewModel)BindingContext).idCoursStr;
        set => ((EditCoursViewModel)BindingContext).idCoursStr = value;
    }

    /// <summary>
    /// Reloads the lesson when coming back from its edit page.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        idCoursStr = idCoursStr;
    }

    private async void OnEditClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync($"{nameof(EditCoursPage)}?{nameof(idCoursStr)}={idCoursStr}");
    }
}
