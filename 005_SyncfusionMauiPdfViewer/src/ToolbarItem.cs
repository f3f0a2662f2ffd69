using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An item of a viewer toolbar: its view and the key its toolbar's handlers know it by.
    /// </summary>
    public class ToolbarItem
    {
        private bool isVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolbarItem"/> class.
        /// </summary>
        /// <param name="view">The view shown for the item.</param>
        /// <param name="name">The key of the item.</param>
        public ToolbarItem(View view, string name)
        {
            View = view;
            Name = name;
        }

        /// <summary>
        /// Gets the key of the item.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the view shown for the item.
        /// </summary>
        public View? View { get; internal set; }

        /// <summary>
        /// Gets or sets whether the item may be shown. A hidden item's view stays hidden; the toolbar shows a
        /// visible item's view when its state allows it (an undo button, for instance, once there is something to undo).
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                if (View != null && !value)
                {
                    View.IsVisible = false;
                }
            }
        }
    }
}
