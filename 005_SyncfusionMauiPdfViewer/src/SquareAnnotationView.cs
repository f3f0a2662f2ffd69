/*
 * Square annotation view that fixes the shape type to Square and leaves geometry and border style
 * to ShapeAnnotationView.
 */
using ShapeType = Syncfusion.Maui.Core.Annotations.ShapeType;

namespace Syncfusion.Maui.PdfViewer
{
    internal class SquareAnnotationView : ShapeAnnotationView
    {
        internal SquareAnnotationView(SquareAnnotation squareAnnotation, AnnotationSettings annotationSettings) : base(squareAnnotation, ShapeType.Square, annotationSettings)
        {
        }
    }
}
