#if NET10_0
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a custom ink canvas for adding and styling ink annotations.
    /// </summary>
    internal class InkCanvasExt : InkCanvas
    {
        #region Fields

        /// <summary>
        /// Holds an instance of AnnotationSettings
        /// </summary>
        private AnnotationSettings? settings;

        /// <summary>
        /// Holds an instance of UnConfirmed Ink annotation.
        /// </summary>
        private InkAnnotation? unconfirmedInk = null;

        #endregion

        #region Properites

        /// <summary>
        /// Gets the drawing stroke color 
        /// </summary>
        protected override Color StrokeColor => settings!.Ink.Color;

        /// <summary>
        /// Gets the thickness of the stroke used for drawing.
        /// </summary>
        protected override float StrokeThickness => settings!.Ink.BorderWidth * (float)settings!.PageSizeMultiplier;

        /// <summary>
        /// Gets the opacity level applied to ink annotations.
        /// </summary>
        protected override float Opacity => settings!.Ink.Opacity;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an annotation drawing is completed.
        /// </summary>
        internal event EventHandler<AnnotationEventArgs>? AnnotationDrawingCompleted;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InkCanvasExt"/> class with the specified annotation settings.
        /// </summary>
        internal InkCanvasExt(AnnotationSettings settings, InkAnnotation? unconfirmedInk)
        {
            this.settings = settings;
            this.unconfirmedInk = unconfirmedInk;
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        internal override void Reset()
        {
            base.Reset();
            ClearUnConfirmedInk();
        }

        internal void ClearUnConfirmedInk()
        {
            unconfirmedInk = null;
        }


        /// <inheritdoc/>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
        }

        /// <inheritdoc/>
        public override void OnTouch(PointerEventArgs e)
        {
            if (settings != null)
            {
                if (settings.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus)
                {
                    if (e.PointerDeviceType == PointerDeviceType.Stylus)
                    {
                        settings.Ink.IsStylusModeWithStylusTouch = true;

                        base.OnTouch(e);
                    }
                    else
                    {
                        settings.Ink.IsStylusModeWithStylusTouch = false;
                    }
                }
                else
                {
                    settings.Ink.IsStylusModeWithStylusTouch = false;

                    base.OnTouch(e);
                }
            }
        }

        internal override void OnSingleStrokeCompleted(PointerEventArgs e, InkDrawableView? inkView = null)
        {
            List<float> conversionStrokePoints = new List<float>();
            for (int i = 0; StrokePoints != null && i < StrokePoints.Count; i++)
            {
                conversionStrokePoints.Add((float)(StrokePoints[i] / settings!.PageSizeMultiplier));
            }

            if (!settings!.Ink.AggregateInkStrokes)
            {
                var ink = new InkAnnotation(new List<List<float>>() { conversionStrokePoints }, (float)(this.StrokeThickness / settings.PageSizeMultiplier), InkState.Dry);
                ink.SetColor(settings.Ink.Color);
                ink.SetThickness(settings.Ink.BorderWidth);
                ink.SetOpacity(settings.Ink.Opacity);
                AnnotationDrawingCompleted?.Invoke(this, new AnnotationEventArgs(ink));
            }
            else if (unconfirmedInk == null)
            {
                List<List<float>> PointsCollection = new List<List<float>>();
                PointsCollection.Add(conversionStrokePoints);
                unconfirmedInk = new InkAnnotation(PointsCollection, (float)(this.StrokeThickness / settings.PageSizeMultiplier), InkState.Wet);
                unconfirmedInk.SetColor(settings.Ink.Color);
                unconfirmedInk.SetThickness(settings.Ink.BorderWidth);
                unconfirmedInk.SetOpacity(settings.Ink.Opacity);
                AnnotationDrawingCompleted?.Invoke(this, new AnnotationEventArgs(unconfirmedInk));
            }
            else
            {
                List<List<float>> newPointsCollection = new List<List<float>>(unconfirmedInk.PointsCollection);
                newPointsCollection.Add(conversionStrokePoints);
                unconfirmedInk.PointsCollection = newPointsCollection;
            }
            base.Reset();
            base.InvalidateDrawable();
            base.OnDragEnded(e);
        }
        #endregion
    }
}
#endif
