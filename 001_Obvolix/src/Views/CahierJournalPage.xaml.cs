using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Daily journal tab (CahierJournalViewModel).
/// </summary>
public partial class CahierJournalPage : ContentView
{
    public CahierJournalPage()
    {
        InitializeComponent();
        BindingContext = new CahierJournalViewModel();
    }
}
