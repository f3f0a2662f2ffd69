/*
 * Settings page code-behind: loads its XAML layout and binds it to a given or newly created view
 * model.
 */
using Obvolix.Models;
using Obvolix.ViewModels;


namespace Obvolix.Views;

public partial class NewSettingsPage : ContentPage
{
    public NewSettingsPage()
        : this(new NewSettingsViewModel()) { }

    public NewSettingsPage(NewSettingsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
