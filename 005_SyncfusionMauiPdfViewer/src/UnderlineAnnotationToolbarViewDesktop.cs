#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a custom view for Underline annotations in the Pdf viewer for the desktop platform.
    /// </summary>
    internal class UnderlineAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnderlineAnnotationToolbarViewDesktop"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PDF viewer.</param>
        public UnderlineAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "UnderlineAnnotationEditToolbar")
        {
            // Both buttons must exist or neither is changed, so the text markup group button is
            // never hidden with nothing in its place.
            if (this.TextMarkupButton != null && this.UnderlineButton != null)
            {
                this.TextMarkupButton.IsVisible = false;
                this.UnderlineButton.IsVisible = true;
            }

            // Underline turns on only the separator and the colour picker. No thickness control is
            // shown on this toolbar.
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.ColorPickerButton != null)
            {
                this.ColorPickerButton.IsVisible = true;
            }
        }
    }
}
