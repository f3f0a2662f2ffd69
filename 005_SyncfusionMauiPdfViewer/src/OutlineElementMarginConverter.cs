using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A value converter that converts a nullable integer value to a thickness value for applying margin to an outline element.
    /// </summary>
    internal class OutlineElementMarginConverter : Microsoft.Maui.Controls.IValueConverter
    {
        /// <summary>
        /// Converts a nullable integer value to a thickness value for applying margin to an outline element.
        /// </summary>
        /// <param name="value">The nullable integer value representing the margin value.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A thickness value representing the margin for the outline element.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = 0;
            if (value != null)
            {
                // The value must be a boxed int. A long or double throws InvalidCastException, and
                // null gives no indent.
                val = (int)value;
            }

            // Only the left edge is indented, so a depth value of 20 gives Thickness(20, 0, 0, 0).
            return new Microsoft.Maui.Thickness(val, 0, 0, 0);
        }

        /// <summary>
        /// Converts a value back from the target type to the source type.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Not implemented.</returns>
        /// <exception cref="NotImplementedException">Thrown because the conversion is not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
