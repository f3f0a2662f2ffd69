/*
 * Sets up the desktop eraser edit toolbar after the base constructor runs with the eraser toolbar
 * name. Only the color picker separator and the thickness control are made visible; the color
 * picker button keeps whatever state the base gave it.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class EraserSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public EraserSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "EraserEditToolbar")
        {
            // A null toolbar, item list or match skips this step.
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.ThicknessButton != null)
            {
                this.ThicknessButton.IsVisible = true;
            }
        }
    }
}
