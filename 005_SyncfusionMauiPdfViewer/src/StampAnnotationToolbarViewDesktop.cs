#nullable disable

using System.Linq;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Stamp edit toolbar: the stamp tool with the separator and delete of the selected stamp.
    /// </summary>
    internal class StampAnnotationToolbarViewDesktop : AnnotationsToolbarViewDesktop
    {
        public StampAnnotationToolbarViewDesktop(SfPdfViewer pdfviewer) : base(pdfviewer, "StampAnnotationEditToolbar")
        {
            var colorPickerSpace = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
            if (colorPickerSpace != null)
            {
                colorPickerSpace.IsVisible = true;
            }

            if (this.DeleteButton != null)
            {
                this.DeleteButton.IsVisible = true;
            }
        }
    }
}
