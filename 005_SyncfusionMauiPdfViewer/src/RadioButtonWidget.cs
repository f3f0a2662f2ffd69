using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a radio button widget: an option of a radio button form field, named by its value.
    /// </summary>
    internal class RadioButtonWidget : Widget
    {
        internal RadioButtonWidget(RadioButtonFormField field, string value, RectF bounds, int pageIndex) : base(field, bounds, pageIndex)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the value the option gives the field when it is selected.
        /// </summary>
        internal string Value { get; }
    }
}
