/*
 * Builds and runs a text-search bar for the PDF viewer. The constructor fills a scrollable toolbar
 * with a back icon, a text entry, a busy indicator, and clear, previous, next and more-options
 * buttons, then wires tap, touch and visibility handlers. Typing sets IsTextEntered, whose change
 * notification shows or hides the clear controls. Pressing return calls SearchText, which either
 * starts a new asynchronous search or, for text already searched, steps to the next match. Search
 * listens to the viewer's progress event, whose handler keeps the result object, reveals the
 * arrows and shows "current / total" toasts. HideSearchToolbar resets the shared state.
 */
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf.Interactive;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// SearchToolbar class used to create search toolbar.
    /// </summary>
    internal class SearchToolbar : Toolbar, INotifyPropertyChanged
    {
        /// <summary>
        /// Instance to pdf viewer.
        /// </summary>
        private SfPdfViewer pdfViewer;

        /// <summary>
        /// Gets or sets view of pressed toolbar item.
        /// </summary>
        private Microsoft.Maui.Controls.View iconView;

        /// <summary>
        /// Gets or sets search entry in toolbar.
        /// </summary>
        internal CustomizedEntry searchEntry;

        /// <summary>
        /// Gets or sets view of previous search.
        /// </summary>
        private Microsoft.Maui.Controls.View previousSearch;

        /// <summary>
        /// Gets or sets view of next search.
        /// </summary>
        private Microsoft.Maui.Controls.View nextSearch;

        /// <summary>
        /// Busy indicator
        /// </summary>
        private Microsoft.Maui.Controls.ActivityIndicator SearchBusyIndicator;

        /// <summary>
        /// Match case options
        /// </summary>
        private bool isMatchCase;

        /// <summary>
        /// Result of the running or last search, assigned by SearchHelperTextSearchProgress when
        /// the first page is reported; it stays null until a search reports progress, which is why
        /// every reader goes through the null-conditional operator.
        /// </summary>
        TextSearchResult SearchResult;

        private bool _isMoreOptionsVisible;

        /// <summary>
        /// Gets or sets value indicating whether to show more option in search toolbar.
        /// </summary>
        public bool IsMoreOptionsVisible
        {
            get
            {
                return _isMoreOptionsVisible;
            }

            set
            {
                _isMoreOptionsVisible = value;
                // Raising through OnPropertyChanged also re-syncs the clear and arrow visibility
                // each time this flag is set.
                OnPropertyChanged(nameof(this.IsMoreOptionsVisible));
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether the text is entered in the search entry.
        /// </summary>
        bool isTextEntered;
        /// <summary>
        /// Set by SearchEntry_TextChanged and by the clear button; its notification is what shows
        /// or hides the clear button and its separator.
        /// </summary>
        public bool IsTextEntered
        {
            get
            {
                return isTextEntered;
            }

            set
            {
                isTextEntered = value;
                OnPropertyChanged(nameof(this.IsTextEntered));
            }
        }

        /// <summary>
        /// Property changed event in search option
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The current search text
        /// </summary>
        string currentSearchText = "";

        /// <summary>
        /// Gets or sets a value indicating search results are match case or not. 
        /// </summary>
        public bool IsMatchCase
        {
            get
            {
                return isMatchCase;
            }

            set
            {
                // Only a real change restarts the search; emptying currentSearchText makes
                // SearchText treat the entry text as new, so it runs a fresh search with the new
                // option instead of stepping to the next match of the old one.
                if (isMatchCase != value)
                {
                    isMatchCase = value;

                    currentSearchText = "";

                    if (searchEntry != null)
                    {
                        this.SearchText(this.searchEntry.Text);
                    }
                }

                // Raised even when the value did not change, so OnPropertyChanged still collapses
                // the more-options flag after any assignment.
                OnPropertyChanged(nameof(this.IsMatchCase));
            }
        }

        /// <summary>
        /// Raises the property changed event and updates the visibility of the search items.
        /// </summary>
        /// <param name="name">Name of the changed property.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

            // With text present only the clear button and separator are shown; the arrows are left
            // as they are because they are revealed only after a search reports more than one
            // match. Without text, all four controls are hidden.
            if (this.IsTextEntered)
            {
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSearch")?.View?.IsVisible = true;
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSeparator")?.View?.IsVisible = true;
            }
            else
            {
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSearch")?.View?.IsVisible = false;
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSeparator")?.View?.IsVisible = false;
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "PreviousSearch")?.View?.IsVisible = false;
                this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "NextSearch")?.View?.IsVisible = false;
            }

            // Setting IsMoreOptionsVisible re-enters this method with a different name, so this
            // branch does not recurse.
            if (name.Equals("IsMatchCase") && this.IsMoreOptionsVisible)
            {
                this.IsMoreOptionsVisible = false;
            }
        }

        /// <summary>
        /// Holds the match count last reported by the progress handler; -1 means no count has been
        /// seen for the current search, so the first report with more than one match always shows a
        /// toast. Search and the end of a search both reset it.
        /// </summary>
        private int previousTotalPages = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchToolbar"/> class.
        /// </summary>
        /// <param name="pdfviewer">Represents instance to pdfviewer</param>.
        public SearchToolbar(SfPdfViewer pdfviewer) 
        {
            this.pdfViewer = pdfviewer;
            var Toolbar = this;
            // Name must be set before AddItems runs, because AddItems prefixes every automation id
            // with it.
            Toolbar.Name = "SearchToolbar";

            // The first tuple string is either an icon-font glyph or one of the markers
            // "SearchEntry", "Separator" or "SearchBusyIndicator", which AddItems turns into a
            // special view; null colours leave the icon's default colour in place.
            Dictionary<string, (string, Color)> ToolbarLeadingItems = new()
            {
                { "SearchBackIcon", (ToolbarMaterialFontName.BackIcon, null) },        
                { "SearchEntry", ("SearchEntry", null) },        
            };
            this.AddItems(ToolbarLeadingItems, true);

            Dictionary<string, (string, Color)> ToolbarTrailingItems = new ();
            Items = new ToolbarItemCollection(Toolbar);
            {
                // AddItems adds these in the dictionary's enumeration order, so insertion order
                // here is the display order of the trailing group.
                ToolbarTrailingItems.Add("SearchBusyIndicator", ("SearchBusyIndicator", null));
                ToolbarTrailingItems.Add("ClearSearch", (ToolbarMaterialFontName.Close, null));
                ToolbarTrailingItems.Add("ClearSeparator", ("Separator", null));
                ToolbarTrailingItems.Add("PreviousSearch", (ToolbarMaterialFontName.LeftArrow, null));
                ToolbarTrailingItems.Add("NextSearch", (ToolbarMaterialFontName.RightArrow, null));
                ToolbarTrailingItems.Add("MoreOption", (ToolbarMaterialFontName.MoreOption, null));
            };

            this.AddItems(ToolbarTrailingItems, false);

            // Handlers are attached only when the scrollable toolbar exists; without it the bar
            // has no tap, touch or visibility handling.
            if (Toolbar.ScrollableToolbar != null)
            {
                Toolbar.ScrollableToolbar.AutomationId = Toolbar.Name;
                Toolbar.ScrollableToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
                Toolbar.ScrollableToolbar.Tapped += this.Toolbar_Tapped;
                Toolbar.ScrollableToolbar.ItemTouchInteraction += this.Toolbar_Touch;
                Toolbar.ScrollableToolbar.ItemLongPressed += this.Toolbar_LongPressed;
                Toolbar.ScrollableToolbar.PropertyChanged += this.Toolbar_PropertyChanged;
            }
        }

        private void Toolbar_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // When the bar becomes visible again, the clear button and arrows are hidden so a
            // reopened bar shows no controls left over from an earlier search.
            if (e.PropertyName == "IsVisible" && this.ScrollableToolbar != null && this.ScrollableToolbar.IsVisible && this.searchEntry != null) 
            {
                this.ScrollableToolbar.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSearch")?.View?.IsVisible = false;
                this.ScrollableToolbar.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ClearSeparator")?.View?.IsVisible = false;
                this.ScrollableToolbar.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "PreviousSearch")?.View?.IsVisible = false;
                this.ScrollableToolbar.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "NextSearch")?.View?.IsVisible = false;
            }
        }

        internal void FocusEntry()
        {
            this.searchEntry?.Focus();
        }

        internal void UnfocusEntry()
        {
            this.searchEntry?.Unfocus();
        }

        /// <summary>
        /// Toolbar Item Long Press Event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Tapped Event Argument</param>
        private void Toolbar_LongPressed(object sender, ToolbarItemLongPressedEventArgs e)
        {
        }

        /// <summary>
        /// Toolbar Item Touch Event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Tapped Event Argument</param>
        private void Toolbar_Touch(object sender, ToolbarItemTouchInteractionEventArgs e)
        {
            // The previously touched icon loses its highlight first, so at most one icon is
            // highlighted at a time.
            if (this.iconView != null)
            {
                this.iconView.BackgroundColor = Colors.Transparent;
            }

            this.iconView = e?.ToolbarItem?.View == null ? null : e?.ToolbarItem?.View;

            // Only the Pressed action paints the pressed colour; any other pointer action on the
            // item resets it to transparent.
            if (this.iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                this.iconView.BackgroundColor = pdfViewer.MobileToolbarIconIsPressedColor;
            }
            else if (this.iconView != null)
            {
                this.iconView.BackgroundColor = Colors.Transparent;
            }
        }

        /// <summary>
        /// Hide search toolbar.
        /// </summary>
        internal void HideSearchToolbar()
        {
            // Clearing currentSearchText along with the entry means that searching the same text
            // after reopening runs a new search instead of stepping through stale results.
            this.SearchResult?.Clear();

            if (this.searchEntry != null)
            {
                this.searchEntry.Text = string.Empty;
                this.currentSearchText = "";
            }

            // The more-options, match-case and slider overlays belong to the viewer, so they are
            // hidden here as well; otherwise they would stay on screen after the bar closes.
            if (this.pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
            {
                this.pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
            }

            if (this.pdfViewer.MatchCaseToolbarLayoutMobile != null)
            {
                this.pdfViewer.MatchCaseToolbarLayoutMobile.IsVisible = false;
            }

            if (this.pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null)
            {
                this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
            }

            // Hiding only when visible avoids a redundant change notification;
            // Toolbar_PropertyChanged acts only on the visible case, so this does not trigger it.
            if (this.ScrollableToolbar != null && this.ScrollableToolbar.IsVisible)
            {
                this.ScrollableToolbar.IsVisible = false;
            }
        }

        /// <summary>
        /// Handle border search toolbar tapped event.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Tapped Event Argument</param>
        private void Toolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            // Captured up front because the more-options menu position below is measured from the
            // opposite edge in right-to-left layouts.
            bool isRightToLeft = this.pdfViewer.FlowDirection == FlowDirection.RightToLeft;
            var itemName = e.NewToolbarItem?.Name;
            // Taps that resolve to no named item are ignored, so every branch below can use
            // itemName and e.NewToolbarItem without further null checks.
            if (itemName == null || this.pdfViewer is null || e.NewToolbarItem is null)
            {
                return;
            }

            if (e.NewToolbarItem.View != null) { e.NewToolbarItem.View.SetAccessibility(itemName); }

            // Deselects any selected annotation and sets annotation mode to None before closing,
            // so nothing stays selected once the bar is gone.
            if (itemName.Equals("SearchBackIcon") && (this.searchEntry != null))
            {
                // To remove selected search annotation while clicking back icon in search toolbar.
                this.pdfViewer.DeselectAnnotation(this.pdfViewer.SelectedAnnotation);
            
                // To close the search toolbar.
                pdfViewer.AnnotationMode = AnnotationMode.None;
                this.HideSearchToolbar();
            }

            if (itemName.Equals("ClearSearch") )
            {
                // Resetting currentSearchText lets the same text, typed again, start a new search.
                // Clearing IsTextEntered hides the clear controls and arrows, and refocusing keeps
                // the keyboard up for new input.
                if (this.searchEntry?.Text != null)
                {
                    currentSearchText = string.Empty;
                    this.searchEntry.Text = string.Empty;
                    this.IsTextEntered = false;
                    this.searchEntry.Focus();
                }
            }

            if (itemName.Equals("PreviousSearch"))
            {
                this.GoToPreviousMatch();
            }

            if (itemName.Equals("NextSearch"))
            {
                this.GoToNextMatch();
            }

            if (itemName.Equals("MoreOption"))
            {
                // The first tap builds the match-case menu and adds it to the viewer's toolbar
                // grid; later taps only toggle its visibility, so the menu is created once per
                // viewer.
                if (this.pdfViewer.MatchCaseToolbarLayoutMobile == null)
                {
                    this.pdfViewer.MatchCaseToolbarLayoutMobile = new MoreOptionToolbarLayout();
                    this.pdfViewer.MatchCaseToolbarViewMobile = new MatchCaseToolbar(this.pdfViewer);
                    this.pdfViewer.MatchCaseToolbarLayoutMobile.Content = pdfViewer.MatchCaseToolbarViewMobile;
                    this.pdfViewer.MatchCaseToolbarLayoutMobile.HeightRequest = ToolbarConstants.MatchCaseMenuHeight;
                    this.pdfViewer.MatchCaseToolbarLayoutMobile.VerticalOptions = LayoutOptions.Start;
                    this.pdfViewer.MatchCaseToolbarLayoutMobile.HorizontalOptions = LayoutOptions.Center;

                    if (e != null  && e.NewToolbarItem != null && e.NewToolbarItem.View != null && ScrollableToolbar != null)
                    {
                        // sideSpace is the gap between the toolbar's starting edge and the button:
                        // X in left-to-right, toolbar width minus X minus button width in
                        // right-to-left. With button X 300 and width 40, a left-to-right margin is
                        // 300 + 20 = 320; in a 400-wide right-to-left toolbar, sideSpace is 400 -
                        // 300 - 40 = 60 and the margin is 80, placing the menu at the button's
                        // centre.
                        double sideSpace = isRightToLeft ? ScrollableToolbar.Width - e.NewToolbarItem.View.X - e.NewToolbarItem.View.Width : e.NewToolbarItem.View.X;
                        this.pdfViewer.MatchCaseToolbarLayoutMobile.Margin = new Thickness(sideSpace + (e.NewToolbarItem.View.Width / 2), ToolbarConstants.MoreOptionToolbarTopMargin, 0, 0);
                    }

                    this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.MatchCaseToolbarLayoutMobile);
                }
                else
                {
                    this.pdfViewer.MatchCaseToolbarLayoutMobile.IsVisible = !this.pdfViewer.MatchCaseToolbarLayoutMobile.IsVisible;
                }
            }
        }

        /// <summary>
        /// To add toobar items
        /// </summary>
        /// <param name="ToolbarIconsItems">Toolbar Icon items</param>
        internal void AddItems(Dictionary<string, (string, Color)> ToolbarIconsItems, bool isLeadingItems)
        {
            // Each entry becomes one view chosen by its marker string; any string that is not a
            // marker is treated as a glyph for a ToolbarButtonIcon.
            foreach (var item in ToolbarIconsItems)
            {
                View view;
                if (item.Value.Item1.Equals("Separator"))
                {
                    var separator = new SeparatorView(true)
                    {
                        Background = pdfViewer.MobileSeparatorColor,
                    };

                    separator.Margin = new Thickness(0, 20.5, 0, 20.5);
                    view = separator;
                }
                else if (item.Value.Item1.Equals("SearchEntry"))
                {
                    // This is the only place searchEntry is assigned, so every later use depends
                    // on the leading dictionary containing the "SearchEntry" marker.
                    this.searchEntry = new CustomizedEntry()
                    {
                        Margin = new Thickness(0, 13, 8, 12),
                        TextColor = pdfViewer.MobileToolbarTextColor,
                        IsTextPredictionEnabled = false,
                        FontSize = 16,
                        BackgroundColor = Colors.Transparent,
                        Placeholder = SfPdfViewerResources.GetLocalizedString("SearchPlaceholder"),
                        FontAutoScalingEnabled = false,
                        PlaceholderColor = pdfViewer.MobileToolbarTextColor,
                    };
                    this.searchEntry.HandlerChanged += this.SearchEntry_HandlerChanged;

                    // TextChanged keeps IsTextEntered current, and Completed (the return key) is
                    // what starts a search; typing alone never searches.
                    this.searchEntry.TextChanged += this.SearchEntry_TextChanged;
                    this.searchEntry.Completed += this.SearchEntry_Completed;
                    this.searchEntry.SetAccessibility(string.Empty, "Enter search text here");
                    view = this.searchEntry;
                }
                else if (item.Value.Item1.Equals("SearchBusyIndicator"))
                {
                    // Created stopped; ShowBusyIndicator and HideBusyIndicator switch it on and
                    // off for each search.
                    this.SearchBusyIndicator = new Microsoft.Maui.Controls.ActivityIndicator()
                    {
                        IsRunning = false,
                        Color = pdfViewer.MobileSearchBusyIndicatorColor,
                        WidthRequest = 20,
                        HeightRequest = 20
                    };

                    view = this.SearchBusyIndicator;
                }
                else
                {
                    view = new ToolbarButtonIcon(item.Value.Item1, item.Value.Item2);
                    view.Margin = new Thickness(4, 12, 4, 12);
                }

                if (isLeadingItems)
                {
                    this.ScrollableToolbar?.Items?.Add(new SfToolbarItem
                    {
                        View = view,
                        Alignment = ToolbarItemAlignment.Leading,
                        Name = item.Key,
                    });

                    // In right-to-left layouts the back arrow is turned 180 degrees so it points
                    // toward the start edge.
                    if (item.Key.Equals("SearchBackIcon") && (this.pdfViewer.FlowDirection == FlowDirection.RightToLeft))
                    {
                        view.Rotation = 180;
                    }
                }
                else
                {
                    this.ScrollableToolbar?.Items?.Add(new SfToolbarItem
                    {
                        View = view,
                        Alignment = ToolbarItemAlignment.Trailing,
                        Name = item.Key,
                    });

                    // The busy indicator, clear controls and arrows start hidden and are revealed
                    // later by typing, search progress or ShowBusyIndicator; only the more-options
                    // button is visible from the start.
                    if (item.Key.Equals("SearchBusyIndicator") || item.Key.Equals("ClearSearch") || item.Key.Equals("ClearSeparator") || item.Key.Equals("PreviousSearch") || item.Key.Equals("NextSearch"))
                    {
                        view.IsVisible = false;
                    }
                }

                // Produces ids such as "SearchToolbarNextSearch", used both as the automation id
                // and as the screen-reader description.
                string id = Name + item.Key;
                view.AutomationId = id;
                Microsoft.Maui.Controls.SemanticProperties.SetDescription(view, id);

                // Besides the scrollable toolbar, each view is registered in the bar's own Items
                // collection under the same name.
                var toolbarItem = new ToolbarItem(view, item.Key);
                this.Items?.AddExistingItem(toolbarItem);
            }
        }

        /// <summary>
        /// Handle handler change event of search entry.
        /// </summary>
        /// <param name="sender">Represents event sender object.</param>
        /// <param name="e">Represents event args.</param>
        private void SearchEntry_HandlerChanged(object? sender, EventArgs? e)
        {
        }

        /// <summary>
        /// Search Event handler.
        /// </summary>
        /// <param name="sender">Represents event sender object.</param>
        /// <param name="e">Represents event args.</param>
        private void SearchEntry_Completed(object sender, EventArgs e)
        {
            // Completed fires when the user presses return; the entry's current text is handed to
            // SearchText.
            var entry = sender as CustomizedEntry;
            if (entry != null)
            {
                this.SearchText(entry.Text);
            }
        }

        /// <summary>
        /// Handle search entry controls changes.
        /// </summary>
        /// <param name="sender">Represents event sender.</param>
        /// <param name="e">Repesents event argument.</param>
        private void SearchEntry_TextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            // Only a change from non-empty to empty clears the flag; any other change sets it,
            // e.g. typing "a" into an empty entry gives old "" and new "a", so the flag becomes
            // true.
            if (!string.IsNullOrEmpty(e.OldTextValue) && string.IsNullOrEmpty(e.NewTextValue))
            {
                this.IsTextEntered = false;
                return;
            }
            this.IsTextEntered = true;
        }

        /// <summary>
        /// To search the given text in pdfViewer.
        /// </summary>
        /// <param name="text">Text to search.</param>
        private void SearchText(string text)
        {
            // Null or empty text does nothing, so pressing return on an empty entry neither
            // searches nor moves.
            if (!string.IsNullOrEmpty(text))
            {
                // New text starts a search. currentSearchText is updated as soon as Search returns
                // at its first await, while the search is still running, so a second return press
                // steps through matches instead of restarting.
                if (this.currentSearchText != text)
                {
                    this.Search(text);
                    this.currentSearchText = text;
                }
                else
                {
                    var previousSearch = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "PreviousSearch")?.View;
                    if (previousSearch != null) previousSearch.IsVisible = true;

                    var nextSearch = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "NextSearch")?.View;
                    if (nextSearch != null) nextSearch.IsVisible = true;

                    if (previousSearch != null && nextSearch != null && previousSearch.IsVisible && nextSearch.IsVisible)
                    {
                        // When the earlier search found nothing, repeating it shows the no-matches
                        // toast again and hides the arrows that were just shown.
                        if (this.SearchResult?.TotalMatchesCount == 0)
                        {
                            this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("NoMatchesWereFoundToastMessage"), LayoutOptions.End);
                            previousSearch.IsVisible = false;
                            nextSearch.IsVisible = false;
                        }
                    }

                    // Steps forward even after the no-matches toast; ToastMessage then stays
                    // silent because it needs at least one match.
                    this.GoToNextMatch();
                }
            }
        }

        /// <summary>
        /// To jump the search result to the next match.
        /// </summary>
        private void GoToNextMatch()
        {
            // The step happens on the result object, and the toasts are dispatched to the viewer.
            // CurrentMatchIndex is zero-based, so with 5 matches an index of 4 is the last and
            // adds the "no more matches" toast after the counter toast.
            this.SearchResult?.GoToNextMatch();
            DispatcherUtils.Dispatch(this.pdfViewer, () =>
            {
                this.ToastMessage();
                if (this.SearchResult != null && this.SearchResult.CurrentMatchIndex + 1 == this.SearchResult.TotalMatchesCount)
                {
                    this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("NoMoreMatchesWereFoundToastMessage"), LayoutOptions.End);
                }
            });
        }

        /// <summary>
        /// To jump the search result to the previous match.
        /// </summary>
        private void GoToPreviousMatch()
        {
            // Index 0 is the first match, so reaching it adds the "no more matches" toast after
            // the counter toast.
            this.SearchResult?.GoToPreviousMatch();
            DispatcherUtils.Dispatch(this.pdfViewer, () =>
            {
                this.ToastMessage();

                if (this.SearchResult != null && this.SearchResult.CurrentMatchIndex == 0)
                {
                    this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("NoMoreMatchesWereFoundToastMessage"), LayoutOptions.End);
                }
            });
        }

        /// <summary>
        /// To search the given text in pdfViewer.
        /// </summary>
        /// <param name="text">Text to search.</param>
        private async void Search(string text)
        {
            // Unfocusing and the busy indicator are dispatched through the viewer so these UI
            // updates go through its dispatcher.
            DispatcherUtils.Dispatch(this.pdfViewer, () =>
            {
                this.searchEntry?.Unfocus();
                this.ShowBusyIndicator();
            });

            TextSearchOptions textSearchOptions = TextSearchOptions.None;
            if (this.IsMatchCase)
            {
                textSearchOptions = TextSearchOptions.MatchCase;
            }

            if (this.pdfViewer != null)
            {
                // The count is reset and the handler is attached before awaiting, so the report
                // for the first page is caught; the handler detaches itself once every page has
                // been searched.
                previousTotalPages = -1;
                this.pdfViewer.TextSearchProgress += this.SearchHelperTextSearchProgress;
                await this.pdfViewer.SearchTextAsync(text, textSearchOptions, null);
            }
        }

        /// <summary>
        /// Handle the text search progress.
        /// </summary>
        /// <param name="sender">Represents event sender.</param>
        /// <param name="e">Repesents event argument.</param>
        private void SearchHelperTextSearchProgress(object sender, TextSearchProgressEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // The count is read from this report's result before any state changes, so the checks
            // below use the count this report carries.
            var totalMatches = e.SearchResult.TotalMatchesCount;
            if (e.TotalPagesSearched == 1)
            {
                // SearchResult is replaced only when the first page is reported, so the object
                // captured there is what navigation and toasts read for the rest of the search.
                this.SearchResult = e.SearchResult; 
            }

            // When at least one match is known, the busy indicator is hidden while the search may
            // still be running.
            if (this.SearchResult?.TotalMatchesCount >= 1)
            {
                DispatcherUtils.Dispatch(pdfViewer, () =>
                {
                    this.HideBusyIndicator();
                });
            }

            // A report whose page count equals the document's page count ends the search: e.g. in
            // a 10-page document the report with 10 pages searched detaches the handler, and with
            // zero matches it also hides the busy indicator and shows the no-matches toast.
            if (this.pdfViewer != null && e.TotalPagesSearched == this.pdfViewer.PageCount)
            {
                previousTotalPages = -1;

                this.pdfViewer.TextSearchProgress -= this.SearchHelperTextSearchProgress;

                if (totalMatches == 0)
                {
                    DispatcherUtils.Dispatch(this.pdfViewer, () =>
                    {
                        this.HideBusyIndicator();
                        this.pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("NoMatchesWereFoundToastMessage"), LayoutOptions.End);
                    });
                }

            }

            // The arrows appear only when more than one match exists; with exactly one match they
            // stay hidden. Their views are looked up once and cached in the fields.
            if (totalMatches > 1 && this.pdfViewer != null)
            {
                DispatcherUtils.Dispatch(pdfViewer, () =>
                {
                    
                    if (this.previousSearch == null)
                    {
                        this.previousSearch = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "PreviousSearch")?.View;
                    }

                    if (this.previousSearch != null) this.previousSearch.IsVisible = true;

                    if (this.nextSearch == null)
                    {
                        this.nextSearch = this.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "NextSearch")?.View;
                    }

                    if (this.nextSearch != null) this.nextSearch.IsVisible = true;

                    // A toast is shown only when the count differs from the last report, e.g.
                    // reports with counts 3, 3 and 5 produce toasts for 3 and 5 only.
                    if (this.previousTotalPages != totalMatches)
                    {
                        this.ToastMessage();
                    }

                    this.previousTotalPages = e.SearchResult.TotalMatchesCount;
                });
            }
        }

        /// <summary>
        /// PdfTextSearch carried Toast Message
        /// </summary>
        private void ToastMessage()
        {
            // Shows the one-based position, e.g. index 2 of 7 matches gives "3 / 7"; no toast
            // appears when there is no result or no match.
            if (this.SearchResult?.TotalMatchesCount > 0)
            {
                this.pdfViewer.ShowToast(this.SearchResult?.CurrentMatchIndex + 1 + " / " + this.SearchResult?.TotalMatchesCount, LayoutOptions.End);
            }
        }

        /// <summary>
        /// Show busy indicator.
        /// </summary>
        private void ShowBusyIndicator()
        {
            if (this.SearchBusyIndicator != null)
            {
                // Each property is set only when it differs, so repeated calls raise no redundant
                // change notifications.
                if (!this.SearchBusyIndicator.IsVisible)
                {
                    this.SearchBusyIndicator.IsVisible = true;
                }
                
                if (!this.SearchBusyIndicator.IsRunning)
                {
                    this.SearchBusyIndicator.IsRunning = true;
                }
            }
        }

        /// <summary>
        /// Hide busy indicator.
        /// </summary>
        private void HideBusyIndicator()
        {
            if (this.SearchBusyIndicator != null)
            {
                // Mirrors ShowBusyIndicator: stops the animation and then hides the view, touching
                // each property only if needed.
                if (this.SearchBusyIndicator.IsRunning)
                {
                    this.SearchBusyIndicator.IsRunning = false;
                }

                if (this.SearchBusyIndicator.IsVisible)
                {
                    this.SearchBusyIndicator.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// To change visibility of the ToolBar Layout.
        /// </summary>
        /// <param name="isVisible">Visible property.</param>
        internal override void ChangeVisibility(bool isVisible)
        {
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.IsVisible = isVisible;
            }

            // Hiding also removes the scrollable toolbar from the viewer's grid; showing only sets
            // visibility and does not add it back.
            if (this.pdfViewer?.ToolbarGridView != null&& !isVisible)
            {
                this.pdfViewer.ToolbarGridView.Children.Remove(this.ScrollableToolbar);
            }
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }

        /// <summary>
        /// Adds items to the toolbar.
        /// </summary>
        /// <param name="toolbarItem">Item to add.</param>
        /// <param name="i">Index of the item to add.</param>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            // The whole item list is rebuilt: the existing items are copied, the new item is
            // inserted and a new ObservableCollection replaces the old one.
            if (this.ScrollableToolbar?.Items == null)
            {
                return;
            }

            // Get a list of current items within the Items ItemCollection 
            var existingItems = this.ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            // In the layout the constructor builds, there are 2 leading and 0 centre items, so i =
            // 0 or 1 lands among the leading items and i = 2 or more lands among the trailing
            // ones.
            int countLeadingItems = existingItems.Count(x => x.Alignment == ToolbarItemAlignment.Leading);
            int countCenterItems = existingItems.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            var addItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };

            // i selects the alignment group by position; an i greater than the current item count
            // makes List.Insert throw ArgumentOutOfRangeException.
            if (i >= 0)
            {
                if (i < countLeadingItems)
                {
                    addItem.Alignment = ToolbarItemAlignment.Leading;
                    existingItems.Insert(i, addItem);
                }
                else if (i < countLeadingItems + countCenterItems)
                {
                    addItem.Alignment = ToolbarItemAlignment.Center;
                    existingItems.Insert(i, addItem);
                }
                else
                {
                    addItem.Alignment = ToolbarItemAlignment.Trailing;
                    existingItems.Insert(i, addItem);
                }
            }
            else
            {
                // A negative index appends the item at the end of the list with centre alignment.
                addItem.Alignment = ToolbarItemAlignment.Center;
                existingItems.Add(addItem);
            }

            this.ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(existingItems);
        }
    }
}
