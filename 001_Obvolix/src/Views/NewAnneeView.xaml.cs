/*
 * Loads the view's markup and, given an Annee, binds it to a NewAnneeViewModel built from it.
 */
namespace Obvolix.Views;

using Obvolix.Models;
using Obvolix.ViewModels;

public partial class NewAnneeView : ContentView
{
	/// <summary>
	/// Sets no BindingContext here, so bindings use whatever the parent passes down.
	/// </summary>
	public NewAnneeView()
	{
		InitializeComponent();
	}

    public NewAnneeView(Annee annee)
    {
        InitializeComponent();
        this.BindingContext = new NewAnneeViewModel(annee);
    }
}
