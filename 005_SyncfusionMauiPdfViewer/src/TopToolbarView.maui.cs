/*
 * Builds and runs the mobile top toolbar of the PDF viewer. The constructor fills the scrollable
 * toolbar with leading Undo and Redo items and trailing zoom, page settings, search, comments,
 * signature and more-options items. It then hooks the tap and touch handlers, prepares tooltip
 * settings and disables every item view. Taps are routed by item name in TopToolbar_Tapped. That
 * handler toggles panels on the shared viewer, creating the more-options, search, zoom-mode and
 * page-settings popups on first use and anchoring them under the tapped icon. Icon_PropertyChanged
 * re-anchors open popups when an icon view changes, and DisposeItem unhooks everything and drops
 * all references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a class for the top toolbar view functionality in the PdfViewer control.
    /// </summary>
    /// <exclude/>
    internal class TopToolbarView : Toolbar
    {
        /// <summary>
        /// The owning viewer. It supplies colors and tooltip settings and holds every panel and
        /// popup this toolbar toggles. The constructor stores it unchecked and DisposeItem sets it
        /// to null, which is why later methods test it before use.
        /// </summary>
        SfPdfViewer pdfViewer;
        /// <summary>
        /// The view last reported by TopToolbar_Touch. It is kept so the next touch can reset that
        /// view's pressed background before highlighting the newly touched view.
        /// </summary>
        private View? iconView;
        #region Internal Properties
        /// <summary>
        /// Gets or sets the undo tool bar item.
        /// </summary>
        internal SfToolbarItem? UndoView { get; set; }

        /// <summary>
        /// Gets or sets the redo tool bar item.
        /// </summary>
        internal SfToolbarItem? RedoView { get; set; }

        /// <summary>
        /// Gets or sets the select tool bar item.
        /// </summary>
        internal SfToolbarItem? SelectView { get; set; }

        /// <summary>
        /// Gets or sets the erase tool bar item.
        /// </summary>
        internal SfToolbarItem? EraserView { get; set; }
        /// <summary>
        /// Gets or sets the tooltip settings for the PdfViewer control.
        /// </summary>
        internal ToolbarToolTipSettings? TooltipSettings;

        /// <summary>
        /// Gets or sets the zoom tool bar item.
        /// </summary>
        internal ToolbarItem? ZoomView { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TopToolbarView"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PdfViewer object.</param>
        internal TopToolbarView(SfPdfViewer? pdfviewer)
        {
            // The null-forgiving operator only silences the compiler; a null argument is stored as
            // is.
            pdfViewer = pdfviewer!;
            // Name must be set before AddItems runs, because each item's AutomationId is built as
            // Name plus the item key, and the scrollable toolbar reuses Name as its own
            // AutomationId.
            Name = "TopToolbar";
            // Items must exist before AddItems, which registers a ToolbarItem wrapper for every
            // added view through Items.AddExistingItem.
            Items = new ToolbarItemCollection(this);
            // Keys become the SfToolbarItem names that TopToolbar_Tapped matches on; values are
            // the icon glyphs. AddItems creates both of these items hidden.
            Dictionary<string, string> ToolbarLeadingIconsItems = new Dictionary<string, string>
            {
                { "Undo", ToolbarMaterialFontName.Undo},
                { "Redo", ToolbarMaterialFontName.Redo }
            };
            // With isLeadingItems true, these items get Leading alignment and set the UndoView and
            // RedoView references.
            AddItems(ToolbarLeadingIconsItems, true);

            // These keys are the names that the tap routing and Icon_PropertyChanged look up.
            // ZoomMode is created hidden by AddItems, while the other items here start visible.
            Dictionary<string, string> ToolbarTrailingIconsItems = new Dictionary<string, string>
            {
                { "ZoomMode", ToolbarMaterialFontName.ZoomMode},
                { "PageSettings", ToolbarMaterialFontName.PageSettings},
                { "Search", ToolbarMaterialFontName.Search },
                { "Comments",ToolbarMaterialFontName.Comment },
                { "DigitalSignature", ToolbarMaterialFontName.Signature },
                { "MoreItem", ToolbarMaterialFontName.MoreOption }
            };
            // With isLeadingItems false, these items get Trailing alignment.
            AddItems(ToolbarTrailingIconsItems, false);

            // ScrollableToolbar comes from the base class. When it is null, AddItems has already
            // skipped adding every item, and no handlers are attached here.
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = this.Name;
                ScrollableToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
                // Tapped drives TopToolbar_Tapped, which opens panels and runs commands.
                // ItemTouchInteraction drives the pressed-state highlight in TopToolbar_Touch.
                ScrollableToolbar.Tapped += TopToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction += TopToolbar_Touch;
                // TooltipSettings has no initializer, so on a fresh instance the first branch runs
                // and InitializeTooltip builds the settings from the viewer's tooltip color, text
                // color and size.
                if (TooltipSettings == null)
                {
                    InitializeTooltip();
                }
                else
                {
                    ScrollableToolbar.ToolTipSettings = this.TooltipSettings;
                }
            }

            // Every item view starts disabled; EnableTopToolbarIcons is the counterpart that turns
            // them back on.
            this.DisableTopToolbarIcons();
        }

        /// <summary>
        /// Tears the toolbar down in stages. Events are unhooked first, so no tap or touch reaches
        /// the handlers mid-teardown. Then the views held by Items are released, followed by the
        /// scrollable, fixed and overlay toolbars and the named item references. Finally Items,
        /// Name and pdfViewer are nulled, so the instance cannot be reused afterwards.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= TopToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction -= TopToolbar_Touch;
            }
            if (Items?.toolbarItems is { Count: > 0 })
            {
                // A snapshot is taken because Items.Remove inside the loop changes the collection
                // that would otherwise be enumerated.
                List<ToolbarItem>? itemList = Items?.toolbarItems?.ToList();
                if (itemList != null)
                {
                    foreach (var item in itemList)
                    {
                        if (item.View != null)
                        {
                            // A ToolbarButtonIcon has its inner content disconnected and cleared
                            // before the icon view itself is released.
                            if (item.View is ToolbarButtonIcon icon)
                            {
                                icon.Content?.DisconnectHandlers();
                                icon.Content = null;
                            }

                            // This removes the subscription AddItems made, so a discarded view no
                            // longer calls back into this instance.
                            item.View.PropertyChanged -= Icon_PropertyChanged;
                            item.View.DisconnectHandlers();
                            item.View = null;
                        }
                        // Removal runs for every entry in the snapshot, including entries whose
                        // View was already null.
                        Items?.Remove(item);
                    }
                    itemList.Clear();
                }
            }
            // Free native resources before clearing references
            if (ScrollableToolbar?.Items != null)
            {
                // Each SfToolbarItem that still has a View is released in the same way:
                // DisposeToolBarItem runs, the handlers of the more-item, default and main views
                // are disconnected, then all three references are cleared. Entries without a View
                // are skipped. The fixed and overlay loops below repeat this pattern.
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            // Order matters here: items are cleared before the toolbar is disposed, then its
            // children and handler go. The reference is cleared last, since each of these steps
            // still needs it.
            ScrollableToolbar?.Items?.Clear();
            ScrollableToolbar?.Dispose();
            ScrollableToolbar?.Children.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar?.Handler?.DisconnectHandler();
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Handler = null;
            }
            ScrollableToolbar = null;
            if (FixedToolbar?.Items != null)
            {
                for (int i = 0; i < FixedToolbar.Items.Count; i++)
                {
                    if (FixedToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            FixedToolbar = null;

            if (OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < OverlayToolbar.Items.Count; i++)
                {
                    if (OverlayToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            // The overlay toolbar and the fixed toolbar view have their handlers disconnected
            // before their items are cleared and their references dropped.
            this.OverlayToolbar?.DisconnectHandlers();
            this.FixedToolbarView?.DisconnectHandlers();
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar = null;
            FixedToolbarView?.Handler?.DisconnectHandler();
            FixedToolbarView = null;
            this.iconView = null;
            // The named item references are released after the toolbars. Each one's platform
            // handler is disconnected where it exists. ZoomView is only a ToolbarItem wrapper, so
            // it is simply dropped.
            if (this.UndoView != null)
            {
                (this.UndoView as Element)!.Handler?.DisconnectHandler();
                this.UndoView = null;
            }
            this.RedoView?.Handler?.DisconnectHandler();
            this.RedoView = null;
            this.SelectView?.Handler?.DisconnectHandler();
            this.SelectView = null;
            this.EraserView?.Handler?.DisconnectHandler();
            this.EraserView = null;
            this.ZoomView = null;
            // Removing at the current index shifts later entries down, so this loop on its own
            // does not empty the list. The Clear call that follows removes whatever remains.
            for (int i = 0; i < Items?.toolbarItems?.Count; i++)
            {
                ToolbarItem item = Items.toolbarItems[i];
                Items?.toolbarItems.Remove(item);
            }
            Items?.toolbarItems.Clear();
            Items = null;
            Name = null;
            // With the viewer reference gone, Icon_PropertyChanged and the public methods fall
            // through their null checks if they are called later.
            pdfViewer = null!;
        }

        #endregion
        #region Methods to dynamically change the template items.
        /// <summary>
        /// Adds toolbar items to the <see cref="TopToolbarView"/>.
        /// </summary>
        internal void AddItems(Dictionary<string, string> ToolbarIconsItems, bool isLeadingItems)
        {
            // For each key/glyph pair, this builds a view and hooks Icon_PropertyChanged. When
            // ScrollableToolbar exists, it wraps the view in an SfToolbarItem named by the key,
            // with a localized tooltip and Leading or Trailing alignment. It sets the automation
            // data and registers a ToolbarItem wrapper in Items. If ScrollableToolbar is null, the
            // views are built but nothing is added.
            foreach (var pair in ToolbarIconsItems)
            {
                View barItem;
                // The tooltip is resolved once per key; GetTooltipText falls back to the (mapped)
                // key when no localized string exists.
                string localizedText = GetTooltipText(pair.Key);

                // The check is against the value, not the key. A pair whose value is exactly
                // "Separator" becomes a hidden separator line instead of an icon.
                if (pair.Value.Equals("Separator"))
                {
                    barItem = new SeparatorView(true)
                    {
                        Background = Color.FromArgb("#CAC4D0"),
                        Margin = new Thickness(4, 20.5, 4, 20.5),
                        IsVisible = false,
                    };
                }
                else if (pair.Key.Equals("ZoomMode"))
                {
                    // The zoom-mode icon takes a second glyph in addition to its own, and it
                    // starts hidden without the 4/12 margin the other icons get.
                    barItem = new ToolbarButtonIcon(pair.Value, "\uE701")
                    {
                        IsVisible = false
                    };
                }
                else
                {
                    barItem = new ToolbarButtonIcon
                                (pair.Value)
                    {
                        Margin = new Thickness(4, 12, 4, 12)
                    };
                }
                // The handler is attached before the ScrollableToolbar check, so it stays
                // subscribed even when the view is never added.
                barItem.PropertyChanged += Icon_PropertyChanged;
                if (ScrollableToolbar != null)
                {
                    if (isLeadingItems)
                    {
                        ScrollableToolbar?.Items?.Add(new SfToolbarItem() { View = barItem, Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Leading, Name = pair.Key, ToolTipText = localizedText });
                        if (pair.Key.Equals("Undo"))
                        {
                            barItem.IsVisible = false;
                            // Right after the Add, the last entry of ScrollableToolbar.Items is
                            // the item just created, so UndoView points at the Undo SfToolbarItem.
                            // The same logic sets RedoView below.
                            UndoView = ScrollableToolbar?.Items != null ? (ScrollableToolbar.Items[ScrollableToolbar.Items.Count - 1] as SfToolbarItem)! : null;
                        }

                        if (pair.Key.Equals("Redo"))
                        {
                            barItem.IsVisible = false;
                            RedoView = ScrollableToolbar?.Items != null ? (ScrollableToolbar.Items[ScrollableToolbar.Items.Count - 1] as SfToolbarItem)! : null;
                        }
                    }
                    else
                    {
                        ScrollableToolbar?.Items?.Add(new SfToolbarItem() { View = barItem, Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Trailing, Name = pair.Key, ToolTipText = localizedText });
                        // Neither "Select" nor "Eraser" appears in the constructor's dictionaries.
                        // These checks only hide views when a caller passes those keys.
                        if (pair.Key.Equals("Select"))
                            barItem.IsVisible = false;
                        if (pair.Key.Equals("Eraser"))
                            barItem.IsVisible = false;
                    }
                    // For example, Name "TopToolbar" and key "Search" give "TopToolbarSearch".
                    // That string is also used as the view's semantic description.
                    string automationId = this.Name + pair.Key;
                    barItem!.AutomationId = automationId;
                    SemanticProperties.SetDescription(barItem, automationId);
                    // Items holds its own ToolbarItem wrapper for the same view. For the ZoomMode
                    // key, that wrapper is what ZoomView keeps.
                    var item = new ToolbarItem(barItem, pair.Key);
                    if (pair.Key.Equals("ZoomMode"))
                        ZoomView = item;
                    Items?.AddExistingItem(item);
                }
            }
        }
        /// <summary>
        /// Gets the localized tooltip text for a given toolbar item name.
        /// </summary>
        private string GetTooltipText(string name)
        {
            // Map internal names to resource keys where needed
            if (name == "PageSettings") name = "PageLayoutMode";
            else if (name == "MoreItem") name = "MoreItems";

            // Two toolbar names are first mapped to different resource keys. For example,
            // "PageSettings" looks up "PageLayoutMode" and "MoreItem" looks up "MoreItems". Other
            // names are used unchanged.
            string tooltip = SfPdfViewerResources.GetLocalizedString(name);
            if (string.IsNullOrEmpty(tooltip))
            {
                // When the lookup yields null or empty, the mapped name becomes the tooltip. So
                // "MoreItem" would show "MoreItems" rather than its own key.
                tooltip = name;
            }
            return tooltip;
        }
        /// <summary>
        /// With no viewer it returns and leaves TooltipSettings null. Otherwise it copies the
        /// viewer's tooltip background, text color and font size and places tooltips below the
        /// items.
        /// </summary>
        internal void InitializeTooltip()
        {
            if (pdfViewer == null)
                return;
            TooltipSettings = new ToolbarToolTipSettings()
            {
                Background = pdfViewer!.TooltipBackground,
                TextStyle = new ToolbarTextStyle() { TextColor = pdfViewer.TooltipTextColor, FontSize = pdfViewer.TooltipTextSize },
                ToolTipPosition = ToolbarRelativePosition.Bottom,
            };
        }
        #endregion

        #region private Events

        /// <summary>
        /// Runs on any property change of any icon view, including layout changes of X and Width.
        /// For each popup that already exists, it finds the anchoring icon by name and resets the
        /// popup's left margin so it stays centered under that icon. An icon whose X or Width is
        /// not positive is skipped, as is one that is not yet laid out.
        /// </summary>
        private void Icon_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // In right-to-left layout, positions are measured from the toolbar's right edge. The
            // margin formulas below therefore start from toolbar width minus X minus icon width.
            bool isRTL = ScrollableToolbar?.ToolbarLayout != null && ScrollableToolbar.ToolbarLayout.IsRTL;

            if (pdfViewer != null && pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
            {
                // The more-options margin is only refreshed once the more-options toolbar has an
                // items collection.
                if (pdfViewer?.MoreOptionToolbarViewMobile?.ScrollableToolbar?.Items != null)
                {
                    var moreOptionItem = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "MoreItem")?.View;
                    if (moreOptionItem != null && moreOptionItem.X > 0 && moreOptionItem.Width > 0 && ScrollableToolbar != null)
                    {
                        // Worked example: the MoreItem icon is at X = 300 with Width = 40 in a
                        // 400-wide toolbar. Left-to-right, the base is 300; right-to-left, it is
                        // 400 − 300 − 40 = 60. Either way, the left margin becomes base + 20 −
                        // MoreOptionToolbarWidth.
                        double margin = isRTL ? ScrollableToolbar.Width - moreOptionItem.X - moreOptionItem.Width : moreOptionItem.X;
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.Margin = new Microsoft.Maui.Thickness(margin + moreOptionItem.Width / 2 - ToolbarConstants.MoreOptionToolbarWidth, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                    }
                }
            }
            if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
            {
                var pageSettingsItem = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "PageSettings")?.View;
                if (pageSettingsItem != null && pageSettingsItem.X > 0 && pageSettingsItem.Width > 0 && ScrollableToolbar != null)
                {
                    double margin = isRTL ? ScrollableToolbar.Width - pageSettingsItem.X - pageSettingsItem.Width : pageSettingsItem.X;
                    // The page-settings popup uses the same anchoring, but subtracts
                    // PageLayoutToolbarMobileWidth and a further 100. The formula must stay in
                    // step with the one in TopToolbar_Tapped's PageSettings branch.
                    pdfViewer.PageSettingsLayoutViewMobile.Margin = new Microsoft.Maui.Thickness(margin + pageSettingsItem.Width / 2 - ToolbarConstants.PageLayoutToolbarMobileWidth - 100, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                }
            }
            if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
            {
                var zoomModeItem = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(i => i.Name == "ZoomMode")?.View;
                if (zoomModeItem != null && zoomModeItem.X > 0 && zoomModeItem.Width > 0 && ScrollableToolbar != null)
                {
                    double margin = isRTL ? ScrollableToolbar.Width - zoomModeItem.X - zoomModeItem.Width : zoomModeItem.X;
                    // The zoom-mode popup subtracts ZoomModeToolbarMobileWidth and a further 125,
                    // matching the first-open placement in the ZoomMode tap branch.
                    pdfViewer.ZoomModeViewMobile.Margin = new Microsoft.Maui.Thickness(margin + zoomModeItem.Width / 2 - ToolbarConstants.ZoomModeToolbarMobileWidth - 125, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                }
            }
        }

        /// <summary>
        /// Disables the toolbar items on the top toolbar.
        /// </summary>
        public void DisableTopToolbarIcons()
        {
            // Only SfToolbarItem entries with a View are changed; other entries and view-less
            // items are left as they are.
            if (ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                        item.View.IsEnabled = false;
                }
            }
        }

        /// <summary>  
        /// Enables all toolbar icons in the specified mobile layout view.  
        /// </summary>  
        public void EnableTopToolbarIcons()
        {
            // This mirrors DisableTopToolbarIcons, re-enabling each SfToolbarItem view, including
            // hidden ones such as Undo and Redo.
            if (ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                        item.View.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Handles the touch interactions on the top toolbar.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Toolbar item touch interactoin event.</param>
        private void TopToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs? e)
        {
            // The previously touched view is reset to transparent first. Without this, moving from
            // one item to another would leave the old item highlighted. Views that have a Style
            // are never recolored, so their style's background is kept.
            if (this.iconView != null && this.iconView?.Style == null)
                this.iconView.BackgroundColor = Colors.Transparent;
            // Both branches yield the touched item's view, so iconView becomes that view or null.
            this.iconView = e?.ToolbarItem?.View == null ? null : e?.ToolbarItem?.View;
            // Only a Pressed action on an enabled, unstyled view gets the viewer's pressed color.
            // Any other pointer action clears the highlight, so the color lasts only while the
            // finger is down.
            if (this.iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed && this.iconView.IsEnabled && this.iconView?.Style == null)
            {
                this.iconView.BackgroundColor = pdfViewer?.MobileToolbarIconIsPressedColor;

            }
            else if (this.iconView != null && this.iconView?.Style == null)
            {
                this.iconView.BackgroundColor = Colors.Transparent;
            }
        }

        /// <summary>
        /// Handles the tap events on the top toolbar.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Toolbar tapped event.</param>
        private void TopToolbar_Tapped(object? sender, ToolbarTappedEventArgs? e)
        {
            // Dispatches on the tapped item's Name. Undo and Redo run viewer commands. Comments
            // and DigitalSignature toggle panels. MoreItem, Search, ZoomMode and PageSettings
            // create their popups on first tap and toggle them afterwards. Each branch also hides
            // the other popups, so mostly one is open at a time. isRTL feeds the same anchoring
            // formula Icon_PropertyChanged uses.
            bool isRTL = ScrollableToolbar?.ToolbarLayout != null && ScrollableToolbar.ToolbarLayout.IsRTL;

            string? currentItem = e?.NewToolbarItem?.Name;
            // Returning here when the item or its name is missing also guarantees that e and
            // e.NewToolbarItem are non-null in every branch below.
            if(currentItem == null || e?.NewToolbarItem == null)
               return;

            // Set accessibility properties for the tapped toolbar item
            if (e?.NewToolbarItem.View != null)
            {
                e.NewToolbarItem.View.SetAccessibility(currentItem, "");
            }

            // More options: the comments panel is closed and annotation mode cleared before the
            // menu opens, so no annotation tool stays active under it.
            if (pdfViewer != null && currentItem.Equals("MoreItem"))
            {
                pdfViewer.CloseCommentsPanel();
                pdfViewer.AnnotationMode = AnnotationMode.None;
                // The more-options toolbar is created and filled only once. Its items are added
                // and flow-direction padding applied before it is registered in the viewer's
                // Toolbars. The PageSettings branch repeats the same setup.
                if (pdfViewer.MoreOptionToolbarViewMobile == null)
                {
                    pdfViewer.MoreOptionToolbarViewMobile = new MoreOptionToolbarView(pdfViewer);
                    MoreOptionToolbarView? moreOptionToolbarView = pdfViewer.MoreOptionToolbarViewMobile as MoreOptionToolbarView;
                    if (moreOptionToolbarView != null && moreOptionToolbarView.ToolbarIcons != null)
                    {
                        moreOptionToolbarView.AddItems(moreOptionToolbarView.ToolbarIcons!);
                        moreOptionToolbarView.ApplyFlowDirectionPadding(pdfViewer.FlowDirection);
                    }
                    pdfViewer.Toolbars?.Add(pdfViewer.MoreOptionToolbarViewMobile);
                }
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile == null)
                {
                    // The container is built only when the more-options toolbar has items and its
                    // scrollable toolbar is visible. Otherwise the layout stays null and the next
                    // tap tries again.
                    if (pdfViewer?.MoreOptionToolbarViewMobile?.ScrollableToolbar?.Items != null && pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar.IsVisible)
                    {
                        pdfViewer.MoreOptionToolbarLayoutViewMobile = new MoreOptionToolbarLayout();
                        // ZIndex 2 makes the popup draw over the other children of the toolbar
                        // grid it is added to.
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.ZIndex = 2;

                        if (e != null && e.NewToolbarItem != null && e.NewToolbarItem.View != null && ScrollableToolbar != null)
                        {
                            double margin = isRTL ? ScrollableToolbar.Width - e.NewToolbarItem.View.X - e.NewToolbarItem.View.Width : e.NewToolbarItem.View.X;
                            pdfViewer.MoreOptionToolbarLayoutViewMobile.Margin = new Microsoft.Maui.Thickness(margin + e.NewToolbarItem.View.Width / 2 - ToolbarConstants.MoreOptionToolbarWidth, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                        }
                        // Height comes from the content. Each leading item's HeightRequest is
                        // added to the new layout's starting value, plus 16 for padding. For
                        // example, three leading items of 40 add 120 + 16 = 136.
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.WidthRequest = ToolbarConstants.MoreOptionToolbarWidth;

                        List<SfToolbarItem>? leadingItems = pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar.Items?.OfType<SfToolbarItem>()?.Where(item => item.Alignment == ToolbarItemAlignment.Leading).ToList();
                        if (pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar.Items != null && leadingItems != null && leadingItems.Count > 0)
                        {
                            for (int i = 0; i < leadingItems.Count(); i++)
                            {
                                View? leadingItem = leadingItems[i].View;
                                if (leadingItem != null)
                                {
                                    pdfViewer.MoreOptionToolbarLayoutViewMobile.HeightRequest += leadingItem.HeightRequest;
                                }
                            }
                            pdfViewer.MoreOptionToolbarLayoutViewMobile.HeightRequest += 16; // For Padding
                        }

                        pdfViewer.MoreOptionToolbarLayoutViewMobile.VerticalOptions = LayoutOptions.Start;
                        // The more-options toolbar's own scrollable toolbar becomes the popup
                        // content, so it must not already be hosted elsewhere when this runs.
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.Content = pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar;
                        pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.MoreOptionToolbarLayoutViewMobile);
                    }
                }
                else if (pdfViewer?.MoreOptionToolbarLayoutViewMobile != null)
                {
                    // On later taps, the existing popup is just shown or hidden; its margin is
                    // kept up to date by Icon_PropertyChanged.
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = !pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible;
                }
                // If the more-options toolbar was hidden, it and its scrollable toolbar are made
                // visible again; otherwise the popup would open empty.
                if (pdfViewer?.MoreOptionToolbarViewMobile != null && pdfViewer.MoreOptionToolbarViewMobile.IsVisible == false)
                {
                    if (pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar != null)
                        pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar.IsVisible = true;
                    pdfViewer.MoreOptionToolbarViewMobile.IsVisible = true;
                }
                // The search bar, page-settings popup and zoom-mode popup are hidden, so they do
                // not overlap the more-options menu.
                if (pdfViewer?.SearchToolbarViewMobile?.ScrollableToolbar != null)
                    pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
                    pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
                    pdfViewer.ZoomModeViewMobile.IsVisible = false;
            }
            else
            {
                if (currentItem.Equals("Undo"))
                {
                    // Undo and Redo both pass true to the viewer's command; nothing else changes
                    // on the toolbar.
                    pdfViewer?.UndoCommand?.Execute(true);
                }
                else if (currentItem.Equals("Redo"))
                {
                    pdfViewer?.RedoCommand?.Execute(true);
                }
                else if (pdfViewer != null && currentItem.Equals("Comments"))
                {
                    // Comments: annotation mode is cleared and the panel toggled. Then all four
                    // popups are closed, because the panel and a popup should not show together.
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    pdfViewer.IsCommentsPanelVisible = !pdfViewer.IsCommentsPanelVisible;
                    if (pdfViewer?.MoreOptionToolbarLayoutViewMobile != null)
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                    if (pdfViewer?.SearchToolbarViewMobile?.ScrollableToolbar != null)
                        pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
                        pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
                        pdfViewer.ZoomModeViewMobile.IsVisible = false;

                }
                else if (pdfViewer != null && currentItem.Equals("DigitalSignature"))
                {
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    // The toggled value is written both to the viewer and to its
                    // DigitalSignatureSettings, so the two flags stay equal.
                    bool isVisible = !pdfViewer.IsSignaturePanelVisible;
                    pdfViewer.IsSignaturePanelVisible = isVisible;
                    pdfViewer.DigitalSignatureSettings.IsSignaturePanelVisible = isVisible;
                    if (pdfViewer?.MoreOptionToolbarLayoutViewMobile != null)
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                    if (pdfViewer?.SearchToolbarViewMobile?.ScrollableToolbar != null)
                        pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
                        pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
                        pdfViewer.ZoomModeViewMobile.IsVisible = false;
                }
                else if (pdfViewer != null && currentItem.Equals("Search"))
                {
                    // Search: the comments panel is closed. The search toolbar is created on first
                    // use and registered in the viewer's Toolbars.
                    pdfViewer.CloseCommentsPanel();
                    if (pdfViewer.SearchToolbarViewMobile == null)
                    {
                        pdfViewer.SearchToolbarViewMobile = new SearchToolbar(pdfViewer);
                        pdfViewer.Toolbars?.Add(pdfViewer.SearchToolbarViewMobile);
                    }
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    // On first use, the search toolbar's scrollable toolbar is added to the top
                    // grid, shown, and its entry focused. On later taps, its visibility is
                    // toggled.
                    if (!pdfViewer.SearchToolbarViewMobile.IsAddedInView)
                    {
                        pdfViewer.SearchToolbarViewMobile.IsAddedInView = true;
                        pdfViewer.TopToolbarGridViewMobile?.Children.Add(pdfViewer.SearchToolbarViewMobile.ScrollableToolbar);
                        if (pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                            pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = true;
                        pdfViewer.SearchToolbarViewMobile?.FocusEntry();
                    }
                    else
                    {
                        if (pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                            pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = !pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible;

                        if (pdfViewer.SearchToolbarViewMobile != null)
                        {
                            // Focus follows visibility, so the entry is focused when the bar
                            // appears and unfocused when it is hidden.
                            if (pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null && pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible)
                            {
                                pdfViewer.SearchToolbarViewMobile.FocusEntry();
                            }
                            else
                            {
                                pdfViewer.SearchToolbarViewMobile.UnfocusEntry();
                            }
                        }
                    }
                    // The more-options, page-settings and zoom-mode popups are then hidden. The
                    // comments panel was already closed above.
                    if (pdfViewer?.MoreOptionToolbarLayoutViewMobile != null)
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
                        pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                    if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
                        pdfViewer.ZoomModeViewMobile.IsVisible = false;
                }
                else if (pdfViewer != null && currentItem.Equals("ZoomMode"))
                {
                    // Zoom mode: the zoom toolbar is created lazily, annotation mode cleared, and
                    // the more-options and page-settings popups hidden before the zoom popup is
                    // built or toggled.
                    if (pdfViewer.ZoomModeToolbarMobile == null)
                        pdfViewer.ZoomModeToolbarMobile = new ZoomToolbar(pdfViewer);
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                    if (pdfViewer.PageSettingsLayoutViewMobile != null)
                        pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                    if (pdfViewer.ZoomModeViewMobile == null)
                    {
                        pdfViewer.ZoomModeViewMobile = new ZoomModeView();
                        // e is non-null here because of the early return at the top of the
                        // handler. Only the margin calculation needs the tapped view and the
                        // scrollable toolbar.
                        if (e.NewToolbarItem.View != null && ScrollableToolbar != null)
                        {
                            double margin = isRTL ? ScrollableToolbar.Width - e.NewToolbarItem.View.X - e.NewToolbarItem.View.Width : e.NewToolbarItem.View.X;
                            pdfViewer.ZoomModeViewMobile.Margin = new Microsoft.Maui.Thickness(margin + e.NewToolbarItem.View.Width / 2 - ToolbarConstants.ZoomModeToolbarMobileWidth - 125, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                        }
                        pdfViewer.ZoomModeViewMobile.WidthRequest = ToolbarConstants.ListViewWidthMobile;
                        // The popup height is summed from the zoom toolbar's leading items by
                        // exactly one of the next two blocks. The first runs when the more-options
                        // toolbar exists with items, the second when it does not exist. If it
                        // exists but has no items, neither block runs and the height stays as
                        // created.
                        List<SfToolbarItem>? cropLeadingItems = pdfViewer?.ZoomModeToolbarMobile?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.Where(item => item.Alignment == ToolbarItemAlignment.Leading).ToList();
                        if (pdfViewer != null && cropLeadingItems != null && cropLeadingItems.Count > 0 && pdfViewer.ZoomModeToolbarMobile != null && pdfViewer.ZoomModeToolbarMobile.ScrollableToolbar != null && pdfViewer.ZoomModeToolbarMobile.ScrollableToolbar.Items != null && pdfViewer.MoreOptionToolbarViewMobile != null && pdfViewer.MoreOptionToolbarViewMobile.ScrollableToolbar?.Items?.Count > 0)
                        {
                            for (int i = 0; i < cropLeadingItems?.Count; i++)
                            {
                                View? leadingItem = cropLeadingItems?[i].View;
                                if (leadingItem != null)
                                {
                                    pdfViewer.ZoomModeViewMobile.HeightRequest += leadingItem.HeightRequest;
                                }
                            }
                            // The 16 added after the item heights is padding, as in the
                            // more-options popup.
                            pdfViewer.ZoomModeViewMobile.HeightRequest += 16; // For Padding
                        }
                        if (pdfViewer != null && pdfViewer.ZoomModeToolbarMobile != null && pdfViewer.ZoomModeToolbarMobile.ScrollableToolbar != null && pdfViewer.ZoomModeToolbarMobile.ScrollableToolbar.Items != null && pdfViewer.MoreOptionToolbarViewMobile == null && cropLeadingItems?.Count > 0)
                        {
                            for (int i = 0; i < cropLeadingItems?.Count; i++)
                            {
                                View? leadingItem = cropLeadingItems?[i].View;
                                if (leadingItem != null)
                                {
                                    pdfViewer.ZoomModeViewMobile.HeightRequest += leadingItem.HeightRequest;
                                }
                            }
                                pdfViewer.ZoomModeViewMobile.HeightRequest += 16; // For Padding
                        }
                        if (pdfViewer != null && pdfViewer.ZoomModeToolbarMobile != null)
                        {
                            pdfViewer.ZoomModeViewMobile.VerticalOptions = LayoutOptions.Start;
                            // The zoom toolbar's scrollable toolbar is hosted inside the popup at
                            // ZIndex 2. UpdateSelection runs here and on every later toggle, so
                            // the popup reflects the current zoom state each time it is shown.
                            pdfViewer.ZoomModeViewMobile.Content = pdfViewer.ZoomModeToolbarMobile.ScrollableToolbar;
                            pdfViewer.ZoomModeViewMobile.ZIndex = 2;
                            pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.ZoomModeViewMobile);
                            pdfViewer.ZoomModeToolbarMobile.UpdateSelection();
                        }
                    }
                    else if (pdfViewer != null && pdfViewer.ZoomModeViewMobile != null)
                    {
                        pdfViewer.ZoomModeViewMobile.IsVisible = !pdfViewer.ZoomModeViewMobile.IsVisible;
                        pdfViewer.ZoomModeToolbarMobile.UpdateSelection();
                    }
                    // Only the search bar is hidden at the end; the other popups were already
                    // hidden before the zoom popup was handled.
                    if (pdfViewer?.SearchToolbarViewMobile?.ScrollableToolbar != null)
                        pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                }
                else if (pdfViewer != null && currentItem.Equals("PageSettings"))
                {
                    // Page settings: the comments panel is closed and the page layout toolbar
                    // created lazily. The more-options toolbar is also ensured, because the height
                    // calculation below requires it to have leading items.
                    pdfViewer.CloseCommentsPanel();
                    if (pdfViewer.PageSettingsLayoutMobile == null)
                        pdfViewer.PageSettingsLayoutMobile = new PageLayoutModeToolbar(pdfViewer);
                    if (pdfViewer.MoreOptionToolbarViewMobile == null)
                    {
                        pdfViewer.MoreOptionToolbarViewMobile = new MoreOptionToolbarView(pdfViewer);
                        MoreOptionToolbarView? moreOptionToolbarView = pdfViewer.MoreOptionToolbarViewMobile as MoreOptionToolbarView;
                        if (moreOptionToolbarView != null && moreOptionToolbarView.ToolbarIcons != null)
                        {
                            moreOptionToolbarView.AddItems(moreOptionToolbarView.ToolbarIcons!);
                            moreOptionToolbarView.ApplyFlowDirectionPadding(pdfViewer.FlowDirection);
                        }
                        pdfViewer.Toolbars?.Add(pdfViewer.MoreOptionToolbarViewMobile);
                    }
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                        pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                    if (pdfViewer.PageSettingsLayoutViewMobile == null)
                    {
                        // On first tap, the popup is anchored with the same formula
                        // Icon_PropertyChanged uses for PageSettings, and given the mobile list
                        // width.
                        pdfViewer.PageSettingsLayoutViewMobile = new PageSettingsLayoutView();
                        if (e.NewToolbarItem.View != null && ScrollableToolbar != null)
                        {
                            double margin = isRTL ? ScrollableToolbar.Width - e.NewToolbarItem.View.X - e.NewToolbarItem.View.Width : e.NewToolbarItem.View.X;
                            pdfViewer.PageSettingsLayoutViewMobile.Margin = new Microsoft.Maui.Thickness(margin + e.NewToolbarItem.View.Width / 2 - ToolbarConstants.PageLayoutToolbarMobileWidth - 100, ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                        }
                        pdfViewer.PageSettingsLayoutViewMobile.WidthRequest = ToolbarConstants.ListViewWidthMobile;
                        List<SfToolbarItem>? leadingItems = pdfViewer?.PageSettingsLayoutMobile?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.Where(item => item.Alignment == ToolbarItemAlignment.Leading).ToList();
                        List<SfToolbarItem>? moreOptionLeadingItems = pdfViewer?.MoreOptionToolbarViewMobile.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.Where(item => item.Alignment == ToolbarItemAlignment.Leading).ToList();

                        // The page-layout item heights are only summed when the more-options
                        // toolbar has at least one leading item. Otherwise the popup keeps its
                        // starting height.
                        if (pdfViewer?.PageSettingsLayoutMobile != null && leadingItems != null && pdfViewer.PageSettingsLayoutMobile.ScrollableToolbar != null && pdfViewer.PageSettingsLayoutMobile.ScrollableToolbar.Items != null && pdfViewer.MoreOptionToolbarViewMobile != null && moreOptionLeadingItems?.Count > 0)
                        {
                            for (int i = 0; i < leadingItems.Count(); i++)
                            {
                                View? leadingItem = leadingItems[i].View;
                                if (leadingItem != null)
                                {
                                    pdfViewer.PageSettingsLayoutViewMobile.HeightRequest += leadingItem.HeightRequest;
                                }
                            }
                            pdfViewer.PageSettingsLayoutViewMobile.HeightRequest += 16; // For Padding
                        }

                        if (pdfViewer != null && pdfViewer.PageSettingsLayoutMobile != null)
                        {
                            pdfViewer.PageSettingsLayoutViewMobile.VerticalOptions = LayoutOptions.Start;
                            // The page layout toolbar's scrollable toolbar becomes the popup
                            // content, drawn above the grid at ZIndex 2. Its selection is
                            // refreshed here and on every later toggle.
                            pdfViewer.PageSettingsLayoutViewMobile.Content = pdfViewer.PageSettingsLayoutMobile.ScrollableToolbar;
                            pdfViewer.PageSettingsLayoutViewMobile.ZIndex = 2;
                            pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.PageSettingsLayoutViewMobile);
                            pdfViewer.PageSettingsLayoutMobile.UpdateSelection();
                        }
                    }
                    else if (pdfViewer != null && pdfViewer.PageSettingsLayoutViewMobile != null)
                    {
                        pdfViewer.PageSettingsLayoutViewMobile.IsVisible = !pdfViewer.PageSettingsLayoutViewMobile.IsVisible;
                        pdfViewer.PageSettingsLayoutMobile.UpdateSelection();
                    }
                    // The search bar and the zoom-mode popup are closed last; the more-options
                    // popup was hidden earlier in this branch.
                    if (pdfViewer?.SearchToolbarViewMobile?.ScrollableToolbar != null)
                        pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                    if (pdfViewer?.ZoomModeViewMobile != null)
                        pdfViewer.ZoomModeViewMobile.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Handles the change of the liquid glass effect on the more option toolbar layout.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="enabled">Whether the effect is enabled.</param>
        private void OnMoreOptionToolbarLiquidGlassEffectChanged(object? sender, bool enabled)
        {
            // When the effect is on, the more-options popup gets a transparent background and 12/8
            // padding. When it is off, only the padding changes to 0/8, and the background is left
            // as it was.
            if (enabled)
            {
                if (pdfViewer != null && pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.Background = Colors.Transparent;
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.Padding = new Microsoft.Maui.Thickness(12, 8, 12, 8);
                }
            }
            else
            {
                if (pdfViewer != null && pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.Padding = new Microsoft.Maui.Thickness(0, 8, 0, 8);
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Changes the visiblity of toolbar
        /// </summary>
        /// <param name="isVisible">Visibilty of the toolbar.</param>
        internal override void ChangeVisibility(bool isVisible) {
            // Showing or hiding requires both the viewer's toolbar grid and the mobile top grid.
            // Row 0 collapses to 0 when hidden and returns to a fixed 64 when shown.
            if (pdfViewer?.ToolbarGridView != null && pdfViewer.TopToolbarGridViewMobile != null)
            {
                pdfViewer.TopToolbarGridViewMobile.IsVisible = isVisible;
                if (!isVisible)
                    pdfViewer.ToolbarGridView.RowDefinitions[0].Height = new GridLength(0);
                else
                {
                    pdfViewer.ToolbarGridView.RowDefinitions[0].Height = new GridLength(64);
                }
            }
        }
        /// <summary>
        /// Adds the toolbar item based on the position of the current item.
        /// </summary>
        /// <param name="toolbarItem">Represents the new item to be added in the toolbar.</param>
        /// <param name="i">Represents the index of the item to be added in the toolbar.</param>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            // Rebuilds the item list with the new SfToolbarItem inserted at index i, taking the
            // alignment from where i falls. leadingCount counts Leading items, and trailingCount
            // counts Center-aligned items. A negative i appends the item as Center.
            if (ScrollableToolbar?.Items == null)
                return;
            List<SfToolbarItem> items = ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int leadingCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Leading);
            int trailingCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            var ToolbarItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };
            // Worked example: after the constructor, there are 2 Leading items, 0 Center and 6
            // Trailing. With i = 1, the item becomes Leading at index 1. With i = 4, 4 < 2 and 4 <
            // 0 both fail, so it becomes Trailing at index 4. List.Insert throws if i exceeds the
            // list count.
            if (i >= 0)
            {
                if (i < leadingCount)
                {
                    ToolbarItem.Alignment = ToolbarItemAlignment.Leading;
                    items.Insert(i, ToolbarItem);
                }
                else if (i < trailingCount)
                {
                    ToolbarItem.Alignment = ToolbarItemAlignment.Center;
                    items.Insert(i, ToolbarItem);
                }
                else
                {
                    ToolbarItem.Alignment = ToolbarItemAlignment.Trailing;
                    items.Insert(i, ToolbarItem);
                }
            }
            else
            {
                ToolbarItem.Alignment = ToolbarItemAlignment.Center;
                items.Add(ToolbarItem);
            }
            // The whole Items collection is replaced with a new one built from the rebuilt list,
            // rather than inserting into the live collection.
            ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }

        /// <summary>
        /// Updates the visibility of the DigitalSignature toolbar item in the top toolbar.
        /// </summary>
        /// <param name="isVisible">True to show the toolbar item, false to hide it.</param>
        internal void UpdateDigitalSignatureToolbarItemVisibility(bool isVisible)
        {
            // The item is found by the name "DigitalSignature"; nothing happens if no such item or
            // view exists. The visibility change is passed to DispatcherUtils.Dispatch with the
            // viewer rather than applied inline.
            if (ScrollableToolbar?.Items != null && pdfViewer != null)
            {
                var digitalSignatureItem = ScrollableToolbar.Items
                    .OfType<SfToolbarItem>()
                    .FirstOrDefault(item => item.Name == "DigitalSignature");

                if (digitalSignatureItem != null && digitalSignatureItem.View != null)
                {
                    DispatcherUtils.Dispatch(pdfViewer, () =>
                    {
                        digitalSignatureItem.View.IsVisible = isVisible;
                    });
                }
            }
        }

        #endregion
    }
}
