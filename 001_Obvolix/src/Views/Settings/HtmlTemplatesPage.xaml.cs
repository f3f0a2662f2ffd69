/*
 * Settings page that creates its own view model and has it refresh each time the page appears.
 */
using Microsoft.Maui.Platform;
using Obvolix.ViewModels;

namespace Obvolix.Views.Settings;

public partial class HtmlTemplatesPage : ContentPage
{
    public HtmlTemplatesPage()
    {
        InitializeComponent();
        BindingContext = new HtmlTemplatesViewModel();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Loading is skipped if the binding context has been replaced with another type.
        if (BindingContext is HtmlTemplatesViewModel vm)
            await vm.OnAppearing();
    }
}
