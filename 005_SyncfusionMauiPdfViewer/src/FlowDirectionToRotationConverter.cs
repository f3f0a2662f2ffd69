using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Converts a <see cref="FlowDirection"/> value to a corresponding rotation angle (in degrees).
    /// </summary>
    /// <remarks>
    /// This converter is typically used in XAML bindings where rotation needs to be applied based on the
    /// layout direction (e.g., for right-to-left languages).
    /// </remarks>
    internal class FlowDirectionToRotationConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="FlowDirection"/> value to a rotation angle in degrees.
        /// </summary>
        /// <param name="value">The value to convert. Expected to be a <see cref="FlowDirection"/>.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information to use in the conversion.</param>
        /// <returns>Returns <c>180</c> if the flow direction is right-to-left; otherwise, returns <c>0</c>.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only RightToLeft maps to 180. LeftToRight and MatchParent both give 0, so a bound
            // MatchParent does not follow an inherited right-to-left direction.
            if (value is FlowDirection)
            {
                var flowDirection = (FlowDirection)value;
                // Double literals are boxed so the result matches double-typed rotation properties
                // without conversion.
                return flowDirection == FlowDirection.RightToLeft ? 180d : 0d;
            }
            // Any value that is not a FlowDirection, including null, gives null rather than a
            // rotation.
            return null;
        }

        /// <summary>
        /// Not implemented. Converts back from the target type to the source type.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">An optional parameter for the conversion.</param>
        /// <param name="culture">The culture information to use in the conversion.</param>
        /// <returns>This method is not implemented and always throws <see cref="NotImplementedException"/>.</returns>
        /// <exception cref="NotImplementedException">Thrown because converting from rotation back to <see cref="FlowDirection"/> is not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported, since writing back through this converter
            // throws.
            throw new NotImplementedException();
        }
    }
}
