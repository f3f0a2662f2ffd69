using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop colour palette of the annotation toolbar: the colour of text markups, ink, lines and sticky
    /// notes, and an entry that opens the opacity palette.
    /// </summary>
    internal class ColorPalette : AnnotationPalette
    {
        internal ColorPalette(SfPdfViewer pdfViewer)
            : base(pdfViewer, "ColorPalette")
        {
            AddColorRow(null, ApplyStrokeColor);
            var opacity = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("Opacity"),
                FontSize = 14,
                Padding = new Thickness(0, 4, 0, 0),
                TextColor = Color.FromRgb(28, 27, 31),
                AutomationId = "ColorPaletteOpacity",
            };
            AddOption(opacity, ShowOpacityPalette);
            Rows.Children.Add(opacity);
        }

        private void ShowOpacityPalette()
        {
            if (PdfViewer.OpacityPalette == null)
            {
                PdfViewer.CreateOpacityPalette();
            }

            PdfViewer.OpacityPalette?.ShowAt(Margin.Left);
        }
    }

    /// <summary>
    /// The desktop palette of the shapes: their stroke colour and their fill colour (or no fill).
    /// </summary>
    internal class StrokeAndFillColorPalette : AnnotationPalette
    {
        internal StrokeAndFillColorPalette(SfPdfViewer pdfViewer)
            : base(pdfViewer, "StrokeAndFillColorPalette")
        {
            AddColorRow(SfPdfViewerResources.GetLocalizedString("Stroke"), ApplyStrokeColor);
            AddColorRow(SfPdfViewerResources.GetLocalizedString("Fill"), ApplyFillColor, true);
        }
    }

    /// <summary>
    /// The desktop palette of free text: the colour of its text, its fill and its border.
    /// </summary>
    internal class FreeTextColorPalette : AnnotationPalette
    {
        internal FreeTextColorPalette(SfPdfViewer pdfViewer)
            : base(pdfViewer, "FreeTextColorPalette")
        {
            AddColorRow(SfPdfViewerResources.GetLocalizedString("Text"), ApplyFontColor);
            AddColorRow(SfPdfViewerResources.GetLocalizedString("Fill"), ApplyFillColor, true);
            AddColorRow(SfPdfViewerResources.GetLocalizedString("Border"), ApplyStrokeColor, true);
        }

        private void ApplyFontColor(Color color)
        {
            if (PdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
            {
                freeText.Color = color;
            }
            else if (PdfViewer.SelectedAnnotation == null)
            {
                PdfViewer.AnnotationSettings.FreeText.Color = color;
            }
        }
    }

    /// <summary>
    /// The desktop palette of the border thickness of shapes, ink and free text, and of the ink eraser's size.
    /// </summary>
    internal class ThicknessPalette : AnnotationPalette
    {
        internal ThicknessPalette(SfPdfViewer pdfViewer)
            : base(pdfViewer, "ThicknessPalette")
        {
            var values = new (string, float)[] { ("1", 1), ("2", 2), ("4", 4), ("6", 6), ("8", 8), ("10", 10), ("12", 12) };
            AddValueRow(SfPdfViewerResources.GetLocalizedString("Thickness"), values, ApplyThickness);
        }
    }

    /// <summary>
    /// The desktop palette of annotation opacity.
    /// </summary>
    internal class OpacityPalette : AnnotationPalette
    {
        internal OpacityPalette(SfPdfViewer pdfViewer)
            : base(pdfViewer, "OpacityPalette")
        {
            var values = new (string, float)[] { ("25%", 0.25f), ("50%", 0.5f), ("75%", 0.75f), ("100%", 1f) };
            AddValueRow(SfPdfViewerResources.GetLocalizedString("Opacity"), values, ApplyOpacity);
        }
    }
}
