#if NET10_0
using Syncfusion.Maui.Core.Annotations;

namespace Syncfusion.Maui.PdfViewer;

/// <summary>
/// Represents event data related to an annotation.
/// </summary>
public class AnnotationEventArgs : EventArgs
{
    /// <summary>
    /// Gets or sets the annotation associated with the event.
    /// </summary>
    public Annotation Annotation { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationEventArgs"/> class.
    /// </summary>
    /// <param name="annotation">The annotation associated with the event.</param>
    internal AnnotationEventArgs(Annotation annotation)
    {
        Annotation = annotation;
    }
}
#endif
