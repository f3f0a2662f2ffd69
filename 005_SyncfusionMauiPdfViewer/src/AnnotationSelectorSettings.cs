#if NET10_0
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents settings for the annotation selector.
    /// </summary>
    public class AnnotationSelectorSettings
    {
        /// <summary>
        /// Gets or sets the color used for the annotation selector.
        /// </summary>
        public Microsoft.Maui.Graphics.Color Color { get; set; } = AnnotationConstants.DefaultSelectorColor;

        /// <summary>
        /// Gets or sets the color to use when the annotation is locked.
        /// </summary>
        public Microsoft.Maui.Graphics.Color LockedColor { get; set; } = AnnotationConstants.DefaultLockedSelectorColor;   
    }
}
#endif
