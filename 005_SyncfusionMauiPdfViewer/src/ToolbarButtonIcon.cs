using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The view of a toolbar button: the glyph of its icon in the viewer's icon font, and for list items the
    /// name beside it. A colour button shows the colour it applies under its glyph, or as a swatch when it
    /// has no glyph, bound to the colour of the annotation toolbar's view model.
    /// </summary>
    internal class ToolbarButtonIcon : Border
    {
        private const string IconFontFamily = "MauiMaterialAssets";

        /// <summary>
        /// Initializes an icon button.
        /// </summary>
        /// <param name="icon">The glyph of the icon.</param>
        internal ToolbarButtonIcon(string icon)
            : this(icon, (Color?)null, null)
        {
        }

        /// <summary>
        /// Initializes an icon button followed by a second glyph, such as the arrow of a drop-down.
        /// </summary>
        /// <param name="icon">The glyph of the icon.</param>
        /// <param name="dropDownIcon">The glyph shown after the icon.</param>
        internal ToolbarButtonIcon(string icon, string dropDownIcon)
            : this(icon, (Color?)null, null)
        {
            Content = null;
            var row = new HorizontalStackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            row.Children.Add(IconLabel!);
            row.Children.Add(CreateLabel(dropDownIcon, 12));
            WidthRequest = -1;
            Content = row;
        }

        /// <summary>
        /// Initializes an icon button drawn in the given colour.
        /// </summary>
        /// <param name="icon">The glyph of the icon.</param>
        /// <param name="color">The colour of the glyph; null keeps the default.</param>
        internal ToolbarButtonIcon(string icon, Color? color)
            : this(icon, color, null)
        {
        }

        /// <summary>
        /// Initializes an icon button; with a view model, the button shows the colour it sets.
        /// </summary>
        /// <param name="icon">The glyph of the icon; empty for a fill colour swatch.</param>
        /// <param name="color">The colour of the glyph; null keeps the default.</param>
        /// <param name="viewModel">The model whose stroke colour (glyph) or fill colour (swatch) the button shows.</param>
        internal ToolbarButtonIcon(string icon, Color? color, SecondaryAnnotationToolbarViewModel? viewModel)
        {
            StrokeThickness = 0;
            Stroke = Colors.Transparent;
            StrokeShape = new RoundRectangle { CornerRadius = 4 };
            Background = Colors.Transparent;
            WidthRequest = 40;
            HeightRequest = 40;
            IconLabel = CreateLabel(icon, 20);
            if (color != null && color.Alpha > 0)
            {
                IconLabel.TextColor = color;
            }

            if (viewModel == null)
            {
                Content = IconLabel;
                return;
            }

            var indicator = new BoxView { HorizontalOptions = LayoutOptions.Center, BindingContext = viewModel };
            var layout = new Grid();
            if (string.IsNullOrEmpty(icon))
            {
                indicator.WidthRequest = 24;
                indicator.HeightRequest = 24;
                indicator.CornerRadius = 12;
                indicator.VerticalOptions = LayoutOptions.Center;
                indicator.SetBinding(BoxView.ColorProperty, nameof(SecondaryAnnotationToolbarViewModel.FillColor));
            }
            else
            {
                indicator.WidthRequest = 20;
                indicator.HeightRequest = 3;
                indicator.VerticalOptions = LayoutOptions.End;
                indicator.Margin = new Thickness(0, 0, 0, 6);
                indicator.SetBinding(BoxView.ColorProperty, nameof(SecondaryAnnotationToolbarViewModel.Color));
                layout.Children.Add(IconLabel);
            }

            layout.Children.Add(indicator);
            Content = layout;
        }

        /// <summary>
        /// Initializes a list item: the icon and its name in a row of the given width.
        /// </summary>
        /// <param name="icon">The glyph of the icon.</param>
        /// <param name="iconName">The name shown beside the icon.</param>
        /// <param name="isListItem">Whether the item spans the list's width, with its name left-aligned.</param>
        /// <param name="width">The width of the item.</param>
        /// <param name="labelWidth">The width of the name.</param>
        internal ToolbarButtonIcon(string icon, string iconName, bool isListItem, double width, double labelWidth)
            : this(icon, (Color?)null, null)
        {
            IconLabel!.Padding = new Thickness(16, 0, 0, 0);
            IconNameLabel = new Label
            {
                Text = iconName,
                FontSize = 14,
                WidthRequest = labelWidth,
                Padding = new Thickness(12, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = isListItem ? TextAlignment.Start : TextAlignment.Center,
                TextColor = Color.FromRgb(28, 27, 31),
            };
            Content = null;
            var row = new HorizontalStackLayout { VerticalOptions = LayoutOptions.Center };
            row.Children.Add(IconLabel);
            row.Children.Add(IconNameLabel);
            StrokeShape = new RoundRectangle { CornerRadius = 0 };
            WidthRequest = width;
            HeightRequest = 48;
            Content = row;
        }

        /// <summary>
        /// Gets the label that shows the icon's glyph.
        /// </summary>
        internal Label? IconLabel { get; }

        /// <summary>
        /// Gets the label that shows the item's name, for list items.
        /// </summary>
        internal Label? IconNameLabel { get; }

        private static Label CreateLabel(string glyph, double size)
        {
            return new Label
            {
                Text = glyph,
                FontFamily = IconFontFamily,
                FontSize = size,
                FontAutoScalingEnabled = false,
                TextColor = Color.FromRgb(73, 69, 79),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
        }
    }
}
