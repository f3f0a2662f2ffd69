/*
 * Code-behind for a content view; constructing it only loads its XAML-defined layout.
 */
namespace Obvolix.Views;

public partial class ExportNotePage : ContentView
{
	public ExportNotePage()
	{
		InitializeComponent();
	}
}
