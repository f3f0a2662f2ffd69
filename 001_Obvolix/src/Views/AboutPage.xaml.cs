using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Home tab: today's lessons and birthdays (AboutViewModel), and the entries to the app's parts.
/// </summary>
public partial class AboutPage : ContentPage
{
    public AboutPage()
    {
        InitializeComponent();
        BindingContext = new AboutViewModel();
    }
}
