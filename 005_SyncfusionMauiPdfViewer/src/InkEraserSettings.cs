using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The settings of the ink eraser: the size of the eraser, in view units. The viewer follows changes to
    /// resize the eraser shown on the page.
    /// </summary>
    public class InkEraserSettings : INotifyPropertyChanged
    {
        private float thickness;

        /// <summary>
        /// Occurs when a setting changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets the width and height of the eraser.
        /// </summary>
        public float Thickness
        {
            get
            {
                return this.thickness;
            }

            set
            {
                if (this.thickness != value)
                {
                    this.thickness = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Thickness)));
                }
            }
        }
    }
}
