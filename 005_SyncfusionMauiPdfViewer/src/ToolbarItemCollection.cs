using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The items of one viewer toolbar, in the order the toolbar shows them.
    /// </summary>
    public class ToolbarItemCollection
    {
        /// <summary>
        /// The items; the toolbars walk and clear it when they are disposed.
        /// </summary>
        internal readonly List<ToolbarItem> toolbarItems = new List<ToolbarItem>();

        internal ToolbarItemCollection(Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        /// <summary>
        /// Gets the toolbar the items belong to.
        /// </summary>
        internal Toolbar Toolbar { get; }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count => toolbarItems.Count;

        /// <summary>
        /// Gets the item at the given index.
        /// </summary>
        public ToolbarItem this[int index] => toolbarItems[index];

        /// <summary>
        /// Gets the item with the given key, or null.
        /// </summary>
        public ToolbarItem? GetByName(string name) => toolbarItems.FirstOrDefault(item => item.Name == name);

        /// <summary>
        /// Records an item whose view the toolbar has already placed.
        /// </summary>
        internal void AddExistingItem(ToolbarItem item) => toolbarItems.Add(item);

        /// <summary>
        /// Removes an item.
        /// </summary>
        internal bool Remove(ToolbarItem item) => toolbarItems.Remove(item);
    }
}
