/*
 * Code-behind for a page that refreshes its view model each time the page appears, and sets the
 * group value on the view model's Emploie to 0, 1 or 2 from three radio buttons.
 */
using Obvolix.ViewModels;
using Obvolix.Models;
using Obvolix.Services;
using UraniumUI.Dialogs;

namespace Obvolix.Views;

public partial class NewEmploiePage : ContentPage
{
    public NewEmploiePage()
    {
        InitializeComponent();
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        // BindingContext must be a NewEmploieViewModel, or this cast throws.
        var vm = (NewEmploieViewModel)BindingContext;
        vm.RefreshCommand.Execute(null);
    }

    private void radioG0_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // CheckedChanged also fires on the button being unchecked, so only the newly checked
        // button writes its value.
        if (((RadioButton)sender).IsChecked)
            ((NewEmploieViewModel)BindingContext).Emploie.groupe = 0;
    }

    private void radioG1_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked)
            ((NewEmploieViewModel)BindingContext).Emploie.groupe = 1;
    }

    private void radioG2_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (((RadioButton)sender).IsChecked)
            ((NewEmploieViewModel)BindingContext).Emploie.groupe = 2;
    }
}
