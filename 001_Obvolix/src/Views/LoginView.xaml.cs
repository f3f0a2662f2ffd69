/*
 * Builds the view from its XAML markup and keeps an image spinning while it is visible.
 */
using Microsoft.Maui.Controls;
using Obvolix.ViewModels;

namespace Obvolix.Views
{
    public partial class LoginView : ContentView
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private async void Image_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var image = (Image)sender;
                if (image.IsVisible)
                {
                    // Not awaited, so the handler returns at once. The loop stops after the turn
                    // in which the image becomes hidden.
                    _ = Task.Run(async () =>
                    {
                        while (image.IsVisible)
                        {
                            // Each pass adds one 360-degree turn over 2000 ms, slowing toward its
                            // end.
                            await image.RelRotateTo(360, 2000, Easing.CubicOut);
                        }
                    });
                }
            }
        }
    }
}
