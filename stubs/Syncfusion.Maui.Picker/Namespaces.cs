// Stands in for the namespace Syncfusion.Maui.Picker, which the PDF viewer imports but takes nothing from: it holds
// only this marker, so that the import binds.
namespace Syncfusion.Maui.Picker
{
    public static class NamespaceMarker
    {
    }
}
