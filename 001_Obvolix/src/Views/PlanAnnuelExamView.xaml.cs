using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Exam calendar tab (PlanAnnuelExamViewModel).
/// </summary>
public partial class PlanAnnuelExamView : ContentView
{
    public PlanAnnuelExamView()
    {
        InitializeComponent();
        BindingContext = new PlanAnnuelExamViewModel();
    }
}
