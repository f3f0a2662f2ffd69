/*
 * The parameterless constructor makes its own view model, while the other lets a caller pass one
 * in.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Weekly timetable (EmploieViewModel).
/// </summary>
public partial class EmploiePage : ContentPage
{
    public EmploiePage() : this(new EmploieViewModel())
    {
    }

    public EmploiePage(EmploieViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
