namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents a class that contains ink annotation settings
    /// </summary>
    public class InkAnnotationSettings : AnnotationAppearanceSettings
    {
        private float borderWidth = AnnotationConstants.DefaultStrokeThickness;
        private bool isStylusModeWithStylusTouch;
        private TouchScreenInputMode touchMode;

        /// <summary>
        /// Gets or sets the border width of the ink annotation.
        /// </summary>
        public float BorderWidth
        {
            get
            {
                return borderWidth;
            }

            set
            {
                if (borderWidth != value)
                {
                    borderWidth = value;
                    OnPropertyChanged(nameof(BorderWidth));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum ink visual size.
        /// </summary>
        public Microsoft.Maui.Graphics.Size MinimumSize { get; set; } = AnnotationConstants.DefaultMinimumSize;

        /// <summary>
        /// Gets or sets a value indicating whether to apply aggregating ink strokes.
        /// </summary>
        public bool AggregateInkStrokes { get; set; } = true;

        /// <summary>
        /// Gets or sets the touch screen input mode used for drawing ink.
        /// </summary>
        public TouchScreenInputMode TouchScreenInputMode
        {
            get
            {
                return touchMode;
            }

            set
            {
                if (touchMode != value)
                {
                    touchMode = value;
                    OnPropertyChanged(nameof(TouchScreenInputMode));
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether touching using the stylus pen is considered.
        /// </summary>
        internal bool IsStylusModeWithStylusTouch
        {
            get
            {
                return isStylusModeWithStylusTouch;
            }

            set
            {
                if (isStylusModeWithStylusTouch != value)
                {
                    isStylusModeWithStylusTouch = value;
                    OnPropertyChanged(nameof(IsStylusModeWithStylusTouch));
                }
            }
        }
    }
#endif
}
