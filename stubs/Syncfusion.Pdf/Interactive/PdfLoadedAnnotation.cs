// Stands in for Syncfusion.Pdf.Interactive's annotations read from a document: PdfLoadedAnnotation (any kind),
// PdfLoadedStyledAnnotation and the kinds the viewer reads and edits (square, rectangle, circle, ellipse, line,
// polyline, polygon, ink, text markup, sticky note, free text, stamp), and the links (to a place of the document, to
// a URI). Their entries are read by PdfPig; changed ones are written back by PDFsharp when the document is saved.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfLoadedAnnotation : PdfAnnotation
    {
        internal PdfLoadedAnnotation(string subtype, RectangleF bounds)
            : base(subtype, bounds)
        {
        }

        public new PdfLoadedPopupAnnotationCollection Comments => (PdfLoadedPopupAnnotationCollection)base.Comments;
    }

    public class PdfLoadedStyledAnnotation : PdfLoadedAnnotation
    {
        internal PdfLoadedStyledAnnotation(string subtype, RectangleF bounds)
            : base(subtype, bounds)
        {
        }
    }

    public class PdfLoadedSquareAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedSquareAnnotation(RectangleF bounds)
            : base("Square", bounds)
        {
        }
    }

    /// <summary>
    /// A square annotation too: the reader gives <see cref="PdfLoadedSquareAnnotation"/> for /Square.
    /// </summary>
    public class PdfLoadedRectangleAnnotation : PdfLoadedSquareAnnotation
    {
        internal PdfLoadedRectangleAnnotation(RectangleF bounds)
            : base(bounds)
        {
        }
    }

    public class PdfLoadedCircleAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedCircleAnnotation(RectangleF bounds)
            : base("Circle", bounds)
        {
        }
    }

    /// <summary>
    /// A circle annotation too: the reader gives <see cref="PdfLoadedCircleAnnotation"/> for /Circle.
    /// </summary>
    public class PdfLoadedEllipseAnnotation : PdfLoadedCircleAnnotation
    {
        internal PdfLoadedEllipseAnnotation(RectangleF bounds)
            : base(bounds)
        {
        }
    }

    public class PdfLoadedLineAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedLineAnnotation(RectangleF bounds)
            : base("Line", bounds)
        {
        }

        /// <summary>
        /// The start and end points in PDF user space: x1, y1, x2, y2.
        /// </summary>
        public int[]? LinePoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }
    }

    public class PdfLoadedPolyLineAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedPolyLineAnnotation(RectangleF bounds)
            : base("PolyLine", bounds)
        {
        }

        public int[]? PolylinePoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }
    }

    public class PdfLoadedPolygonAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedPolygonAnnotation(RectangleF bounds)
            : base("Polygon", bounds)
        {
        }

        public int[]? PolygonPoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }
    }

    public class PdfLoadedInkAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedInkAnnotation(RectangleF bounds)
            : base("Ink", bounds)
        {
        }

        public List<List<float>>? InkPointsCollection
        {
            get => this.InkPoints;
            set => this.Set(ref this.InkPoints, value);
        }

        public float BorderLineWidth
        {
            get => this.Border.BorderLineWidth;
            set => this.Border.BorderLineWidth = value;
        }

        public int BorderWidth
        {
            get => this.Border.BorderWidth;
            set => this.Border.BorderWidth = value;
        }
    }

    public class PdfLoadedTextMarkupAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedTextMarkupAnnotation(RectangleF bounds, PdfTextMarkupAnnotationType type)
            : base(type.ToString(), bounds)
        {
            this.MarkupType = type;
        }

        public List<RectangleF>? BoundsCollection
        {
            get => this.MarkupBounds;
            set => this.Set(ref this.MarkupBounds, value);
        }

        public PdfTextMarkupAnnotationType TextMarkupAnnotationType => this.MarkupType;
    }

    public class PdfLoadedPopupAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedPopupAnnotation(RectangleF bounds)
            : base("Text", bounds)
        {
        }

        /// <summary>
        /// The icon: read as a <see cref="PdfPopupIcon"/>, written by its name.
        /// </summary>
        public Enum? Icon
        {
            get => this.IconValue;
            set => this.Set(ref this.IconValue, value);
        }
    }

    public class PdfLoadedFreeTextAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedFreeTextAnnotation(RectangleF bounds)
            : base("FreeText", bounds)
        {
        }

        public PdfColor BorderColor
        {
            get => this.BorderColorValue;
            set => this.Set(ref this.BorderColorValue, value);
        }

        public PdfFont? Font
        {
            get => this.FontValue;
            set => this.Set(ref this.FontValue, value);
        }

        /// <summary>
        /// The text shown in the box: the annotation's text.
        /// </summary>
        public string? MarkupText => this.Text;

        public PdfColor TextMarkupColor
        {
            get => this.TextColorValue;
            set => this.Set(ref this.TextColorValue, value);
        }
    }

    public class PdfLoadedRubberStampAnnotation : PdfLoadedStyledAnnotation
    {
        internal PdfLoadedRubberStampAnnotation(RectangleF bounds)
            : base("Stamp", bounds)
        {
        }

        /// <summary>
        /// The standard stamp's name (/Name), such as "Approved"; null for a custom stamp.
        /// </summary>
        public string? Icon => this.IconValue?.ToString() ?? this.IconName;
    }

    /// <summary>
    /// A link to a place of the document.
    /// </summary>
    public class PdfLoadedDocumentLinkAnnotation : PdfLoadedAnnotation
    {
        internal PdfLoadedDocumentLinkAnnotation(RectangleF bounds, PdfDestination destination)
            : base("Link", bounds)
        {
            this.Destination = destination;
        }

        public PdfDestination Destination { get; }
    }

    /// <summary>
    /// A link to a URI.
    /// </summary>
    public class PdfLoadedUriAnnotation : PdfLoadedAnnotation
    {
        internal PdfLoadedUriAnnotation(RectangleF bounds, string uri)
            : base("Link", bounds)
        {
            this.Uri = uri;
        }

        public string Uri { get; }
    }
}
