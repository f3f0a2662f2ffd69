using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui.Graphics;
using System;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.PdfViewer.Annotations
{
    /// <summary>
    /// Represents a shape canvas for annotations in the Syncfusion PDF Viewer.
    /// </summary>
    internal class ShapeCanvas : AnnotationCanvas
    {
        #region Fields

        // Stores the annotation settings for the shape canvas.
        private AnnotationSettings? settings;

        // Gets or sets the annotation mode for the shape.
        new ShapeType annotationMode { get; set; }

        // Stores the points for drawing.
        private float[] drawPoints = new float[4];

        private float[] arrowPoints = new float[4];

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeCanvas"/> class.
        /// </summary>
        /// <param name="settings">Annotation settings for the shape canvas.</param>
        public ShapeCanvas(AnnotationSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Initializes a canvas whose subclass gives the style of the shape and builds the annotation when
        /// the drawing engine completes the shape.
        /// </summary>
        internal ShapeCanvas()
        {
        }

        /// <summary>
        /// Gets the border style of the shape being drawn.
        /// </summary>
        protected new virtual BorderStyle BorderStyle => AnnotationConstants.DefaultBorderStyle;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void OnTouch(PointerEventArgs e)
        {
            // A canvas made without settings leaves the drawing to the engine, which hands the finished
            // shape to OnShapeCompleted.
            if (settings == null)
            {
                base.OnTouch(e);
                return;
            }

            float scaledFactor = (float)settings.PageSizeMultiplier;
            switch (e.Action)
            {
                case PointerActions.Pressed:
                    // Calculate touch coordinates.
                    float xPointPressed = (float)e.TouchPoint.X;
                    float yPointPressed = (float)e.TouchPoint.Y;
                    // Clamps the point into the range 0 to Width by 0 to Height. With Width 300,
                    // an X of 350 becomes 300 and an X of -5 becomes 0.
                    xPointPressed = xPointPressed < Width ? xPointPressed : (float)Width;
                    yPointPressed = yPointPressed < Height ? yPointPressed : (float)Height;
                    xPointPressed = xPointPressed > 0 ? xPointPressed : 0;
                    yPointPressed = yPointPressed > 0 ? yPointPressed : 0;
                    // Slots 0 and 1 hold the press point and slots 2 and 3 hold the latest move
                    // point. A new press keeps the previous end point until the next move
                    // overwrites it.
                    drawPoints[0] = xPointPressed;
                    drawPoints[1] = yPointPressed;
                    // Move events are ignored until a press sets this flag.
                    IsPressed = true;
                    break;
                case PointerActions.Moved:

                    // Calculate touch coordinates.
                    if (IsPressed)
                    {
                        // Marks that the drag has moved at least once. The release branch needs
                        // both this flag and IsPressed before it finishes a shape.
                        IsMoved = true;
                        float xPointMoved = (float)e.TouchPoint.X;
                        float yPointMoved = (float)e.TouchPoint.Y;
                        // Uses the same clamp as on press, so the end point never leaves the
                        // canvas bounds.
                        xPointMoved = xPointMoved < Width ? xPointMoved : (float)Width;
                        yPointMoved = yPointMoved < Height ? yPointMoved : (float)Height;
                        xPointMoved = xPointMoved > 0 ? xPointMoved : 0;
                        yPointMoved = yPointMoved > 0 ? yPointMoved : 0;
                        drawPoints[2] = xPointMoved;
                        drawPoints[3] = yPointMoved;
                        InvalidateDrawable();
                        // Runs on every move event, not only the first. It is called after the end
                        // point and the redraw have been updated.
                        OnDragBegan(e);
                    }
                    break;
                case PointerActions.Released:
                case PointerActions.Cancelled:
                    // A press with no movement creates nothing, so a plain tap never adds a shape.
                    // Cancelled is handled like Released, so an interrupted drag that has moved
                    // still completes the shape.
                    if (IsPressed && IsMoved)
                    {
                        // Default style values.
                        Color strokeColor = AnnotationConstants.DefaultStrokeColor;
                        float strokeThickness = AnnotationConstants.DefaultStrokeThickness;
                        float opacity = AnnotationConstants.DefaultOpacity;
                        Color fillColor = AnnotationConstants.DefaultFillColor;

                        // Calculate annotation rectangle.
                        float startX = Math.Min(drawPoints[0], drawPoints[2]) / scaledFactor;
                        float startY = Math.Min(drawPoints[1], drawPoints[3]) / scaledFactor;
                        float endX = Math.Max(drawPoints[0], drawPoints[2]) / scaledFactor;
                        float endY = Math.Max(drawPoints[1], drawPoints[3]) / scaledFactor;

                        var originalpoints = new float[] { drawPoints[0] / scaledFactor, drawPoints[1] / scaledFactor, drawPoints[2] / scaledFactor, drawPoints[3] / scaledFactor };

                        // Adjust for square annotation.
                        if (annotationMode == ShapeType.Rectangle)
                        {
                            startX = startX - settings.Square.BorderWidth;
                            startY = startY - settings.Square.BorderWidth;
                            endX = endX + settings.Square.BorderWidth;
                            endY = endY + settings.Square.BorderWidth;

                            var squareRect = new RectF(startX, startY, endX - startX, endY - startY);

                            // Set style values from settings.
                            strokeColor = settings.Square.Color;
                            strokeThickness = settings.Square.BorderWidth;
                            opacity = settings.Square.Opacity;
                            fillColor = settings.Square.FillColor;
                        }
                        // Adjust for circle annotation.
                        else if (annotationMode == ShapeType.Ellipse)
                        {
                            startX = startX - settings.Circle.BorderWidth;
                            startY = startY - settings.Circle.BorderWidth;
                            endX = endX + settings.Circle.BorderWidth;
                            endY = endY + settings.Circle.BorderWidth;

                            var circleRect = new RectF(startX, startY, endX - startX, endY - startY);

                            // Set style values from settings.
                            strokeColor = settings.Circle.Color;
                            strokeThickness = settings.Circle.BorderWidth;
                            opacity = settings.Circle.Opacity;
                            fillColor = settings.Circle.FillColor;
                        }
                        // Set style values for line annotation.
                        else if (annotationMode == ShapeType.Line)
                        {
                            strokeColor = settings.Line.Color;
                            strokeThickness = settings.Line.BorderWidth;
                            opacity = settings.Line.Opacity;
                        }
                        // Set style values for arrow annotation.
                        else if (annotationMode == ShapeType.Arrow)
                        {
                            strokeColor = settings.Arrow.Color;
                            strokeThickness = settings.Arrow.BorderWidth;
                            opacity = settings.Arrow.Opacity;
                        }
                        // The event is raised only when a handler is attached. The redraw and
                        // OnDragEnded still run without one.
                        if (OnDrawingCompleted != null)
                        {
                            // Raise drawing completed event
                            var eventArgs = new AnnotationViewEventArgs(new ShapeDrawableView(annotationMode, strokeThickness, opacity, strokeColor, fillColor));
                            OnDrawingCompleted(eventArgs);
                        }

                        InvalidateDrawable();
                        OnDragEnded(e);
                    }

                    // Reset on every release or cancel, including taps. The next gesture must
                    // therefore begin with a new press.
                    IsPressed = IsMoved = false;
                    break;
            }
        }

        #endregion
    }
}
