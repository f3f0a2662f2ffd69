// Stand-in for CommunityToolkit.Maui.Markup: the app imports the namespace and calls nothing in it.
namespace CommunityToolkit.Maui.Markup;

internal static class NamespaceMarker
{
}
