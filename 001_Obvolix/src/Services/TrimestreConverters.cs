using System.Globalization;

namespace Obvolix.Services
{
    /// <summary>Converts an int trimestre (1, 2, 3) to an Arabic display string.</summary>
    public class TrimestreToStringConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed int is recognised. A string such as "1" shows the unknown label.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int t)
            {
                return t switch
                {
                    1 => "الثلاثي الأول",
                    2 => "الثلاثي الثاني",
                    3 => "الثلاثي الثالث",
                    _ => "غير معروف"
                };
            }
            return "غير معروف";
        }

        /// <summary>
        /// One-way binding only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }

    /// <summary>
    /// Converts an int current-trimestre to a bool used as a section's IsVisible.
    /// The converter parameter holds the 1-based trimestre number (e.g. "2").
    /// </summary>
    public class TrimestreToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both values are parsed through ToString, so ints and numeric strings both work. Anything
        /// unparseable hides the section.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && int.TryParse(value.ToString(), out var current) &&
                parameter != null && int.TryParse(parameter.ToString(), out var forTrim))
            {
                return current == forTrim;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
