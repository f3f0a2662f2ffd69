/*
 * Turns an integer column count into that many equal star-width grid columns, so a bound number
 * can drive a grid's ColumnDefinitions; the conversion runs one way only.
 */
using System.Globalization;

namespace Obvolix.Services
{
    public class ColumnCountToColumnDefinitionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of 3 yields three star columns, each a third of the width; zero or a
            // negative count gives an empty collection, and any non-int value yields null.
            if (value is int columnCount)
            {
                var definitions = new ColumnDefinitionCollection();
                for (int i = 0; i < columnCount; i++)
                {
                    definitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }
                return definitions;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
