using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// A pupil's details and assessment notes (NoteViewModel, query idEleveStr).
/// </summary>
public partial class DetailElevePage : ContentPage
{
    public DetailElevePage()
    {
        InitializeComponent();
        BindingContext = new NoteViewModel();
    }
}
