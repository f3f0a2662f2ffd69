namespace Syncfusion.Maui.PdfViewer
{
    // The mobile edit toolbars of each annotation tool. SecondaryAnnotationToolbarView builds their items and
    // handles their taps; the class tells it which tool's icon and settings to show, the name which items apply.

    /// <summary>
    /// The mobile edit toolbar of rectangles.
    /// </summary>
    internal class RectangleSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal RectangleSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "RectangleAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of circles.
    /// </summary>
    internal class CircleSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal CircleSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "CircleAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of lines.
    /// </summary>
    internal class LineSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal LineSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "LineAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of arrows.
    /// </summary>
    internal class ArrowSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal ArrowSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "ArrowAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of polygons and clouds.
    /// </summary>
    internal class PolygonSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal PolygonSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "PolygonAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of polylines.
    /// </summary>
    internal class PolylineSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal PolylineSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "PolylineAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of ink.
    /// </summary>
    internal class InkSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal InkSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "InkAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of free text.
    /// </summary>
    internal class FreeTextSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal FreeTextSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "FreeTextAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of sticky notes.
    /// </summary>
    internal class StickyNoteSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal StickyNoteSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "StickyNoteAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of the ink eraser.
    /// </summary>
    internal class EraserSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal EraserSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "EraserEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of stamps.
    /// </summary>
    internal class StampSecondaryAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal StampSecondaryAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "StampAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of highlights.
    /// </summary>
    internal class HighlightAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal HighlightAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "HighlightAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of strikeouts.
    /// </summary>
    internal class StrikeOutAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal StrikeOutAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "StrikeOutAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of underlines.
    /// </summary>
    internal class UnderlineAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal UnderlineAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "UnderlineAnnotationEditToolbar")
        {
        }
    }

    /// <summary>
    /// The mobile edit toolbar of squiggly underlines.
    /// </summary>
    internal class SquigglyAnnotationToolbarView : SecondaryAnnotationToolbarView
    {
        internal SquigglyAnnotationToolbarView(SfPdfViewer pdfViewer)
            : base(pdfViewer, "SquigglyAnnotationEditToolbar")
        {
        }
    }
}
