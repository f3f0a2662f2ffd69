// Stands in for the enums and event arguments of Syncfusion.Maui.Core.Annotations, the annotation drawing engine the
// PDF viewer builds its annotation views on: what a container reports when a view is added, selected, edited or
// erased.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Syncfusion.Maui.PdfViewer")]

namespace Syncfusion.Maui.Core.Annotations
{
    /// <summary>
    /// The shapes a shape view or canvas draws. Rectangle and Ellipse are the square and circle under other names.
    /// </summary>
    public enum ShapeType
    {
        Square,
        Circle,
        Line,
        Arrow,
        Polyline,
        Polygon,
        Rectangle = Square,
        Ellipse = Circle,
    }

    /// <summary>
    /// How a shape's border is stroked.
    /// </summary>
    public enum BorderStyle
    {
        Solid,
        Cloudy,
    }

    /// <summary>
    /// The state of an ink whose points the user has reshaped.
    /// </summary>
    public enum InkAnnotationState
    {
        Custom,
    }

    /// <summary>
    /// Which input draws annotations.
    /// </summary>
    public enum AnnotationInputMode
    {
        None,
    }

    /// <summary>
    /// The view a container added, selected or deselected.
    /// </summary>
    public class AnnotationViewEventArgs : EventArgs
    {
        public AnnotationViewEventArgs(InteractiveGraphicsView? annotationView)
        {
            this.AnnotationView = annotationView;
        }

        public InteractiveGraphicsView? AnnotationView { get; }
    }

    /// <summary>
    /// A view moved or resized: its bounds before and after.
    /// </summary>
    public class AnnotationViewEditedEventArgs : EventArgs
    {
        public AnnotationViewEditedEventArgs(InteractiveGraphicsView annotationView, object oldValue, object newValue)
        {
            this.AnnotationView = annotationView;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public InteractiveGraphicsView AnnotationView { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    /// <summary>
    /// The inks one erase gesture touched, with the points of each before and after, in page units.
    /// </summary>
    public class InkErasedEventArgs : EventArgs
    {
        public InkErasedEventArgs(List<InkDrawableView> erasedInkViews, List<List<List<float>>> oldValue, List<List<List<float>>> newValue)
        {
            this.ErasedInkViews = erasedInkViews;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public List<InkDrawableView> ErasedInkViews { get; }

        public List<List<List<float>>> OldValue { get; }

        public List<List<List<float>>> NewValue { get; }
    }
}
