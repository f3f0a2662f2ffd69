/*
 * Page that uses an injected SiteViewModel as its binding source.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class SiteElevesPage : ContentPage
{
    public SiteElevesPage(SiteViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML-built child controls inherit it.
        BindingContext = vm;
    }
}
