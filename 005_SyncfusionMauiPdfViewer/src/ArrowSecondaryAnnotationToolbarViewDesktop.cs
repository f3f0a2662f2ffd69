/*
 * Configures the desktop edit toolbar for arrow annotations. The base constructor receives the
 * viewer and the toolbar name, and this constructor then changes item visibility. It swaps the
 * generic shape button for the arrow button and shows the color picker, its separator and the
 * thickness control.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class ArrowSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public ArrowSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "ArrowAnnotationEditToolbar")
        {
            // The swap happens only when both buttons exist, so the shape button is never hidden
            // unless the arrow button can be shown in its place.
            if (this.ShapeButton != null && this.ArrowButton != null)
            {
                this.ShapeButton.IsVisible = false;
                this.ArrowButton.IsVisible = true;
            }

            // Finds the separator by item name; a null anywhere in the chain gives null and the
            // step is skipped.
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
