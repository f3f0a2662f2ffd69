/*
 * Configures the desktop edit toolbar for polygon annotations after the base constructor runs with
 * the polygon toolbar name. It hides the shape button and shows the color picker, its separator
 * and the thickness control.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PolygonSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public PolygonSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "PolygonAnnotationEditToolbar")
        {
            // The shape button is hidden only when the polygon and cloud buttons both exist.
            // Neither of those two buttons is set visible here, so they keep the base
            // constructor's state.
            if (this.ShapeButton != null && this.PolygonButton != null && this.CloudButton != null)
            {
                this.ShapeButton.IsVisible = false;
            }

            // Found by item name; a missing toolbar, item list or match skips this.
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
