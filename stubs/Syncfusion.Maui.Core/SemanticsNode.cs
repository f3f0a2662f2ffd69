// Stands in for Syncfusion.Maui.Core's SemanticsNode: an accessibility node of a drawn element.
namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// A node that assistive technology reads and can click.
    /// </summary>
    public class SemanticsNode
    {
        public int Id { get; set; }

        public string Text { get; set; } = string.Empty;

        public bool IsTouchEnabled { get; set; }

        /// <summary>
        /// Gets or sets where the node lies in the view.
        /// </summary>
        public Rect Bounds { get; set; }

        /// <summary>
        /// Runs when assistive technology clicks the node.
        /// </summary>
        public Action<SemanticsNode>? OnClick { get; set; }
    }
}
