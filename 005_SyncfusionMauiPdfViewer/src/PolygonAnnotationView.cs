/*
 * Polygon annotation view that fixes the shape type to Polygon and leaves geometry and styling to
 * ShapeAnnotationView.
 */
using ShapeType = Syncfusion.Maui.Core.Annotations.ShapeType;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PolygonAnnotationView : ShapeAnnotationView
    {
        internal PolygonAnnotationView(PolygonAnnotation polygonAnnotation, AnnotationSettings annotationSettings) : base(polygonAnnotation, ShapeType.Polygon, annotationSettings)
        {
        }
    }
}
