/*
 * Builds a new Annee with default term dates taken from the current year and binds it to the page
 * for editing. On confirm, it derives an end date, saves the year and closes the modal; the other
 * two handlers close the modal without saving. Closing goes through Shell when one exists,
 * otherwise through the main page's navigation.
 */
using Obvolix.Models;

namespace Obvolix.Views;

public partial class NewAnneePage : ContentPage
{
    Annee annee;
    public NewAnneePage()
    {
        InitializeComponent();

        annee = new Annee();

        int anneeActuelle = DateTime.Now.Year;
        // With a current year of 2024 the defaults are 2024-09-01, 2025-01-02 and 2025-03-01.
        annee.trim1 = new DateTime(anneeActuelle , 9 , 1);
        annee.trim2 = new DateTime(anneeActuelle + 1 , 1 , 2);
        annee.trim3 = new DateTime(anneeActuelle + 1 , 3 , 1);

        // The form edits this same object, so the saved values are the ones entered.
        BindingContext = annee;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        // The page has no end date: the year ends on 1 July after the first term's year.
        annee.datef = new DateTime(annee.trim1.Year + 1, 7, 1);
        // The insert is awaited, so the page closes only after the save finishes.
        await annee.InsertAsync();
        if (Shell.Current is null)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            await Shell.Current.Navigation.PopModalAsync();
        }
    }

    private async void Button_Clicked_1(object sender, EventArgs e)
    {
        if (Shell.Current is null)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            await Shell.Current.Navigation.PopModalAsync();
        }
    }

    private async void Button_Clicked_2(object sender, EventArgs e)
    {
        if (Shell.Current is null)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            await Shell.Current.Navigation.PopModalAsync();
        }
    }
}
