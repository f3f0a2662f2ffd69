using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Default values of the annotations and of the selector drawn around a selected annotation, and the
    /// zoom factor the annotation views follow while no viewport manager is at hand.
    /// </summary>
    internal static class AnnotationConstants
    {
        /// <summary>
        /// Gets the stroke colour of a new annotation whose settings give none.
        /// </summary>
        internal static Color DefaultStrokeColor => Colors.Black;

        /// <summary>
        /// Gets the fill colour of a new shape: none, so the shape is drawn as an outline.
        /// </summary>
        internal static Color DefaultFillColor => Colors.Transparent;

        /// <summary>
        /// Gets the opacity of a new annotation: fully opaque.
        /// </summary>
        internal static float DefaultOpacity => 1f;

        /// <summary>
        /// Gets the border width, in page points, of a new ink or shape.
        /// </summary>
        internal static float DefaultStrokeThickness => 1f;

        /// <summary>
        /// Gets the border style of a new shape.
        /// </summary>
        internal static BorderStyle DefaultBorderStyle => BorderStyle.Solid;

        /// <summary>
        /// Gets the smallest size an annotation can be resized to.
        /// </summary>
        internal static Size DefaultMinimumSize => new Size(10, 10);

        /// <summary>
        /// Gets the largest size an annotation can be resized to: no limit but the page.
        /// </summary>
        internal static Size DefaultMaximumSize => new Size(double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// Gets the colour of the selector around an annotation that can be edited.
        /// </summary>
        internal static Color DefaultSelectorColor => Color.FromArgb("#FF0078D7");

        /// <summary>
        /// Gets the colour of the selector around a locked annotation.
        /// </summary>
        internal static Color DefaultLockedSelectorColor => Color.FromArgb("#FF8A8A8A");

        /// <summary>
        /// Gets the space, in view units, kept around an annotation for its selector and resize handles.
        /// </summary>
        internal static int SelectionBorderMargin => 10;

        /// <summary>
        /// Gets the thickness of the selector's border, in view units.
        /// </summary>
        internal static int SelectionBorderThickness => 1;

        /// <summary>
        /// Gets the factor from page points to view units used while no document gives its own.
        /// </summary>
        internal static double PageSizeMultiplier => 1d;

        /// <summary>
        /// Gets the stroke thickness of the signature pads.
        /// </summary>
        internal static double SignatureInkStrokeSize => 2d;

        /// <summary>
        /// Gets or sets the viewer's current zoom factor; the viewer sets it whenever the zoom changes, and
        /// annotation views without a viewport manager scale by it.
        /// </summary>
        internal static double ZoomFactor { get; set; } = 1d;
    }
}
