/*
 * A page that, each time it appears, casts its binding context to NoteViewModel and executes that
 * view model's refresh command.
 */
using Obvolix.Models;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class NotePage : ContentPage
{
	private bool isOpened = false;
	public NotePage(NoteViewModel viewmodel)
	{
		InitializeComponent();
		BindingContext = viewmodel;
	}

	public NotePage()
	{
		InitializeComponent();
	}

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
		// The binding context must already hold a NoteViewModel when the page appears.
		NoteViewModel viewModel = (NoteViewModel)BindingContext;
		viewModel.RefreshCommand.Execute(null);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {

    }
}
