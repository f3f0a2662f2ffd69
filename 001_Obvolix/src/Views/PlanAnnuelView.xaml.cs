using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Annual plan tab (PlanAnnuelViewModel).
/// </summary>
public partial class PlanAnnuelView : ContentView
{
    public PlanAnnuelView()
    {
        InitializeComponent();
        BindingContext = new PlanAnnuelViewModel();
    }
}
