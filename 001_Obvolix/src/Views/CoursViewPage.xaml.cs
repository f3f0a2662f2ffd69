using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Read-only view of a lesson and its steps.
/// </summary>
[QueryProperty(nameof(idCoursStr), nameof(idCoursStr))]
public partial class CoursViewPage : ContentPage
{
    public CoursViewPage()
    {
        InitializeComponent();
        BindingContext = new EditCoursViewModel();
    }
    public string idCoursStr
    {
        get => ((EditCoursViewModel)BindingContext).idCoursStr;
        set => ((EditCoursViewModel)BindingContext).idCoursStr = value;
    }
}
