/*
 * Provides the shared view for line, polyline, polygon and square annotations. It exposes the
 * annotation's color, fill, opacity, z-order, stroke width and selector color to the drawable base
 * through overrides. The constructor converts the annotation's geometry from page units to view
 * units by multiplying by the page size multiplier, and maps the border style where one applies.
 * The constructor does not receive a viewport manager; until AssignViewportManager is called, the
 * zoom factor comes from AnnotationConstants.ZoomFactor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Syncfusion.Maui.Core.Annotations;
using ShapeType = Syncfusion.Maui.Core.Annotations.ShapeType;
using TextAlignment = Microsoft.Maui.TextAlignment;

namespace Syncfusion.Maui.PdfViewer
{
    internal class ShapeAnnotationView : ShapeDrawableView, IAnnotationView
    {
        private AnnotationSettings? annotationSettings;
        private ViewportManager? m_viewportManager;

        /// <summary>
        /// Constant fallback until AssignViewportManager supplies a manager.
        /// </summary>
        private double viewPortZoomFactor
        {
            get
            {
                if (m_viewportManager == null)
                {
                    return AnnotationConstants.ZoomFactor;
                }
                else
                {
                    return m_viewportManager!.ZoomFactor;
                }
            }
        }
        /// <summary>
        /// Page size multiplier of the shape annotation. 
        /// </summary>
        internal override float PageMultiplier { get { return (float)(annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier); } }

        /// <summary>
        /// Selector color of the shape annotation.
        /// </summary>
        internal override Color SelectorColor
        {
            get
            {
                // With no settings the selector is transparent; annotations that CanEdit rejects
                // get LockedColor.
                if (annotationSettings != null)
                {
                    if (annotationSettings.CanEdit(this.Annotation))
                    {
                        return annotationSettings.Selector.Color;
                    }
                    else
                    {
                        return annotationSettings.Selector.LockedColor;
                    }
                }
                else
                {
                    return Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ZOrder value of the shape annotation.
        /// </summary>
        internal override int OriginalZIndex { get { return this.Annotation.ZOrder; } }

        /// <summary>
        ///Stroke color of the shape annotation. 
        /// </summary>
        internal override Color StrokeColor { get { return this.Annotation.Color; } }

        /// <summary>
        /// Opacity value of the shape annotation 
        /// </summary>
        internal override float Opacity { get { return this.Annotation.Opacity; } }

        /// <summary>
        /// Fill color of the shape annotation.
        /// </summary>
        internal override Color FillColor { get { return this.Annotation.FillColor; } }

        /// <summary>
        ///Stroke thickness of the shape annotation. 
        /// </summary>
        internal override float StrokeThickness
        {
            get
            {
                // The stroke is BorderWidth scaled to view units, so 2 × 1.5 gives 3. It is 0 when
                // the annotation is not a ShapeAnnotation.
                ShapeAnnotation? shape = this.Annotation as ShapeAnnotation;
                if (shape != null)
                {
                    return (float)(shape.BorderWidth * (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier));
                }
                return 0;
            }
        }

        /// <summary>
        /// Reports the constant zoom until AssignViewportManager is called.
        /// </summary>
        internal override float OriginalScale
        {
            get
            {
                return (float)viewPortZoomFactor;
            }
        }
        public Annotation Annotation { get; set; }

        /// <summary>
        /// The base receives the unscaled BorderWidth; Annotation is assigned before
        /// SetAutomationId, which reads its type.
        /// </summary>
        internal ShapeAnnotationView(ShapeAnnotation shapeAnnotation, ShapeType shapeType, AnnotationSettings annotationSettings) : base(shapeType, shapeAnnotation.BorderWidth, shapeAnnotation.Opacity, shapeAnnotation.Color, shapeAnnotation.FillColor)
        {
            this.Annotation = shapeAnnotation;
            this.AnchorX = 0;
            this.AnchorY = 0;
            SetAutomationId();
            this.annotationSettings = annotationSettings;
            // Falls back to AnnotationConstants.PageSizeMultiplier when no settings are given.
            double multiplier = (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier);
            if (shapeAnnotation is LineAnnotation)
            {
                LineAnnotation? line = shapeAnnotation as LineAnnotation;
                if (line != null)
                {
                    // Only the first four point values are used, each scaled; with multiplier 1.5,
                    // (10, 20, 110, 20) becomes (15, 30, 165, 30).
                    this.LinePoints = new[] { (float)(line.Points[0] * multiplier), (float)(line.Points[1] * multiplier), (float)(line.Points[2] * multiplier), (float)(line.Points[3] * multiplier) };
                }
            }
            else if (shapeAnnotation is PolylineAnnotation)
            {
                PolylineAnnotation? polyline = shapeAnnotation as PolylineAnnotation;
                List<PointF> points = new List<PointF>();

                // Each vertex is scaled by the multiplier and stored in PolylinePoints.
                for (int i = 0; i < polyline?.Points.Count; i++)
                {
                    points.Add(new PointF((float)(polyline.Points[i].X * multiplier), (float)(polyline.Points[i].Y * multiplier)));
                }

                this.PolylinePoints = points;
            }
            else if (shapeAnnotation is PolygonAnnotation)
            {
                // Polygons also store their vertices in PolylinePoints and, unlike lines and
                // polylines, also receive a border style.
                PolygonAnnotation polygon = shapeAnnotation as PolygonAnnotation;
                this.BorderStyle = ConvertBorderStyle(polygon.BorderStyle);
                if (polygon != null)
                {
                    List<PointF> points = new List<PointF>();
                    for (int i = 0; i < polygon.Points.Count; i++)
                    {
                        points.Add(new PointF((float)(polygon.Points[i].X * multiplier), (float)(polygon.Points[i].Y * multiplier)));
                    }
                    this.PolylinePoints = points;
                }
            }
            else
            {
                // Only a SquareAnnotation gets a border style here; any other shape keeps the base
                // default.
                SquareAnnotation? square = shapeAnnotation as SquareAnnotation;
                if (square != null)
                {
                    this.BorderStyle = ConvertBorderStyle(square.BorderStyle);
                }
            }
        }

        /// <summary>
        /// Assigns the viewport manager.
        /// </summary>
        /// <param name="viewportManager">The viewport manager.</param>
        internal void AssignViewportManager(ViewportManager viewportManager)
        {
            // After this call, the zoom factor and OriginalScale follow the manager instead of the
            // constant.
            m_viewportManager = viewportManager;
        }

        /// <summary>
        /// Get ConvertBorderStyle.
        /// </summary>
        internal Core.Annotations.BorderStyle ConvertBorderStyle(BorderStyle borderStyle)
        {
            // Maps Solid and Cloudy to the matching core values; any other value leaves the
            // default-constructed style.
            Core.Annotations.BorderStyle style = new Core.Annotations.BorderStyle();
            switch (borderStyle)
            {
                case Syncfusion.Maui.PdfViewer.BorderStyle.Solid:
                    style = Core.Annotations.BorderStyle.Solid;
                    break;
                case Syncfusion.Maui.PdfViewer.BorderStyle.Cloudy:
                    style = Core.Annotations.BorderStyle.Cloudy;
                    break;
            }
            return style;
        }

        /// <summary>
        /// Sets the automation id of the shape annotations render view
        /// </summary>
        public void SetAutomationId()
        {
            // Set only when empty; the namespace prefix is stripped from the annotation's type
            // name.
            if (string.IsNullOrEmpty(this.AutomationId))
            {
                this.AutomationId = this.Annotation.GetType().ToString().Replace("Syncfusion.Maui.PdfViewer.", string.Empty);
            }
        }
    }
}
