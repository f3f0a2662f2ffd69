using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a widget annotation of a form field: where the field shows on its page and how it looks.
    /// </summary>
    public class Widget : INotifyPropertyChanged
    {
        private Color backgroundColor = Colors.Transparent;

        private Color borderColor = Colors.Transparent;

        private Color foregroundColor = Colors.Black;

        private float borderWidth;

        /// <summary>
        /// The bounds are in points from the top left of the page; the page index counts from 0.
        /// </summary>
        internal Widget(FormField field, RectF bounds, int pageIndex)
        {
            this.Field = field;
            this.Bounds = bounds;
            this.PageIndex = pageIndex;
        }

        /// <summary>
        /// Occurs when a property of the widget changes; the arguments carry the old and new values.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets the form field the widget belongs to.
        /// </summary>
        public FormField Field { get; }

        /// <summary>
        /// Gets the bounds of the widget on its page, in points from the top left of the page.
        /// </summary>
        public RectF Bounds { get; }

        /// <summary>
        /// Gets or sets the background color of the widget.
        /// </summary>
        public Color BackgroundColor
        {
            get => this.backgroundColor;
            set => this.SetProperty(ref this.backgroundColor, value);
        }

        /// <summary>
        /// Gets or sets the border color of the widget.
        /// </summary>
        public Color BorderColor
        {
            get => this.borderColor;
            set => this.SetProperty(ref this.borderColor, value);
        }

        /// <summary>
        /// Gets or sets the border width of the widget, in points.
        /// </summary>
        public float BorderWidth
        {
            get => this.borderWidth;
            set => this.SetProperty(ref this.borderWidth, value);
        }

        /// <summary>
        /// Gets or sets the color of the widget's text and marks.
        /// </summary>
        public Color ForegroundColor
        {
            get => this.foregroundColor;
            set => this.SetProperty(ref this.foregroundColor, value);
        }

        internal int PageIndex { get; }

        /// <summary>
        /// The Set methods give the look read from the document, with no change notification.
        /// </summary>
        internal void SetBackgroundColor(Color color)
        {
            this.backgroundColor = color;
        }

        internal void SetBorderColor(Color color)
        {
            this.borderColor = color;
        }

        internal void SetBorderWidth(float width)
        {
            this.borderWidth = width;
        }

        internal void SetForegroundColor(Color color)
        {
            this.foregroundColor = color;
        }

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (Equals(field, value))
            {
                return;
            }

            T oldValue = field;
            field = value;
            this.PropertyChanged?.Invoke(this, new FormFieldPropertyChangedEventArgs(propertyName, oldValue!, value!));
        }
    }
}
