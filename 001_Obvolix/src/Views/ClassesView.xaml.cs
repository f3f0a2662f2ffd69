/*
 * Binds the page to the injected view model and animates each element added to its collection
 * view, fading and scaling it in.
 */
using Obvolix.Models;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class ClassesPage : ContentPage
{
	public ClassesPage(ClassesViewModel classesViewModel)
	{
		InitializeComponent();
		BindingContext = classesViewModel;
	}

    private void CollectionView_ChildAdded(object? sender, ElementEventArgs e)
    {
        if (e.Element is View animatedItem)
        {
            // Starts hidden at half size, so the two unawaited 500 ms animations run together.
            animatedItem.Opacity = 0;
            animatedItem.Scale = 0.5;
            animatedItem.FadeTo(1, 500, Easing.Linear);
            animatedItem.ScaleTo(1, 500, Easing.SpringOut);
        }
    }
}
