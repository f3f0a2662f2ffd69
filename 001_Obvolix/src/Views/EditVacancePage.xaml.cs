using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EditVacancePage : ContentPage
{
    public EditVacancePage()
    {
        InitializeComponent();
        BindingContext = new EditVacanceViewModel();
    }
}
