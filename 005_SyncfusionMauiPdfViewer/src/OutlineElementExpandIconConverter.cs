using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A value converter that converts a boolean value to a corresponding icon character for expanding or collapsing an outline element.
    /// </summary>
    internal class OutlineElementExpandIconConverter : Microsoft.Maui.Controls.IValueConverter
    {
        /// <summary>
        /// IsRTL is read at each conversion and raises no change notification, so it must be set
        /// before bindings evaluate.
        /// </summary>
        internal bool IsRTL { get; set; }

        /// <summary>
        /// Converts a boolean value to a corresponding icon character for expanding or collapsing an outline element.
        /// </summary>
        /// <param name="value">The boolean value indicating whether the outline element is expanded or collapsed.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The icon character string corresponding to the provided boolean value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value yields an empty string, so no glyph is shown.
            string result = String.Empty;
            if (value != null)
            {
                string icon = "\uE706";
                string icon1 = "\uE705";
                // Right-to-left swaps only the glyph used for true; the glyph for false is the
                // same in both directions.
                if (IsRTL)
                {
                    icon1 = "\uE708";
                }

                // A non-null value that is not a bool throws InvalidCastException.
                var boolValue = (bool)value;
                result = boolValue == true ? icon1 : icon;
            }

            return result;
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
