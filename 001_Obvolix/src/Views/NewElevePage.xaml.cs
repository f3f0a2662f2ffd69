/*
 * Keeps a NewEleveViewModel's Eleve in step with the page's radio buttons for Sexe and Groupe.
 * BindingContext must be that view model type, or the casts throw. On appearing, the page calls
 * OnApear, then sets the radios from the model.
 */
using Obvolix.Models;

namespace Obvolix.Views;

public partial class NewElevePage : ContentPage
{
    public NewElevePage()
    {
        InitializeComponent();   // Chargement du XAML
    }

    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Only the checked state is read: true sets Male and false sets Femelle, so a single
        // button's toggle decides the value.
        if (e.Value)
            ((ViewModels.NewEleveViewModel)BindingContext).Eleve.Sexe = Sexe.Male;
        else
            ((ViewModels.NewEleveViewModel)BindingContext).Eleve.Sexe = Sexe.Femelle;
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        ((ViewModels.NewEleveViewModel)BindingContext).OnApear();

        // Setting IsChecked here raises the CheckedChanged handlers, which write the same values
        // back to Eleve.
        if (((ViewModels.NewEleveViewModel)BindingContext).Eleve.Sexe == Sexe.Male)
            radioMale.IsChecked = true;
        else
            radioFemelle.IsChecked = true;

        // Any Groupe value other than 1 selects the second group.
        if (((ViewModels.NewEleveViewModel)BindingContext).Eleve.Groupe == 1)
            radioG1.IsChecked = true;
        else
            radioG2.IsChecked = true;

    }

    private void radioG1_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        if (e.Value)
            ((ViewModels.NewEleveViewModel)BindingContext).Eleve.Groupe = 1;
        else
            ((ViewModels.NewEleveViewModel)BindingContext).Eleve.Groupe = 2;
    }

    private void radioG2_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Only a check is handled here, because radioG1 losing its check already sets Groupe to 2.
        if (e.Value)
            ((ViewModels.NewEleveViewModel)BindingContext).Eleve.Groupe = 2;
    }
}
