#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a custom view for squiggly annotations in the Pdf viewer for the desktop platform.
    /// </summary>
    internal class SquigglyAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SquigglyAnnotationToolbarViewDesktop"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PDF viewer.</param>
        public SquigglyAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "SquigglyAnnotationEditToolbar")
        {
            if (this.TextMarkupButton != null && this.SquigglyButton != null)
            {
                this.TextMarkupButton.IsVisible = false;
                this.SquigglyButton.IsVisible = true;
            }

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
