/*
 * Draws a RedactionMark as an interactive view and keeps the drawing in step with the mark by
 * listening to its PropertyChanged event. OnDraw takes one of two paths: a single rectangle for an
 * area mark, or one rectangle per text line when the mark carries line bounds. On hover, either
 * path shows a preview filled with FillColor and the overlay text, once or tiled; otherwise it
 * shows a bordered marker filled with MarkerFillColor at MarkerOpacity. Each rectangle drawn is
 * recorded in ChildPlacedPageBounds, which is cleared at the start of every draw. Zoom comes from
 * an assigned viewport manager, and scales below 1 are treated as 1 for margins and strokes.
 */
namespace Syncfusion.Maui.PdfViewer
{
    using System.ComponentModel;
    using Microsoft.Maui.Graphics;

    #region Imports
    using Syncfusion.Maui.Core.Annotations;
    using Syncfusion.Pdf.Graphics;
    #endregion

    internal class RedactionMarkView : InteractiveGraphicsView
    {
        /// <summary>
        /// The model this view renders; the constructor subscribes to its PropertyChanged event,
        /// and every draw reads its current values.
        /// </summary>
        private RedactionMark m_redactionMark;
        private AnnotationSettings m_annotationSettings;
        private ViewportManager? viewportManager;
        /// <summary>
        /// Size of OverlayText measured with the PDF standard font at the mark's FontSize, in page
        /// units. DrawRepeatedOverlayText uses it to step between tiles, so it is re-measured
        /// whenever the text or font changes.
        /// </summary>
        private Syncfusion.Drawing.SizeF fontSize;

        /// <summary>
        /// Set from outside; it switches both drawing paths between the filled preview and the
        /// bordered marker.
        /// </summary>
        internal bool IsMouseHover { get; set; }
        internal RedactionMark RedactionMark
        {
            get
            {
                return m_redactionMark;
            }
        }

        private bool IsTextRedaction
        {
            get
            {
                // True only when the mark has at least one line rectangle. Marks built with the
                // public constructor keep an empty list, so they take the single-rectangle path.
                return m_redactionMark.TextBoundsCollection != null && m_redactionMark.TextBoundsCollection.Count > 0;
            }
        }

        internal override float StrokeThickness
        {
            get
            {
                // Scaled to page units only; the zoom factor is applied separately at draw time.
                return m_redactionMark.StrokeThickness * (float)AnnotationConstants.PageSizeMultiplier;
            }
        }

        internal override float OriginalScale
        {
            get
            {
                // Falls back to the default zoom constant until AssignViewportManager is called.
                return (float)(viewportManager != null ? viewportManager.ZoomFactor : AnnotationConstants.ZoomFactor);
            }
        }

        internal override Color SelectorColor
        {
            get
            {
                if (m_annotationSettings != null)
                {
                    return m_annotationSettings.Selector.Color;
                }

                // With no settings the selection border is drawn transparent, so selection is not
                // visible.
                return Colors.Transparent;
            }
        }

        internal override int OriginalZIndex
        {
            get
            {
                return RedactionMark.ZOrder;
            }
        }
        /// <summary>
        /// Until this is called, OriginalScale uses the default zoom constant and repeated overlay
        /// text uses a zoom of 1.
        /// </summary>
        internal void AssignViewportManager(ViewportManager manager)
        {
            viewportManager = manager;
        }
        /// <summary>
        /// Rectangles produced by the last OnDraw, in view coordinates: one for an area mark, one
        /// per line for a text mark.
        /// </summary>
        internal List<Rect> ChildPlacedPageBounds { get; private set; } = new List<Rect>();

        /// <summary>
        /// The base view receives the stroke and colors as they are at construction. OnDraw later
        /// reads the colors straight from the mark, so changes made afterwards still show.
        /// </summary>
        internal RedactionMarkView(RedactionMark redactionMark, AnnotationSettings annotationSettings) :
            base(redactionMark.StrokeThickness, 1f, redactionMark.MarkerBorderColor, redactionMark.MarkerFillColor)
        {
            this.m_redactionMark = redactionMark;
            m_redactionMark.PropertyChanged += this.OnRedactionMarkPropertyChanged;
            this.m_annotationSettings = annotationSettings;
            // Measured here so repeated overlay text can be tiled before any property changes.
            PdfFont font = new PdfStandardFont(m_redactionMark.PdfFontFamily, (float)m_redactionMark.FontSize);
            fontSize = font.MeasureString(m_redactionMark.OverlayText);
            this.AnchorX = 0;
            this.AnchorY = 0;
        }

        #region member methods

        private void OnRedactionMarkPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Appearance-only properties just need a repaint.
            if (e.PropertyName == "MarkerFillColor" || e.PropertyName == "MarkerBorderColor" || e.PropertyName == "FillColor"
                || e.PropertyName == "MarkerOpacity" || e.PropertyName == "IsRepeat" || e.PropertyName == "FontColor")
            {
                InvalidateDrawable();
            }
            // Text and font changes alter the measured text size used for tiling, so the text is
            // measured again before the repaint.
            if (e.PropertyName == "OverlayText" || e.PropertyName == "IsOverlay" || e.PropertyName == "FontSize" || e.PropertyName == "FontFamily")
            {
                PdfFont font = new PdfStandardFont(m_redactionMark.PdfFontFamily, (float)m_redactionMark.FontSize);
                fontSize = font.MeasureString(m_redactionMark.OverlayText);

                InvalidateDrawable();
            }
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            base.OnDraw(canvas, dirtyRect);
            ChildPlacedPageBounds.Clear();
            // Insets the content by the selection margin scaled by zoom (at least 1), which leaves
            // room for the selection border. For example, with a margin of 4 at zoom 2, x is 8,
            // and a view 100 wide gives a width of 84.
            double selMargin = AnnotationConstants.SelectionBorderMargin;
            float zoomFactor = OriginalScale >= 1f ? OriginalScale : 1;
            float x = (float)(selMargin * zoomFactor);
            float y = (float)(selMargin * zoomFactor);
            float width = (float)(this.Bounds.Width - 2f * x);
            float height = (float)(this.Bounds.Height - 2f * y);
            RectF bounds = new RectF(x, y, width, height);

            if (IsTextRedaction)
            {
                this.DrawTextRedaction(canvas, this.RedactionMark);
            }
            else
            {
                // Records the margin-inset rectangle before the stroke inset below is applied.
                this.ChildPlacedPageBounds.Add(bounds);
                // A further half-stroke inset keeps the border stroke inside the view. Width and
                // height are recomputed from the view bounds using the new x and y.
                x += (this.StrokeThickness / 2) * zoomFactor;
                y += (this.StrokeThickness / 2) * zoomFactor;
                width = (float)(this.Bounds.Width - 2f * x);
                height = (float)(this.Bounds.Height - 2f * y);

                if (this.IsMouseHover)
                {
                    // The preview fills the margin rectangle at full alpha; the overlay text is
                    // laid out in the smaller stroke-inset rectangle.
                    canvas.Alpha = 1.0f;
                    canvas.FillColor = m_redactionMark.FillColor;
                    canvas.FillRectangle(bounds);
                    if (this.m_redactionMark.IsOverlay && !string.IsNullOrEmpty(m_redactionMark.OverlayText))
                    {
                        // This local shadows the measured-size field: it is the point size scaled
                        // to page units and zoom. DrawRepeatedOverlayText still reads the field.
                        float fontSize = (float)(this.m_redactionMark.FontSize * AnnotationConstants.PageSizeMultiplier * zoomFactor);
                        canvas.FontSize = fontSize;
                        canvas.FontColor = this.m_redactionMark.FontColor;
                        if (this.m_redactionMark.IsRepeat)
                        {
                            this.DrawRepeatedOverlayText(canvas, bounds, fontSize);
                        }
                        else
                        {
                            // Saving state and clipping keep the single text run inside the fill;
                            // the restore undoes the clip and font for later drawing.
                            canvas.SaveState();
                            canvas.Font = new Font(m_redactionMark.FontFamily, 400, FontStyleType.Normal);
                            canvas.ClipRectangle(bounds);
                            float adjustedHeight = height;
                            canvas.DrawString(this.m_redactionMark.OverlayText, x, y, width, adjustedHeight, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
                            canvas.RestoreState();
                        }
                    }
                }
                else
                {
                    // The border is centred half a stroke inside the margin. The fill is moved in
                    // by another half stroke so it starts where the stroke ends; with a stroke of
                    // 3 at zoom 1, the border sits 1.5 inside and the fill 3 inside.
                    canvas.StrokeSize = this.StrokeThickness * zoomFactor;
                    canvas.StrokeColor = this.m_redactionMark.MarkerBorderColor;
                    canvas.DrawRectangle(x, y, width, height);
                    x += (this.StrokeThickness / 2) * zoomFactor;
                    y += (this.StrokeThickness / 2) * zoomFactor;
                    width = (float)(this.Bounds.Width - 2f * x);
                    height = (float)(this.Bounds.Height - 2f * y);
                    canvas.Alpha = this.m_redactionMark.MarkerOpacity;
                    canvas.FillColor = this.m_redactionMark.MarkerFillColor;
                    canvas.FillRectangle(x, y, width, height);
                }
            }

            // Drawn last so the selection border sits above the mark.
            if (IsSelected)
            {
                this.DrawSelectionBorder(canvas);
            }
        }

        /// <summary>
        /// Converts the mark's page bounds to view space, expanded by strokeEdge on each side, and
        /// gives that rectangle's origin to GetTransformedBounds. Each line rectangle is scaled the
        /// same way and then placed relative to the view's top-left. For example, with a multiplier
        /// of 1, zoom 1, strokeEdge 2 and mark X 10, the origin X is 8, so a line at X 10 is drawn
        /// at X 2.
        /// </summary>
        internal void DrawTextRedaction(ICanvas canvas, RedactionMark redactionMark)
        {
            double thickness = AnnotationConstants.SelectionBorderMargin;
            float zoomFactor = OriginalScale >= 1f ? OriginalScale : 1;
            // The distance between the selection margin and the stroke's half width; it matches
            // the inset OnDraw applies for area marks.
            double strokeEdge = Math.Abs(-thickness + (StrokeThickness / 2));
            Rect annotationRect = (Rect)redactionMark.Bounds;

            Rect textBounds = new Rect((annotationRect.X * AnnotationConstants.PageSizeMultiplier - strokeEdge) * zoomFactor,
                (annotationRect.Y * AnnotationConstants.PageSizeMultiplier - strokeEdge) * zoomFactor,
                (annotationRect.Width * AnnotationConstants.PageSizeMultiplier + 2 * strokeEdge) * zoomFactor,
                 (annotationRect.Height * AnnotationConstants.PageSizeMultiplier + 2 * strokeEdge) * zoomFactor);

            List<RectF> textLines = redactionMark.TextBoundsCollection;
            for (int i = 0; i < textLines.Count; i++)
            {
                RectF lineBounds = textLines[i];
                lineBounds = new Rect(lineBounds.X * AnnotationConstants.PageSizeMultiplier * zoomFactor, lineBounds.Y * AnnotationConstants.PageSizeMultiplier * zoomFactor,
                    lineBounds.Width * AnnotationConstants.PageSizeMultiplier * zoomFactor, lineBounds.Height * AnnotationConstants.PageSizeMultiplier * zoomFactor);

                RectF drawingBounds = GetTransformedBounds(lineBounds, textBounds);
                this.ChildPlacedPageBounds.Add((Rect)drawingBounds);

                if (IsMouseHover)
                {
                    // Same hover preview as the area path, applied to each line rectangle.
                    canvas.Alpha = 1.0f;
                    canvas.FillColor = redactionMark.FillColor;
                    canvas.FillRectangle(drawingBounds);
                    if (this.m_redactionMark.IsOverlay && !string.IsNullOrEmpty(m_redactionMark.OverlayText))
                    {
                        float fontSize = (float)(this.m_redactionMark.FontSize * AnnotationConstants.PageSizeMultiplier * zoomFactor);
                        canvas.FontSize = fontSize;
                        canvas.FontColor = this.m_redactionMark.FontColor;

                        if (this.m_redactionMark.IsRepeat)
                        {
                            this.DrawRepeatedOverlayText(canvas, drawingBounds, fontSize);
                        }
                        else
                        {
                            canvas.SaveState();
                            canvas.ClipRectangle(drawingBounds);
                            float adjustedHeight = drawingBounds.Height;
                            canvas.Font = new Font(m_redactionMark.FontFamily, 400, FontStyleType.Normal);
                            canvas.DrawString(this.m_redactionMark.OverlayText, drawingBounds.X, drawingBounds.Y,
                                drawingBounds.Width, adjustedHeight, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
                            canvas.RestoreState();
                        }
                    }
                }
                else
                {
                    // The border is drawn on the line rectangle, and the fill is inset by half a
                    // stroke, scaled by zoom when zoom is at least 1, so it sits inside the
                    // border.
                    canvas.Alpha = 1.0f;
                    canvas.StrokeSize = StrokeThickness * zoomFactor;
                    canvas.StrokeColor = redactionMark.MarkerBorderColor;
                    canvas.DrawRectangle(drawingBounds);

                    float padding = StrokeThickness / 2f;
                    if (OriginalScale >= 1f) { padding *= OriginalScale; }
                    float markerX = (float)(drawingBounds.X + padding);
                    float markerY = (float)(drawingBounds.Y + padding);
                    float markerWidth = (float)(drawingBounds.Width - 2f * padding);
                    float markerHeight = (float)(drawingBounds.Height - 2f * padding);
                    canvas.Alpha = this.m_redactionMark.MarkerOpacity;
                    canvas.FillColor = this.m_redactionMark.MarkerFillColor;
                    canvas.FillRectangle(markerX, markerY, markerWidth, markerHeight);
                }
            }
        }

        /// <summary>
        /// Draws a dashed rectangle inset by the selection margin minus the border thickness,
        /// scaled by zoom only when zoom is at least 1. With annotationScale fixed at 1, the
        /// thickness constant is used as is.
        /// </summary>
        protected override void DrawSelectionBorder(ICanvas canvas)
        {
            float annotationScale = 1f;
            canvas.Alpha = 1.0f;
            canvas.StrokeColor = this.SelectorColor;

            // Apply zoom factor to selection border thickness
            float selectionBorderThickness = AnnotationConstants.SelectionBorderThickness / annotationScale;
            if (OriginalScale >= 1)
            {
                canvas.StrokeSize = selectionBorderThickness * OriginalScale;
            }
            else
            {
                canvas.StrokeSize = selectionBorderThickness;
            }

            float selectionBorderMargin = AnnotationConstants.SelectionBorderMargin;
            float selectionX, selectionY;

            if (OriginalScale >= 1)
            {
                selectionX = (selectionBorderMargin - selectionBorderThickness) * OriginalScale;
                selectionY = (selectionBorderMargin - selectionBorderThickness) * OriginalScale;
            }
            else
            {
                selectionX = (selectionBorderMargin - selectionBorderThickness);
                selectionY = (selectionBorderMargin - selectionBorderThickness);
            }

            float selectorWidth = (float)(Width - 2f * selectionX);
            float selectorHeight = (float)(Height - 2f * selectionY);
            RectF selectionBorder = new RectF(selectionX, selectionY, selectorWidth, selectorHeight);
            canvas.StrokeDashPattern = new float[] { 2, 2 };
            canvas.DrawRectangle(selectionBorder.X, selectionBorder.Y, selectionBorder.Width, selectionBorder.Height);
            // Clearing the dash pattern keeps strokes drawn later solid.
            canvas.StrokeDashPattern = null!;
        }

        /// <summary>
        /// Tiles the overlay text row by row from the top-left of the bounds, clipped to them. Rows
        /// step by the measured text height; columns step by the measured width plus 6 units of
        /// spacing, both scaled by zoom. For example, a measured width of 40 at multiplier 1 and
        /// zoom 1 in bounds 100 wide places copies at 0, 46 and 92, and the last one is clipped.
        /// </summary>
        private void DrawRepeatedOverlayText(ICanvas canvas, Rect bounds, float redactionMarkFontSize)
        {
            if (string.IsNullOrEmpty(this.m_redactionMark.OverlayText))
                return;

            // Only zoom values above 1 enlarge the tiles; otherwise page-unit sizes are used.
            double zoomFactor = (viewportManager?.ZoomFactor ?? 1) > 1 ? viewportManager!.ZoomFactor : 1;
            canvas.SaveState();
            canvas.ClipRectangle(bounds);

            string overlayText = this.m_redactionMark.OverlayText;
            SizeF textSize = new Size((float)(fontSize.Width * AnnotationConstants.PageSizeMultiplier * zoomFactor), (float)(fontSize.Height * AnnotationConstants.PageSizeMultiplier * zoomFactor));
            float textWidth = (float)textSize.Width;
            float textHeight = (float)textSize.Height;
            float horizontalSpacing = 6f;
            float startX = (float)bounds.X;
            float startY = (float)bounds.Y;
            float endX = (float)(startX + bounds.Width);
            float endY = (float)(startY + bounds.Height);

            for (float y = startY; y < endY; y += textHeight)
            {
                for (float x = startX; x < endX; x += textWidth + horizontalSpacing * (float)zoomFactor)
                {
                    canvas.DrawString(overlayText, x, y, (float)bounds.Width, (float)bounds.Height, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
                }
            }
            canvas.RestoreState();
        }

        /// <summary>
        /// Shifts a rectangle by the other rectangle's origin and keeps its size, turning a
        /// view-space position into one relative to the annotation.
        /// </summary>
        private Rect GetTransformedBounds(Rect lineBounds, Rect annotationBounds)
        {
            return new Rect(lineBounds.X - annotationBounds.X, lineBounds.Y - annotationBounds.Y, lineBounds.Width, lineBounds.Height);
        }
        #endregion
    }
}
