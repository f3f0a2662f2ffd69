using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// An abstract toolbar item. This is the base class for custom toolbar items.
    /// </summary>
    public abstract class BaseToolbarItem : Element
    {
        /// <summary>
        /// Identifies the <see cref="Alignment"/> bindable property.
        /// </summary>
        /// <value>The identifier for the <see cref="Alignment"/> bindable property.</value>
        public static readonly BindableProperty AlignmentProperty =
                BindableProperty.Create(nameof(Alignment), typeof(ToolbarItemAlignment), typeof(SfToolbarItem), ToolbarItemAlignment.Center);

        /// <summary>
        /// Gets or sets how the toolbar item should be aligned in the toolbar.
        /// </summary>
        /// <value>
        /// It takes the values as <b>Start</b>, <b>End</b>, and <b>Center</b>.
        /// The default value is <b>Center</b>.
        /// </value>
        public ToolbarItemAlignment Alignment
        {
            get 
            { 
                // The property is created with the ToolbarItemAlignment type and a Center default,
                // so the cast holds even when nothing was set.
                return (ToolbarItemAlignment)this.GetValue(AlignmentProperty); 
            }

            set 
            { 
                this.SetValue(AlignmentProperty, value); 
            }
        }

        /// <summary>
        /// Both views are null until the toolbar assigns them, so callers must check for null.
        /// </summary>
        internal View? DefaultView { get; set; }

        internal View? MoreItemView { get; set; }
    }
}
