/*
 * Configures the desktop edit toolbar for line annotations. The base constructor gets the line
 * toolbar name, and this constructor then swaps the shape button for the line button. It also
 * shows the color picker, its separator and the thickness control.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class LineSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public LineSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "LineAnnotationEditToolbar")
        {
            // Requiring both buttons keeps the shape button visible when no line button exists to
            // replace it.
            if (this.ShapeButton != null && this.LineButton != null)
            {
                this.ShapeButton.IsVisible = false;
                this.LineButton.IsVisible = true;
            }

            // The separator is found by item name; a null at any step means it is not changed.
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
