using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Pupils of a class, each opening its edit form.
/// </summary>
public partial class ElevePage : ContentPage
{
    public ElevePage()
    {
        InitializeComponent();
        BindingContext = new ElevesViewModel();
    }
}
