using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PrimaryToolbarViewDesktop : Toolbar
    {
        private SfPdfViewer? pdfViewer;

        /// <summary>
        /// Gets or sets the view of last tapped toolbar icon.
        /// </summary>
        private View? iconView;

        /// <summary>
        /// Specifies the page entry.
        /// </summary>
        internal CustomizedEntry? PageEntry { get; set; }

        internal SfToolbarItem? UndoView { get; set; }

        internal SfToolbarItem? RedoView { get; set; }

        internal View? PreviousPage { get; set; }

        internal View? NextPage { get; set; }

        internal View? Comments { get; set; }

        internal View? Search { get; set; }

        internal View? Bookmark { get; set; }

        internal View? PageViewMode { get; set; }


        internal View? AnnotationIcon { get; set; }

        internal View? RedactionIcon { get; set; }

        internal View? DigitalSignature { get; set; }

        internal View? Print { get; set; }

        internal View? ZoomIn { get; set; }

        internal View? ZoomOut { get; set; }

        internal View? Thumbnail { get; set; }

        internal SfToolbarItem? SelectView { get; set; }

        internal SfToolbarItem? EraserView { get; set; }

        private string undoText = "Undo";
        private string redoText = "Redo";
        private string previousPageText = "PreviousPage";
        private string nextPageText = "NextPage";
        private string pageNumberEntryText = "PageNumberEntry";
        private string pageCountText = "PageCount";
        private string zoomModeText = "ZoomMode";
        private string annotationsText = "Annotations";
        private string redactionText = "Redaction";
        private string digitalSignatureText = "DigitalSignature";
        private string printText = "Print";
        private string outlineText = "Outline";
        private string commentsText = "Comments";
        private string thumbnailText = "Thumbnail";
        private string searchText = "Search";
        private string pageLayoutModeText = "PageLayoutMode";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pdfviewer">The SfPdfViewer instance associated with the toolbar.</param>
        internal PrimaryToolbarViewDesktop(SfPdfViewer pdfviewer) : base()
        {
            Name = "PrimaryToolbar";

            pdfViewer = pdfviewer;
            pdfViewer.PropertyChanged += Pdfviewer_PropertyChanged;

            Items = new ToolbarItemCollection(this);
            Dictionary<string, string> primaryToolbarLeadingItems = new Dictionary<string, string>
            {
                { undoText, ToolbarMaterialFontName.Undo },
                { redoText, ToolbarMaterialFontName.Redo }
            };

            //// Left Items
            AddItems(primaryToolbarLeadingItems, true, false);

            Dictionary<string, string> primaryToolbarPillItems = new Dictionary<string, string>
            {
                { previousPageText, ToolbarMaterialFontName.PreviousPage },
                { nextPageText, ToolbarMaterialFontName.NextPage },
                { pageNumberEntryText, "PageEntry" },
                { "PageCountSeparator", "PageCountSeparator" },
                {  pageCountText, "PageCount"},
                { "ZoomIconSeparator", "Separator" },
                { zoomModeText, "ZoomPercentage"},
                { "AnnotationSeparator", "Separator" },
                { annotationsText, ToolbarMaterialFontName.Annotation },
                { "RedactionSeparator", "Separator" },
                { redactionText, ToolbarMaterialFontName.PageEdit }
            };
            AddItems(primaryToolbarPillItems, false, false);

            Dictionary<string, string> primaryToolbarTrailingItems = new Dictionary<string, string>
            {
                { digitalSignatureText, ToolbarMaterialFontName.Signature },
                { printText, ToolbarMaterialFontName.Print },
                { "PrintSeparator", "Separator" },
                { commentsText, ToolbarMaterialFontName.Comment},
                { outlineText, ToolbarMaterialFontName.Bookmark},
                { thumbnailText, ToolbarMaterialFontName.Thumbnail},
                { searchText, ToolbarMaterialFontName.Search},
                { "MoreOptionSeparator", "Separator" },
                { pageLayoutModeText, ToolbarMaterialFontName.PageSettings }
            };

            AddItems(primaryToolbarTrailingItems, false, true);

            if (ScrollableToolbar != null)
            {
                // Xamarin.Forms runtime property AutomationId is binded with Automation id of Title Bar.
                ScrollableToolbar.AutomationId = this.Name;

                // Set the background color for the toolbar.
                ScrollableToolbar.Background = pdfViewer.ToolbarDesktopBackgroundColor;

                // Subscribe to the event handlers.
                ScrollableToolbar.Tapped += TopToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction += TopToolbar_Touch;
                ScrollableToolbar.ItemLongPressed += TopToolbar_LongPressed;

                ScrollableToolbar.SizeChanged += OnSizeChanged;

                if (pdfviewer.TooltipSettings == null)
                {
                    pdfviewer.InitializeTooltip();
                }
                else
                {
                    ScrollableToolbar.ToolTipSettings = pdfviewer.TooltipSettings;
                }
            }

            DisablePrimaryToolbarIcons();
        }

        private void OnSizeChanged(object? sender, EventArgs e)
        {
            if (ScrollableToolbar != null && ScrollableToolbar.ToolbarLayout != null && ScrollableToolbar.ToolbarLayout.IsRTL == true)
            {
                var pageCountView = ScrollableToolbar.Items?.OfType<SfToolbarItem>()
                    .FirstOrDefault(i => i.Name == pageCountText)?.View;
                if (pageCountView != null)
                {
                    // Set RTL-specific margin for the pageCountText
                    pageCountView.Margin = new Thickness(16, 16, 0, 16);
                }

                var previousPageView = ScrollableToolbar.Items?.OfType<SfToolbarItem>()
                    .FirstOrDefault(i => i.Name == previousPageText)?.View;
                if (previousPageView != null)
                {
                    // Set RTL-specific margin for the PreviousPage
                    previousPageView.Margin = new Thickness(4,
                                                            8,
                                                            140,
                                                            8);
                }
            }
        }

        private void Pdfviewer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (pdfViewer != null && PageEntry != null && PageEntry.Text == "")
            {
                DispatcherUtils.Dispatch(pdfViewer, () =>
                {
                    if (pdfViewer != null && PageEntry != null)
                        PageEntry.Text = pdfViewer.PageNumber.ToString();
                });
            }
        }

        internal void UpdateDigitalSignatureToolbarItemVisibility(bool isVisible)
        {
            if (pdfViewer != null)
            {
                if (DigitalSignature != null)
                {
                    DispatcherUtils.Dispatch(pdfViewer, () => { DigitalSignature.IsVisible = isVisible; });
                }
            }
        }

        internal void EnableOrDisablePrintButton(bool isEnabled)
        {
            if (pdfViewer != null && Print != null)
            {
                DispatcherUtils.Dispatch(pdfViewer, () =>
                {
                    Print.IsEnabled = isEnabled;
                });
            }
        }

        internal void UpdatePageEntry()
        {
            if (pdfViewer != null && PageEntry != null)
                DispatcherUtils.Dispatch(pdfViewer, () =>
                {
                    if (pdfViewer != null && PageEntry != null)
                        PageEntry.Text = pdfViewer.PageNumber.ToString();
                });
        }

        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= TopToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction -= TopToolbar_Touch;
                ScrollableToolbar.ItemLongPressed -= TopToolbar_LongPressed;

#if __ANDROID__
                ScrollableToolbar.OnDestroyed();
#endif
                ScrollableToolbar.SizeChanged -= OnSizeChanged;
            }

            if (PageEntry != null)
            {
                PageEntry.TextChanged -= PageEntry_TextChanged;
                PageEntry.Completed -= PageEntry_Completed;
            }

            if (pdfViewer != null)
                pdfViewer.PropertyChanged -= Pdfviewer_PropertyChanged;

            // Clean up toolbar items and their bindings
            CleanupToolbarItems(ScrollableToolbar?.Items);
            ScrollableToolbar?.Items?.Clear();

            // Clean up gesture recognizers
            ScrollableToolbar?.Children?.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar?.Handler?.DisconnectHandler();

            ScrollableToolbar?.Dispose();
            ScrollableToolbar = null;

            CleanupToolbarItems(FixedToolbar?.Items);
            FixedToolbar?.Handler?.DisconnectHandler();
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            FixedToolbar = null;

            CleanupToolbarItems(OverlayToolbar?.Items);
            OverlayToolbar?.Handler?.DisconnectHandler();
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar = null;
            FixedToolbarView = null;
            iconView?.DisconnectHandlers();
            iconView = null;
            UndoView?.Handler?.DisconnectHandler();
            UndoView = null;
            RedoView?.Handler?.DisconnectHandler();
            RedoView = null;
            SelectView?.Handler?.DisconnectHandler();
            SelectView = null;
            EraserView?.Handler?.DisconnectHandler();
            EraserView = null;
            PageEntry = null;
            PreviousPage = null;
            NextPage = null;
            Search = null;
            Comments = null;
            Bookmark = null;
            PageViewMode = null;
            AnnotationIcon?.Handler?.DisconnectHandler();
            AnnotationIcon = null;
            RedactionIcon?.Handler?.DisconnectHandler();
            RedactionIcon = null;
            Print?.Handler?.DisconnectHandler();
            Print = null;
            ZoomIn?.Handler?.DisconnectHandler();
            ZoomIn = null;
            ZoomOut?.Handler?.DisconnectHandler();
            ZoomOut = null;

            // dispose all toolbar items from ToolbarItemCollection.
            for (int i = 0; i < Items?.toolbarItems?.Count; i++)
            {
                var item = Items.toolbarItems[i];
                item.View?.DisconnectHandlers();
                Items?.toolbarItems.Remove(item);
            }
            Items?.toolbarItems.Clear();
            Items = null;
            Name = null;
            pdfViewer = null;
        }

        private void CleanupToolbarItems(IList<Syncfusion.Maui.Toolbar.BaseToolbarItem>? toolbarItems)
        {
            if (toolbarItems == null) return;

            for (int i = 0; i < toolbarItems.Count; i++)
            {
                var toolbarItem = toolbarItems[i];
                if (toolbarItem is SfToolbarItem sfToolbarItem && sfToolbarItem.View != null)
                {
                    // Remove PropertyChanged event handler
                    sfToolbarItem.View.PropertyChanged -= Icon_PropertyChanged;

                    // Remove keyboard listeners for ToolbarIconWithDropDown and ToolbarButtonIcon
                    RemoveToolbarViewListeners(sfToolbarItem.View);

                    // Clear bindings
                    ClearToolbarItemBindings(sfToolbarItem);

                    // Clear binding context
                    sfToolbarItem.View.BindingContext = null;
                    sfToolbarItem.DisposeToolBarItem();
                    sfToolbarItem.View.Handler?.DisconnectHandler();
                    sfToolbarItem.View = null;
                }
            }
            toolbarItems.Clear();
        }

        private void ClearToolbarItemBindings(SfToolbarItem item)
        {
            if (item.Name == pageCountText)
            {
                if (item.View is Label pageLabel)
                {
                    pageLabel.RemoveBinding(Label.TextProperty);
                    pageLabel.BindingContext = null;
                }
            }
            else if (item.Name == zoomModeText)
            {
                if (item.View is ToolbarIconWithDropdownforZoomPercentage zoomView)
                {
                    zoomView.TextLabel.RemoveBinding(Label.TextProperty);
                    zoomView.TextLabel.BindingContext = null;
                }
            }
        }

        private void RemoveToolbarViewListeners(View view)
        {
            if (view is ToolbarButtonIcon toolbarButtonIcon)
            {
#if __ANDROID__ || __IOS__ || __MACCATALYST__ || __WINDOWS__
                toolbarButtonIcon.RemoveKeyBoardListerner();
#endif
            }
            else if (view is ToolbarIconWithDropDown toolbarIconWithDropDown)
            {
#if __ANDROID__ || __IOS__ || __MACCATALYST__ || __WINDOWS__
                toolbarIconWithDropDown.RemoveKeyBoardListerner();
#endif
            }
            else if (view is ToolbarIconWithDropdownforZoomPercentage toolbarIconWithDropdown)
            {
#if __ANDROID__ || __IOS__ || __MACCATALYST__ || __WINDOWS__
                toolbarIconWithDropdown.RemoveKeyBoardListerner();
#endif
            }
        }

        /// <summary>
        /// Adds the given items to the toolbar.
        /// </summary>
        /// <param name="ToolbarIconsItems">A dictionary containing the items to be added to the toolbar.</param>
        /// <param name="isLeadingItems">A boolean value indicating whether the items are leading items or not.</param>
        /// <param name="isTrailing">A boolean value indicating whether the items are trailing items or not.</param>
        internal void AddItems(Dictionary<string, string> ToolbarIconsItems, bool isLeadingItems, bool isTrailing)
        {
            foreach (KeyValuePair<string, string> item in ToolbarIconsItems)
            {
                if (this.pdfViewer == null)
                {
                    return;
                }
                View view;
                if (item.Value.Equals("Separator"))
                {
                    view = new SeparatorView(true);
                    if (view is SeparatorView seperator)
                    {
                        seperator.Color = this.pdfViewer.PrimaryToolbarViewDesktopSeparatorColor;
                    }

                    view.Margin = new Thickness(0, 16, 0, 16);
                }
                else if (item.Key.Equals(zoomModeText))
                {
                    view = new ToolbarIconWithDropdownforZoomPercentage(item.Value);
                    if (view is ToolbarIconWithDropdownforZoomPercentage toolbarIconWithDropDown)
                    {
                        ZoomFactorPercentageConverter converter = new ZoomFactorPercentageConverter();
                        toolbarIconWithDropDown.TextLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding(nameof(SfPdfViewer.ZoomFactor), (SfPdfViewer pdfViewer) => pdfViewer.ZoomFactor, null, BindingMode.Default, converter, null, this.pdfViewer));
                    }
                }
                else if (item.Value.Equals("PageEntry"))
                {
                    view = this.PageEntryLayout();
                }
                else if (item.Value.Equals("PageCountSeparator"))
                {
                    view = new Label
                    {
                        Margin = new Thickness(4, 16, 4, 16),
                        TextColor = this.pdfViewer.ToolbarDesktopTextColor,
                        FontSize = 16,
                        FontAutoScalingEnabled = false,
                        FontFamily = "MauiMaterialAssets",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = "/",
                    };
                    var visualStateGroup = new VisualStateGroup
                    {
                        Name = "CommonStates"
                    };

                    var normalState = new VisualState
                    {
                        Name = "Normal"
                    };
                    normalState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1.0 });

                    var disabledState = new VisualState
                    {
                        Name = "Disabled"
                    };
                    disabledState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
                    visualStateGroup.States.Add(normalState);
                    visualStateGroup.States.Add(disabledState);
                    VisualStateManager.SetVisualStateGroups(view, new VisualStateGroupList { visualStateGroup });
                }
                else if (item.Value.Equals("PageCount"))
                {
                    view = new Label
                    {
                        Margin = new Thickness(0, 16, 16, 16),
                        TextColor = this.pdfViewer.ToolbarDesktopTextColor,
                        FontSize = 16,
                        FontAutoScalingEnabled = false,
                        FontFamily = "MauiMaterialAssets",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    view.SetBinding(Label.TextProperty, BindingHelper.CreateBinding(nameof(SfPdfViewer.PageCount), (SfPdfViewer pdfViewer) => pdfViewer.PageCount, null, BindingMode.Default, null, null, this.pdfViewer));

                    var visualStateGroup = new VisualStateGroup
                    {
                        Name = "CommonStates"
                    };

                    var normalState = new VisualState
                    {
                        Name = "Normal"
                    };
                    normalState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1.0 });

                    var disabledState = new VisualState
                    {
                        Name = "Disabled"
                    };
                    disabledState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
                    visualStateGroup.States.Add(normalState);
                    visualStateGroup.States.Add(disabledState);
                    VisualStateManager.SetVisualStateGroups(view, new VisualStateGroupList { visualStateGroup });
                }
                else if (item.Key.Equals(previousPageText))
                {
                    view = new ToolbarButtonIcon(item.Value);
                    PreviousPage = view;
                    view.Margin = new Thickness(140, 8, 4, 8);
                }
                else if (item.Key.Equals(nextPageText))
                {
                    view = new ToolbarButtonIcon(item.Value);
                    NextPage = view;
                    view.Margin = new Thickness(4, 8, 4, 8);
                }
                else
                {
                    view = new ToolbarButtonIcon(item.Value);
                    view.Margin = new Thickness(4, 8, 4, 8);
                }

                view.PropertyChanged += Icon_PropertyChanged;

                if (ScrollableToolbar != null)
                {
                    if (isLeadingItems)
                    {
                        var tooltip = GetTooltipText(item.Key);
                        var items = ScrollableToolbar.Items;
                        if (items != null)
                        {
                            items.Add(new SfToolbarItem
                            {
                                View = view,
                                Alignment = ToolbarItemAlignment.Leading,
                                Name = item.Key,
                                ToolTipText = tooltip
                            });
                        }

                        if (item.Key.Equals(undoText))
                        {
                            view.IsVisible = false;
                            UndoView = (SfToolbarItem?)ScrollableToolbar?.Items?[ScrollableToolbar.Items.Count - 1];
                        }

                        if (item.Key.Equals(redoText))
                        {
                            view.IsVisible = false;
                            RedoView = (SfToolbarItem?)ScrollableToolbar?.Items?[ScrollableToolbar.Items.Count - 1];
                        }

                        if (item.Key.Equals("FileSeparator"))
                        {
                            view.IsVisible = false;
                        }
                    }
                    else if (isTrailing)
                    {
                        if (item.Key.Equals(searchText))
                        {
                            Search = view;
                        }

                        if (item.Key.Equals(pageLayoutModeText))
                        {
                            PageViewMode = view;
                        }

                        if (item.Key.Equals(outlineText))
                        {
                            Bookmark = view;
                        }

                        if (item.Key.Equals(digitalSignatureText))
                        {
                            DigitalSignature = view;
                        }

                        if (item.Key.Equals(printText))
                        {
                            Print = view;
                        }

                        if (item.Key.Equals(commentsText))
                        {
                            Comments = view;
                        }


                        var tooltip = GetTooltipText(item.Key);
                        var items = ScrollableToolbar.Items;
                        if (items != null)
                        {
                            items.Add(new SfToolbarItem
                            {
                                View = view,
                                Alignment = ToolbarItemAlignment.Trailing,
                                Name = item.Key,
                                ToolTipText = tooltip
                            });
                        }
                    }

                    else
                    {
                        if (item.Key.Equals(annotationsText))
                        {
                            AnnotationIcon = view;
                        }

                        if (item.Key.Equals(redactionText))
                        {
                            RedactionIcon = view;
                        }

                        var tooltip = GetTooltipText(item.Key);
                        var items = ScrollableToolbar.Items;
                        if (items != null)
                        {
                            items.Add(new SfToolbarItem
                            {
                                View = view,
                                Alignment = ToolbarItemAlignment.Center,
                                Name = item.Key,
                                ToolTipText = tooltip
                            });
                        }
                    }

                    string automationId = this.Name + item.Key;
                    view.AutomationId = automationId;

                    // Hack: Set SemanticProperties.Description instead of AutomationId to set AutomationId for the Label.
                    SemanticProperties.SetDescription(view, automationId);
                    ToolbarItem toolbarItem = new ToolbarItem(view, item.Key);
                    Items?.AddExistingItem(toolbarItem);
                }
            }
        }

        private string GetTooltipText(string name)
        {
            var tooltip = SfPdfViewerResources.GetLocalizedString(name);
            if (string.IsNullOrEmpty(tooltip))
                tooltip = name;

            return tooltip;
        }

        private void Icon_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            bool isRTL = this.IsToolbarLayoutRTL();
            if (pdfViewer != null && pdfViewer.SearchDialog != null && pdfViewer.SearchDialog.IsVisible)
            {
                var searchView = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()
                                     .FirstOrDefault(i => i.Name == searchText)?.View;
                if (searchView != null && searchView.X > 0 && searchView.Width > 0)
                {
                    double space = isRTL && ScrollableToolbar is not null ? ScrollableToolbar.Width - searchView.X - searchView.Width : searchView.X;

                    pdfViewer.SearchDialog.Margin = new Thickness((space - ToolbarConstants.SearchDialogWidth), ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
                }
            }

            if (pdfViewer != null && pdfViewer.PageSizeListViewLayout != null)
            {
                if (pdfViewer.PageSizeListViewLayout.IsVisible)
                {
                    var zoomView = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()
                                     .FirstOrDefault(i => i.Name == zoomModeText)?.View;
                    if (zoomView != null && zoomView.X > 0 && zoomView.Width > 0)
                    {
                        double space = isRTL && ScrollableToolbar is not null ? ScrollableToolbar.Width - zoomView.X : zoomView.X + zoomView.Width;
                        pdfViewer.PageSizeListViewLayout.Margin = new Thickness((space - ToolbarConstants.ListViewWidthDesktop), (ToolbarConstants.TopToolbarDesktopHeight - 8), 0, 0);
                    }
                }
            }

            if (pdfViewer != null && pdfViewer.ViewModeOptionsLayout != null)
            {
                if (pdfViewer.ViewModeOptionsLayout.IsVisible)
                {
                    var pageLayoutView = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()
                                     .FirstOrDefault(i => i.Name == pageLayoutModeText)?.View;
                    if (pageLayoutView != null && pageLayoutView.X > 0 && pageLayoutView.Width > 0)
                    {
                        double space = isRTL && ScrollableToolbar is not null ? ScrollableToolbar.Width - pageLayoutView.X : pageLayoutView.X + pageLayoutView.Width;
                        pdfViewer.ViewModeOptionsLayout.Margin = new Thickness((space - ToolbarConstants.ViewModeOptionsListViewWidth), ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
                    }
                }
            }
        }

        internal void UnfocusPageEntry()
        {
            if (PageEntry != null)
            {
                PageEntry.Unfocus();
            }
        }

        private SfTextInputLayout PageEntryLayout()
        {
            var pageEntryContainer = new SfTextInputLayout();
            pageEntryContainer.WidthRequest = 58;
            pageEntryContainer.MaximumHeightRequest = 40;
            pageEntryContainer.MinimumHeightRequest = 40;
            pageEntryContainer.ContainerBackground = Colors.Transparent;
            pageEntryContainer.OutlineCornerRadius = 4;
            pageEntryContainer.HeightRequest = 34;
            pageEntryContainer.FocusedStrokeThickness = 1;
            pageEntryContainer.ReserveSpaceForAssistiveLabels = false;
            pageEntryContainer.Padding = new Thickness(0, -4, 0, 0);
            pageEntryContainer.InputViewPadding = new Thickness(0, 0, 5, 0);
            pageEntryContainer.ContainerType = ContainerType.Filled;
            var visualStateGroup = new VisualStateGroup
            {
                Name = "CommonStates"
            };

            var normalState = new VisualState
            {
                Name = "Normal"
            };
            if (this.pdfViewer != null)
                normalState.Setters.Add(new Setter { Property = SfTextInputLayout.StrokeProperty, Value = this.pdfViewer.PrimaryToolbarViewDesktopEntryViewTextColor });

            normalState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1.0 });

            var focusedState = new VisualState
            {
                Name = "Focused"
            };
            if (this.pdfViewer != null)
                focusedState.Setters.Add(new Setter { Property = SfTextInputLayout.StrokeProperty, Value = this.pdfViewer.PrimaryToolbarViewDesktopEntryViewFocusedColor });

            var disabledState = new VisualState
            {
                Name = "Disabled"
            };
            disabledState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
            visualStateGroup.States.Add(normalState);
            visualStateGroup.States.Add(focusedState);
            visualStateGroup.States.Add(disabledState);
            VisualStateManager.SetVisualStateGroups(pageEntryContainer, new VisualStateGroupList { visualStateGroup });
            PageEntry = new CustomizedEntry
            {
                WidthRequest = 58,
                FontSize = 16,
                FontAutoScalingEnabled = false,
                MaxLength = 4,
                Keyboard = Keyboard.Numeric,
                TextColor = pdfViewer?.PrimaryToolbarViewDesktopEntryViewTextColor,
                BackgroundColor = pdfViewer?.PrimaryToolbarViewDesktopEntryViewBackgroundColor,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            PageEntry.TextChanged += PageEntry_TextChanged;
            PageEntry.Completed += PageEntry_Completed;
            pageEntryContainer.Content = PageEntry;

            return pageEntryContainer;
        }

        /// <summary>
        /// Disables the items that are available in the toolbar.
        /// </summary>
        internal void DisablePrimaryToolbarIcons()
        {
            if (this.ScrollableToolbar != null)
            {
                for (int i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {
                    // For Non-Selected Items
                    if (this.ScrollableToolbar.Items[i] is SfToolbarItem item)
                    {
                        if (item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
        }

        internal void EnablePrimaryToolbarIcons()
        {
            if (this.ScrollableToolbar != null)
            {
                for (int i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {
                    // For Non-Selected Items
                    if (this.ScrollableToolbar.Items[i] is SfToolbarItem item)
                    {
                        if (item.View != null)
                        {
                            item.View.IsEnabled = true;
                        }
                    }
                }
            }
        }

        private void PageEntry_Completed(object? sender, EventArgs e)
        {
            int pageNumber = 0;

            if (int.TryParse(PageEntry?.Text, out int page))
            {
                pageNumber = page;
            }

            if (pdfViewer != null)
            {
                if (pageNumber > 0 && pageNumber <= pdfViewer.PageCount)
                {
                    pdfViewer?.GoToPage(pageNumber);
                }
                else
                {
                    if (PageEntry != null)
                        PageEntry.Text = pdfViewer.PageNumber.ToString();
                    this.pdfViewer?.ShowPageNagivationErrorDialog(SfPdfViewerResources.GetLocalizedString("Error"), SfPdfViewerResources.GetLocalizedString("InvalidPageNumber"));
                }
            }
        }

        private void PageEntry_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (PageEntry != null && !int.TryParse(PageEntry.Text, out _))
            {
                PageEntry.Text = new string((from c in e.NewTextValue where char.IsDigit(c) select c).ToArray());
            }
        }

        /// <summary>
        /// Triggers when a toolbar item is long pressed.
        /// </summary>
        /// <param name="sender">Sender object for this event.</param>
        /// <param name="e">Event arguments.</param>
        private void TopToolbar_LongPressed(object? sender, ToolbarItemLongPressedEventArgs e)
        {
        }

        /// <summary>
        /// Trigger the touch event to provides the ability to customize the toolbar behavior according to the interacted items selection.
        /// </summary>
        /// <param name="sender">Sender object instance</param>
        /// <param name="e">Toolbar item interaction event</param>
        private void TopToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            var item = e?.ToolbarItem?.Name;
            if (item == annotationsText)
            {
                if (pdfViewer != null && pdfViewer.AnnotationsToolbarViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null
                    && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible && pdfViewer.SecondaryToolbarGridViewDesktop != null
                    && pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible)
                {
                    // the code for set touch background color when interact Annotations toolbar is actived.
                    this.iconView = this.AnnotationIcon;
                    return;
                }
            }
            else if (item == redactionText)
            {
                if (pdfViewer != null && pdfViewer.RedactionToolbarViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null
                    && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible && pdfViewer.SecondaryToolbarGridViewDesktop != null
                    && pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible)
                {
                    // the code for set touch background color when interact redaction toolbar is actived.
                    this.iconView = this.RedactionIcon;
                    return;
                }
            }

            if (this.iconView != null)
            {
                if (this.iconView != null && this.iconView.Style == null)
                {
                    // Apply mpc style only when leaf node view is used
                    if (iconView == RedactionIcon)
                    {
                        if (pdfViewer != null && pdfViewer.RedactionToolbarViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null
                     && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible && pdfViewer.SecondaryToolbarGridViewDesktop != null
                     && pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible)
                        {
                            this.iconView.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            this.iconView.Background = Colors.Transparent;
                        }
                    }
                    else if (iconView == AnnotationIcon)
                    {
                        if (pdfViewer != null && pdfViewer.AnnotationsToolbarViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null
                            && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible && pdfViewer.SecondaryToolbarGridViewDesktop != null
                            && pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible)
                        {
                            this.iconView.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            this.iconView.Background = Colors.Transparent;
                        }
                    }
                    else
                    {
                        this.iconView.Background = Colors.Transparent;
                    }
                }
            }

            if (pdfViewer == null || e?.ToolbarItem != null && (e.ToolbarItem.Name.Equals(pageCountText) || e.ToolbarItem.Name.Equals("PageCountSeparator")))
            {
                return;
            }

            this.iconView = e?.ToolbarItem?.View;
            if (this.iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed && this.iconView.IsEnabled)
            {
                if (this.iconView != null && this.iconView.Style == null)
                {
                    this.iconView.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                }
            }
            else
            {
                if (this.iconView != null && this.iconView.IsEnabled && ((e != null && e.PointerActions == ToolbarItemPointerActions.Entered) || (e != null && e.PointerActions == ToolbarItemPointerActions.Over)))
                {
                    if (this.iconView != null && this.iconView.Style == null)
                    {
                        this.iconView.Background = pdfViewer.DesktopToolbarIconIsHoveredColor;
                    }
                }
                else if (iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Exited)
                {
                    if (this.iconView != null && this.iconView.Style == null)
                    {
                        this.iconView.Background = Colors.Transparent;
                    }
                }
            }

            pdfViewer?.FocusPDFViewer();
        }

        internal bool IsToolbarLayoutRTL()
        {
            return this.ScrollableToolbar != null && this.ScrollableToolbar.ToolbarLayout != null && this.ScrollableToolbar.ToolbarLayout.IsRTL;
        }

        /// <summary>
        /// Trigger the selection changed event to provides the customize the toolbar behaviour according to the tapped items selection.
        /// </summary>
        /// <param name="sender">Sender object instance.</param>
        /// <param name="e">ToolbarTappedEventArgs of tapped event.</param>
        private void TopToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            var item = e.NewToolbarItem?.Name;
            double space = 0;
            bool isRTL = this.IsToolbarLayoutRTL();
            if (this.ScrollableToolbar != null)
            {
                if (e?.NewToolbarItem != null)
                {
                    if (e?.NewToolbarItem?.View != null)
                    {
                        space = isRTL ? this.ScrollableToolbar.Width - e.NewToolbarItem.View.X : e.NewToolbarItem.View.X + e.NewToolbarItem.View.Width;
                    }
                }
            }

            if (item == null || pdfViewer == null)
            {
                return;
            }

            var iswheelTapped = item.Equals(nextPageText) || item.Equals(previousPageText);
            if (e?.NewToolbarItem?.View != null)
            {
                SfPdfViewerExtensions.SetAccessibility(e.NewToolbarItem.View, item, "", SemanticHeadingLevel.None);
            }

            #region ZoomSymbol
            if (item.Equals(zoomModeText))
            {
                if (pdfViewer.PageSizeListView == null)
                {
                    pdfViewer.PageSizeListView = new PageSizeListView(pdfViewer);
                }

                if (pdfViewer.PageSizeListViewLayout == null)
                {
                    pdfViewer.CloseOverlayToolbar();
                    pdfViewer.PageSizeListViewLayout = new MoreOptionToolbarLayout();
                    pdfViewer.PageSizeListViewLayout.Background = pdfViewer.PageSizeListViewBackgroundColor;
                    if (e?.NewToolbarItem?.View != null)
                    {
                        pdfViewer.PageSizeListViewLayout.Margin = new Thickness((space - ToolbarConstants.ListViewWidthDesktop), (ToolbarConstants.TopToolbarDesktopHeight - 8), 0, 0);
                    }

                    pdfViewer.PageSizeListViewLayout.WidthRequest = ToolbarConstants.ListViewWidthDesktop;
                    pdfViewer.PageSizeListViewLayout.HeightRequest = 315;
                    pdfViewer.PageSizeListViewLayout.VerticalOptions = LayoutOptions.Start;
                    pdfViewer.PageSizeListViewLayout.HorizontalOptions = LayoutOptions.Start;

                    pdfViewer.PageSizeListViewLayout.Content = pdfViewer.PageSizeListView.ScrollableToolbar;

                    pdfViewer.Children.Add(pdfViewer.PageSizeListViewLayout);
                    pdfViewer.PageSizeListView.UpdateSelection();
                }
                else
                {
                    if (e?.NewToolbarItem?.View != null)
                    {
                        pdfViewer.PageSizeListViewLayout.Margin = new Thickness((space - ToolbarConstants.ListViewWidthDesktop), (ToolbarConstants.TopToolbarDesktopHeight - 8), 0, 0);
                    }

                    if (pdfViewer.PageSizeListViewLayout.IsVisible)
                    {
                        pdfViewer.PageSizeListViewLayout.IsVisible = false;
                    }
                    else
                    {
                        pdfViewer.CloseOverlayToolbar();
                        pdfViewer.PageSizeListViewLayout.IsVisible = true;
                        pdfViewer.PageSizeListView.UpdateSelection();
                    }
                }
            }
            #endregion

            #region ViewModeOptions
            if (item.Equals(pageLayoutModeText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                pdfViewer.CloseCommentsPanel();
                double optionsSpace = 0;
                double height = ToolbarConstants.TopToolbarDesktopHeight;
                if (e?.NewToolbarItem?.View != null)
                {
                    optionsSpace = (space - ToolbarConstants.ViewModeOptionsListViewWidth);
                }

                if (pdfViewer.ViewModeOptionsDesktop == null)
                {
                    pdfViewer.ViewModeOptionsDesktop = new ViewModeOptions(pdfViewer);
                }

                if (pdfViewer.ViewModeOptionsLayout == null)
                {
                    pdfViewer.CloseOverlayToolbar();
                    pdfViewer.ViewModeOptionsLayout = new MoreOptionToolbarLayout()
                    {
                        Background = pdfViewer.ViewModeOptionBackgroundColor,
                        WidthRequest = ToolbarConstants.ViewModeOptionsListViewWidth,
                        HeightRequest = 100,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        IsVisible = false,
                        Margin = new Thickness(optionsSpace, height, 0, 0),
                    };

                    pdfViewer.ViewModeOptionsLayout.Content = pdfViewer.ViewModeOptionsDesktop.ScrollableToolbar;

                    pdfViewer.Children.Add(pdfViewer.ViewModeOptionsLayout);
                    pdfViewer.ViewModeOptionsLayout.IsVisible = true;
                    pdfViewer.ViewModeOptionsDesktop.UpdateSelection();
                }
                else
                {
                    pdfViewer.ViewModeOptionsLayout.Margin = new Thickness(optionsSpace, height, 0, 0);
                    if (pdfViewer.ViewModeOptionsLayout.IsVisible)
                    {
                        pdfViewer.ViewModeOptionsLayout.IsVisible = false;
                    }
                    else
                    {
                        pdfViewer.CloseOverlayToolbar();
                        pdfViewer.ViewModeOptionsLayout.IsVisible = true;
                        pdfViewer.ViewModeOptionsDesktop.UpdateSelection();
                    }
                }
            }
            #endregion

            #region DigitalSignature
            if (item.Equals(digitalSignatureText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                if (pdfViewer.ViewModeOptionsLayout != null)
                {
                    pdfViewer.ViewModeOptionsLayout.IsVisible = false;
                }

                if (pdfViewer.SearchDialog != null)
                {
                    pdfViewer.SearchDialog.IsVisible = false;
                }

                pdfViewer.IsOutlineViewVisible = false;
                if (pdfViewer.IsSignaturePanelVisible)
                {
                    pdfViewer.IsSignaturePanelVisible = false;
                    pdfViewer.DigitalSignatureSettings.IsSignaturePanelVisible = false;
                }
                else
                {
                    pdfViewer.CloseOverlayToolbar();
                    pdfViewer.IsSignaturePanelVisible = true;
                    pdfViewer.DigitalSignatureSettings.IsSignaturePanelVisible = true;
                }
            }
            #endregion

            #region Print
            if (item.Equals(printText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;

                pdfViewer.PrintDocument();

                if (pdfViewer.ViewModeOptionsLayout != null)
                {
                    pdfViewer.ViewModeOptionsLayout.IsVisible = false;
                }

                if (pdfViewer.SearchDialog != null)
                {
                    pdfViewer.SearchDialog.IsVisible = false;
                }

                pdfViewer.IsOutlineViewVisible = false;
                pdfViewer.CloseOverlayToolbar();
            }
            #endregion

            #region FilePicker
            if (item.Equals("FilePicker"))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;

                if (pdfViewer?.FileOperationListView != null && pdfViewer.FileOperationListView.IsVisible)
                {
                    pdfViewer.FileOperationListView.IsVisible = false;
                }
                else
                {
                    pdfViewer?.CloseOverlayToolbar();
                    if (pdfViewer?.FileOperationListView != null)
                    {
                        pdfViewer.FileOperationListView.IsVisible = true;
                    }
                }

                if (pdfViewer?.FileOperationListView != null)
                {
                    pdfViewer.FileOperationListView.Margin = new Thickness(0, ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
                }
            }
            #endregion

            #region Undo
            else if (item.Equals(undoText))
            {
                pdfViewer?.UndoCommand?.Execute(true);
            }
            #endregion

            #region Redo
            else if (item.Equals(redoText))
            {
                pdfViewer?.RedoCommand?.Execute(true);
            }
            #endregion

            #region Search
            else if (pdfViewer != null && item.Equals(searchText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;

                if (pdfViewer.SearchDialog == null)
                {
                    pdfViewer.CreateSearchDialog();
                }

                if (pdfViewer.SearchDialog != null && pdfViewer.SearchDialog.IsVisible == false)
                {
                    pdfViewer.CloseOverlayToolbar();
                    if (pdfViewer.SearchDialog != null)
                    {
                        pdfViewer.SearchDialog.IsVisible = true;
                    }
                }
                else if (pdfViewer.SearchDialog != null)
                {
                    pdfViewer.SearchDialog.IsVisible = false;
                }

                if (pdfViewer.SearchDialog != null)
                {
                    if (e?.NewToolbarItem?.View != null)
                    {
                        pdfViewer.SearchDialog.Margin = new Thickness((space - e.NewToolbarItem.View.Width - ToolbarConstants.SearchDialogWidth), ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
                    }
                }
            }
            #endregion

            #region NextPage
            else if (item.Equals(nextPageText))
            {
                this.pdfViewer?.CloseOverlayToolbar();
                this.pdfViewer?.GoToNextPageCommand?.Execute(true);
            }
            #endregion

            #region PreviousPage
            else if (item.Equals(previousPageText))
            {
                this.pdfViewer?.CloseOverlayToolbar();
                this.pdfViewer?.GoToPreviousPageCommand?.Execute(true);
            }
            #endregion

            #region Outline
            else if (pdfViewer != null && item.Equals(outlineText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                pdfViewer.CloseOverlayToolbar();
                if (pdfViewer.SecondaryToolbarGridViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop != null)
                {
                    pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                    if (pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                }

                if (pdfViewer.SecondaryToolbarGridViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop != null)
                {
                    pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                    if (pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                }

                if (pdfViewer.ToolbarGridView?.RowDefinitions[1] != null)
                {
                    pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                }

                pdfViewer.IsOutlineViewVisible = !pdfViewer.IsOutlineViewVisible;
                return;
            }
            #endregion

            #region Thumbnail
            else if (pdfViewer != null && item.Equals(thumbnailText))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                pdfViewer.CloseOverlayToolbar();
                if (pdfViewer.SecondaryToolbarGridViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop != null)
                {
                    pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                    if (pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                }

                if (pdfViewer.SecondaryToolbarGridViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop != null)
                {
                    pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                    if (pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                }

                if (pdfViewer.ToolbarGridView?.RowDefinitions[1] != null)
                {
                    pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                }

                pdfViewer.IsThumbnailViewVisible = !pdfViewer.IsThumbnailViewVisible;
                return;
            }
            #endregion

            #region Redaction
            else if (pdfViewer != null && item.Equals(redactionText))
            {
                if (pdfViewer.SecondaryToolbarGridViewDesktop == null)
                {
                    pdfViewer.SecondaryToolbarGridViewDesktop = new Grid()
                    {
                        ZIndex = 1,
                        IsVisible = false,
                    };
                    Grid.SetRow(pdfViewer.SecondaryToolbarGridViewDesktop, 1);
                    pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.SecondaryToolbarGridViewDesktop);
                }

                if (pdfViewer.RedactionToolbarViewDesktop == null)
                {
                    pdfViewer.RedactionToolbarViewDesktop = new RedactionToolbarViewDesktop(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.RedactionToolbarViewDesktop);

                    // The IsAddedInView flag is set to true to indicate that the redact view has been added,
                    // so that we can avoid needless visibility checks to handle the PerformTap gesture of toolbar.
                    pdfViewer.RedactionToolbarViewDesktop.IsAddedInView = true;
                    var boxView = new BoxView()
                    {
                        HeightRequest = 1,
                        Color = pdfViewer.ToolbarBorderColor,
                        VerticalOptions = LayoutOptions.End,
                        ZIndex = 1,
                    };
                    if (pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                        pdfViewer.SecondaryToolbarGridViewDesktop.Children.Add(pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar);
                    }

                    pdfViewer.SecondaryToolbarGridViewDesktop.Children.Add(boxView);
                }

                if (pdfViewer.RedactionToolbarViewDesktop?.ScrollableToolbar != null)
                {
                    var isScrollableToolbarVisible = pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible;
                    if (isScrollableToolbarVisible) // deactivate actions.
                    {
                        pdfViewer.AnnotationMode = AnnotationMode.None;
                        if (pdfViewer.previousToolbar != null)
                        {
                            pdfViewer.previousToolbar.IsVisible = false;
                        }

                        pdfViewer.ResetRedactionManager();
                        if (pdfViewer.RedactionMode == RedactionMode.ToolItem)
                        {
                            if (pdfViewer.RedactionToolbarViewDesktop.AreaMarkButton != null)
                            {
                                pdfViewer.RedactionToolbarViewDesktop.AreaMarkButton.Background = Colors.Transparent;
                            }

                            if (pdfViewer.RedactionToolbarViewDesktop.TextMarkButton != null)
                            {
                                pdfViewer.RedactionToolbarViewDesktop.TextMarkButton.Background = Colors.Transparent;
                            }
                        }

                        pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                        pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                    else if (pdfViewer.RedactionToolbarViewDesktop.IsVisible) // activate actions.
                    {
                        pdfViewer.AnnotationMode = AnnotationMode.None;
                        pdfViewer.CloseOverlayToolbar();
                        if (pdfViewer.AnnotationsToolbarViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null
                        && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
                        {
                            pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                            if (pdfViewer.previousToolbar != null)
                            {
                                pdfViewer.previousToolbar.IsVisible = false;
                            }

                            if (pdfViewer.ToolbarGridView != null)
                            {
                                pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                            }
                        }

                        if (pdfViewer.AnnotationsToolbarViewDesktop?.ScrollableToolbar != null)
                        {
                            pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                        }

                        pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = true;
                        pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                        if (this.RedactionIcon != null)
                        {
                            this.RedactionIcon.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                        }
                    }

                    if (pdfViewer.ToolbarGridView?.RowDefinitions[1] != null && pdfViewer.RedactionToolbarViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop.IsVisible)
                    {
                        if (pdfViewer.ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                        {
                            pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                        }
                        else
                        {
                            pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                        }
                    }
                }

                if (pdfViewer.RedactionToolbarViewDesktop != null)
                {
                    if (pdfViewer.RedactionToolbarViewDesktop.DeleteButton != null)
                    {
                        if (pdfViewer.SelectedRedactionMark != null)
                        {
                            pdfViewer.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = true;
                        }
                        else
                        {
                            pdfViewer.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = false;
                        }
                    }

                    if (pdfViewer.RedactionToolbarViewDesktop.ApplyButton != null)
                    {
                        if (pdfViewer.RedactionMarks != null && pdfViewer.RedactionMarks.Count > 0)
                        {
                            pdfViewer.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = true;
                        }
                        else
                        {
                            pdfViewer.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = false;
                        }
                    }
                }

                pdfViewer.CloseOverlayToolbar();
            }
            #endregion

            #region Comments
            else if (pdfViewer != null && item.Equals(commentsText))
            {
                pdfViewer.IsCommentsPanelVisible = !pdfViewer.IsCommentsPanelVisible;
                pdfViewer.AnnotationMode = AnnotationMode.None;
                pdfViewer.CloseOverlayToolbar();
                return;
            }
            #endregion

            #region Annotations
            else if (pdfViewer != null && item.Equals(annotationsText))
            {
                if (pdfViewer.AnnotationsToolbarViewDesktop == null)
                {
                    bool isNewGrid = pdfViewer.SecondaryToolbarGridViewDesktop == null;

                    // Create a secondary toolbar grid
                    pdfViewer.SecondaryToolbarGridViewDesktop ??= new Grid()
                    {
                        ZIndex = 1,
                    };

                    pdfViewer.AnnotationsToolbarViewDesktop = new AnnotationsToolbarViewDesktop(pdfViewer, "AnnotationsToolbar");
                    pdfViewer.Toolbars?.Add(pdfViewer.AnnotationsToolbarViewDesktop);

                    // The IsAddedInView flag is set to true to indicate that the Annotation view has been added,
                    // so that we can avoid needless visibility checks to handle the PerformTap gesture of toolbar.
                    pdfViewer.AnnotationsToolbarViewDesktop.IsAddedInView = true;
                    if (pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                    }

                    var boxView = new BoxView()
                    {
                        HeightRequest = 1,
                        Color = pdfViewer.ToolbarBorderColor,
                        VerticalOptions = LayoutOptions.End,
                        ZIndex = 1,
                    };
                    pdfViewer.SecondaryToolbarGridViewDesktop.Children.Add(pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar);
                    pdfViewer.SecondaryToolbarGridViewDesktop.Children.Add(boxView);
                    if (isNewGrid)
                    {
                        Grid.SetRow(pdfViewer.SecondaryToolbarGridViewDesktop, 1);
                        pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.SecondaryToolbarGridViewDesktop);
                    }
                    pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                    if (pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                    {
                        pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                    }
                }

                if (pdfViewer.SecondaryToolbarGridViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop != null)
                {
                    // Check if the Annotations toolbar visible.
                    if (pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null
                        && pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
                    {
                        // Deactivate the annotation actions.
                        pdfViewer.AnnotationMode = AnnotationMode.None;
                        pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = false;
                        pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                        if (pdfViewer.previousToolbar != null)
                        {
                            pdfViewer.previousToolbar.IsVisible = false;
                        }
                    }

                    // Check if Annotations toolbar is already visible.
                    else if (pdfViewer.AnnotationsToolbarViewDesktop.IsVisible)
                    {
                        if (pdfViewer.RedactionToolbarViewDesktop != null && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar != null && pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible)
                        {
                            pdfViewer.ResetRedactionManager();
                            if (pdfViewer.RedactionMode == RedactionMode.ToolItem)
                            {
                                if (pdfViewer.RedactionToolbarViewDesktop.AreaMarkButton != null)
                                {
                                    pdfViewer.RedactionToolbarViewDesktop.AreaMarkButton.Background = Colors.Transparent;
                                }

                                if (pdfViewer.RedactionToolbarViewDesktop.TextMarkButton != null)
                                {
                                    pdfViewer.RedactionToolbarViewDesktop.TextMarkButton.Background = Colors.Transparent;
                                }
                            }

                            pdfViewer.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                            if (pdfViewer.ToolbarGridView != null)
                            {
                                pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                            }
                        }

                        // Activate the Annotation actions.
                        if (pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                        {
                            pdfViewer.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                        }

                        pdfViewer.SecondaryToolbarGridViewDesktop.IsVisible = true;
                        pdfViewer.AnnotationMode = AnnotationMode.None;
                        if (this.AnnotationIcon != null)
                        {
                            this.AnnotationIcon.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                        }
                    }
                }

                if (pdfViewer.ToolbarGridView?.RowDefinitions[1] != null && pdfViewer.AnnotationsToolbarViewDesktop != null && pdfViewer.AnnotationsToolbarViewDesktop.IsVisible)
                {
                    if (pdfViewer.ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                    {
                        pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                    }
                    else
                    {
                        pdfViewer.ToolbarGridView.RowDefinitions[1].Height = new GridLength(0);
                    }
                }

                pdfViewer.CloseOverlayToolbar();
            }
            #endregion
            if (pdfViewer != null)
            {
                pdfViewer.IsOutlineViewVisible = false;
                if (!iswheelTapped)
                {
                    // Tapping another item closes the thumbnail side pane.
                    pdfViewer.CloseThumbnailPane();
                }
            }

            pdfViewer?.Focus();
        }

        private void OnViewModeOptionsLiquidGlassEffectChanged(object? sender, bool enabled)
        {
            if (enabled)
            {
                if (pdfViewer != null && pdfViewer.ViewModeOptionsLayout != null)
                {
                    pdfViewer.ViewModeOptionsLayout.Background = Colors.Transparent;
                    pdfViewer.ViewModeOptionsLayout.Padding = LiquidGlassConstants.DropDownLiquidGlassPadding;
                }
            }
            else
            {
                if (pdfViewer != null && pdfViewer.ViewModeOptionsLayout != null)
                {
                    pdfViewer.ViewModeOptionsLayout.Background = pdfViewer.StampContextMenuBackgroundColor;
                    pdfViewer.ViewModeOptionsLayout.Padding = LiquidGlassConstants.DropDownNormalPadding;
                }
            }
        }

        private void OnPageSizeListViewLiquidGlassEffectChanged(object? sender, bool enabled)
        {
            if (enabled)
            {
                if (pdfViewer != null && pdfViewer.PageSizeListViewLayout != null)
                {
                    pdfViewer.PageSizeListViewLayout.Background = Colors.Transparent;
                    pdfViewer.PageSizeListViewLayout.Padding = LiquidGlassConstants.DropDownLiquidGlassPadding;
                    pdfViewer.PageSizeListViewLayout.WidthRequest = LiquidGlassConstants.DesktopDropDownWidth;
                }
            }
            else
            {
                if (pdfViewer != null && pdfViewer.PageSizeListViewLayout != null)
                {
                    pdfViewer.PageSizeListViewLayout.Background = pdfViewer.PageSizeListViewBackgroundColor;
                    pdfViewer.PageSizeListViewLayout.Padding = LiquidGlassConstants.DropDownNormalPadding;
                    pdfViewer.PageSizeListViewLayout.WidthRequest = ToolbarConstants.ListViewWidthDesktop;
                }
            }
        }

        private void SearchDialog_NoMatchesFound(object? sender, EventArgs e)
        {
            if (pdfViewer != null)
            {
                pdfViewer.SearchDialog?.NotifyNoMatchesFound();
            }
        }

        internal override void ChangeVisibility(bool isVisible)
        {
            if (pdfViewer != null && !pdfViewer.ShowToolbars)
            {
                return;
            }

            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.IsVisible = isVisible;
            }

            if (pdfViewer?.ToolbarGridView != null)
            {
                if (isVisible)
                {
                    pdfViewer.ToolbarGridView.RowDefinitions[0].Height = new GridLength(ToolbarConstants.TopToolbarDesktopHeight);
                }
                else
                {
                    pdfViewer.ToolbarGridView.RowDefinitions[0].Height = new GridLength(0);
                }
            }
        }

        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (ScrollableToolbar?.Items == null)
                return;

            var existingItems = ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();

            var leadingCount = existingItems.Count(x => x.Alignment == ToolbarItemAlignment.Leading);
            var centerCount = existingItems.Count(x => x.Alignment == ToolbarItemAlignment.Center);

            var newItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name,
            };

            if (i >= 0)
            {
                // Insert based on index value and toolbar section
                if (i < leadingCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Leading;
                    existingItems.Insert(i, newItem);
                }
                else if (i < leadingCount + centerCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Center;
                    existingItems.Insert(i, newItem);
                }
                else
                {
                    newItem.Alignment = ToolbarItemAlignment.Trailing;
                    existingItems.Insert(i, newItem);
                }
            }
            else
            {
                // Default to center
                newItem.Alignment = ToolbarItemAlignment.Center;
                existingItems.Add(newItem);
            }

            ScrollableToolbar.Items = new System.Collections.ObjectModel.ObservableCollection<BaseToolbarItem>(existingItems);
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {

        }

    }
}
