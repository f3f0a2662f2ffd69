using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Shows a zoom factor as a percentage (1.25 as "125%") and reads a percentage back as a factor.
    /// </summary>
    internal class ZoomFactorPercentageConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is double zoomFactor ? Math.Round(zoomFactor * 100).ToString(CultureInfo.InvariantCulture) + "%" : string.Empty;
        }

        /// <inheritdoc/>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is string text && double.TryParse(text.Trim().TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out double percentage)
                ? percentage / 100
                : null;
        }
    }
}
