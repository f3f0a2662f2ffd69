namespace Syncfusion.Maui.Toolbar.Internals
{
    /// <summary>
    /// Marks the namespace, which the PDF viewer imports but takes nothing from.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
