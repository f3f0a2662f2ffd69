#if NET10_0
using Syncfusion.Maui.Core.Annotations;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a class that contains stamp annotation settings.
    /// </summary>
    public class StampAnnotationSettings : BaseAnnotationSettings
    {
        /// <summary>
        /// Gets or sets the minimum size of the stamp annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Size MinimumSize { get; set; } = AnnotationConstants.DefaultMinimumSize;

        /// <summary>
        /// Gets or sets the opacity of the stamp annotation.
        /// </summary>
        public float Opacity { get; set; } = AnnotationConstants.DefaultOpacity;
    }
}
#endif
