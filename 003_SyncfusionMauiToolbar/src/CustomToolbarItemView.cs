using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Holds an item's own Label, Image or ProgressBar, which the toolbar does not place directly.
    /// </summary>
    internal class CustomToolbarItemView : SfView
    {
        internal CustomToolbarItemView(SfToolbarItem toolbarItem, IToolbarView toolbar)
        {
            this.Toolbar = toolbar;
            if (toolbarItem.View != null)
            {
                if (toolbarItem.View.Parent is Microsoft.Maui.ILayout parentLayout)
                {
                    parentLayout.Remove(toolbarItem.View);
                }

                this.Children.Add(toolbarItem.View);
                this.IsEnabled = toolbarItem.IsEnabled;
            }
        }

        internal IToolbarView Toolbar { get; }

        internal void Dispose()
        {
            this.Children.Clear();
        }
    }
}
