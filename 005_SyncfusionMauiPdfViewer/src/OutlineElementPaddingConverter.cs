using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A value converter that converts a boolean value to a thickness value for applying padding to an outline element.
    /// </summary>
    internal class OutlineElementPaddingConverter : Microsoft.Maui.Controls.IValueConverter
    {
        /// <summary>
        /// Converts a boolean value to a thickness value for applying padding to an outline element.
        /// </summary>
        /// <param name="value">The boolean value representing the expansion state of the outline element.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A thickness value representing the padding for the outline element.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = 0;
            if (value != null)
            {
                // True removes the vertical padding and false adds 2 above and below. Null is
                // treated like true.
                val = (bool)value ? 0 : 2;
            }

            // The right padding is always 10. For example, false gives Thickness(0, 2, 10, 2) and
            // true gives Thickness(0, 0, 10, 0).
            return new Microsoft.Maui.Thickness(0, val, 10, val);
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
