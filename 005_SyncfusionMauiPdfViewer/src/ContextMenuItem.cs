/*
 * Holds a menu item's name and icon string, both set by the constructor.
 */
namespace Syncfusion.Maui.PdfViewer
{
    internal class ContextMenuItem
    {
        public ContextMenuItem(string name, string icon)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; set; }

        public string Icon { get; set; }
    }
}
