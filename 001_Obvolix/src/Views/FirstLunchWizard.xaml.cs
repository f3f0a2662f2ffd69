namespace Obvolix.Views;

using Microsoft.Maui.ApplicationModel;
using Obvolix.ViewModels;

public partial class FirstLunchWizard : ContentPage
{
	private FirstLunchWizardViewModel? ViewModel => BindingContext as FirstLunchWizardViewModel;

	private LoginView? _loginView;
	private InfoView? _infoView;
	private MatieresView? _matieresView;

	public FirstLunchWizard()
	{
		InitializeComponent();

		var viewModel = new FirstLunchWizardViewModel();
		// The download callback may arrive off the UI thread, so the child views are created on
		// the main thread.
		viewModel.OnDownloadCompletedAction = () =>
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				EnsurePostDownloadControlsCreated();
			});
		};

		BindingContext = viewModel;
	}

	/// <summary>
	/// This can be called repeatedly: each view is built at most once, and the login handler is
	/// attached here when the login view is created, and again on each appearance.
	/// </summary>
	private void EnsurePostDownloadControlsCreated()
	{
		if (_loginView == null)
		{
			_loginView = new LoginView();
			if (_loginView.BindingContext is LoginViewModel lvm)
			{
				lvm.PropertyChanged += OnLoginViewModelPropertyChanged;
			}
			LoginContainer.Content = _loginView;
		}

		if (_infoView == null)
		{
			_infoView = new InfoView();
			InfoContainer.Content = _infoView;
		}

		if (_matieresView == null)
		{
			_matieresView = new MatieresView();
			MatieresContainer.Content = _matieresView;
		}
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Re-attach the login handler removed in OnDisappearing
		if (_loginView?.BindingContext is LoginViewModel loginVm)
		{
			loginVm.PropertyChanged -= OnLoginViewModelPropertyChanged;
			loginVm.PropertyChanged += OnLoginViewModelPropertyChanged;
		}
		// Auto-start download when user reaches welcome step
		if (ViewModel is { IsDownloadCompleted: false, IsDownloading: false, CurrentStep: WizardStep.WelcomeDownload })
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Task.Delay(300);
				// Check again after the delay, since the download button could have started a
				// download during those 300 ms.
				if (!ViewModel.IsDownloading && !ViewModel.IsDownloadCompleted)
				{
					await ViewModel.DownloadInfo();
				}
			});
		}

		// If returning to wizard after download was already completed, ensure controls exist
		if (ViewModel != null && (ViewModel.IsDownloadCompleted || ViewModel.CurrentStep != WizardStep.WelcomeDownload))
		{
			EnsurePostDownloadControlsCreated();
		}
	} protected override void OnDisappearing()
	{
		base.OnDisappearing();
		// Unsubscribe to avoid memory leaks
		if (_loginView?.BindingContext is LoginViewModel lvm)
		{
			lvm.PropertyChanged -= OnLoginViewModelPropertyChanged;
		}
	}

	private async void OnLoginViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// This reacts only when IsLoggedIn itself changes and is now true.
		if (sender is LoginViewModel { IsLoggedIn: true } && e.PropertyName == nameof(LoginViewModel.IsLoggedIn))
		{
			// Navigate to LoadingPage
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await Task.Delay(100);
				Application.Current!.MainPage = new LoadingPage();
			});
		}
	}

	private async void OnInfoNextClicked(object? sender, EventArgs e)
	{
		if (ViewModel == null) return;
		// This builds the views if the download callback has not run yet. infoVm is null only when
		// the view's BindingContext is another type.
		EnsurePostDownloadControlsCreated();
		var infoVm = _infoView?.BindingContext as SettingsInfoViewModel;
		await ViewModel.SaveInfoAndProceedAsync(infoVm);
	}

	private async void OnMatieresFinishClicked(object? sender, EventArgs e)
	{
		if (ViewModel == null) return;
		EnsurePostDownloadControlsCreated();
		var matieresVm = _matieresView?.BindingContext as SettingsMatieresViewModel;
		await ViewModel.SaveMatieresAndFinishAsync(matieresVm);
	}
}
