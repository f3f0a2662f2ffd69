/*
 * Line annotation view that adds nothing of its own; the caller chooses the shape type passed to
 * ShapeAnnotationView.
 */
using ShapeType = Syncfusion.Maui.Core.Annotations.ShapeType;

namespace Syncfusion.Maui.PdfViewer
{
    internal class LineAnnotationView : ShapeAnnotationView
    {
        internal LineAnnotationView(LineAnnotation lineAnnotation, ShapeType shapeType, AnnotationSettings annotationSettings) : base(lineAnnotation, shapeType, annotationSettings)
        {
        }
    }
}
