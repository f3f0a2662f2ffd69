/*
 * Content view that only loads its XAML layout, with no code behaviour.
 */
namespace Obvolix.Views;

public partial class InfoWithSaveView : ContentView
{
	public InfoWithSaveView()
	{
		InitializeComponent();
	}
}
