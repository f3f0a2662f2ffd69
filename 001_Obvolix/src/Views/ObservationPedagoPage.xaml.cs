/*
 * Page bound to a fresh ObservationPedagoViewModel created with each instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class ObservationPedagoPage : ContentPage
{
    public ObservationPedagoPage()
    {
        InitializeComponent();
        BindingContext = new ObservationPedagoViewModel();
    }
}
