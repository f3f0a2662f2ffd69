/*
 * Awaits the view model's OnApear whenever the page appears, and the button copies the date
 * picker's value into ObsNote.Date.
 */
using Obvolix.Models;

namespace Obvolix.Views;

public partial class NewObsNotePage : ContentPage
{
    public NewObsNotePage()
    {
        InitializeComponent();   // Chargement du XAML
    }

    private async void ContentPage_Appearing(object sender, EventArgs e)
    {
        await ((ViewModels.NewObsNoteViewModel)BindingContext).OnApear();
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        ((ViewModels.NewObsNoteViewModel)BindingContext).ObsNote.Date = datePicker.Date.Value;
    }
}
