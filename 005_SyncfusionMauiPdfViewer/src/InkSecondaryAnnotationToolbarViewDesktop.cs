/*
 * Configures the desktop ink edit toolbar after the base constructor runs with the ink toolbar
 * name. It makes the color picker, its separator and the thickness control visible. No primary
 * button is swapped, so those keep the base class state.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class InkSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public InkSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "InkAnnotationEditToolbar")
        {
            // If the toolbar, its items or a matching item is missing, the separator step is
            // skipped.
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
