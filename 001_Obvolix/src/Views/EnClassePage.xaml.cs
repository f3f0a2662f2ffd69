using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Teaching a lesson in class (EnClasseViewModel).
/// </summary>
public partial class EnClassePage : ContentPage
{
    public EnClassePage()
    {
        InitializeComponent();
        BindingContext = new EnClasseViewModel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((EnClasseViewModel)BindingContext).Apear();
    }
}
