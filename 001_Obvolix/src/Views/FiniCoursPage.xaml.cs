/*
 * Code-behind that maps the page's three radio buttons to group 0, 1 or 2 on the bound
 * FiniCoursViewModel.
 */
using Microsoft.Maui.Controls;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class FiniCoursPage : ContentPage
{
	#region UI Parts
	#endregion
	#region Constructor
	public FiniCoursPage()
	{
		InitializeComponent();
	}

	private void radioG1_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		// Only the newly checked button writes, because unchecking also raises this event and
		// would set the old number back.
		if (((RadioButton)sender).IsChecked)
		{
			((FiniCoursViewModel)BindingContext).Groupe = 1;
		}
	}

	private void radioG2_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (((RadioButton)sender).IsChecked)
		{
			((FiniCoursViewModel)BindingContext).Groupe = 2;
		}
	}

	/// <summary>
	/// BindingContext must be a FiniCoursViewModel, or the cast throws.
	/// </summary>
	private void radioG0_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (((RadioButton)sender).IsChecked)
		{
			((FiniCoursViewModel)BindingContext).Groupe = 0;
		}
	}

	#endregion
}
