using Microsoft.UI.Xaml;

namespace Obvolix.WinUI;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{
	/// <summary>
	/// Initializes the singleton application object.
	/// </summary>
	public App()
	{
		// Loads the resources declared in App.xaml before MAUI builds the app.
		this.InitializeComponent();
	}

	/// <summary>
	/// The Windows host hands all setup to the shared MauiProgram.
	/// </summary>
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
