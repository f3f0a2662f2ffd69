using System;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    internal partial class BoolToHighlightColorConverter : IValueConverter
    {
        #region Public Methods        
        /// <summary>
        /// A current page gets the highlight colour of the app's theme, any other page none.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is true)
            {
                return Application.Current?.RequestedTheme == AppTheme.Dark ? ThumbnailConstants.DarkThemeHighlightColor : ThumbnailConstants.LightThemeHighlightColor;
            }

            return Colors.Transparent;
        }

        /// <summary>
        /// Converting a highlight color back to a Boolean value is not supported.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The target type for conversion.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture information.</param>
        /// <returns>Always <see cref="BindableProperty.UnsetValue"/>.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter. UnsetValue tells a two-way binding to leave the source unchanged
            // instead of writing a value back.
            return BindableProperty.UnsetValue;
        }
        #endregion        
    }
}
