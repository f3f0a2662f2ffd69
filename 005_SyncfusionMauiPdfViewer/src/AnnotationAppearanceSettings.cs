namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using System.ComponentModel;
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents a class that contains annotation appearance settings.
    /// </summary>
    public class AnnotationAppearanceSettings : BaseAnnotationSettings, INotifyPropertyChanged
    {
        private Microsoft.Maui.Graphics.Color color = AnnotationConstants.DefaultStrokeColor;
        private float opacity = AnnotationConstants.DefaultOpacity;

        /// <summary>
        /// Gets or sets a value that indicates color of the annotation.
        /// </summary>
        public Microsoft.Maui.Graphics.Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                if (this.color != value)
                {
                    this.color = value;
                    this.OnPropertyChanged(nameof(Color));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates opacity of the annotation.
        /// </summary>
        public float Opacity
        {
            get
            {
                return this.opacity;
            }

            set
            {
                if (this.opacity != value)
                {
                    this.opacity = value;
                    this.OnPropertyChanged(nameof(Opacity));
                }
            }
        }

        /// <summary>
        /// Occurs when a property value is changed in this instance.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Called when a property value changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        internal void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
#endif
}
