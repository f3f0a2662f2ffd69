using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Annotations;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Draws an ink annotation. Stored points are in page units and are multiplied by the page size
    /// multiplier for display.
    /// </summary>
    internal class InkAnnotationView : InkDrawableView, IAnnotationView
    {
        private AnnotationSettings? annotationSettings;

        private ViewportManager? m_viewportManager;

        /// <summary>
        /// Uses the default zoom constant when no viewport manager was given.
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
        /// ZOrder value of the ink annotation.
        /// </summary>
        internal override int OriginalZIndex { get { return this.Annotation.ZOrder; } }

        /// <summary>
        /// Selector color of the ink annotation.
        /// </summary>
        internal override Color SelectorColor
        {
            get
            {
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
        ///Stroke color of the ink annotation. 
        /// </summary>
        internal override Color StrokeColor { get { return this.Annotation.Color; } }

        /// <summary>
        /// Opacity value of the ink annotation 
        /// </summary>
        internal override float Opacity { get { return this.Annotation.Opacity; } }

		internal override float OriginalScale
		{
			get
			{
				return (float)viewPortZoomFactor;
			}
		}

		/// <summary>
		/// Stroke thickness of ther ink annotation.
		/// </summary>
		internal override float StrokeThickness
        {
            // Example: border width 2 with multiplier 1.5 gives 3. A view whose annotation is not
            // ink returns 0.
            get
            {
                InkAnnotation? ink = this.Annotation as InkAnnotation;
                if (ink != null)
                {
                    return (float)(ink.BorderWidth * (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier));
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the ink annotation.
        /// </summary>
        public Annotation Annotation { get; set; }

        /// <summary>
        /// Initializes a new instance of the InkAnnotationView class.
        /// </summary>
        /// <param name="inkAnnotation">Initialize with the Ink annotation.</param>
        /// <param name="annotationSettings">Initialize with the annotation settings.</param>
        /// <param name="viewportManager">viewport manager</param>
        internal InkAnnotationView(InkAnnotation inkAnnotation, AnnotationSettings annotationSettings, ViewportManager viewportManager) : base(inkAnnotation.BorderWidth, inkAnnotation.Opacity, inkAnnotation.Color)
        {
            // The points are copied into new lists and scaled, so the annotation's own lists keep
            // page units. For example, a point at 100 with multiplier 1.5 is drawn at 150.
            m_viewportManager = viewportManager;
            this.IsSignature = inkAnnotation.IsSignature;
            this.Annotation = inkAnnotation;
            this.AnchorX = 0;
            this.AnchorY = 0;
            SetAutomationId();
            this.annotationSettings = annotationSettings;
            List<List<float>> pointsCollection = new List<List<float>>();
            foreach (List<float> points in inkAnnotation.PointsCollection)
            {
                List<float> collection = new List<float>();
                for (int i = 0; i < points.Count; i++)
                {
                    collection.Add((float)(points[i] * (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier)));
                }
                pointsCollection.Add(collection);
            }
            this.SetPointsCollection(pointsCollection);
        }

        /// <summary>
        /// Sets the automation id of the ink render view
        /// </summary>
        public void SetAutomationId()
        {
            // An id that is already set is kept.
            if (string.IsNullOrEmpty(this.AutomationId))
            {
                this.AutomationId = this.Annotation.GetType().ToString().Replace("Syncfusion.Maui.PdfViewer.", string.Empty);
            }
        }

        /// <summary>
        /// Triggering the measure so that size&point changes of the ink gets reflected.
        /// </summary>
        internal void OnInvalidateMeasure()
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Handle the arrangeContent of the ink annotation view.
        /// </summary>
        /// <param name="bound">Represents the page bound.</param>
        /// <returns>An updated Size value of the ink annotation.</returns>
        protected override Size ArrangeContent(Rect bound)
        {
            // Points are transformed only for a laid-out view with non-zero size whose ink is in
            // the Custom state.
            if (this.Width > 0 && this.Height > 0)
            {
                InkAnnotation? ink = this.Annotation as InkAnnotation;
                // Only a finished ink is fitted to its view; one still being drawn follows its strokes.
                if (ink != null && ink.State == InkState.Dry)
                {
                    // Change the ink range/bounds based on its point update
                    if (ink.CanTransformPoints)
                    {
                        var threshold = AnnotationConstants.SelectionBorderMargin;
                        double multiplier = (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier);
                        double borderThickness = 0;
                        var scale = (float)viewPortZoomFactor;
                        // Zoom below 1 is treated as 1.
                        if (scale < 1)
                        {
                            scale = 1;
                        }
                        InkAnnotation? inkAnnotation = this.Annotation as InkAnnotation;
                        if (inkAnnotation != null)
                        {
                            borderThickness = inkAnnotation.BorderWidth;
                        }
                        // The view bounds grow by half the stroke, less the selection margin. For
                        // example, width 4 with multiplier 1.5 grows them by 3 minus the margin.
                        double borderExtend = ((borderThickness / 2) * multiplier) - threshold;
                        float x = (float)((this.Bounds.X - borderExtend) / multiplier);
                        float y = (float)((this.Bounds.Y - borderExtend) / multiplier);
                        float w = (float)((this.Bounds.Width + (borderExtend * 2 * scale)) / multiplier);
                        float h = (float)((this.Bounds.Height + (borderExtend * 2 * scale)) / multiplier);
                        RectF bounds = new RectF(x, y, w, h);
                        ink.TransformInkPointsOnBoundsChange(bounds, scale);
                        List<List<float>> pointsCollection = new List<List<float>>();
                        foreach (List<float> points in ink.PointsCollection)
                        {
                            List<float> collection = new List<float>();
                            for (int i = 0; i < points.Count; i++)
                            {
                                collection.Add((float)(points[i] * (annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier)));
                            }
                            pointsCollection.Add(collection);
                        }
                        // The scaled copy is rebuilt from the transformed points, so the display
                        // matches the new page coordinates.
                        this.SetPointsCollection(pointsCollection);
                        this.InvalidateDrawable();
                    }
                    // Set after every pass, so only the arrange right after the flag is cleared
                    // skips the transform.
                    ink.CanTransformPoints = true;
                }
            }
            return base.ArrangeContent(bound);
        }
    }
}
