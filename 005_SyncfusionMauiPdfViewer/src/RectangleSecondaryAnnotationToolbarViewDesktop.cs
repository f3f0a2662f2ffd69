/*
 * Configures the desktop edit toolbar for rectangle annotations once the base constructor has run
 * with the rectangle toolbar name. The shape button is swapped for the rectangle button, and the
 * color picker, its separator and the thickness control are shown.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class RectangleSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public RectangleSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "RectangleAnnotationEditToolbar")
        {
            // The swap needs both buttons, so the shape button stays visible if the rectangle
            // button does not exist.
            if (this.ShapeButton != null && this.RectangleButton != null)
            {
                this.ShapeButton.IsVisible = false;
                this.RectangleButton.IsVisible = true;
            }

            // Matched by item name; any null in the toolbar, its items or the match leaves the
            // separator as it was.
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.ColorPickerButton != null)
            {
                this.ColorPickerButton.IsVisible = true;
            }

            if (this.ThicknessButton != null)
            {
                this.ThicknessButton.IsVisible = true;
            }
        }
    }
}
