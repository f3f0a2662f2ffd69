/*
 * Page bound to a fresh GeneratePlanAnnuelViewModel created with each instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class GeneratePlanAnnuelPage : ContentPage
{
    public GeneratePlanAnnuelPage()
    {
        InitializeComponent();
        BindingContext = new GeneratePlanAnnuelViewModel();
    }
}
