/*
 * Shows a page that, on each appearance, awaits its view model's own OnAppearing when the binding
 * context is that view model.
 */
using Obvolix.ViewModels;
using Obvolix.Models;

namespace Obvolix.Views;

public partial class EditEleveAbsencePage : ContentPage
{
	public EditEleveAbsencePage()
	{
		InitializeComponent();
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		// With no binding context or another type, the page appears without calling any view
		// model.
		if (BindingContext is EditEleveAbsenceViewModel vm)
			await vm.OnAppearing();
	}
}
