/*
 * Popup dialog that gathers a name and a start and end date into its public Vacance, with the
 * range preset to today through tomorrow.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Obvolix.Models;
using Obvolix.ViewModels;
using System;

namespace Obvolix.Views;

public partial class NewVacancedialog : CommunityToolkit.Maui.Views.Popup
{
    public Vacance vacance = new Vacance();
    public NewVacancedialog()
    {
        InitializeComponent();

        pickerStart.Date = DateTime.Today;
        pickerEnd.Date = DateTime.Today.AddDays(1);
    }

    async void Button_Clicked(System.Object sender, System.EventArgs e)
    {
        // Cancel path: it closes without copying the inputs, so vacance keeps its earlier values.
        await CloseAsync();
    }

    async void Button_Clicked_1(System.Object sender, System.EventArgs e)
    {
        vacance.nom = textNom.Text;
        // Value requires each picker to hold a date.
        vacance.start = pickerStart.Date.Value;
        vacance.end = pickerEnd.Date.Value;

        await CloseAsync(new System.Threading.CancellationToken(false));
    }
}
