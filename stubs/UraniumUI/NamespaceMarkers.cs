// Stand-in for UraniumUI.Controls and UraniumUI.Validations: the app imports these namespaces and calls
// nothing in them.
namespace UraniumUI.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace UraniumUI.Validations
{
    internal static class NamespaceMarker
    {
    }
}
