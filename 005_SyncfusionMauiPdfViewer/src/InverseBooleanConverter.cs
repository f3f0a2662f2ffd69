using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a value converter that inverses a boolean value returning true for false and false for true.
    /// </summary>
    internal class InverseBooleanConverter : Microsoft.Maui.Controls.IValueConverter
    {
        /// <summary>
        /// Converts a boolean value to its inverse.
        /// </summary>
        /// <param name="value">The boolean value to convert. This should be a <see cref="bool"/>.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">An optional parameter that can be passed to the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Returns the inverted boolean value if the input is a <see cref="bool"/>, otherwise returns <c>null</c>.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool input returns null, so the target gets no inverted value.
            if (value is bool)
            {
                bool val = (bool)value;
                return !val;
            }
            return null;
        }

        /// <summary>
        /// Converts back the value from the target to the source.  
        /// Not implemented in this converter.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">An optional parameter that can be passed to the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Always throws a <see cref="NotImplementedException"/>.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter can only be used in one-way bindings, because any write back throws
            // here.
            throw new NotImplementedException();
        }
    }
}
