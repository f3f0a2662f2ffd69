using Obvolix.Messages;
using Obvolix.Models;
using Obvolix.ViewModels;
using Syncfusion.Maui.TabView;

namespace Obvolix.Views;

/// <summary>
/// Code-behind for the Emploi main page, handling the creation and layout of the calendar content.
/// </summary>
public partial class EmploiePageTab : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EmploiePageTab"/> class.
    /// </summary>
    public EmploiePageTab()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Handles the NavigatedTo event of the content page.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void ContentPage_NavigatedTo(object sender, NavigatedToEventArgs e)
    {
        // Get SfTabItem
        ObvolixTabView tabView = (ObvolixTabView)Content;
        // Only the visible tab's model refreshes; SelectedIndex must fall inside Items.
        SfTabItem sfTabItem = tabView.Items[(int)tabView.SelectedIndex];
        var contentView = sfTabItem.Content as ContentView;
        var viewModel = contentView?.BindingContext as BaseViewModel;
        // Content without a BaseViewModel binding context is skipped silently.
        if (viewModel is null)
            return;

        // Call the specific OnAppearing method for the selected ViewModel
        viewModel.OnAppearing();
    }
}
