using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A mark over text: one rectangle per marked line, in page points, and the bounds around all of them.
    /// The mark follows the text, so it is not moved or resized.
    /// </summary>
    public abstract class TextMarkupAnnotation : Annotation
    {
        /// <summary>
        /// Initializes a mark over the given text lines of the given page (1 for the first page).
        /// </summary>
        private protected TextMarkupAnnotation(int pageNumber, List<RectF> textBoundsCollection, RectF bounds)
        {
            this.PageNumber = pageNumber;
            this.TextBoundsCollection = textBoundsCollection;
            this.SetBounds(bounds);
        }

        /// <summary>
        /// Gets the rectangles of the marked text lines, in page points.
        /// </summary>
        public List<RectF> TextBoundsCollection { get; }

        /// <summary>
        /// Gets the rotation of the page the text is on, which the mark is drawn with.
        /// </summary>
        internal PdfPageRotateAngle Rotation { get; init; }
    }

    /// <summary>
    /// Text highlighted with a translucent colour.
    /// </summary>
    public class HighlightAnnotation : TextMarkupAnnotation
    {
        /// <summary>
        /// Initializes a highlight over the given text lines of the given page.
        /// </summary>
        public HighlightAnnotation(int pageNumber, List<RectF> textBoundsCollection, RectF bounds)
            : base(pageNumber, textBoundsCollection, bounds)
        {
        }
    }

    /// <summary>
    /// Text underlined.
    /// </summary>
    public class UnderlineAnnotation : TextMarkupAnnotation
    {
        /// <summary>
        /// Initializes an underline under the given text lines of the given page.
        /// </summary>
        public UnderlineAnnotation(int pageNumber, List<RectF> textBoundsCollection, RectF bounds)
            : base(pageNumber, textBoundsCollection, bounds)
        {
        }
    }

    /// <summary>
    /// Text struck through.
    /// </summary>
    public class StrikeOutAnnotation : TextMarkupAnnotation
    {
        /// <summary>
        /// Initializes a strike-through over the given text lines of the given page.
        /// </summary>
        public StrikeOutAnnotation(int pageNumber, List<RectF> textBoundsCollection, RectF bounds)
            : base(pageNumber, textBoundsCollection, bounds)
        {
        }
    }

    /// <summary>
    /// Text underlined with a wavy line.
    /// </summary>
    public class SquigglyAnnotation : TextMarkupAnnotation
    {
        /// <summary>
        /// Initializes a wavy underline under the given text lines of the given page.
        /// </summary>
        public SquigglyAnnotation(int pageNumber, List<RectF> textBoundsCollection, RectF bounds)
            : base(pageNumber, textBoundsCollection, bounds)
        {
        }
    }
}
