/*
 * Page bound to a new CoursResourcesViewModel created with each instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class CoursResourcesPage : ContentPage
{
    public CoursResourcesPage()
    {
        InitializeComponent();
        BindingContext = new CoursResourcesViewModel();
    }
}
