/*
 * Builds and tears down the mobile overlay toolbar that lets the user pick a text markup type
 * (highlight, underline, strikeout or squiggly) in the PDF viewer. The constructor creates the
 * overlay toolbar and then fills it through AddItems, which turns each dictionary entry into
 * either the back icon or a tappable item and hooks the tap and touch events. Taps on items switch
 * the owning viewer's AnnotationMode and create the matching edit toolbar on first use; the back
 * icon resets the mode and hides the overlay. DisposeItem undoes all of this by unhooking events,
 * disconnecting handlers and nulling the toolbar parts.
 */
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using System.Collections.ObjectModel;
using static Syncfusion.Maui.PdfViewer.Helpers.ResourceManagerHelper;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a toolbar specifically for handling text markup actions, such as highlight, underline, strikeout, and squiggly.
    /// </summary>
    internal class TextMarkupToolbarView : Toolbar
    {
        /// <summary>
        /// Owning viewer, read for colors and flow direction and written to for annotation mode,
        /// edit toolbars and panel visibility.
        /// </summary>
        SfPdfViewer pdfViewer;
        #region Constructors

        /// <summary>
        /// OverlayToolbar and Items must exist before AddItems runs, since AddItems skips the back
        /// icon, the overlay items and the event hookup when OverlayToolbar is null.
        /// </summary>
        public TextMarkupToolbarView(SfPdfViewer pdfviewer) : base()
        {
            pdfViewer = pdfviewer;
            Name = "TextMarkupToolbar";
            this.OverlayToolbar = new Syncfusion.Maui.Toolbar.SfOverlayToolbar();
            this.OverlayToolbar.AutomationId = Name;
            Items = new ToolbarItemCollection(this);
            // Keys serve three roles: the suffix of each automation id, the toolbar item name
            // matched in TextMarkupToolbar_Tapped, and the lookup key for the localized tooltip.
            var textMarkupItems = new Dictionary<string, (string, Microsoft.Maui.Graphics.Color?)>
            {
            { "TextMarkupToolbarBackIcon", (ToolbarMaterialFontName.BackIcon, null) },
            { "Highlight", (ToolbarMaterialFontName.Highlight, null)},
            { "Underline", (ToolbarMaterialFontName.Underline, null) },
            { "Strikeout", (ToolbarMaterialFontName.StrikeThrough, null) },
            { "Squiggly", (ToolbarMaterialFontName.Squiggly, null) }
            };
            this.AddItems(textMarkupItems);
            OverlayToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// Releases every toolbar part in turn (scrollable, fixed, then overlay), disposing each
        /// item's view and disconnecting its handler before nulling it, and finally clears the
        /// parts so no later call reaches them.
        /// </summary>
        internal void DisposeItem()
        {
            // Only items still holding a View are disposed, so a second call finds nothing to do
            // because the parts have been set to null.
            if (ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    var item = ScrollableToolbar.Items[i];
                    if (item is SfToolbarItem toolbarItem && toolbarItem.View != null)
                    {
                        toolbarItem.DisposeToolBarItem();
                        toolbarItem.View.Handler?.DisconnectHandler();
                        toolbarItem.View = null;
                    }
                }
            }
            ScrollableToolbar?.Items?.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar = null;

            if (this.FixedToolbar?.Items != null)
            {
                for (int i = 0; i < FixedToolbar.Items.Count; i++)
                {
                    var item = FixedToolbar.Items[i];
                    if (item is SfToolbarItem toolbarItem && toolbarItem.View != null)
                    {
                        toolbarItem.DisposeToolBarItem();
                        toolbarItem.View.Handler?.DisconnectHandler();
                        toolbarItem.View = null;
                    }
                }
            }
            FixedToolbar?.Handler?.DisconnectHandler();
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            this.FixedToolbar = null;



            if (this.OverlayToolbar != null)
            {
                // The back icon's tap handler is removed before its recognizers are cleared, so
                // the recognizer no longer references this toolbar; the cast assumes every
                // recognizer on the back icon is a TapGestureRecognizer, as AddItems adds.
                if (OverlayToolbar.BackIcon?.GestureRecognizers != null)
                {
                    foreach (var r in OverlayToolbar.BackIcon.GestureRecognizers)
                    {
                        ((TapGestureRecognizer)r).Tapped -= TapGestureRecognizer_Tapped;
                    }
                    if (OverlayToolbar.Children.Contains(OverlayToolbar.BackIcon))
                    {
                        OverlayToolbar.Children.Remove(OverlayToolbar.BackIcon);
                    }

                    OverlayToolbar.BackIcon.GestureRecognizers.Clear();
                    OverlayToolbar.BackIcon.DisconnectHandlers();
                    OverlayToolbar.BackIcon = null;
                }

                OverlayToolbar.DisconnectHandlers();
                // Unsubscribes the same two handlers AddItems attached, so the overlay toolbar
                // stops holding a reference to this instance.
                OverlayToolbar.Tapped -= TextMarkupToolbar_Tapped;
                OverlayToolbar.ItemTouchInteraction -= TextMarkupToolbar_Touch;
            }

            if (OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < OverlayToolbar.Items.Count; i++)
                {
                    var item = OverlayToolbar.Items[i];
                    if (item is SfToolbarItem toolbarItem && toolbarItem.View != null)
                    {
                        toolbarItem.DisposeToolBarItem();
                        toolbarItem.View.DisconnectHandlers();
                        toolbarItem.View = null;
                    }
                }
            }
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Dispose();
            OverlayToolbar?.Children.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar?.Handler?.DisconnectHandler();
            // Handler is nulled explicitly after DisconnectHandler, inside a null check because
            // OverlayToolbar may already be null here.
            if (OverlayToolbar != null)
            {
                OverlayToolbar.Handler = null;
            }
            OverlayToolbar = null;
            this.FixedToolbarView = null;
        }
        /// <summary>
        /// Each entry becomes a ToolbarButtonIcon whose automation id and semantic description are
        /// the toolbar Name plus the key, for example "TextMarkupToolbar" + "Highlight" gives
        /// "TextMarkupToolbarHighlight".
        /// </summary>
        internal void AddItems(Dictionary<string, (string, Microsoft.Maui.Graphics.Color?)> ToolbarIconsItems)
        {
            foreach (var icon in ToolbarIconsItems)
            {
                ToolbarButtonIcon toolbarButtonIcon = new ToolbarButtonIcon(icon.Value.Item1, icon.Value.Item2);
                string automationId = Name + icon.Key;
                toolbarButtonIcon.AutomationId = automationId;
                SemanticProperties.SetDescription(toolbarButtonIcon, automationId);
                // The back icon key is not added as an item; it becomes the overlay's BackIcon
                // with its own tap recognizer. Without an overlay toolbar this entry falls through
                // to the else branch and is added like any other item.
                if (icon.Key.Equals("TextMarkupToolbarBackIcon") && OverlayToolbar != null)
                {
                    this.OverlayToolbar.BackIcon = toolbarButtonIcon;
                    // In right-to-left layouts the back arrow is turned 180 degrees so it points
                    // toward the reading start.
                    if (pdfViewer.FlowDirection is FlowDirection.RightToLeft)
                        this.OverlayToolbar.BackIcon.Rotation = 180;
                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                    this.OverlayToolbar.BackIcon.GestureRecognizers.Add(tapGestureRecognizer);
                }

                else
                {
                    // Tablets get wider horizontal margins (49 on each side) than other devices
                    // (16 left, 20 right); vertical margin is 12 in both cases.
                    toolbarButtonIcon.Margin = Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet ? new Microsoft.Maui.Thickness(49, 12, 49, 12) : new Microsoft.Maui.Thickness(16, 12, 20, 12);
                    var displayText = GetTooltipText(icon.Key);

                    // The same icon view is registered twice: as an SfToolbarItem in the overlay
                    // toolbar, which is what is shown and tapped, and as a ToolbarItem in Items,
                    // keyed by the same name.
                    OverlayToolbar?.Items?.Add(new Syncfusion.Maui.Toolbar.SfToolbarItem { View = toolbarButtonIcon, Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Stretch, Name = icon.Key, ToolTipText = displayText });
                    ToolbarItem toolbarItem = new ToolbarItem(toolbarButtonIcon, icon.Key);
                    Items?.AddExistingItem(toolbarItem);
                }
            }

            // Handlers are attached once per AddItems call, so calling it again on the same
            // toolbar subscribes them a second time and each tap is handled twice.
            if (OverlayToolbar != null)
            {
                this.OverlayToolbar.Tapped += TextMarkupToolbar_Tapped;
                this.OverlayToolbar.ItemTouchInteraction += TextMarkupToolbar_Touch;
            }
        }

        /// <summary>
        /// Falls back to the key itself when no localized string is found, so an entry such as
        /// "Squiggly" still shows "Squiggly" as its tooltip.
        /// </summary>
        private string GetTooltipText(string name)
        {
            string text = SfPdfViewerResources.GetLocalizedString(name);
            if (string.IsNullOrEmpty(text))
                text = name;
            return text;
        }

        /// <summary>
        /// Back icon handler: leaves any markup mode, hides the more-options panel and asks the
        /// viewer to hide the overlay only when the viewer's text markup toolbar still has one.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            pdfViewer.AnnotationMode = AnnotationMode.None;
            if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
            {
                this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
            }
            if (this.pdfViewer.TextMarkupToolbarViewMobile?.OverlayToolbar != null)
            {
                this.pdfViewer.HideTextMarkupOverlayToolbar();
            }
        }

        /// <summary>
        /// Gives pressed feedback: on Pressed the item's view takes the viewer's pressed color, and
        /// any other pointer action resets it to transparent. Views that have a Style are left
        /// untouched so the style keeps control of the background.
        /// </summary>
        private void TextMarkupToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs? e)
        {
            var selectedView = e?.ToolbarItem?.View;
            if (selectedView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                if (selectedView != null)
                {
                    if (selectedView.Style == null)
                    {
                        selectedView.BackgroundColor = this.pdfViewer?.MobileToolbarIconIsPressedColor;
                    }
                }
            }
            else if (selectedView != null && selectedView != null)
            {
                if (selectedView.Style == null)
                {
                    selectedView.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// The tapped item's Name is the dictionary key given in AddItems, so it is compared
        /// against those key strings; names that match none of the four branches do nothing beyond
        /// the accessibility update.
        /// </summary>
        private void TextMarkupToolbar_Tapped(object sender, ToolbarTappedEventArgs e)
        {
            var commandName = e.NewToolbarItem?.Name;
            if (commandName == null || this.pdfViewer == null)
            {
                return;
            }

            if (e?.NewToolbarItem?.View != null)
            {
                // Sets the tapped view's accessibility text to the command name with an empty
                // hint.
                e.NewToolbarItem.View.SetAccessibility(commandName, "");
            }

            if (commandName.Equals("Highlight"))
            {
                // Each edit toolbar is created lazily on the first tap of its type and registered
                // in the viewer's Toolbars once; later taps reuse it and only change the mode.
                if (this.pdfViewer.HighlightEditToolbarViewMobile == null)
                {
                    this.pdfViewer.HighlightEditToolbarViewMobile = new HighlightAnnotationToolbarView(pdfViewer);
                    this.pdfViewer.Toolbars?.Add(pdfViewer.HighlightEditToolbarViewMobile);
                }
                this.pdfViewer.AnnotationMode = AnnotationMode.Highlight;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
            }
            else if (commandName.Equals("Underline"))
            {
                if (this.pdfViewer.UnderlineEditToolbarViewMobile == null)
                {
                    this.pdfViewer.UnderlineEditToolbarViewMobile = new UnderlineAnnotationToolbarView(pdfViewer);
                    this.pdfViewer.Toolbars?.Add(pdfViewer.UnderlineEditToolbarViewMobile);
                }
                this.pdfViewer.AnnotationMode = AnnotationMode.Underline;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
            }
            else if (commandName.Equals("Strikeout"))
            {
                if (this.pdfViewer.StrikeOutEditToolbarViewMobile == null)
                {
                    this.pdfViewer.StrikeOutEditToolbarViewMobile = new StrikeOutAnnotationToolbarView(pdfViewer);
                    this.pdfViewer.Toolbars?.Add(pdfViewer.StrikeOutEditToolbarViewMobile);
                }
                this.pdfViewer.AnnotationMode = AnnotationMode.StrikeOut;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
            }
            else if (commandName.Equals("Squiggly"))
            {
                if (this.pdfViewer.SquigglyEditToolbarViewMobile == null)
                {
                    this.pdfViewer.SquigglyEditToolbarViewMobile = new SquigglyAnnotationToolbarView(pdfViewer);
                    this.pdfViewer.Toolbars?.Add(pdfViewer.SquigglyEditToolbarViewMobile);
                }
                this.pdfViewer.AnnotationMode = AnnotationMode.Squiggly;
                if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Visibility is delegated to the viewer, which owns showing and hiding the text markup
        /// overlay.
        /// </summary>
        internal override void ChangeVisibility(bool isVisible)
        {
            this.pdfViewer.ChangeVisibilityFoTextMarkUpOverlayToolbar(isVisible);
        }

        /// <summary>
        /// Rebuilds the overlay item list with the new item at position i and assigns a fresh
        /// collection. Alignment comes from where i falls: below the count of Left items gives
        /// Left, below the count of Center items gives Center, otherwise Stretch. Items added by
        /// AddItems are all Stretch, so both counts are 0 and any i of 0 or more yields Stretch. A
        /// negative i appends a Center item; an i larger than the item count makes List.Insert
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (this.OverlayToolbar?.Items == null)
            {
                return;
            }
            var items = OverlayToolbar.Items.OfType<Syncfusion.Maui.Toolbar.SfToolbarItem>().ToList();

            int leftItemsCount = items.Count(x => x.Alignment == Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Left);
            int centerItemsCount = items.Count(x => x.Alignment == Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Center);

            Syncfusion.Maui.Toolbar.SfToolbarItem item = new Syncfusion.Maui.Toolbar.SfToolbarItem { View = toolbarItem.View, Name = toolbarItem.Name };

            if (i >= 0)
            {
                if (i < leftItemsCount)
                {
                    item.Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Left;
                    items.Insert(i, item);
                }
                else if (i < centerItemsCount)
                {
                    item.Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Center;
                    items.Insert(i, item);
                }
                else
                {
                    item.Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Stretch;
                    items.Insert(i, item);
                }
            }
            else
            {
                item.Alignment = Syncfusion.Maui.Toolbar.ToolbarItemAlignment.Center;
                items.Add(item);
            }

            // Assigning a new ObservableCollection replaces the overlay's Items instead of
            // changing the existing collection.
            OverlayToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            SfOverlayToolbar? overlayToolbar = OverlayToolbar;
        }
        #endregion
    }
}
