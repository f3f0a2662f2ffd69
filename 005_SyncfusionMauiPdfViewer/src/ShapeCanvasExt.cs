#if NET10_0
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.PdfViewer.Annotations;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a canvas for drawing shape annotations on the top of PdfPageView.
    /// </summary>
    internal class ShapeCanvasExt : ShapeCanvas
    {
        #region Fields

        /// <summary>
        /// Holds an instance of AnnotationSettings
        /// </summary>
        private AnnotationSettings? settings;

        #endregion

        #region Properites

        /// <summary>
        /// Gets the settings used to configure annotations on the Pdf page.
        /// </summary>
        private AnnotationAppearanceSettings? AppearanceSettings => ShapeType switch
        {
            ShapeType.Square => settings!.Square,
            ShapeType.Circle => settings!.Circle,
            ShapeType.Line => settings!.Line,
            ShapeType.Arrow => settings!.Arrow,
            ShapeType.Polyline => settings!.Polyline,
            ShapeType.Polygon => settings!.Polygon,
            _ => null,
        };

        /// <summary>
        /// Gets the outline color of the shape being drawn in the Pdf page.
        /// </summary>
        protected override Color StrokeColor => AppearanceSettings == null ? AnnotationConstants.DefaultStrokeColor : AppearanceSettings.Color;

        /// <summary>
        /// Gets the thickness of the outline stroke for shapes being drawn in the Pdf page.
        /// </summary>
        protected override float StrokeThickness => (AppearanceSettings as ShapeAnnotationSettings)?.BorderWidth * (float)settings!.PageSizeMultiplier ?? AnnotationConstants.DefaultStrokeThickness;

        /// <summary>
        /// Gets the opacity for shapes being drawn in the Pdf page.
        /// </summary>
        protected override float Opacity => AppearanceSettings == null ? AnnotationConstants.DefaultOpacity : AppearanceSettings.Opacity;

        /// <summary>
        /// Gets the fill color of the shape being drawn in the Pdf page.
        /// </summary>
        protected override Color FillColor => (AppearanceSettings as ShapeAnnotationSettings)?.FillColor ?? AnnotationConstants.DefaultFillColor;

        /// <summary>
        ///  Gets the border style of the shape being drawn in the Pdf page.
        /// </summary>
        protected override BorderStyle BorderStyle => (AppearanceSettings as ShapeAnnotationSettings)?.BorderStyle ?? AnnotationConstants.DefaultBorderStyle;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an annotation drawing is completed.
        /// </summary>
        internal event EventHandler<AnnotationEventArgs>? AnnotationDrawingCompleted;

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeCanvasExt"/> class with the specified annotation settings.
        /// </summary>
        internal ShapeCanvasExt(AnnotationSettings settings, ShapeType shapeType)
        {
            this.settings = settings;
            ShapeType = shapeType;
        }

        #endregion

        #region Methods
        internal override bool IsTappedOnSamePage(TapEventArgs e)
        {
            if (Parent?.Parent is PdfPageView view)
            {
                view.CheckPolylineOrPolygonTappedOnSamePage(view.PageNumber);
                return view.GetPolylineOrPolygonTappedStatus();
            }

            return false;
        }

        internal override void ResetTappedPageNumber(TapEventArgs e)
        {
            if (this.Parent.Parent is PdfPageView view)
            {
                view.ResetPolylineAndPolygonStatus();
            }
        }

        internal override void OnShapeCompleted(PointerEventArgs e, ShapeDrawableView shapeDrawable, RectF bounds, float[] linePoints, List<PointF>? polylinePoints)
        {
            ShapeAnnotation? shapeAnnotation = null;
            float pageMultiplier = (float)settings!.PageSizeMultiplier;
            RectF updatedBound = new(bounds.Left / pageMultiplier, bounds.Top / pageMultiplier, bounds.Width / pageMultiplier, bounds.Height / pageMultiplier);

            float[] updatedPoints = new float[]
            {
                linePoints[0] / pageMultiplier,
                linePoints[1] / pageMultiplier,
                linePoints[2] / pageMultiplier,
                linePoints[3] / pageMultiplier
            };

            List<PointF> updatedPolylinePoints = new List<PointF>();
            for(int i = 0; i < polylinePoints?.Count; i++)
            {
                updatedPolylinePoints.Add(new PointF(polylinePoints[i].X/ pageMultiplier, polylinePoints[i].Y/pageMultiplier));
            }

            switch (ShapeType)
            {
                case ShapeType.Square:
                    shapeAnnotation = new SquareAnnotation(updatedBound);
                    break;
                case ShapeType.Circle:
                    shapeAnnotation = new CircleAnnotation(updatedBound);
                    break;
                case ShapeType.Line:
                    shapeAnnotation = new LineAnnotation(updatedPoints, this.StrokeThickness / pageMultiplier);
                    break;
                case ShapeType.Arrow:
                    shapeAnnotation = new LineAnnotation(updatedPoints, this.StrokeThickness / pageMultiplier, LineEndingStyle.Open);
                    break;
                case ShapeType.Polyline:
                    shapeAnnotation = new PolylineAnnotation(updatedPolylinePoints, this.StrokeThickness);
                    break;
                case ShapeType.Polygon:
                    shapeAnnotation = new PolygonAnnotation(updatedPolylinePoints, this.StrokeThickness);
                    break;
            }

            shapeAnnotation?.SetColor(this.StrokeColor);
            shapeAnnotation?.SetThickness(this.StrokeThickness / pageMultiplier);

            shapeAnnotation?.SetFillColor(this.FillColor);
            shapeAnnotation?.SetOpacity(this.Opacity);
            if (shapeAnnotation != null)
            {
                if (shapeAnnotation is PolygonAnnotation polygonAnnotation)
                {
                    polygonAnnotation.SetBorderStyleWithoutNotification(this.BorderStyle);
                }
            }
            if (shapeAnnotation != null)
            {
                if (shapeAnnotation is SquareAnnotation squareAnnotation)
                {
                    squareAnnotation.SetBorderStyleWithoutNotification(this.BorderStyle);
                }
            }

            AnnotationEventArgs annotationEventArgs = new AnnotationEventArgs(shapeAnnotation);
            AnnotationDrawingCompleted?.Invoke(this, annotationEventArgs!);

            base.InvalidateDrawable();
            base.OnDragEnded(e);
        }

        #endregion
    }
}
#endif
