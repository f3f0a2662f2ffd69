namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    /// <summary>
    /// Represents settings for annotation settings
    /// </summary>
    public class BaseAnnotationSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether an annotation is locked or not.
        /// If <c>IsLocked</c> is <c>true</c>, then all annotations are locked.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets the ratio between the annotation's actual size and its representation on the screen.
        /// </summary>
        internal double PageSizeMultiplier { get; set; } = 1;
    }
#endif
}
