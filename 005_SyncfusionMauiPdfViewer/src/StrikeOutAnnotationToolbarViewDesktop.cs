#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a custom view for Strikeout annotations in the Pdf viewer for the desktop platform.
    /// </summary>
    internal class StrikeOutAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StrikeOutAnnotationToolbarViewDesktop"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PDF viewer.</param>
        public StrikeOutAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "StrikeOutAnnotationEditToolbar")
        {
            // Both buttons must exist or neither is changed, so the text markup group button is
            // never hidden with nothing in its place.
            if (this.TextMarkupButton != null && this.StrikeoutButton != null)
            {
                this.TextMarkupButton.IsVisible = false;
                this.StrikeoutButton.IsVisible = true;
            }

            // Strikeout turns on only the separator and the colour picker. No thickness control is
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
