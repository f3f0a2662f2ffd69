/*
 * Sets up the desktop sticky note edit toolbar after the base constructor runs with the sticky
 * note toolbar name. It shows the color picker, its separator and the icon picker. It is the only
 * toolbar here that hides the thickness control.
 */
#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class StickyNoteSecondaryAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public StickyNoteSecondaryAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "StickyNoteAnnotationEditToolbar")
        {
            // A missing toolbar, item list or matching item skips this step.
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.ColorPickerButton != null)
            {
                this.ColorPickerButton.IsVisible = true;
            }

            // Sticky notes have no stroke width setting here, so thickness is hidden and the icon
            // picker below is shown instead.
            if (this.ThicknessButton != null)
            {
                this.ThicknessButton.IsVisible = false;
            }

            if (this.StickyNoteIconsButton != null)
            {
                this.StickyNoteIconsButton.IsVisible = true;
            }
        }
    }
}
