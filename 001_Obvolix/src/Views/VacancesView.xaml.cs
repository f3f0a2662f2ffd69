using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Holidays of the school year (VacancesViewModel).
/// </summary>
public partial class VacancesView : ContentView
{
    public VacancesView() : this(new VacancesViewModel())
    {
    }

    public VacancesView(VacancesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
