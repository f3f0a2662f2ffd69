/*
 * Code-behind for a XAML page; the constructor only builds its markup.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EditCahierJournalItemPage : ContentPage
{
    public EditCahierJournalItemPage()
    {
        // Builds the controls declared in the page's XAML.
        InitializeComponent();
    }
}
