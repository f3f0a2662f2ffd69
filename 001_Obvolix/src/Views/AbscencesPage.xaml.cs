/*
 * A MAUI content view that loads its XAML layout and binds it to a fresh AbscencesViewModel.
 */
using Microsoft.Maui.Controls;
using Obvolix.ViewModels;

namespace Obvolix.Views
{
    public partial class AbscencesPage : ContentView
    {
        public AbscencesPage()
        {
            InitializeComponent();
            // Each view instance gets its own view model, so no state is shared between them.
            BindingContext = new AbscencesViewModel();
        }
    }
}
