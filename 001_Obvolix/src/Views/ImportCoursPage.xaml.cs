/*
 * Page bound to a new ImportCoursViewModel, whose Loaded runs every time the page appears.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class ImportCoursPage : ContentPage
{
    public ImportCoursPage()
    {
        InitializeComponent();
        BindingContext = new ImportCoursViewModel();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((ImportCoursViewModel)BindingContext).Loaded();
    }
}
