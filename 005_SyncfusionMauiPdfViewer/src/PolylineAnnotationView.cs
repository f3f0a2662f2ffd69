/*
 * Polyline annotation view that fixes the shape type to Polyline and leaves geometry and styling
 * to ShapeAnnotationView.
 */
using ShapeType = Syncfusion.Maui.Core.Annotations.ShapeType;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PolylineAnnotationView : ShapeAnnotationView
    {
        internal PolylineAnnotationView(PolylineAnnotation polyLineAnnotation, AnnotationSettings annotationSettings) : base(polyLineAnnotation, ShapeType.Polyline, annotationSettings)
        {
 
        }
    }
}
