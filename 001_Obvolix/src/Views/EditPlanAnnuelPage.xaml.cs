/*
 * Page bound to a fresh EditPlanAnnuelViewModel created with each instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EditPlanAnnuelPage : ContentPage
{
    public EditPlanAnnuelPage()
    {
        InitializeComponent();
        BindingContext = new EditPlanAnnuelViewModel();
    }
}
