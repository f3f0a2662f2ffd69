/*
 * Informational step of the first-run sequence, holding only its XAML layout.
 */
namespace Obvolix.Views;

public partial class InfoView : ContentView
{
	public InfoView()
	{
		InitializeComponent();
	}
}
