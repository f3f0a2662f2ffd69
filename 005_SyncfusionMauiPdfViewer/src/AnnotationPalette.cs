using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The common part of the desktop annotation palettes (colour, stroke and fill, free text colour,
    /// thickness, opacity): a floating panel the viewer holds hidden among its children and shows under the
    /// annotation toolbar. A choice applies to the selected annotation, or else to the settings of the
    /// annotation mode in use, so the next annotation drawn takes it.
    /// </summary>
    internal abstract class AnnotationPalette : Border
    {
        /// <summary>
        /// The colours offered by the palettes, as in the mobile colour toolbar.
        /// </summary>
        internal static readonly string[] PaletteColors =
        {
            "#FF0000", "#FFA200", "#F3F500", "#03FF0F", "#00FFEF", "#1108FF", "#B900FF",
            "#996100", "#989900", "#009907", "#00998F", "#060099", "#6F0099", "#383737",
        };

        private readonly List<TapGestureRecognizer> taps = new List<TapGestureRecognizer>();
        private readonly Color normalBackground = Color.FromArgb("#F7F2FB");

        protected AnnotationPalette(SfPdfViewer pdfViewer, string name)
        {
            PdfViewer = pdfViewer;
            AutomationId = name;
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            Margin = new Thickness(0, 2 * ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
            Padding = new Thickness(12, 8, 12, 8);
            ZIndex = 2;
            Background = normalBackground;
            Stroke = Colors.Transparent;
            StrokeShape = new RoundRectangle { CornerRadius = 4 };
            Shadow = new Shadow { Brush = Colors.Black, Offset = new Point(2, 2), Radius = 12, Opacity = 0.3f };
            Rows = new VerticalStackLayout { Spacing = 6 };
            Content = Rows;
        }

        /// <summary>
        /// Gets the viewer the palette belongs to.
        /// </summary>
        protected SfPdfViewer PdfViewer { get; }

        /// <summary>
        /// Gets the rows of the palette.
        /// </summary>
        protected VerticalStackLayout Rows { get; }

        /// <summary>
        /// Shows the palette under the toolbar, starting at the given horizontal position.
        /// </summary>
        internal void ShowAt(double x)
        {
            Margin = new Thickness(Math.Max(0, x), 2 * ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
            IsVisible = true;
        }

        /// <summary>
        /// Gives the palette the translucent background of the liquid glass look, or its own.
        /// </summary>
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            Background = enableLiquidGlassEffect ? LiquidGlassConstants.GlassViewColor : normalBackground;
        }

        /// <summary>
        /// Releases the palette's handlers and content.
        /// </summary>
        internal void DisposeItem()
        {
            foreach (var tap in taps)
            {
                tap.Tapped -= OnOptionTapped;
            }

            taps.Clear();
            Rows.Clear();
            Content = null;
        }

        /// <summary>
        /// Adds a row of colour swatches, with a title when given; each swatch calls the action with its colour.
        /// </summary>
        protected void AddColorRow(string? title, Action<Color> apply, bool withNoColor = false)
        {
            var row = new HorizontalStackLayout { Spacing = 4 };
            var colors = new List<Color>();
            foreach (string hex in PaletteColors)
            {
                colors.Add(Color.FromArgb(hex));
            }

            if (withNoColor)
            {
                colors.Insert(0, Colors.Transparent);
            }

            foreach (var color in colors)
            {
                var swatch = new Border
                {
                    WidthRequest = 24,
                    HeightRequest = 24,
                    Background = color,
                    Stroke = Color.FromArgb("#CAC4D0"),
                    StrokeThickness = 1,
                    StrokeShape = new Ellipse(),
                    AutomationId = AutomationId + (title ?? string.Empty) + color.ToArgbHex(),
                };
                SemanticProperties.SetDescription(swatch, color == Colors.Transparent ? SfPdfViewerResources.GetLocalizedString("NoColor") : color.ToArgbHex());
                AddOption(swatch, () => apply(color));
                row.Children.Add(swatch);
            }

            AddRow(title, row);
        }

        /// <summary>
        /// Adds a row of text choices; each calls the action with its value.
        /// </summary>
        protected void AddValueRow<T>(string? title, IEnumerable<(string Text, T Value)> values, Action<T> apply)
        {
            var row = new HorizontalStackLayout { Spacing = 4 };
            foreach (var (text, value) in values)
            {
                var option = new Border
                {
                    Padding = new Thickness(8, 4, 8, 4),
                    Stroke = Color.FromArgb("#CAC4D0"),
                    StrokeThickness = 1,
                    StrokeShape = new RoundRectangle { CornerRadius = 4 },
                    Content = new Label { Text = text, FontSize = 14, TextColor = Color.FromRgb(28, 27, 31) },
                    AutomationId = AutomationId + text,
                };
                AddOption(option, () => apply(value));
                row.Children.Add(option);
            }

            AddRow(title, row);
        }

        /// <summary>
        /// Adds a view that calls the action when tapped, and closes the palette.
        /// </summary>
        protected void AddOption(View view, Action action)
        {
            var tap = new TapGestureRecognizer { CommandParameter = action };
            tap.Tapped += OnOptionTapped;
            taps.Add(tap);
            view.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Sets the stroke colour (the colour of text markups, ink and sticky notes, the border of free text).
        /// </summary>
        protected void ApplyStrokeColor(Color color)
        {
            PdfViewer.SecondaryAnnotationToolbarViewModel.Color = color;
            var settings = PdfViewer.AnnotationSettings;
            switch (PdfViewer.SelectedAnnotation)
            {
                case FreeTextAnnotation freeText:
                    freeText.BorderColor = color.WithAlpha(freeText.Opacity);
                    return;
                case Annotation annotation:
                    annotation.Color = color.WithAlpha(annotation.Opacity);
                    return;
            }

            if (PdfViewer.AnnotationMode == AnnotationMode.FreeText)
            {
                settings.FreeText.BorderColor = color.WithAlpha(settings.FreeText.Opacity);
            }
            else if (AppearanceOf(PdfViewer.AnnotationMode) is AnnotationAppearanceSettings appearance)
            {
                appearance.Color = color.WithAlpha(appearance.Opacity);
            }
        }

        /// <summary>
        /// Sets the fill colour of shapes and free text; a transparent fill stays transparent.
        /// </summary>
        protected void ApplyFillColor(Color color)
        {
            PdfViewer.SecondaryAnnotationToolbarViewModel.FillColor = color;
            switch (PdfViewer.SelectedAnnotation)
            {
                case ShapeAnnotation shape:
                    shape.FillColor = color == Colors.Transparent ? color : color.WithAlpha(shape.Opacity);
                    return;
                case FreeTextAnnotation freeText:
                    freeText.FillColor = color;
                    return;
                case Annotation:
                    return;
            }

            if (PdfViewer.AnnotationMode == AnnotationMode.FreeText)
            {
                PdfViewer.AnnotationSettings.FreeText.FillColor = color;
            }
            else if (AppearanceOf(PdfViewer.AnnotationMode) is ShapeAnnotationSettings shapeSettings)
            {
                shapeSettings.FillColor = color == Colors.Transparent ? color : color.WithAlpha(shapeSettings.Opacity);
            }
        }

        /// <summary>
        /// Sets the opacity.
        /// </summary>
        protected void ApplyOpacity(float opacity)
        {
            if (PdfViewer.SelectedAnnotation != null)
            {
                PdfViewer.SelectedAnnotation.Opacity = opacity;
            }
            else if (AppearanceOf(PdfViewer.AnnotationMode) is AnnotationAppearanceSettings appearance)
            {
                appearance.Opacity = opacity;
            }
        }

        /// <summary>
        /// Sets the border thickness of shapes, ink and free text, or the size of the ink eraser.
        /// </summary>
        protected void ApplyThickness(float thickness)
        {
            var settings = PdfViewer.AnnotationSettings;
            switch (PdfViewer.SelectedAnnotation)
            {
                case ShapeAnnotation shape:
                    shape.BorderWidth = thickness;
                    return;
                case InkAnnotation ink:
                    ink.BorderWidth = thickness;
                    return;
                case FreeTextAnnotation freeText:
                    freeText.BorderWidth = thickness;
                    return;
                case Annotation:
                    return;
            }

            switch (PdfViewer.AnnotationMode)
            {
                case AnnotationMode.Ink:
                    settings.Ink.BorderWidth = thickness;
                    break;
                case AnnotationMode.InkEraser:
                    settings.InkEraser.Thickness = thickness;
                    break;
                case AnnotationMode.FreeText:
                    settings.FreeText.BorderWidth = thickness;
                    break;
                default:
                    if (AppearanceOf(PdfViewer.AnnotationMode) is ShapeAnnotationSettings shapeSettings)
                    {
                        shapeSettings.BorderWidth = thickness;
                    }

                    break;
            }
        }

        /// <summary>
        /// Gets the settings of the annotations the given mode draws, or null for modes without appearance settings.
        /// </summary>
        protected AnnotationAppearanceSettings? AppearanceOf(AnnotationMode mode)
        {
            var settings = PdfViewer.AnnotationSettings;
            return mode switch
            {
                AnnotationMode.Square => settings.Square,
                AnnotationMode.Circle => settings.Circle,
                AnnotationMode.Line => settings.Line,
                AnnotationMode.Arrow => settings.Arrow,
                AnnotationMode.Polygon => settings.Polygon,
                AnnotationMode.Polyline => settings.Polyline,
                AnnotationMode.Ink => settings.Ink,
                AnnotationMode.Highlight => settings.Highlight,
                AnnotationMode.Underline => settings.Underline,
                AnnotationMode.StrikeOut => settings.StrikeOut,
                AnnotationMode.Squiggly => settings.Squiggly,
                AnnotationMode.StickyNote => settings.StickyNote,
                AnnotationMode.FreeText => settings.FreeText,
                _ => null,
            };
        }

        private void AddRow(string? title, View row)
        {
            if (!string.IsNullOrEmpty(title))
            {
                Rows.Children.Add(new Label { Text = title, FontSize = 12, TextColor = Color.FromRgb(73, 69, 79) });
            }

            Rows.Children.Add(row);
        }

        private void OnOptionTapped(object? sender, TappedEventArgs e)
        {
            if (e.Parameter is Action action)
            {
                action();
            }

            IsVisible = false;
        }
    }
}
