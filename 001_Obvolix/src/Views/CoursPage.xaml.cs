using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Lessons of the chosen level and subject (CoursViewModel).
/// </summary>
public partial class CoursPage : ContentPage
{
    public CoursPage() : this(new CoursViewModel())
    {
    }

    public CoursPage(CoursViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
