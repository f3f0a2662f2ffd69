// Stand-in for Controls.UserDialogs.Maui: the set-up call (UseUserDialogs), which needs nothing registered
// here; the app imports Acr.UserDialogs and calls nothing in it.
namespace Controls.UserDialogs.Maui
{
    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseUserDialogs(this MauiAppBuilder builder) => builder;
    }
}

namespace Acr.UserDialogs
{
    internal static class NamespaceMarker
    {
    }
}
