using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A colour swatch of the colour toolbar: a filled circle of its colour, and a ring around it shown
    /// while the swatch is the selected one.
    /// </summary>
    internal class ToolbarColorIcon : Grid
    {
        /// <summary>
        /// Initializes a swatch of the given colour.
        /// </summary>
        internal ToolbarColorIcon(Color color)
        {
            Color = color;
            WidthRequest = 40;
            HeightRequest = 40;
            FillEllipse = new Ellipse
            {
                Fill = color,
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            SelectionStroke = new Ellipse
            {
                Stroke = color,
                StrokeThickness = 2,
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
            };
            Children.Add(SelectionStroke);
            Children.Add(FillEllipse);
        }

        /// <summary>
        /// Gets the colour of the swatch.
        /// </summary>
        internal Color Color { get; }

        /// <summary>
        /// Gets the filled circle; the toolbar shrinks it while the ring is shown.
        /// </summary>
        internal Ellipse? FillEllipse { get; }

        /// <summary>
        /// Gets the ring shown around the selected swatch.
        /// </summary>
        internal Ellipse? SelectionStroke { get; }
    }
}
