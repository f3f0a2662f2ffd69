using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Pdf;
using Point = Microsoft.Maui.Graphics.Point;
using Rect = Microsoft.Maui.Graphics.Rect;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The two bubbles that mark the start and end of a text selection on touch screens; dragging one moves that end.
    /// They keep their size on screen whatever the zoom, and sit under the text as the page is turned.
    /// </summary>
    internal class SelectionEndHelper
    {
        TextInfoManager? m_textInfoManager;
        double m_scale = 1;

        internal SelectionEndHelper()
        {
            this.StartSelectionBubble = CreateBubble();
            this.EndSelectionBubble = CreateBubble();
        }

        /// <summary>
        /// Gets the bubble at the start of the selection.
        /// </summary>
        internal View StartSelectionBubble { get; }

        /// <summary>
        /// Gets the bubble at the end of the selection.
        /// </summary>
        internal View EndSelectionBubble { get; }

        /// <summary>
        /// Gets the size of a bubble on screen.
        /// </summary>
        internal double PathSize => 24;

        /// <summary>
        /// Gets the page rotation, in degrees, the bubbles are placed for.
        /// </summary>
        internal int Rotation { get; private set; }

        internal bool IsSelectionBubblesAdded { get; set; }

        internal void AssignTextInfoManager(TextInfoManager textInfoManager)
        {
            this.m_textInfoManager = textInfoManager;
        }

        /// <summary>
        /// Sets the page rotation and the zoom (bubbles are drawn at 1/zoom so their screen size stays).
        /// </summary>
        internal void SetRotateAndScale(PdfPageRotateAngle rotateAngle, double zoomFactor)
        {
            this.Rotation = (int)rotateAngle * 90;
            this.m_scale = zoomFactor > 0 ? zoomFactor : 1;
        }

        /// <summary>
        /// Places the start bubble under the start of the first selected line and the end bubble under the end of the
        /// last one (turned with the page); hides both when nothing is selected.
        /// </summary>
        internal void SetSelectionEndPosition(List<Rect> selectedLineBounds)
        {
            if (selectedLineBounds == null || selectedLineBounds.Count == 0)
            {
                this.Reset();
                return;
            }

            var color = this.m_textInfoManager?.Settings?.HighlightColor;
            foreach (var bubble in new[] { this.StartSelectionBubble, this.EndSelectionBubble })
            {
                if (bubble is Shape shape && color != null)
                {
                    shape.Fill = new SolidColorBrush(color.WithAlpha(1));
                }

                bubble.IsVisible = true;
            }

            var first = selectedLineBounds[0];
            var last = selectedLineBounds[^1];
            Place(this.StartSelectionBubble, this.GetAnchor(first, false));
            Place(this.EndSelectionBubble, this.GetAnchor(last, true));
        }

        /// <summary>
        /// Tells whether the point is on the end (or start) bubble.
        /// </summary>
        internal bool IsPathSelected(Point point, bool isEndBubble)
        {
            var bubble = isEndBubble ? this.EndSelectionBubble : this.StartSelectionBubble;
            if (!bubble.IsVisible || !bubble.IsSet(AbsoluteLayout.LayoutBoundsProperty))
            {
                return false;
            }

            return AbsoluteLayout.GetLayoutBounds(bubble).Contains(point);
        }

        /// <summary>
        /// Hides both bubbles.
        /// </summary>
        internal void Reset()
        {
            this.StartSelectionBubble.IsVisible = false;
            this.EndSelectionBubble.IsVisible = false;
            this.StartSelectionBubble.ClearValue(AbsoluteLayout.LayoutBoundsProperty);
            this.EndSelectionBubble.ClearValue(AbsoluteLayout.LayoutBoundsProperty);
        }

        /// <summary>
        /// The bubble's bounds for a line: below its start (or end) edge as the page is turned, sized for the zoom.
        /// </summary>
        Rect GetAnchor(Rect line, bool isEnd)
        {
            double size = this.PathSize / this.m_scale;
            double half = size / 2;
            return this.Rotation switch
            {
                90 => new Rect(line.Left - size, (isEnd ? line.Bottom : line.Top) - half, size, size),
                180 => new Rect((isEnd ? line.Left : line.Right) - half, line.Top - size, size, size),
                270 => new Rect(line.Right, (isEnd ? line.Top : line.Bottom) - half, size, size),
                _ => new Rect((isEnd ? line.Right : line.Left) - half, line.Bottom, size, size),
            };
        }

        static void Place(View bubble, Rect bounds)
        {
            AbsoluteLayout.SetLayoutBounds(bubble, bounds);
        }

        static View CreateBubble()
        {
            return new Ellipse { Fill = new SolidColorBrush(Color.FromRgb(0, 118, 255)), IsVisible = false, InputTransparent = true };
        }
    }
}
