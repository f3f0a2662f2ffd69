using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog of the redaction properties: the colour that fills a redacted area, the overlay text drawn over it
    /// (font, size, colour, repeated or not) and the look of the marks before they are applied. It shows the properties
    /// of the selected mark, else the defaults; Apply asks the viewer to take its choices, Cancel closes it.
    /// </summary>
    internal class RedactionDialog : ContentView
    {
        /// <summary>
        /// The colours offered, by name; a colour of the settings that is none of them is offered too.
        /// </summary>
        private static readonly (string Name, Color Color)[] Palette =
        {
            ("Black", Colors.Black), ("White", Colors.White), ("Gray", Colors.Gray), ("Red", Colors.Red),
            ("Orange", Colors.Orange), ("Yellow", Colors.Yellow), ("Green", Colors.Green), ("Blue", Colors.Blue),
        };

        private static readonly string[] FontFamilies = { "Helvetica", "Courier", "Times New Roman", "Symbol" };

        /// <summary>
        /// The sizes must stay in ascending order, because SetRedactionSettingsValue rounds a size
        /// up to the first listed size that is not smaller.
        /// </summary>
        private static readonly double[] FontSizes = { 6, 8, 10, 12, 14, 16, 18, 20, 24, 28, 32, 36, 48, 72 };

        private readonly SfPdfViewer pdfViewer;

        private readonly Dictionary<string, ColorChoice> colorChoices = new Dictionary<string, ColorChoice>();

        private readonly CheckBox useOverlayCheckBox = new CheckBox();

        private readonly CheckBox repeatCheckBox = new CheckBox();

        private readonly Entry overlayTextEntry = new Entry { Placeholder = "Overlay text" };

        private readonly Microsoft.Maui.Controls.Picker fontFamilyPicker = new Microsoft.Maui.Controls.Picker { Title = "Font family", ItemsSource = FontFamilies };

        /// <summary>
        /// The picker lists these sizes as text in the same order, so its SelectedIndex indexes
        /// FontSizes directly.
        /// </summary>
        private readonly Microsoft.Maui.Controls.Picker fontSizePicker = new Microsoft.Maui.Controls.Picker { Title = "Font size", ItemsSource = FontSizes.Select(size => size.ToString(CultureInfo.InvariantCulture)).ToList() };

        private readonly Slider opacitySlider = new Slider { Minimum = 0, Maximum = 1, Value = 1 };

        private readonly Grid layout;

        internal RedactionDialog(SfPdfViewer pdfViewer)
        {
            this.pdfViewer = pdfViewer;
            var fields = new VerticalStackLayout { Spacing = 8 };
            fields.Add(SectionLabel(Localized("RedactedAreaFillColor", "Redacted area fill color")));
            fields.Add(AddColorChoice("Fill"));
            fields.Add(WithLabel(useOverlayCheckBox, Localized("UseOverlayText", "Use overlay text")));
            fields.Add(overlayTextEntry);
            fields.Add(WithLabel(repeatCheckBox, Localized("RepeatOverlayText", "Repeat overlay text")));
            fields.Add(fontFamilyPicker);
            fields.Add(fontSizePicker);
            fields.Add(SectionLabel(Localized("FontColor", "Font color")));
            fields.Add(AddColorChoice("Font"));
            fields.Add(SectionLabel(Localized("MarkerAppearance", "Marker appearance")));
            fields.Add(SectionLabel(Localized("OutlineColor", "Outline color")));
            fields.Add(AddColorChoice("Outline"));
            fields.Add(SectionLabel(Localized("MarkerFillColor", "Marker fill color")));
            fields.Add(AddColorChoice("MarkerFill"));
            fields.Add(SectionLabel(Localized("Opacity", "Opacity")));
            fields.Add(opacitySlider);
            useOverlayCheckBox.CheckedChanged += (sender, e) => UpdateOverlayControls();

            // TitleLabel must be assigned before CreateHeader runs below, because the header
            // overrides place it.
            TitleLabel = new Label
            {
                Text = Localized("RedactionProperties", "Redaction properties"),
                FontSize = 20,
                FontAutoScalingEnabled = false,
                VerticalTextAlignment = TextAlignment.Center,
            };
            layout = new Grid
            {
                Padding = new Thickness(24),
                RowSpacing = 16,
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) },
            };
            // CreateHeader and CreateFooter are virtual and run from this constructor. An override
            // therefore runs before its own class's constructor body and can rely only on what is
            // set up here.
            layout.Add(CreateHeader(), 0, 0);
            layout.Add(new ScrollView { Content = fields }, 0, 1);
            layout.Add(CreateFooter(), 0, 2);
            Content = layout;
        }

        /// <summary>
        /// Occurs when the dialog asks to be closed without taking its choices.
        /// </summary>
        internal event EventHandler? CloseRequested;

        /// <summary>
        /// Occurs when the user applies the choices; the viewer reads them and closes the dialog.
        /// </summary>
        internal event EventHandler? CreateRequested;

        /// <summary>
        /// These look up the names added in the constructor ("Fill", "Font", "Outline",
        /// "MarkerFill"). Any other name throws KeyNotFoundException.
        /// </summary>
        internal Color SelectedFillColor => colorChoices["Fill"].Color;

        internal Color SelectedFontColor => colorChoices["Font"].Color;

        internal Color SelectedAppearanceLineColor => colorChoices["Outline"].Color;

        internal Color SelectedAppearanceFillColor => colorChoices["MarkerFill"].Color;

        /// <summary>
        /// With nothing picked, the first family is used.
        /// </summary>
        internal string SelectedFontFamily => fontFamilyPicker.SelectedItem as string ?? FontFamilies[0];

        /// <summary>
        /// With nothing picked, the size is 12.
        /// </summary>
        internal double SelectedFontSize => fontSizePicker.SelectedIndex >= 0 ? FontSizes[fontSizePicker.SelectedIndex] : 12;

        internal double SelectedOpacity => opacitySlider.Value;

        internal bool IsUseOverlayChecked => useOverlayCheckBox.IsChecked;

        internal bool IsRepeatChecked => repeatCheckBox.IsChecked;

        /// <summary>
        /// Empty text is returned instead of null.
        /// </summary>
        internal string CustomText => overlayTextEntry.Text ?? string.Empty;

        protected Label TitleLabel { get; }

        /// <summary>
        /// Shows the properties of the selected mark, or the default ones when no mark is selected.
        /// </summary>
        internal void SetRedactionSettingsValue()
        {
            RedactionMark? mark = pdfViewer.SelectedRedactionMark;
            RedactionSettings settings = pdfViewer.RedactionSettings;
            // Each property comes from the selected mark when there is one, and a null property of
            // the mark also falls back to the settings.
            SelectColor("Fill", mark?.FillColor ?? settings.FillColor);
            SelectColor("Font", mark?.FontColor ?? settings.FontColor);
            SelectColor("Outline", mark?.MarkerBorderColor ?? settings.MarkerBorderColor);
            SelectColor("MarkerFill", mark?.MarkerFillColor ?? settings.MarkerFillColor);
            useOverlayCheckBox.IsChecked = mark?.IsOverlay ?? settings.IsOverlay;
            repeatCheckBox.IsChecked = mark?.IsRepeat ?? settings.IsRepeat;
            overlayTextEntry.Text = mark?.OverlayText ?? settings.OverlayText;
            // A family that is not in the list gives IndexOf -1, which becomes 0, the first
            // family.
            fontFamilyPicker.SelectedIndex = Math.Max(0, Array.IndexOf(FontFamilies, mark?.FontFamily ?? settings.FontFamily));
            double fontSize = mark?.FontSize ?? settings.FontSize;
            // Rounds up to the next listed size: 11 picks 12 (index 3). Anything above 72, e.g.
            // 96, picks the last entry, 72.
            fontSizePicker.SelectedIndex = Array.FindIndex(FontSizes, size => size >= fontSize) is int index && index >= 0 ? index : FontSizes.Length - 1;
            opacitySlider.Value = mark?.MarkerOpacity ?? settings.MarkerOpacity;
            // This is called directly because setting IsChecked to the value it already has raises
            // no CheckedChanged.
            UpdateOverlayControls();
        }

        /// <summary>
        /// Gives the dialog the translucent background of the liquid glass look, or none.
        /// </summary>
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            layout.BackgroundColor = enableLiquidGlassEffect ? LiquidGlassConstants.GlassViewColor : Colors.Transparent;
        }

        internal void UpdateFlowDirection(FlowDirection flowDirection)
        {
            layout.FlowDirection = flowDirection;
        }

        /// <summary>
        /// The first row of the dialog: its title and the close button.
        /// </summary>
        protected virtual View CreateHeader()
        {
            return TitleLabel;
        }

        /// <summary>
        /// The last row of the dialog: the Cancel and Apply buttons.
        /// </summary>
        protected virtual View CreateFooter()
        {
            return new HorizontalStackLayout
            {
                Spacing = 8,
                HorizontalOptions = LayoutOptions.End,
                Children = { CreateButton("Cancel", "Cancel", RequestClose), CreateButton("Apply", "Apply", RequestCreate) },
            };
        }

        protected void RequestClose(object? sender, EventArgs e)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void RequestCreate(object? sender, EventArgs e)
        {
            CreateRequested?.Invoke(this, EventArgs.Empty);
        }

        protected static Button CreateButton(string key, string fallback, EventHandler clicked)
        {
            // The id is, for example, "RedactionApplyButton". The mobile header's Apply uses the
            // same key and so gets the same id.
            var button = new Button { Text = Localized(key, fallback), BackgroundColor = Colors.Transparent, TextColor = Color.FromRgb(103, 80, 164), AutomationId = "Redaction" + key + "Button" };
            button.Clicked += clicked;
            return button;
        }

        protected static string Localized(string key, string fallback)
        {
            string text = SfPdfViewerResources.GetLocalizedString(key);
            // When the resource has no text for the key, the given English text is shown.
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        private static Label SectionLabel(string text)
        {
            return new Label { Text = text, FontSize = 14, FontAttributes = FontAttributes.Bold };
        }

        private static View WithLabel(CheckBox checkBox, string text)
        {
            return new HorizontalStackLayout { Spacing = 4, Children = { checkBox, new Label { Text = text, VerticalTextAlignment = TextAlignment.Center } } };
        }

        /// <summary>
        /// The overlay's text and font only matter when the overlay is used.
        /// </summary>
        private void UpdateOverlayControls()
        {
            // The text, repeat, family and size controls are enabled exactly when the overlay box
            // is checked.
            overlayTextEntry.IsEnabled = repeatCheckBox.IsEnabled = fontFamilyPicker.IsEnabled = fontSizePicker.IsEnabled = useOverlayCheckBox.IsChecked;
        }

        private View AddColorChoice(string name)
        {
            var choice = new ColorChoice(name);
            // Each name is added once, and a repeat would replace the earlier entry.
            colorChoices[name] = choice;
            return choice.View;
        }

        private void SelectColor(string name, Color color)
        {
            colorChoices[name].Select(color);
        }

        /// <summary>
        /// A row of colour buttons named after their colours; the chosen one is framed.
        /// </summary>
        private sealed class ColorChoice
        {
            private readonly FlexLayout row = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap };

            private readonly string name;

            internal ColorChoice(string name)
            {
                this.name = name;
                foreach (var (colorName, color) in Palette)
                {
                    AddButton(colorName, color);
                }
            }

            internal View View => row;

            /// <summary>
            /// Stays black until Select is called.
            /// </summary>
            internal Color Color { get; private set; } = Colors.Black;

            internal void Select(Color color)
            {
                // A colour that matches no button is appended once, labelled with its ARGB hex.
                // Later selections of that colour find it instead of adding another.
                if (!row.Children.OfType<Button>().Any(button => Same(button.BackgroundColor, color)))
                {
                    AddButton(color.ToArgbHex(), color);
                }

                Color = color;
                foreach (Button button in row.Children.OfType<Button>())
                {
                    // The chosen colour gets a border of 3 and every other button a border of 1.
                    button.BorderWidth = Same(button.BackgroundColor, color) ? 3 : 1;
                }
            }

            private void AddButton(string colorName, Color color)
            {
                var button = new Button
                {
                    Text = colorName,
                    FontSize = 10,
                    BackgroundColor = color,
                    TextColor = color.GetLuminosity() > 0.5f ? Colors.Black : Colors.White,
                    BorderColor = Colors.DarkGray,
                    BorderWidth = 1,
                    Margin = new Thickness(2),
                    AutomationId = name + colorName,
                };
                // Each button selects the colour it was created with.
                button.Clicked += (sender, e) => Select(color);
                row.Children.Add(button);
            }

            private static bool Same(Color first, Color second)
            {
                // Colours are compared through their hex text, so separate instances with the same
                // 8-bit ARGB values count as the same.
                return first.ToArgbHex() == second.ToArgbHex();
            }
        }
    }

    /// <summary>
    /// The redaction properties as a full page on phones: a header with the back button, the title and Apply, then the
    /// same choices as the desktop dialog.
    /// </summary>
    internal class RedactionDialogMobile : RedactionDialog
    {
        private Button? backButton;

        private Button? applyButton;

        internal RedactionDialogMobile(SfPdfViewer pdfViewer) : base(pdfViewer)
        {
        }

        protected override View CreateHeader()
        {
            backButton = CreateButton("Back", "Back", RequestClose);
            // Create is raised before Close, so the listener can read the choices before the page
            // is closed.
            applyButton = CreateButton("Apply", "Apply", (sender, e) =>
            {
                RequestCreate(sender, e);
                RequestClose(sender, e);
            });
            var header = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
            header.Add(backButton, 0, 0);
            header.Add(TitleLabel, 1, 0);
            header.Add(applyButton, 2, 0);
            return header;
        }

        protected override View CreateFooter()
        {
            // A zero-height placeholder fills the footer row so that it takes no space on phones.
            return new BoxView { HeightRequest = 0, Color = Colors.Transparent };
        }

        internal void Dispose()
        {
            if (backButton != null)
            {
                // Clearing the handlers detaches the header buttons from their platform views.
                backButton.Handler = null;
            }

            if (applyButton != null)
            {
                applyButton.Handler = null;
            }

            Content = null;
        }
    }
}
