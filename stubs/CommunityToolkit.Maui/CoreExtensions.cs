// Stand-in for CommunityToolkit.Maui.Core.Extensions: the app imports this namespace and calls nothing in it.
namespace CommunityToolkit.Maui.Core.Extensions;

internal static class NamespaceMarker
{
}
