// Stand-in for Mopups: the set-up call (ConfigureMopups), which needs nothing registered here; the app imports
// Mopups.Pages and Mopups.Services and calls nothing in them.
namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}

namespace Mopups.Pages
{
    internal static class NamespaceMarker
    {
    }
}

namespace Mopups.Services
{
    internal static class NamespaceMarker
    {
    }
}
