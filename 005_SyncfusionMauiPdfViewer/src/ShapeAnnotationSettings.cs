namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents the settings for shape annotations.
    /// </summary>
    public class ShapeAnnotationSettings : AnnotationAppearanceSettings
    {
        private Microsoft.Maui.Graphics.Color fillColor = AnnotationConstants.DefaultFillColor;
        private float borderWidth = AnnotationConstants.DefaultStrokeThickness;
        private BorderStyle borderStyle;

        /// <summary>
        /// Gets or sets the fill color of the shape.
        /// </summary>
        public Microsoft.Maui.Graphics.Color FillColor
        {
            get
            {
                return fillColor;
            }

            set
            {
                if (fillColor != value)
                {
                    fillColor = value;
                    OnPropertyChanged(nameof(FillColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the border width of the shape annotation.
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
        /// Gets or sets the minimum shape visual size.
        /// </summary>
        public Microsoft.Maui.Graphics.Size MinimumSize { get; set; } = AnnotationConstants.DefaultMinimumSize;

        /// <summary>
        /// Gets or sets the border style for shape annotation.
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }

            set
            {
                if (borderStyle != value)
                {
                    borderStyle = value;
                    OnPropertyChanged(nameof(BorderStyle));
                }
            }
        }
    }
#endif
}
