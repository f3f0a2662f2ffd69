using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Pupil list of a class or of one of its groups (ElevesViewModel).
/// </summary>
public partial class ClasseElevePage : ContentPage
{
    public ClasseElevePage() : this(new ElevesViewModel())
    {
    }

    public ClasseElevePage(ElevesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
    /// <summary>
    /// The group shown: 0 for the whole class, 1 or 2 for a group.
    /// </summary>
    public int Groupe
    {
        get => ((ElevesViewModel)BindingContext).Groupe;
        set => ((ElevesViewModel)BindingContext).Groupe = value;
    }
}
