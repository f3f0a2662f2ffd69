using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A toolbar button that opens a drop-down list: the glyph of the current choice and the drop-down arrow.
    /// </summary>
    internal class ToolbarIconWithDropDown : ToolbarButtonIcon
    {
        /// <summary>
        /// The glyph of the drop-down arrow.
        /// </summary>
        internal const string DropDownGlyph = "\uE701";

        /// <summary>
        /// Initializes a button showing the given glyph and the drop-down arrow.
        /// </summary>
        internal ToolbarIconWithDropDown(string icon)
            : base(icon, DropDownGlyph)
        {
            Margin = new Thickness(4, 8, 4, 8);
        }

        /// <summary>
        /// Shows the glyph of the choice made in the drop-down list.
        /// </summary>
        internal void SetIcon(string icon)
        {
            if (IconLabel != null)
            {
                IconLabel.Text = icon;
            }
        }
    }

    /// <summary>
    /// A toolbar button that opens a drop-down list of values, showing the current value as text: the zoom
    /// percentage of the primary toolbar, or the font size of the free text toolbar.
    /// </summary>
    internal class ToolbarIconWithDropdownforZoomPercentage : Border
    {
        /// <summary>
        /// Initializes a button showing the given text and the drop-down arrow.
        /// </summary>
        internal ToolbarIconWithDropdownforZoomPercentage(string text)
        {
            StrokeThickness = 0;
            Stroke = Colors.Transparent;
            Background = Colors.Transparent;
            HeightRequest = 40;
            Margin = new Thickness(4, 8, 4, 8);
            Padding = new Thickness(8, 0, 4, 0);
            TextLabel = new Label
            {
                Text = text,
                FontSize = 14,
                FontAutoScalingEnabled = false,
                MinimumWidthRequest = 44,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(73, 69, 79),
            };
            var row = new HorizontalStackLayout { VerticalOptions = LayoutOptions.Center, Spacing = 4 };
            row.Children.Add(TextLabel);
            row.Children.Add(new Label
            {
                Text = ToolbarIconWithDropDown.DropDownGlyph,
                FontFamily = "MauiMaterialAssets",
                FontSize = 12,
                FontAutoScalingEnabled = false,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromRgb(73, 69, 79),
            });
            Content = row;
        }

        /// <summary>
        /// Gets the label that shows the value.
        /// </summary>
        internal Label TextLabel { get; }
    }
}
