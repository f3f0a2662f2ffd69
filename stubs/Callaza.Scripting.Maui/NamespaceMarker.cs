// Stand-in for Callaza.Scripting.Maui: the app imports the namespace and calls nothing in it.
namespace Callaza.Scripting.Maui;

internal static class NamespaceMarker
{
}
