/*
 * MAUI page code-behind whose constructor only loads the page's XAML-declared layout.
 */
using Microsoft.Maui.Controls;
using Obvolix.Services;

namespace Obvolix.Views;

public partial class EditObservationPedagoPage : ContentPage
{
	public EditObservationPedagoPage()
	{
		InitializeComponent();
	}
}
