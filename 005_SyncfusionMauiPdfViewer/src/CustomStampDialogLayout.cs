using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The body of the mobile custom stamp dialog: a preview of the stamp, the entry of its text and the
    /// colours it can take. The preview shows the typed text in the chosen colour; the dialog hands the
    /// preview's border and label on when the stamp is applied.
    /// </summary>
    internal class CustomStampDialogLayout
    {
        private const string DefaultText = "Error";
        private static readonly string[] StampColors = { "#C10000", "#089405", "#A29C06", "#A007A3", "#07549A", "#2E01B0", "#986504", "#15686A", "#3D3D3D", "#6C0B6E", "#800404", "#546B08", "#613E09", "#33076C" };
        private static readonly Color DefaultColor = Color.FromArgb("#A007A3");
        private readonly CustomStampDialogMobile dialog;

        internal CustomStampDialogLayout(CustomStampDialogMobile dialog)
        {
            this.dialog = dialog;
            CustomStampLabel = new Label
            {
                Text = DefaultText,
                FontSize = 28,
                FontAttributes = FontAttributes.Bold,
                FontAutoScalingEnabled = false,
                CharacterSpacing = 0.1,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            CustomStampBorder = new Border
            {
                HeightRequest = 50,
                StrokeThickness = 1,
                StrokeShape = new RoundRectangle { CornerRadius = 4 },
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(12, 0, 12, 0),
                Content = CustomStampLabel,
            };
            CustomEntry = new CustomizedEntry
            {
                Placeholder = SfPdfViewerResources.GetLocalizedString("Enter"),
                MaxLength = 24,
                FontAutoScalingEnabled = false,
                ClearButtonVisibility = ClearButtonVisibility.Never,
                AutomationId = "CustomStampDialogEntry",
            };
            CustomEntry.TextChanged += (s, e) => CustomStampLabel.Text = string.IsNullOrEmpty(e.NewTextValue) ? DefaultText : e.NewTextValue;
            ApplyColor(DefaultColor);
        }

        /// <summary>
        /// Gets the entry of the stamp's text.
        /// </summary>
        internal CustomizedEntry? CustomEntry { get; }

        /// <summary>
        /// Gets the preview of the stamp.
        /// </summary>
        internal Border CustomStampBorder { get; }

        /// <summary>
        /// Gets the label of the preview.
        /// </summary>
        internal Label CustomStampLabel { get; }

        /// <summary>
        /// Builds the layout: the preview, the entry and the colour swatches.
        /// </summary>
        internal Grid BuildStampLayout()
        {
            var grid = new Grid { Padding = new Thickness(16), RowSpacing = 16, BackgroundColor = dialog.Background is SolidColorBrush brush ? brush.Color : Colors.White };
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            var swatches = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap, JustifyContent = Microsoft.Maui.Layouts.FlexJustify.Center };
            foreach (string hex in StampColors)
            {
                var color = Color.FromArgb(hex);
                var swatch = new Ellipse { Fill = color, WidthRequest = 32, HeightRequest = 32, Margin = new Thickness(4), AutomationId = "CustomStampDialogColor" + hex };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => ApplyColor(color);
                swatch.GestureRecognizers.Add(tap);
                swatches.Children.Add(swatch);
            }

            grid.Add(CustomStampBorder, 0, 0);
            grid.Add(CustomEntry!, 0, 1);
            grid.Add(swatches, 0, 2);
            return grid;
        }

        /// <summary>
        /// Puts the dialog back in its starting state: empty text, default colour.
        /// </summary>
        internal void InitializeDialog()
        {
            if (CustomEntry != null)
            {
                CustomEntry.Text = string.Empty;
            }

            CustomStampLabel.Text = DefaultText;
            ApplyColor(DefaultColor);
        }

        private void ApplyColor(Color color)
        {
            CustomStampLabel.TextColor = color;
            CustomStampBorder.Stroke = color;
            CustomStampBorder.BackgroundColor = color.WithAlpha(0.15f);
        }
    }
}
