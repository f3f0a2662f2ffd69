// Stands in for Syncfusion.Maui.Themes' theme hookup (IThemeElement, ThemeElement): an element registered under its
// control's theme key is told the theme at once, so it binds its properties to the theme's resource keys, and again
// each time the app's theme changes.
namespace Syncfusion.Maui.Themes
{
    /// <summary>
    /// An element whose look follows the theme.
    /// </summary>
    public interface IThemeElement
    {
        void OnControlThemeChanged(string oldTheme, string newTheme);

        void OnCommonThemeChanged(string oldTheme, string newTheme);
    }

    public static class ThemeElement
    {
        private static readonly List<WeakReference<IThemeElement>> Elements = new();
        private static Application? observedApplication;
        private static string currentTheme = string.Empty;

        /// <summary>
        /// Registers the element under its control's theme key and tells it the current theme.
        /// </summary>
        public static void InitializeThemeResources(this IThemeElement element, string controlKey)
        {
            ObserveApplication();
            lock (Elements)
            {
                Elements.RemoveAll(reference => !reference.TryGetTarget(out _));
                Elements.Add(new WeakReference<IThemeElement>(element));
            }

            element.OnCommonThemeChanged(string.Empty, currentTheme);
            element.OnControlThemeChanged(string.Empty, currentTheme);
        }

        /// <summary>
        /// Follows the app's requested theme (light or dark) once there is an app.
        /// </summary>
        private static void ObserveApplication()
        {
            var application = Application.Current;
            if (application == null || application == observedApplication)
            {
                return;
            }

            observedApplication = application;
            currentTheme = application.RequestedTheme.ToString();
            application.RequestedThemeChanged += (s, e) => ChangeTheme(e.RequestedTheme.ToString());
        }

        private static void ChangeTheme(string newTheme)
        {
            var oldTheme = currentTheme;
            currentTheme = newTheme;
            List<IThemeElement> elements;
            lock (Elements)
            {
                elements = Elements.Select(reference => reference.TryGetTarget(out var element) ? element : null).OfType<IThemeElement>().ToList();
            }

            foreach (var element in elements)
            {
                element.OnCommonThemeChanged(oldTheme, newTheme);
                element.OnControlThemeChanged(oldTheme, newTheme);
            }
        }
    }
}
