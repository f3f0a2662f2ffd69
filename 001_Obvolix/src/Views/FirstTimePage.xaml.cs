/*
 * Runs a first-run sequence of views. Each button click looks at the view now shown in
 * contentStackLayout, acts on it, and then either swaps in the next entry of views or replaces the
 * main page with AppShell. The field actual carries the position between clicks.
 */
using System;
using System.Linq;
using Obvolix.Services;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class FirstTimePage : ContentPage
{
	/// <summary>
	/// Index of the next entry in views to display. It goes up by one after each swap, so 0 means
	/// LoginView comes next.
	/// </summary>
	private int actual = 0;
	private ContentView[] views;

    public FirstTimePage()
	{
		InitializeComponent();
		var loginView = new LoginView();
		var infoView = new InfoView();
		var matieresView = new MatieresView();
		// The array order sets the step order: login, then info, then subjects.
		views = [loginView, infoView, matieresView];
	}

    private async void Button_Clicked(object sender, EventArgs e)
    {
		var actualView = contentStackLayout.Children[0] as View;
		if (actualView is LoginView login)
		{
			
			var vm = (login.BindingContext as LoginViewModel);
			vm!.LoginCommand.Execute(null);
			if (vm.IsLoggedIn)
			{
				await Tools.GetAnneeAsync();
				// The shell opens only when the current year was loaded after login.
				if (Tools.AnneeEnCours != null)
				{
                    Application.Current!.MainPage = new AppShell();
                }
            }
		}
		if (actualView is FirstTimeAnneeView anneeView)
		{
			if (await anneeView.Save())
			{
				contentStackLayout.Children.Clear();
                contentStackLayout.Children.Add(views[actual]);
                actual++;
			}
        }
		else if (actualView is MatieresView matieresView)
		{
			var vm = (matieresView.BindingContext as SettingsMatieresViewModel);
			// If no subject is selected, an alert is shown and the page stays on this step.
			if (vm!.Matieres.Where(m => m.selected).Count() <=0)
			{
				await DisplayAlert("المواد", "يرجى اختيار مادة على الأقل", "موافق");
				return;
			}
			vm.SaveCommand.Execute(null);
			// Queues the switch to AppShell on the UI thread once the save command has been
			// invoked.
			Dispatcher.Dispatch(() =>
			{
                Application.Current!.MainPage = new AppShell();
            });
			
        }
		else
		{
            // The default case advances the sequence by showing views[actual].
            contentStackLayout.Children.Clear();
			contentStackLayout.Children.Add(views[actual]);
			actual++;
        }
    }
}
