using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A panel that rises from the bottom of the viewer over a dimmed background: its content sits under a
    /// drag handle, and swiping it down or tapping the background hides the panel.
    /// </summary>
    internal class SwipeUpView : Grid
    {
        /// <summary>
        /// Places the content in the panel; the owner (the panel itself, or the view that holds it) is hidden
        /// when the panel is swiped down or the background is tapped.
        /// </summary>
        internal void AddContent(View content, View owner)
        {
            var handle = new BoxView { WidthRequest = 32, HeightRequest = 4, CornerRadius = 2, Color = Color.FromArgb("#79747E"), HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 12, 0, 12) };
            var sheet = new Border
            {
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromArgb("#F7F2FB"),
                StrokeThickness = 0,
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(28, 28, 0, 0) },
            };
            var layout = new VerticalStackLayout();
            layout.Children.Add(handle);
            layout.Children.Add(content);
            sheet.Content = layout;
            var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
            swipe.Swiped += (s, e) => owner.IsVisible = false;
            sheet.GestureRecognizers.Add(swipe);

            var background = new SemiTransparentBackgroundView();
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => owner.IsVisible = false;
            background.GestureRecognizers.Add(tap);

            Children.Add(background);
            Children.Add(sheet);
        }
    }
}
