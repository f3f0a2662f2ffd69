namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    /// <summary>
    /// Represents a class that store free text annotation settings.
    /// </summary>
    public class FreeTextAnnotationSettings : AnnotationAppearanceSettings
    {
        private Microsoft.Maui.Graphics.Color borderColor = Microsoft.Maui.Graphics.Colors.Red;

        private double fontSize = 12;

        private float borderThickness = 1;

        /// <summary>
        /// Gets or sets the background color of a free text annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Color FillColor { get; set; } = Microsoft.Maui.Graphics.Colors.White;

        /// <summary>
        /// Gets or sets the font size of the free text annotation.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }

            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    OnPropertyChanged(nameof(FontSize));
                }
            }
        }

        /// <summary>
        /// Gets or sets the border color of the free text annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Color BorderColor
        {
            get
            {
                return borderColor;
            }

            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    OnPropertyChanged(nameof(BorderColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets the border width of the free text annotation.
        /// </summary>
        public float BorderWidth
        {
            get
            {
                return borderThickness;
            }

            set
            {
                if (borderThickness != value)
                {
                    borderThickness = value;
                    OnPropertyChanged(nameof(BorderWidth));
                }
            }
        }
    }
#endif
}
