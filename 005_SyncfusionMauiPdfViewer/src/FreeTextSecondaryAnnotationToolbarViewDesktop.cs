/*
 * Sets up the desktop free text edit toolbar from the base class, passing the free text toolbar
 * name. It then shows the color picker with its separator, the font size button and the thickness
 * control. Unlike the shape toolbars, it leaves the main buttons' visibility as the base set it.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;

using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class FreeTextSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public FreeTextSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "FreeTextAnnotationEditToolbar")
        {
            // Matched by item name; any null along the chain leaves the separator untouched.
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.ColorPickerButton != null)
            {
                this.ColorPickerButton.IsVisible = true;
            }

            // Font size is shown only on this toolbar among the ones built here.
            if (this.FreeTextFontSizeButton != null)
            {
                this.FreeTextFontSizeButton.IsVisible = true;
            }

            if (this.ThicknessButton != null)
            {
                this.ThicknessButton.IsVisible = true;
            }
        }
    }
}
