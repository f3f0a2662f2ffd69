using Obvolix.ViewModels;

namespace Obvolix.Views;

[QueryProperty(nameof(NiveauIndex), nameof(NiveauIndex))]
public partial class EditCoursPage : ContentPage
{
    public EditCoursPage()
    {
        InitializeComponent();
        BindingContext = new EditCoursViewModel();
    }
    /// <summary>
    /// The 0-based level chosen on the lessons page, handed to the view model.
    /// </summary>
    public int NiveauIndex
    {
        get => ((EditCoursViewModel)BindingContext).NiveauIndex;
        set => ((EditCoursViewModel)BindingContext).NiveauIndex = value;
    }
}
