namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents a class that contains sticky note annotation settings
    /// </summary>
    public class StickyNoteAnnotationSettings : AnnotationAppearanceSettings
    {
        /// <summary>
        /// Gets or sets the icon of the sticky note.
        /// </summary>
        public StickyNoteIcon Icon { get; set; }
    }
#endif
}
