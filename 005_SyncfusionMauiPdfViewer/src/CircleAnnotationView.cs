#if NET10_0
using Syncfusion.Maui.Core.Annotations;
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a class that contain circle annotation view.
    /// </summary>
    internal class CircleAnnotationView : ShapeAnnotationView
    {
        #region Constructor

        internal CircleAnnotationView(CircleAnnotation circleAnnotation, AnnotationSettings annotationSettings) : base(circleAnnotation, Core.Annotations.ShapeType.Circle, annotationSettings)
        {
        }

        #endregion
    }
}
#endif
