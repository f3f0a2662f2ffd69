/*
 * Page bound to a new GenerateObservationsViewModel created with each page instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class GenerateObservationsPage : ContentPage
{
    public GenerateObservationsPage()
    {
        InitializeComponent();
        BindingContext = new GenerateObservationsViewModel();
    }
}
