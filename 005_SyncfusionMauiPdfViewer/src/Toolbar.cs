using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A toolbar of the viewer: a named set of items shown through part 003's toolbars. The scrollable
    /// toolbar holds the items of most bars; the fixed toolbar holds items that must not scroll away; the
    /// overlay toolbar replaces the bar while a tool is in use. The viewer lists its toolbars in
    /// <see cref="SfPdfViewer.Toolbars"/>.
    /// </summary>
    public class Toolbar
    {
        private bool isVisible = true;

        internal Toolbar()
        {
            ScrollableToolbar = new SfToolbar();
            FixedToolbar = new SfToolbar();
        }

        /// <summary>
        /// Gets the name of the toolbar; item automation ids are made of it and the item's key.
        /// </summary>
        internal string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets the items of the toolbar, each with its view and key.
        /// </summary>
        internal ToolbarItemCollection? Items { get; set; }

        /// <summary>
        /// Gets or sets the toolbar that holds the items and scrolls when they do not fit.
        /// </summary>
        internal SfToolbar? ScrollableToolbar { get; set; }

        /// <summary>
        /// Gets or sets the toolbar whose items stay in place beside the scrollable ones.
        /// </summary>
        internal SfToolbar? FixedToolbar { get; set; }

        /// <summary>
        /// Gets or sets the layout that shows the scrollable and fixed toolbars together, when the bar has one.
        /// </summary>
        internal Grid? FixedToolbarView { get; set; }

        /// <summary>
        /// Gets or sets the overlay toolbar of the bar, when it has one.
        /// </summary>
        internal SfOverlayToolbar? OverlayToolbar { get; set; }

        /// <summary>
        /// Gets or sets whether the bar's view has been added to the viewer's layout.
        /// </summary>
        internal bool IsAddedInView { get; set; }

        /// <summary>
        /// Gets or sets whether the bar is shown; setting it shows or hides the bar through <see cref="ChangeVisibility"/>.
        /// </summary>
        internal bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                ChangeVisibility(value);
            }
        }

        /// <summary>
        /// Shows or hides the bar's view.
        /// </summary>
        internal virtual void ChangeVisibility(bool isVisible)
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Places an item's view in the bar at the given index; a negative index appends it.
        /// </summary>
        internal virtual void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (ScrollableToolbar?.Items == null)
            {
                return;
            }

            var item = new SfToolbarItem { View = toolbarItem.View, Name = toolbarItem.Name };
            if (i >= 0 && i <= ScrollableToolbar.Items.Count)
            {
                ScrollableToolbar.Items.Insert(i, item);
            }
            else
            {
                ScrollableToolbar.Items.Add(item);
            }
        }

        /// <summary>
        /// Adds an item made of an icon and its name to the bar, for the bars shown as drop-down lists.
        /// </summary>
        /// <param name="key">The item's key, passed to the tap handler.</param>
        /// <param name="icon">The glyph of the icon.</param>
        /// <param name="label">The name shown beside the icon.</param>
        /// <param name="width">The width of the list.</param>
        internal ToolbarButtonIcon AddListItem(string key, string icon, string label, double width)
        {
            var view = new ToolbarButtonIcon(icon, label, true, width, ToolbarConstants.ToolBarButtonIconLabelWidthRequest) { HeightRequest = 30 };
            // The items of a drop-down list are 30 high and touch each other, so that the list fits the height it is given.
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.ItemSpacing = 0;
            }

            view.AutomationId = Name + key;
            SemanticProperties.SetDescription(view, view.AutomationId);
            ScrollableToolbar?.Items?.Add(new SfToolbarItem { View = view, Name = key, Alignment = ToolbarItemAlignment.Start });
            Items?.AddExistingItem(new ToolbarItem(view, key));
            return view;
        }

        /// <summary>
        /// Paints the items that are selected with the selection colour and the others transparent.
        /// </summary>
        internal void UpdateListSelection(Func<string, bool> isSelected, Color? selectionColor)
        {
            if (ScrollableToolbar?.Items == null)
            {
                return;
            }

            foreach (var item in ScrollableToolbar.Items.OfType<SfToolbarItem>())
            {
                if (item.View != null && item.Name != null)
                {
                    item.View.Background = isSelected(item.Name) ? selectionColor : Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Releases the bar's toolbars, their item views and their handlers.
        /// </summary>
        internal void ReleaseToolbars()
        {
            foreach (var toolbar in new ToolBarBase?[] { ScrollableToolbar, FixedToolbar, OverlayToolbar })
            {
                if (toolbar?.Items == null)
                {
                    continue;
                }

                foreach (var item in toolbar.Items.OfType<SfToolbarItem>())
                {
                    item.View?.DisconnectHandlers();
                    item.View = null;
                }

                toolbar.Items.Clear();
                toolbar.Handler?.DisconnectHandler();
            }

            Items?.toolbarItems.Clear();
            ScrollableToolbar = null;
            FixedToolbar = null;
            OverlayToolbar = null;
            FixedToolbarView = null;
        }
    }
}
