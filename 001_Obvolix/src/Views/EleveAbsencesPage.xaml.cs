/*
 * Page bound to a fresh EleveAbsencesViewModel created with each instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EleveAbsencesPage : ContentPage
{
    public EleveAbsencesPage()
    {
        InitializeComponent();
        BindingContext = new EleveAbsencesViewModel();
    }
}
