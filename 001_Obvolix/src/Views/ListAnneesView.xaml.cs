/*
 * View bound to a ListAnneeViewModel that it creates itself, one per view.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// School years (ListAnneeViewModel).
/// </summary>
public partial class ListAnneesView : ContentView
{
    public ListAnneesView()
    {
        InitializeComponent();
        BindingContext = new ListAnneeViewModel();
    }
}
