namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents the settings for text markup annotations.
    /// </summary>
    public class TextMarkupAnnotationSettings : AnnotationAppearanceSettings
    {
    }
#endif
}
