using System.Globalization;

namespace Obvolix.Services
{
    /// <summary>Exam type (ExamType or its int) to its Arabic name.</summary>
    public class ExamTypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is int i ? (ExamType)i : value) switch
            {
                ExamType.Devoir => "فرض",
                ExamType.Examin => "اختبار",
                ExamType.HomeWord => "واجب منزلي",
                _ => string.Empty
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }

    /// <summary>An int to true when it is not 0 (e.g. a group number: taught to one group); back, true gives 1.</summary>
    public class IntToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int i && i != 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? 1 : 0;
    }

    /// <summary>A level (int or its text) to its name, e.g. 2 to "السنة الثانية".</summary>
    public class NiveauToStrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => int.TryParse(value?.ToString(), out int niveau) ? Tools.StrNiveau(niveau) : value?.ToString() ?? string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }

    /// <summary>A resource type (pdf, video, image, link ...) to its Font Awesome glyph; other types get a file.</summary>
    public class ResourceTypeToFAIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString()?.ToLowerInvariant() switch
            {
                "pdf" => "\uf1c1",
                "video" => "\uf1c8",
                "image" => "\uf1c5",
                "audio" => "\uf1c7",
                "link" or "url" => "\uf0c1",
                "word" or "doc" or "docx" => "\uf1c2",
                _ => "\uf15b"
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
