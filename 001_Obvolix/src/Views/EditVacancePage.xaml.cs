using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EditVacancePage : ContentPage
{
    public EditVacancePage()
    {
        InitializeComponent();
        BindingContext = new EditVacanceViewModel();
    }

    /// <summary>
    /// Loads the holiday named by the query (or starts a new one) each time the page shows.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((EditVacanceViewModel)BindingContext).LoadData();
    }
}
