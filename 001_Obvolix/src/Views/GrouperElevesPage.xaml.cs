using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Splitting a class into groups 1 and 2: a tap moves a pupil to the other group.
/// </summary>
public partial class GrouperElevesPage : ContentPage
{
    public GrouperElevesPage()
    {
        InitializeComponent();
        BindingContext = new ElevesViewModel();
    }
}
