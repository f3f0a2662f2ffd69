using System;
using Microsoft.Maui.Graphics;
using Syncfusion.Drawing;
using Point = Microsoft.Maui.Graphics.Point;
using PointF = Syncfusion.Drawing.PointF;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides Gesture event argument details.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the touch point position of the view's context.
        /// </summary>
        public Point Position { get; internal set; }

        /// <summary>
        /// Gets the position of the touch point as ratio (PointF) to the page in pdf document.
        /// </summary>
        public PointF PagePosition { get; internal set; } = new PointF(-1, -1);

        /// <summary>
        /// Gets the page index of touch point in the pdfdocument.
        /// </summary>
        public int PageNumber { get; internal set; } = -1;
    }
}
