/*
 * Page that, each time it appears, runs its bound view model's load command if that command can
 * execute.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class RessourcesPage : ContentPage
{
    public RessourcesPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A null or different binding context skips loading silently.
        if (BindingContext is RessourcesViewModel vm)
        {
            // Recharger à chaque visite
            if (vm.LoadCommand?.CanExecute(null) == true)
                vm.LoadCommand.Execute(null);
        }
    }
}
