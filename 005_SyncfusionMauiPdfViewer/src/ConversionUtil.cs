using Syncfusion.Pdf;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Static helpers that map between client (viewport) coordinates and page coordinates, undo and
    /// apply page rotation, and convert colors and rectangles.
    /// </summary>
    internal class ConversionUtil
    {
        /// <summary>
        /// Converts client point value to respective page coordinates by the position of the mouse cursor over the page within the viewport.
        /// </summary>
        /// <param name="clientPoint">Client point as point.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="scrollViewContentSize">ScrollView content size.</param>
        /// <param name="documentViewHeight">DocumentView height.</param>
        /// <param name="viewPortManager">View port manager.</param>
        /// <param name="pageSizeFactor">Page size factor.</param>
        /// <param name="pageLayoutMode">Page layout mode.</param>
        /// <returns>Returns client point value to respective page coordinates.</returns>
        internal static PointF ConvertClientPointToPagePoint(PointF clientPoint, int pageNumber, Size scrollViewContentSize, double documentViewHeight, ViewportManager viewPortManager, double pageSizeFactor, PageLayoutMode pageLayoutMode)
        {
            // pageNumber is 1-based and indexes PagesBoundsInfo at pageNumber - 1; (-1, -1) is
            // returned when no page can be resolved.
            if (pageNumber <= 0 || viewPortManager.PagesBoundsInfo == null)
            {
                return new PointF(-1, -1);
            }

            double boundedHorizontalOffset = viewPortManager.HorizontalOffset;
            double boundedVerticalOffset = viewPortManager.VerticalOffset;

            Rect pageBounds = viewPortManager.PagesBoundsInfo[pageNumber - 1];
            if (pageLayoutMode == PageLayoutMode.Single)
            {
                // In single layout the page is drawn alone at the top, so its stored Y offset is
                // dropped. Rect is a struct, so only this local copy changes.
                pageBounds.Y = 0;
            }

            double pageY = pageBounds.Top / pageSizeFactor;
            // Half the horizontal space left beside the zoomed page, used to centre it. For
            // example, content 1000 wide and page 400 at zoom 2 gives (1000 - 800) / 2 = 100.
            double contentWidth = (scrollViewContentSize.Width - (pageBounds.Width * viewPortManager.ZoomFactor)) / 2;
            // When the zoomed page is wider than the content, the margin is clamped to 0 rather
            // than going negative.
            contentWidth = Math.Max(contentWidth, 0);
            double contentHeight = (scrollViewContentSize.Height - (documentViewHeight * viewPortManager.ZoomFactor)) / 2;
            contentHeight = Math.Max(contentHeight, 0);
            // Removes the margin, adds the scroll offset, then divides out both scale factors. For
            // example, client X 150, margin 100, offset 0, factor 1 and zoom 2 give (150 - 100) /
            // 2 = 25.
            double pageX = (clientPoint.X - contentWidth + boundedHorizontalOffset) / (pageSizeFactor * viewPortManager.ZoomFactor);
            // Subtracting pageY makes the result relative to the top of this page rather than to
            // the whole document.
            double pageY1 = ((clientPoint.Y - contentHeight + boundedVerticalOffset) / (pageSizeFactor * viewPortManager.ZoomFactor)) - pageY;
            return new PointF((float)pageX, (float)pageY1);
        }

        /// <summary>
        /// Converts a specified page point to a point in client space.
        /// </summary>
        /// <param name="pagePoint">Page point.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="scrollView">ScrollView instance.</param>
        /// <param name="documentViewHeight">Document view height.</param>
        /// <param name="viewPortManager">View port manager.</param>
        /// <param name="pageSizeFactor">Page size factor.</param>
        /// <returns>Returns a specified page point to a point in client space.</returns>
        internal static PointF ConvertPagePointToClientPoint(PointF pagePoint, int pageNumber, SfInteractiveScrollViewExt scrollView, double documentViewHeight, ViewportManager viewPortManager, double pageSizeFactor)
        {
            if (pageNumber <= 0 || viewPortManager.PagesBoundsInfo == null)
            {
                return new PointF(-1, -1);
            }

            Size scrollViewContentSize = scrollView.ContentSize;
            // When an extent size is set, it replaces the content size in the vertical margin
            // below.
            if (scrollView.ExtentSize != null)
            {
                scrollViewContentSize = scrollView.ExtentSize.Value;
            }

            // This always uses the content size, even when an extent size exists.
            Size documentViewSize = scrollView.ContentSize;

            double boundedHorizontalOffset = viewPortManager.HorizontalOffset;
            double boundedVerticalOffset = viewPortManager.VerticalOffset;

            // Get page bounds
            Rect pageBounds = viewPortManager.PagesBoundsInfo[pageNumber - 1];
            // In single page view the page top counts as 0, matching the Single layout handling in
            // ConvertClientPointToPagePoint.
            double pageY = viewPortManager.IsSinglePageView ? 0 : pageBounds.Top / pageSizeFactor;
               
            double contentWidth = (documentViewSize.Width - (pageBounds.Width * viewPortManager.ZoomFactor)) / 2;
            contentWidth = Math.Max(contentWidth, 0);

            // The vertical margin here comes from the gap between content size and extent size,
            // clamped to 0.
            double contentHeight = (documentViewSize.Height - scrollViewContentSize.Height) / 2;
            contentHeight = Math.Max(contentHeight, 0);

            // Converting page point to client point.
            double clientX = ((pagePoint.X * pageSizeFactor * viewPortManager.ZoomFactor) - boundedHorizontalOffset) + contentWidth;
            // Reverses the page-point formula: adds the page top back, scales up by factor and
            // zoom, removes the scroll offset and adds the margin.
            double clientY = ((pagePoint.Y + pageY) * pageSizeFactor * viewPortManager.ZoomFactor) - boundedVerticalOffset + contentHeight;

            return new PointF((float)clientX, (float)clientY);
        }

        /// <summary>
        /// Gets the page number at the specified client point.
        /// </summary>
        /// <param name="clientPoint">Client point.</param>
        /// <param name="viewportManager">View port manager.</param>
        /// <param name="pageLayoutMode">Page layout mode.</param>
        /// <returns>Returns a specified client point to a pageNumber.</returns>
        internal static int GetPageNumberFromClientPoint(PointF clientPoint, ViewportManager viewportManager, PageLayoutMode pageLayoutMode)
        {
            var viewportEndY = clientPoint.Y / viewportManager.ZoomFactor;
            var viewPortOffset = viewportManager.VerticalOffset / viewportManager.ZoomFactor;
            var pagesBoundInfo = viewportManager.PagesBoundsInfo;

            // "is var pageNumber" always matches and only binds the value. In single layout, the
            // current page's top replaces the scroll offset.
            if (viewportManager.CurrentPageNumber is var pageNumber && pagesBoundInfo is not null && pagesBoundInfo.TryGetValue(pageNumber - 1, out var bounds) && pageLayoutMode == PageLayoutMode.Single)
            {
                viewPortOffset = bounds.Y;
            }

            // dy is the point's vertical position in document space, found by adding the offset to
            // the tapped Y (both already divided by zoom).
            var dy = viewPortOffset + viewportEndY;
            var viewPortInfo = viewportManager.GetViewPortInfo();

            if (viewPortInfo != null && pagesBoundInfo != null)
            {
                // Only pages listed in the viewport info are tested, and the first page that
                // contains dy wins.
                foreach (var item in viewPortInfo)
                {
                    // The comparisons are strict, so a point exactly on a page edge or in the gap
                    // between pages matches no page.
                    if (pagesBoundInfo[item.Key].Top < dy && pagesBoundInfo[item.Key].Bottom > dy)
                    {
                        return item.Key + 1;
                    }
                }
            }

            // -1 means no visible page contains the point.
            return -1;
        }

        /// <summary>
        /// Adjusts the bounds of an element based on the rotation of a PDF page.
        /// </summary>
        /// <param name="pageWidth">The width of the PDF page.</param>
        /// <param name="pageHeight">The height of the PDF page.</param>
        /// <param name="pageRotationAngle">The rotation angle of the PDF page.</param>
        /// <param name="bounds">The bounds of the element before rotation adjustment.</param>
        /// <returns>The adjusted bounds of the element after rotation adjustment.</returns>
        internal static Rect AdjustForRotation(double pageWidth, double pageHeight, PdfPageRotateAngle pageRotationAngle, Rect bounds)
        {
            // At 90 degrees X and Y swap, and the new X is measured from the bottom edge. For
            // example, page height 800 and bounds Y 100 with height 50 give new X = 650 and new Y
            // = old X. Width and height swap as well.
            if (pageRotationAngle is PdfPageRotateAngle.RotateAngle90)
            {
                double newY = pageHeight - bounds.Y - bounds.Height;
                double newX = bounds.X;
                double newHeight = bounds.Height;
                double newWidth = bounds.Width;
                return new Rect(newY, newX, newHeight, newWidth);
            }
            else if (pageRotationAngle is PdfPageRotateAngle.RotateAngle180)
            {
                // At 180 degrees both axes mirror. For example, page width 600 and bounds X 100
                // with width 50 give new X = 450.
                double newX = pageWidth - bounds.X - bounds.Width;
                double newY = pageHeight - bounds.Y - bounds.Height;
                double newWidth = bounds.Width;
                double newHeight = bounds.Height;

                return new Rect(newX, newY, newWidth, newHeight);
            }
            else if (pageRotationAngle is PdfPageRotateAngle.RotateAngle270)
            {
                // At 270 degrees the new X is the old Y, and the new Y is measured from the right
                // edge.
                double newY = bounds.Y;
                double newX = pageWidth - bounds.X - bounds.Width;
                double newHeight = bounds.Height;
                double newWidth = bounds.Width;

                return new Rect(newY, newX, newHeight, newWidth);
            }
            else
            {
                // RotateAngle0 and any other value return the bounds unchanged.
                return bounds;
            }
        }

        /// <summary>
        /// Converts a Maui Color to a Syncfusion Color.
        /// </summary>
        /// <param name="color">The MAUI color to convert.</param>
        /// <param name="opacity">The opacity value (0.0 to 1.0).</param>
        /// <returns>A Syncfusion Color object.</returns>
        internal static Drawing.Color ToSfColor(Color color, double opacity =1)
        {
            // Clamp opacity to valid range
            opacity = Math.Clamp(opacity, 0.0, 1.0);

            // MAUI color channels are 0..1 floats, and opacity scales the existing alpha. The cast
            // truncates, so alpha 1 with opacity 0.5 gives 127, not 128.
            byte a = (byte)(opacity * color.Alpha * 255);
            byte r = (byte)(color.Red * 255);
            byte g = (byte)(color.Green * 255);
            byte b = (byte)(color.Blue * 255);

            return Drawing.Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Adjusts the position of an element based on the rotation of a PDF page.
        /// </summary>
        /// <param name="pageWidth">The width of the PDF page.</param>
        /// <param name="pageHeight">The height of the PDF page.</param>
        /// <param name="pageRotationAngle">The rotation angle of the PDF page.</param>
        /// <param name="x">The X-coordinate of the element before rotation adjustment.</param>
        /// <param name="y">The Y-coordinate of the element before rotation adjustment.</param>
        /// <returns>The adjusted position of the element after rotation adjustment.</returns>
        internal static Point AdjustForRotation(double pageWidth, double pageHeight, PdfPageRotateAngle pageRotationAngle, double x, double y)
        {
            // Point form of the same mapping, with no size subtracted. At 90 degrees (x, y)
            // becomes (pageHeight - y, x).
            if (pageRotationAngle == PdfPageRotateAngle.RotateAngle90)
            {
                double newY = pageHeight - y;
                double newX = x;

                return new Point(newY, newX);
            }
            else if (pageRotationAngle == PdfPageRotateAngle.RotateAngle180)
            {
                double newX = pageWidth - x;
                double newY = pageHeight - y;

                return new Point(newX, newY);
            }
            else if (pageRotationAngle == PdfPageRotateAngle.RotateAngle270)
            {
                double newY = y;
                double newX = pageWidth - x;

                return new Point(newY, newX);
            }
            else
            {
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Reverse rotation values
        /// </summary>
        /// <param name="pageWidth">page width</param>
        /// <param name="pageHeight">page height</param>
        /// <param name="pageRotationAngle">pdf page rotation angle</param>
        /// <param name="bounds">original bounds</param>
        /// <returns>count update bounds after reverse rotation applied</returns>
        internal static Rect ReverseRotation(double pageWidth, double pageHeight, PdfPageRotateAngle pageRotationAngle, Rect bounds)
        {
            var rotationValue = pageRotationAngle;
            // 90 and 270 undo each other. Width and height are passed swapped because the bounds
            // are in rotated page space. For example, on a 600x800 page, (100, 100, 20, 50)
            // rotated 90 becomes (650, 100, 50, 20), and 270 with 800x600 maps it back to (100,
            // 100, 20, 50).
            if (pageRotationAngle == PdfPageRotateAngle.RotateAngle90)
            {
                rotationValue = PdfPageRotateAngle.RotateAngle270;
                return AdjustForRotation(pageHeight, pageWidth, rotationValue, bounds);
            }
            else if (pageRotationAngle == PdfPageRotateAngle.RotateAngle270)
            {
                rotationValue = PdfPageRotateAngle.RotateAngle90;
                return AdjustForRotation(pageHeight, pageWidth, rotationValue, bounds);
            }

            // 0 and 180 are their own inverses, so the same angle and dimensions are reused.
            return AdjustForRotation(pageWidth, pageHeight, rotationValue, bounds);
        }

        /// <summary>
        /// Reverse rotation points
        /// </summary>
        /// <param name="pageWidth">page width</param>
        /// <param name="pageHeight">page height</param>
        /// <param name="pageRotationAngle">pdf page rotation angle</param>
        /// <param name="x">original x</param>
        /// <param name="y">original y</param>
        /// <returns>count update points after reverse rotation applied</returns>
        internal static Point ReverseRotation(double pageWidth, double pageHeight, PdfPageRotateAngle pageRotationAngle, double x, double y)
        {
            var rotationValue = pageRotationAngle;
            // Same inversion as the Rect overload, with width and height swapped for 90 and 270.
            if (pageRotationAngle == PdfPageRotateAngle.RotateAngle90)
            {
                rotationValue = PdfPageRotateAngle.RotateAngle270;
                return AdjustForRotation(pageHeight, pageWidth, rotationValue, x, y);
            }
            else if (pageRotationAngle == PdfPageRotateAngle.RotateAngle270)
            {
                rotationValue = PdfPageRotateAngle.RotateAngle90;
                return AdjustForRotation(pageHeight, pageWidth, rotationValue, x, y);
            }

            return AdjustForRotation(pageWidth, pageHeight, rotationValue, x, y);
        }

        /// <summary>
        /// Converts a <see cref="Syncfusion.Pdf.PdfPageRotateAngle"/> enumeration value to its corresponding angle in degrees (as a <see cref="double"/>).
        /// </summary>
        /// <param name="pageRotateAngle">
        /// The <see cref="Syncfusion.Pdf.PdfPageRotateAngle"/> enumeration value to convert.
        /// Valid values are:
        /// <list type="bullet">
        /// <item><description>PdfPageRotateAngle.RotateAngle90</description></item>
        /// <item><description>PdfPageRotateAngle.RotateAngle180</description></item>
        /// <item><description>PdfPageRotateAngle.RotateAngle270</description></item>
        /// </list>
        /// Any other value will default to 0 degrees.
        /// </param>
        /// <returns>
        /// The angle in degrees as a <see cref="double"/>, corresponding to the provided <see cref="Syncfusion.Pdf.PdfPageRotateAngle"/> value.
        /// Returns 0 for unsupported or invalid rotation angles.
        /// </returns>
        internal static double ConvertPdfRotateAngleToDouble(PdfPageRotateAngle pageRotateAngle)
        {
            // RotateAngle0 and any value other than 90, 180 or 270 give 0.
            var rotationValue = 0.0;

            if (pageRotateAngle == PdfPageRotateAngle.RotateAngle90)
            {
                rotationValue = 90;
            }
            else if (pageRotateAngle == PdfPageRotateAngle.RotateAngle180)
            {
                rotationValue = 180;
            }
            else if (pageRotateAngle == PdfPageRotateAngle.RotateAngle270)
            {
                rotationValue = 270;
            }

            return rotationValue;
        }

        /// <summary>
        /// Converts a <see cref="Drawing.RectangleF"/> object to a <see cref="RectF"/> object.
        /// </summary>
        /// <param name="bounds">The <see cref="Drawing.RectangleF"/> object to convert.</param>
        /// <returns>The converted <see cref="RectF"/> object.</returns>
        internal static RectF ConvertRectangleFToRectF(Drawing.RectangleF bounds)
        {
            // A double-based Rect is built here and converted to RectF on return.
            return new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Get combined bounds of the ink annotation.
        /// </summary>
        /// <param name="boundsCollection">The bounds collection.</param>
        /// <returns>The combined bounds.</returns>
        internal static RectF GetBoundingBox(List<RectF> boundsCollection)
        {
            // An empty list gives Rect.Zero. Otherwise the extremes are seeded from the first
            // item, so no sentinel values are needed. For example, (0,0,10,10) and (5,5,10,10)
            // give (0,0,15,15).
            if (boundsCollection.Count > 0)
            {
                double left = boundsCollection[0].X;
                double top = boundsCollection[0].Y;
                double right = boundsCollection[0].Right;
                double bottom = boundsCollection[0].Bottom;

                for (int i = 1; i < boundsCollection.Count; i++)
                {
                    left = Math.Min(boundsCollection[i].X, left);
                    top = Math.Min(boundsCollection[i].Y, top);
                    right = Math.Max(boundsCollection[i].Right, right);
                    bottom = Math.Max(boundsCollection[i].Bottom, bottom);
                }

                return new Rect(left, top, right - left, bottom - top);
            }

            return Rect.Zero;
        }
    }
}
