/*
 * Builds and runs the mobile bottom annotation toolbar of the PDF viewer: nine icon buttons for
 * text markup, free text, ink, eraser, shapes, stamps, redaction, signature and sticky notes. The
 * constructor registers each icon twice, as an SfToolbarItem in ScrollableToolbar and as a
 * ToolbarItem wrapper in Items, then starts with every icon disabled. A tap picks a branch by item
 * name, creates the matching secondary toolbar or dialog on the shared SfPdfViewer the first time,
 * sets its AnnotationMode and hides the other mobile panels. Redaction and stamp state is
 * coordinated through pdfViewer.previousToolbar and the isRedactionCustomVisibleChanged flag.
 * DisposeItem undoes the subscriptions and releases every view, after which the instance has no
 * viewer and no items.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Toolbar;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

#nullable disable

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the bottom toolbar for the PDF viewer.
    /// </summary>
    internal class BottomToolbarView : Toolbar
    {
        #region Fields
        
        /// <summary>
        /// Represents the PDF viewer instance.
        /// </summary>
        private SfPdfViewer? pdfViewer;

        /// <summary>
        /// Represents the icon view.
        /// </summary>
        private Microsoft.Maui.Controls.View? iconView = null;
        
        /// <summary>
        /// Indicates whether the toolbar is scrollable.
        /// </summary>
        private bool isScrollable;
        
        /// <summary>
        /// Represents the amount of horizontal scroll.
        /// </summary>
        private double scrollX;
        
        /// <summary>
        /// Indicates whether the redaction custom visibility has changed.
        /// </summary>
        private bool isRedactionCustomVisibleChanged;
        
        #endregion
        
        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BottomToolbarView"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PDF viewer instance.</param>
        internal BottomToolbarView(SfPdfViewer pdfviewer) : base()
        {
            // The name must be set before AddItems runs, because each icon's AutomationId and
            // semantic description are built as this name followed by the item key.
            this.Name = "BottomToolbar";
            this.pdfViewer = pdfviewer;
            // Items has to exist before AddItems, which calls Items?.AddExistingItem; with a null
            // collection the wrappers would be skipped without any error.
            this.Items = new ToolbarItemCollection(this);

            // Maps each toolbar item key to its font glyph name; the order of entries is the order
            // the icons are added, and each key also becomes the item's Name that
            // BottomToolbar_Tapped compares against.
            Dictionary<string, string> ToolbarIconsItems = new()
            {
                { ToolbarItems.TextMarkups, ToolbarMaterialFontName.TextMarkup },
                { ToolbarItems.FreeText, ToolbarMaterialFontName.FreeText },
                { ToolbarItems.Ink, ToolbarMaterialFontName.Ink },
                { ToolbarItems.InkEraser, ToolbarMaterialFontName.Eraser },
                { ToolbarItems.Shapes, ToolbarMaterialFontName.Shape },
                { ToolbarItems.Stamps, ToolbarMaterialFontName.Stamp },
                { ToolbarItems.Redaction, ToolbarMaterialFontName.PageEdit },
                { ToolbarItems.Signature, ToolbarMaterialFontName.Signature },
                { ToolbarItems.StickyNote, ToolbarMaterialFontName.Notes },
            };
            this.AddItems(ToolbarIconsItems);

            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.AutomationId = this.Name;
                // The toolbar takes its background from the viewer's mobile toolbar colour, cast
                // to Brush.
                this.ScrollableToolbar.Background = (Brush)pdfViewer.MobileToolbarBackgroundColor;
                // Tap selects a tool, while ItemTouchInteraction only drives the pressed-state
                // highlight; both are removed again in DisposeItem.
                this.ScrollableToolbar.Tapped += this.BottomToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction += this.BottomToolbar_Touch;

                if (this.pdfViewer.TooltipSettings != null)
                {
                    this.ScrollableToolbar.ToolTipSettings = this.pdfViewer.TooltipSettings;
                    // The viewer's tooltip settings object is assigned, not copied, and its
                    // position is then set to Top so tooltips open above a toolbar at the bottom
                    // edge.
                    this.ScrollableToolbar.ToolTipSettings.ToolTipPosition = ToolbarRelativePosition.Top;
                }
            }

            // Every right-aligned icon, which includes all nine added above, starts disabled until
            // EnableBottomToolbarIcons is called.
            this.DisableBottomToolbarIcons();
        }
        
        #endregion
        
        #region Event Handlers
        
        /// <summary>
        /// Handles the size changed event of the scrollable toolbar.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ScrollableToolbar_SizeChanged(object? sender, EventArgs e)
        {
            // Lays out the right-aligned icons by changing their margins; nothing happens without
            // the viewer, its ToolbarGridView and the scrollable toolbar.
            if (this.pdfViewer != null && this.pdfViewer.ToolbarGridView != null && this.ScrollableToolbar != null)
            {
                double maxToolbarwidth = 0;
                if (this.ScrollableToolbar != null && this.ScrollableToolbar.ToolbarLayout != null)
                {
                    // Full width of the toolbar content, used below to tell whether the icons
                    // overflow the viewer width.
                    maxToolbarwidth = this.ScrollableToolbar.ToolbarLayout.GetContentSize().Width;
                }

                // Each right-aligned item adds one ToolbarConstants.IconSize, giving the total
                // width the icons take without margins.
                double rightIconsWidth = 0;
                if (this.ScrollableToolbar?.Items != null)
                {
                    foreach (BaseToolbarItem? item in this.ScrollableToolbar.Items)
                    {
                        if (item != null && item.Alignment == ToolbarItemAlignment.Right)
                        {
                            rightIconsWidth += ToolbarConstants.IconSize;
                        }
                    }
                }

                // Default horizontal margin, kept when there are no right-aligned items to share
                // the free width.
                double xValue = 12;
                if (this.ScrollableToolbar != null)
                {
                    if (this.ScrollableToolbar?.Items.Count > 0)
                    {
                        var middleIcons = this.ScrollableToolbar?.Items.OfType<SfToolbarItem>()
                            .Where(item => item.Alignment == ToolbarItemAlignment.Right)
                            .ToList();

                        if (middleIcons != null && middleIcons.Count() > 0)
                        {
                            // Free width is shared equally and split between the left and right
                            // sides of each icon. Example: viewer width 900, icon width total 360
                            // and 9 icons give (900 - 360) / 9 / 2 = 30 on each side.
                            xValue = (this.pdfViewer.Width - rightIconsWidth) / middleIcons.Count() / 2;
                        }

                        if (middleIcons != null)
                        {
                            foreach (var item in middleIcons)
                            {
                                if (item.View != null)
                                {
                                    // When the content is wider than the viewer the toolbar has to
                                    // scroll, so fixed margins are used: 40 by 12 on tablets and
                                    // 12 on all sides on phones.
                                    if (maxToolbarwidth > this.pdfViewer.Width)
                                    {
                                        item.View.Margin = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? new Thickness(40, 12, 40, 12) : new Thickness(12);
                                    }
                                    else
                                    {
                                        // When the content fits, tablets use the computed side
                                        // margin and keep the current top and bottom margins,
                                        // while phones use 40 by 12.
                                        item.View.Margin = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? new Thickness(xValue, item.View.Margin.Top, xValue, item.View.Margin.Bottom)
                                            : new Thickness(40, 12, 40, 12);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the scroll changed event of the scrollable toolbar.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ScrollableToolbar_ScrollChanged(object? sender, Core.Internals.ScrollChangedEventArgs e)
        {
            // Stores the offset and marks the toolbar scrollable for every non-negative offset.
            scrollX = e.ScrollX;
            this.isScrollable = e.ScrollX >= 0;
        }
        
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Disposes the bottom toolbar items.
        /// </summary>
        internal void DisposeItem()
        {
            // Detaches the four ScrollableToolbar handlers before the toolbar is torn down, so no
            // event reaches this instance afterwards.
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.Tapped -= this.BottomToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction -= this.BottomToolbar_Touch;
                this.ScrollableToolbar.ScrollChanged -= this.ScrollableToolbar_ScrollChanged;
                this.ScrollableToolbar.SizeChanged -= this.ScrollableToolbar_SizeChanged;
            }

            // Unsubscribes from the same dialog that the Stamps branch subscribed to: the tablet
            // dialog on tablets, the mobile dialog otherwise.
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                if (this.pdfViewer?.CustomStampViewDialog != null)
                {
                    pdfViewer.CustomStampViewDialog.CustomStampCreated -= OnCustomStampCreated;
                }
            }
            else if (this.pdfViewer?.CustomStampViewDialogMobile != null)
            {
                pdfViewer.CustomStampViewDialogMobile.CustomStampCreated -= OnCustomStampCreated;
            }

            // For each SfToolbarItem that still has a view: dispose it, disconnect the handlers of
            // its three views, then drop the references. Items without a view are skipped but
            // still removed by the Clear calls that follow.
            if (this.ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {
                    if (this.ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View?.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            this.ScrollableToolbar?.Items?.Clear();
            this.ScrollableToolbar?.Children.Clear();
            this.ScrollableToolbar?.Clear();
            // The native handler is disconnected and detached before Dispose, and the field is
            // nulled so later calls that use ?. on it do nothing.
            this.ScrollableToolbar?.Handler?.DisconnectHandler();
            if (this.ScrollableToolbar is not null)
                this.ScrollableToolbar.Handler = null;
            this.ScrollableToolbar?.Dispose();
            this.ScrollableToolbar = null;
            
            // The fixed toolbar is released with the same steps as the scrollable one, but with no
            // handler disconnect or Dispose call.
            if (this.FixedToolbar?.Items != null)
            {
                for (int i = 0; i < this.FixedToolbar.Items.Count; i++)
                {
                    if (this.FixedToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View?.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            this.FixedToolbar?.Items?.Clear();
            this.FixedToolbar?.Clear();
            this.FixedToolbar = null;            

            // The overlay toolbar is released with the same steps as the fixed toolbar.
            if (this.OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < this.OverlayToolbar.Items.Count; i++)
                {
                    if (this.OverlayToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.MoreItemView?.DisconnectHandlers();
                        item.DefaultView?.DisconnectHandlers();
                        item.View?.DisconnectHandlers();
                        item.MoreItemView = null;
                        item.DefaultView = null;
                        item.View = null;
                    }
                }
            }
            this.OverlayToolbar?.Items?.Clear();
            this.OverlayToolbar?.Clear();
            this.OverlayToolbar = null;

            this.FixedToolbarView = null;
            this.iconView = null;

            // The wrappers are copied to a separate list first, so removing them from Items does
            // not change the collection being looped over.
            var itemsList = this.Items?.toolbarItems?.ToList();
            if (itemsList != null)
            {
                foreach (ToolbarItem? item in itemsList)
                {
                    this.Items?.Remove(item);
                    item?.View?.DisconnectHandlers();
                }
                itemsList.Clear();
            }
            this.Items?.toolbarItems.Clear();
            // After this point the instance holds no viewer, items or name and cannot be used
            // again.
            this.Items = null;
            pdfViewer = null;
            Name = null;
        }

        /// <summary>
        /// Adds items to the toolbar.
        /// </summary>
        /// <param name="ToolbarIconsItems">The toolbar icons items.</param>
        internal void AddItems(Dictionary<string, string> ToolbarIconsItems)
        {
            // For each key and glyph pair, builds one icon button and registers it in both
            // collections: as a right-aligned SfToolbarItem shown by ScrollableToolbar, and as a
            // ToolbarItem wrapper in Items, both pointing to the same view.
            foreach (KeyValuePair<string, string> keyValuePair in ToolbarIconsItems)
            {
                ToolbarButtonIcon toolbarButtonIcon = new ToolbarButtonIcon(keyValuePair.Value, null, null);
                // Starting margins match what ScrollableToolbar_SizeChanged uses when the icons
                // overflow: 40 by 12 on tablets and 12 on phones.
                toolbarButtonIcon.Margin = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? new Thickness(40, 12, 40, 12) : new Thickness(12);

                string tooltipText = this.GetTooltipText(keyValuePair.Key);

                // Right alignment matters: Disable/EnableBottomToolbarIcons and the margin logic
                // only act on right-aligned items. The key is stored as Name so taps can be
                // matched by name.
                this.ScrollableToolbar?.Items?.Add(new SfToolbarItem
                {
                    View = toolbarButtonIcon,
                    Alignment = ToolbarItemAlignment.Right,
                    Name = keyValuePair.Key,
                    ToolTipText = tooltipText,
                });

                // With the constructor's name this gives ids such as "BottomToolbar" followed by
                // the key; the same string is also used as the screen reader description.
                var autoMationId = this.Name + keyValuePair.Key;
                toolbarButtonIcon.AutomationId = autoMationId;
                SemanticProperties.SetDescription(toolbarButtonIcon, autoMationId);

                ToolbarItem toolbarItem = new ToolbarItem(toolbarButtonIcon, keyValuePair.Key);
                this.Items?.AddExistingItem(toolbarItem);
            }
        }
        
        /// <summary>
        /// Gets the tooltip text for a toolbar item.
        /// </summary>
        /// <param name="name">The item name.</param>
        /// <returns>The tooltip text.</returns>
        private string GetTooltipText(string name)
        {
            // Falls back to the raw item key when the resource lookup returns null or an empty
            // string, so a tooltip always has text.
            string text = SfPdfViewerResources.GetLocalizedString(name);
            if (string.IsNullOrEmpty(text))
                text = name;
            return text;
        }

        /// <summary>
        /// Disables the bottom toolbar icons.
        /// </summary>
        public void DisableBottomToolbarIcons()
        {
            // Only right-aligned SfToolbarItems with a view are changed; other entries in the list
            // are left as they are.
            if (this.ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {                   
                    if (this.ScrollableToolbar.Items[i] != null && this.ScrollableToolbar.Items[i].Alignment == ToolbarItemAlignment.Right)
                    {
						if (this.ScrollableToolbar.Items[i] is SfToolbarItem sfToolbarItem && sfToolbarItem.View != null)
                        {
                            sfToolbarItem.View.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables the bottom toolbar icons.
        /// </summary>
        public void EnableBottomToolbarIcons()
        {
            // Mirror of DisableBottomToolbarIcons: the same right-aligned SfToolbarItems with a
            // view are set back to enabled.
            if (this.ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {
                    if (this.ScrollableToolbar.Items[i] != null && this.ScrollableToolbar.Items[i].Alignment == ToolbarItemAlignment.Right)
                    {
                        if (this.ScrollableToolbar.Items[i] is SfToolbarItem sfToolbarItem && sfToolbarItem.View != null)
                        {
                            sfToolbarItem.View.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the touch event of a bottom toolbar item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void BottomToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs? e)
        {
            // The previously touched view is cleared first, so only one icon shows the pressed
            // colour at a time. Views that have a Style are never recoloured here, so their own
            // styling stays in place.
            if (this.iconView != null)
            {
                if (this.iconView is View iconViewItem && iconViewItem.Style == null)
                {
                    this.iconView.BackgroundColor = Colors.Transparent;
                }
            }

            // The touched item's view is saved even on release, so the next touch can reset it.
            this.iconView = e?.ToolbarItem?.View;
            // Pressed shows the viewer's pressed colour; any other pointer action, such as
            // release, sets it back to transparent.
            if (this.iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                if (this.iconView is View iconViewItem && iconViewItem.Style == null)
                {
                    this.iconView.BackgroundColor = pdfViewer?.MobileToolbarIconIsPressedColor;
                }
            }
            else if (this.iconView != null)
            {
                if (this.iconView is View iconViewItem && iconViewItem.Style == null)
                {
                    this.iconView.BackgroundColor = Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Handles the tapped event of a bottom toolbar item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void BottomToolbar_Tapped(object? sender, ToolbarTappedEventArgs? e)
        {
            // Taps without an item name, or after the viewer is gone, are ignored.
            string? itemName = e?.NewToolbarItem?.Name;
            if (itemName == null || this.pdfViewer == null)
            {
                return;
            }

            // Set accessibility on the touched toolbar tool item
            var newToolItemView = e?.NewToolbarItem?.View;
            if (newToolItemView != null)
            {
                newToolItemView.SetAccessibility(itemName);
            }

            // Each tool branch follows the same pattern: create the secondary toolbar on the
            // viewer the first time and add it to Toolbars once, set AnnotationMode, hide the
            // more-options panel, render the secondary toolbar, then hide page settings, zoom mode
            // and the search toolbar.
            if (itemName.Equals(ToolbarItems.TextMarkups))
            {
                this.pdfViewer.CloseSignatureDialog();
                if (this.pdfViewer.TextMarkupToolbarViewMobile == null)
                {
                    this.pdfViewer.TextMarkupToolbarViewMobile = new TextMarkupToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.TextMarkupToolbarViewMobile);
                }

                // Text markup leaves AnnotationMode at None; the markup type is chosen later from
                // the secondary toolbar that is rendered next.
                this.pdfViewer.AnnotationMode = AnnotationMode.None;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.TextMarkupToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }
            else if (itemName.Equals(ToolbarItems.FreeText))
            {
                if (this.pdfViewer.FreeTextEditToolbarViewMobile == null)
                {
                    this.pdfViewer.FreeTextEditToolbarViewMobile = new FreeTextSecondaryAnnotationToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.FreeTextEditToolbarViewMobile);
                }
                
                // Free text switches the viewer straight into FreeText mode, so the next tap on a
                // page places text.
                this.pdfViewer.AnnotationMode = AnnotationMode.FreeText;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.FreeTextEditToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }
            else if (itemName.Equals(ToolbarItems.Ink))
            {
                if (this.pdfViewer.InkEditToolbarViewMobile == null)
                {
                    this.pdfViewer.InkEditToolbarViewMobile = new InkSecondaryAnnotationToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.InkEditToolbarViewMobile);
                }

                this.pdfViewer.AnnotationMode = AnnotationMode.Ink;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.InkEditToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }
            else if (itemName.Equals(ToolbarItems.InkEraser))
            {
                if (this.pdfViewer.EraserEditToolbarViewMobile == null)
                {
                    this.pdfViewer.EraserEditToolbarViewMobile = new EraserSecondaryAnnotationToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.EraserEditToolbarViewMobile);
                }

                // Switches to eraser mode and shows the eraser secondary toolbar.
                this.pdfViewer.AnnotationMode = AnnotationMode.InkEraser;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.EraserEditToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }
            else if (itemName.Equals(ToolbarItems.Shapes))
            {
                this.pdfViewer.CloseSignatureDialog();
                if (this.pdfViewer.ShapeAnnotationsToolbarViewMobile == null)
                {
                    this.pdfViewer.ShapeAnnotationsToolbarViewMobile = new ShapeAnnotationsToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.ShapeAnnotationsToolbarViewMobile);
                }
                
                // Shapes, like text markup, resets to None and leaves the choice of shape to the
                // secondary toolbar.
                this.pdfViewer.AnnotationMode = AnnotationMode.None;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.ShapeAnnotationsToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }
            else if (itemName.Equals(ToolbarItems.Stamps))
            {
                // The stamp picker is a dialog spanning four grid rows, not a rendered secondary
                // toolbar, and tapping Stamps toggles whether it is shown.
                this.pdfViewer.CloseSignatureDialog();
                if (this.pdfViewer.StampEditToolbarViewMobile == null)
                {
                    this.pdfViewer.StampEditToolbarViewMobile = new StampSecondaryAnnotationToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.StampEditToolbarViewMobile);
                }

                if (this.pdfViewer.StampViewDialogMobile == null)
                {
                    this.pdfViewer.StampViewDialogMobile = new StampViewDialog(this.pdfViewer);
                    // The new dialog is marked as already added and hidden, so the check at 555
                    // fails and the else branch runs. Trace: first tap creates it hidden and then
                    // toggles it to visible with Stamp mode; a second tap hides it and sets None.
                    this.pdfViewer.StampViewDialogMobile.IsAddedInView = true;
                    Grid.SetRowSpan(this.pdfViewer.StampViewDialogMobile, 4);
                    this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.StampViewDialogMobile);
                    this.pdfViewer.StampViewDialogMobile.IsVisible = false;
                }
                // Creates one custom stamp dialog for the device type and subscribes
                // OnCustomStampCreated only when it is created, so repeated taps never add a
                // second handler.
                if (DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
                {
                    if (this.pdfViewer.CustomStampViewDialog == null)
                    {
                        this.pdfViewer.CustomStampViewDialog = new CustomStampDialog(this.pdfViewer);
                        this.pdfViewer.CustomStampViewDialog.CustomStampCreated += OnCustomStampCreated;
                    }
                }
                else if (this.pdfViewer.CustomStampViewDialogMobile == null)
                {
                    this.pdfViewer.CustomStampViewDialogMobile = new CustomStampDialogMobile(this.pdfViewer);
                    this.pdfViewer.CustomStampViewDialogMobile.CustomStampCreated += OnCustomStampCreated;
                    this.pdfViewer.CustomStampViewDialogMobile.SetLiquidGalssEffect(this.pdfViewer.EnableLiquidGlassEffect);
                }

                // This branch only runs for a dialog whose IsAddedInView is false; it then sets
                // Stamp mode and marks the dialog as added.
                if (this.pdfViewer.StampViewDialogMobile != null && !this.pdfViewer.StampViewDialogMobile.IsAddedInView)
                {
                    this.pdfViewer.AnnotationMode = AnnotationMode.Stamp;
                    this.pdfViewer.StampViewDialogMobile.IsAddedInView = true;
                }
                else
                {
                    // The null-forgiving operator relies on the dialog being created just above
                    // whenever it was missing.
                    this.pdfViewer.StampViewDialogMobile!.IsVisible = !this.pdfViewer.StampViewDialogMobile.IsVisible;
                    this.pdfViewer.AnnotationMode = this.pdfViewer.StampViewDialogMobile.IsVisible ? AnnotationMode.Stamp : AnnotationMode.None;
                }

                // If the redaction toolbar was the last one shown, it is hidden for the stamp
                // picker and the flag is set, so the next Redaction tap does not call
                // RenderToolbarView again for it.
                if (this.pdfViewer.RedactionIconsViewMobile != null && this.pdfViewer.previousToolbar != null && this.pdfViewer.previousToolbar == this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar)
                {
                    this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible = false;
                    isRedactionCustomVisibleChanged = true;
                }
            }
            else if (itemName.Equals(ToolbarItems.Redaction))
            {
                this.pdfViewer.CloseSignatureDialog();
                // The redaction toolbar is created once; its ScrollableToolbar is later placed
                // straight into the viewer's grid instead of being rendered like the other tools.
                if (this.pdfViewer.RedactionIconsViewMobile == null)
                {
                    this.pdfViewer.RedactionIconsViewMobile = new RedactionIconsToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.RedactionIconsViewMobile);
                }

                this.pdfViewer.AnnotationMode = AnnotationMode.None;
                if (this.pdfViewer.RedactionIconsViewMobile.IsVisible && this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar != null)
                {
                    // On first use the redaction strip is added to ToolbarGridView across four
                    // rows, aligned to the bottom and 64 high. Its 64 bottom margin matches the 64
                    // height ChangeVisibility gives grid row 3, which places the strip just above
                    // the bottom toolbar. Later taps only toggle its visibility.
                    if (!this.pdfViewer.RedactionIconsViewMobile.IsAddedInView)
                    {
                        this.pdfViewer.RedactionIconsViewMobile.IsAddedInView = true;
                        this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                        this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.HeightRequest = 64;
                        Grid.SetRowSpan(this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar, 4);
                        this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.Margin = new Thickness(0, 0, 0, 64);
                        this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar);
                        this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible = true;
                    }
                    else if (this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar != null)
                    {
                        this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible = !this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible;
                    }

                    if (this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar != null)
                    {
                        // RenderToolbarView is skipped once after a Stamps or Signature tap hid
                        // the strip, and the flag is cleared whatever happens, so only that one
                        // call is skipped.
                        if (!this.isRedactionCustomVisibleChanged)
                        {
                            this.pdfViewer.RenderToolbarView(this.pdfViewer.RedactionIconsViewMobile, this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible);
                        }

                        this.isRedactionCustomVisibleChanged = false;
                    }
                }

                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
                // When the strip ends up hidden, the redaction manager is reset so pending
                // redaction state does not remain after the tool is closed.
                if (this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar != null && !this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible)
                {
                    this.pdfViewer.ResetRedactionManager();
                    this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible = false;
                }

                // When the strip is visible, its buttons are synced with viewer state: Delete is
                // enabled only while a redaction mark is selected, and Apply only when at least
                // one mark exists.
                if (this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar != null && this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible)
                {
                    if (this.pdfViewer.RedactionIconsViewMobile.DeleteButton != null)
                    {
                    if (this.pdfViewer.SelectedRedactionMark != null)
                    {
                        this.pdfViewer.RedactionIconsViewMobile.DeleteButton.IsEnabled = true;
                    }
                    else
                    {
                        this.pdfViewer.RedactionIconsViewMobile.DeleteButton.IsEnabled = false;
                    }
                    }
                    if (this.pdfViewer.RedactionIconsViewMobile.ApplyButton != null)
                    {
                        if (this.pdfViewer.RedactionMarks != null && this.pdfViewer.RedactionMarks.Count > 0)
                    {
                        this.pdfViewer.RedactionIconsViewMobile.ApplyButton.IsEnabled = true;
                    }
                    else
                    {
                        this.pdfViewer.RedactionIconsViewMobile.ApplyButton.IsEnabled = false;
                    }
                    }
                    // The area and text mark buttons are highlighted according to RedactionMode:
                    // Rect lights the area button, Text lights the text button, and any other mode
                    // leaves both transparent.
                    if (this.pdfViewer.RedactionIconsViewMobile.AreaMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Rect)
                    {
                            this.pdfViewer.RedactionIconsViewMobile.AreaMarkButton.Background = (Brush)pdfViewer.DesktopToolbarIconIsPressedColor;
                    }
                    else
                    {
                            this.pdfViewer.RedactionIconsViewMobile.AreaMarkButton.Background = Colors.Transparent;
                        }
                    }
                    if (this.pdfViewer.RedactionIconsViewMobile.TextMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Text)
                    {
                        this.pdfViewer.RedactionIconsViewMobile.TextMarkButton.Background = (Brush)pdfViewer.DesktopToolbarIconIsPressedColor;
                    }
                    else
                    {
                        this.pdfViewer.RedactionIconsViewMobile.TextMarkButton.Background = Colors.Transparent;
                    }
                    }
                }
            }
            else if (itemName.Equals(ToolbarItems.StickyNote))
            {
                if (this.pdfViewer.StickyNoteEditToolbarViewMobile == null)
                {
                    this.pdfViewer.StickyNoteEditToolbarViewMobile = new StickyNoteSecondaryAnnotationToolbarView(this.pdfViewer);
                    this.pdfViewer.Toolbars?.Add(this.pdfViewer.StickyNoteEditToolbarViewMobile);
                }

                // Sticky note mode is set before the toast, so the user is told to tap a page to
                // place the note.
                this.pdfViewer.AnnotationMode = AnnotationMode.StickyNote;
                this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStickyNoteToastMessage"), LayoutOptions.Center);
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                this.pdfViewer.RenderToolbarView(this.pdfViewer.StickyNoteEditToolbarViewMobile, true);
                
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;
            }

            // Signature is handled in a separate if after the chain; because it matches a key none
            // of the earlier branches use, at most one branch runs for each tap.
            if (itemName.Equals(ToolbarItems.Signature))
            {
                this.pdfViewer.AnnotationMode = AnnotationMode.None;

                // The stamp picker is hidden before the signature view is toggled, so the two
                // dialogs do not overlap.
                if (this.pdfViewer.StampViewDialogMobile != null)
                    this.pdfViewer.StampViewDialogMobile.IsVisible = false;

                this.pdfViewer.ToggleSignatureViewVisibility();

                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.PageSettingsLayoutViewMobile != null)
                    this.pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (this.pdfViewer.ZoomModeViewMobile != null)
                    this.pdfViewer.ZoomModeViewMobile.IsVisible = false;
                if (this.pdfViewer.SearchToolbarViewMobile != null && this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar != null)
                    this.pdfViewer.SearchToolbarViewMobile.ScrollableToolbar.IsVisible = false;

                // As in the Stamps branch, an open redaction strip is closed and its manager
                // reset; the flag makes the next Redaction tap skip one RenderToolbarView call.
                if (this.pdfViewer.RedactionIconsViewMobile != null && this.pdfViewer.previousToolbar != null && this.pdfViewer.previousToolbar == this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar)
                {
                    this.pdfViewer.ResetRedactionManager();
                    this.pdfViewer.RedactionIconsViewMobile.ScrollableToolbar.IsVisible = false;
                    isRedactionCustomVisibleChanged = true;
                }
            }
        }

        /// <summary>
        /// Handles the creation of a new custom stamp.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private async void OnCustomStampCreated(object? sender, CustomStampEventArgs e)
        {
            // Builds a custom stamp from the view the dialog reports, using a screenshot of it. A
            // missing label falls back to an empty Label, and nothing is created when there is no
            // StampView or the capture returns null.
            Label customStampLabel = e?.CustomStampLabel ?? new Label();
            var stream = new MemoryStream();
            var stampImage = new StampImage();
            RoundRectangle borderShape = new RoundRectangle
            {
                CornerRadius = 0
            };
            if (e?.StampView != null)
            {
                // Square corners are set before the capture, so the screenshot has a plain
                // rectangular border.
                e.StampView.StrokeShape = borderShape;
            }

            if (e != null && e.StampView != null)
            {
                IScreenshotResult?
                    screenshotResult = await e.StampView.CaptureAsync();
                if (screenshotResult != null)
                {
                    // The screenshot is copied into a memory stream that is rewound to the start
                    // for stampImage, while a second stream from OpenReadAsync is used both as the
                    // image source and as the stamp's image stream.
                    await screenshotResult.CopyToAsync(stream);
                    stream.Position = 0;
                    stampImage.ImageStream = stream;
                    var streamFromScreenshot =
                        await screenshotResult.OpenReadAsync();
                    stampImage.Source = ImageSource.FromStream(() => streamFromScreenshot);
                    stampImage.HeightRequest = 50;
                    stampImage.Aspect = Aspect.AspectFit;
                    stampImage.HorizontalOptions = LayoutOptions.Start;
                    stampImage.Margin = new Thickness(5, 5, 5, 5);

                    if (this.pdfViewer != null)
                    {
                        // The created stamp takes its border colour and label colour from the
                        // label text colour, uses a fixed border height of 36, and uses the
                        // captured view's background and width.
                        this.pdfViewer.CreatedCustomStamp = new StandardStamps
                        {
                            BorderBackground = e.StampView?.BackgroundColor,
                            LabelText = customStampLabel.Text,
                            LabelTextColor = customStampLabel.TextColor,
                            BorderHeight = 36,
                            BorderColor = customStampLabel.TextColor,
                            BorderWidth = e.StampView?.Width,
                            StampImageStream = streamFromScreenshot
                        };

                        // The same stamp object is added to both the mobile stamp dialog and the
                        // custom stamp list, and each one's CustomStamp flag is set; either target
                        // is skipped if it is null.
                        this.pdfViewer.StampViewDialogMobile?.StampsData?.CustomStampItems?.Add(this.pdfViewer.CreatedCustomStamp);
                        if (this.pdfViewer.StampViewDialogMobile != null)
                        {
                            this.pdfViewer.StampViewDialogMobile.CustomStamp = true;
                        }

                        this.pdfViewer.CustomStampListView?.StampsData?.CustomStampItems?.Add(this.pdfViewer.CreatedCustomStamp);
                        if (this.pdfViewer.CustomStampListView != null)
                        {
                            this.pdfViewer.CustomStampListView.CustomStamp = true;
                        }

                        // When the event comes from a view, the viewer is told the custom stamp
                        // modal is going away before that view is hidden.
                        if (sender is View view)
                        {
                            this.pdfViewer.OnCustomStampModalViewDisappearing(EventArgs.Empty);
                            view.IsVisible = false;
                        }
                        
                        // Stamp mode is set last, so the next page tap places the new stamp; the
                        // toast falls back to English text when no localized string is found.
                        this.pdfViewer.AnnotationMode = AnnotationMode.Stamp;
                        this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage") ?? "Tap to add the stamp", LayoutOptions.Center);
                    }
                }
            }
        }
        #endregion

        #region Override
        
        /// <summary>
        /// Changes the visibility of the toolbar.
        /// </summary>
        /// <param name="isVisible">True to make visible; otherwise, false.</param>
        internal override void ChangeVisibility(bool isVisible)
        {
            // Hiding also removes the toolbar from ToolbarGridView and collapses grid row 3 to
            // zero height. Showing sets row 3 back to 64. RowDefinitions must contain at least
            // four rows, or the index access throws.
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.IsVisible = isVisible;
            }

            if (this.pdfViewer?.ToolbarGridView != null)
            {
                if (!isVisible)
                {
                    // The scroll indicators at both ends are hidden along with the toolbar.
                    if (this.pdfViewer.ScrollableIndicatorEnd != null)
                        this.pdfViewer.ScrollableIndicatorEnd.IsVisible = isVisible;
                    if (this.pdfViewer.ScrollableIndicatorStart != null && this.pdfViewer.ScrollableIndicatorStart.IsVisible)
                        this.pdfViewer.ScrollableIndicatorStart.IsVisible = isVisible;
                    this.pdfViewer.ToolbarGridView.Children.Remove(this.ScrollableToolbar);
                    this.pdfViewer.ToolbarGridView.RowDefinitions[3].Height = new GridLength(0);
                }
                else
                {
                    this.pdfViewer.ToolbarGridView.RowDefinitions[3].Height = new GridLength(64);
                    // The bottom grid is shown again only when the viewer's ShowToolbars is true.
                    if (this.pdfViewer.BottomToolbarGridViewMobile != null && this.pdfViewer.ShowToolbars)
                        this.pdfViewer.BottomToolbarGridViewMobile.IsVisible = isVisible;
                }
            }
        }
        
        /// <summary>
        /// Adds an item to the toolbar.
        /// </summary>
        /// <param name="toolbarItem">The toolbar item to add.</param>
        /// <param name="i">The index at which to insert the item.</param>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            // Inserts a wrapper's view into the scrollable toolbar. The alignment comes from
            // comparing the index with the left and center item counts. A negative index appends
            // the item as Center.
            if (this.ScrollableToolbar?.Items == null)
            {
                return;
            }
            // Works on a copy holding only the SfToolbarItem entries; the copy replaces Items at
            // the end, so entries of other types are not kept.
            var sfToolbarItems = this.ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int leftCount = sfToolbarItems.Count(x => x.Alignment == ToolbarItemAlignment.Left);
            int centerCount = sfToolbarItems.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            var sfItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };
            
            // Example with 2 left and 3 center items: i = 1 gives Left, i = 2 gives Center, i = 4
            // gives Right. List.Insert throws when i is greater than the item count.
            if (i >= 0)
            {
                if (i < leftCount)
                {
                    sfItem.Alignment = ToolbarItemAlignment.Left;
                    sfToolbarItems.Insert(i, sfItem);
                }
                else if (i < centerCount)
                {
                    sfItem.Alignment = ToolbarItemAlignment.Center;
                    sfToolbarItems.Insert(i, sfItem);
                }
                else
                {
                    sfItem.Alignment = ToolbarItemAlignment.Right;
                    sfToolbarItems.Insert(i, sfItem);
                }
            }
            else
            {
                sfItem.Alignment = ToolbarItemAlignment.Center;
                sfToolbarItems.Add(sfItem);
            }
            // A new collection is assigned instead of changing the existing one in place, so the
            // toolbar receives a whole new Items value.
            this.ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(sfToolbarItems);
        }
        
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        
        }
    
        #endregion
    }
}
