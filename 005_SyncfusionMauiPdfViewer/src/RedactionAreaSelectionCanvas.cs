/*
 * Draws a rectangle selection over a page, styled from the redaction settings, and turns it into a
 * redaction mark when the drag ends. Stroke thickness is scaled up by
 * AnnotationConstants.PageSizeMultiplier while drawing. On completion, the drawn bounds are scaled
 * back down by the same factor, so they are in page units: with a multiplier of 2, a rectangle
 * drawn at (40, 60) with size 200 × 100 becomes a mark at (20, 30) with size 100 × 50. The new
 * mark is sent to subscribers through RedactionDrawingCompleted.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.PdfViewer.Annotations;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    internal class RedactionAreaSelectionCanvas : ShapeCanvas
    {
        private RedactionSettings redactionSettings;
        private int m_pageNumber;

        protected override Color StrokeColor => this.redactionSettings.MarkerBorderColor;

        protected override float StrokeThickness
        {
            get
            {
                // Multiplied here to match the scaled drawing surface; OnShapeCompleted divides
                // the mark bounds by the same factor.
                return (redactionSettings.StrokeThickness * (float)AnnotationConstants.PageSizeMultiplier);
            }
        }

        protected override float Opacity
        {
            get
            {
                // The live selection is always drawn fully opaque; MarkerOpacity is only copied
                // onto the finished mark.
                return 1f;
            }
        }

        protected override Color FillColor => this.redactionSettings.MarkerFillColor;

        protected override BorderStyle BorderStyle
        {
            get
            {
                return BorderStyle.Solid;
            }
        }

        internal event EventHandler<RedactionEventArgs>? RedactionDrawingCompleted;

        internal RedactionAreaSelectionCanvas(RedactionSettings settings, int pageNumber)
        {
            this.redactionSettings = settings;
            this.m_pageNumber = pageNumber;
            // Fixes the canvas to rectangles, so the bounds passed to OnShapeCompleted describe a
            // rectangle.
            this.ShapeType = ShapeType.Rectangle;
        }

        internal override void OnShapeCompleted(PointerEventArgs e, ShapeDrawableView? shapeDrawable, RectF bounds, float[]? linePoints, List<PointF>? polylinePoints)
        {
            float pageSizeMultiplier = (float)AnnotationConstants.PageSizeMultiplier;
            // Each style value is copied from the settings as they are when the drag ends, so
            // later settings changes do not alter marks already created.
            RedactionEventArgs redactionEventArgs = new RedactionEventArgs(new RedactionMark(new Microsoft.Maui.Graphics.RectF(bounds.Left / pageSizeMultiplier, bounds.Top / pageSizeMultiplier, bounds.Width / pageSizeMultiplier, bounds.Height / pageSizeMultiplier), m_pageNumber)
            {
                MarkerBorderColor = redactionSettings.MarkerBorderColor,
                MarkerFillColor = redactionSettings.MarkerFillColor,
                MarkerOpacity = redactionSettings.MarkerOpacity,
                FillColor = redactionSettings.FillColor,
                FontColor = redactionSettings.FontColor,
                OverlayText = redactionSettings.OverlayText,
                IsRepeat = redactionSettings.IsRepeat,
                FontFamily = redactionSettings.FontFamily,
                IsOverlay = redactionSettings.IsOverlay,
                FontSize = redactionSettings.FontSize,
                StrokeThickness = redactionSettings.StrokeThickness,
            });

            // Subscribers receive the mark before the canvas redraws and ends the drag.
            RedactionDrawingCompleted?.Invoke(this, redactionEventArgs);
            this.InvalidateDrawable();
            base.OnDragEnded(e);
        }
    }
}
