using System.Collections.ObjectModel;
using System.Linq;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The toolbars of the viewer; an entry is emptied (null) when its toolbar is released.
    /// </summary>
    public class ToolbarCollection : Collection<Toolbar?>
    {
        /// <summary>
        /// Gets the toolbar with the given name, or null.
        /// </summary>
        public Toolbar? GetByName(string name) => this.FirstOrDefault(toolbar => toolbar?.Name == name);
    }
}
