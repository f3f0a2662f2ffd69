/*
 * Shows each page of a loaded document as a tappable card in a centered, virtualized vertical
 * grid, under a header with a back glyph and a title. It highlights the current page, and a tap on
 * a card or the back glyph closes the view through the viewer. LoadThumbnails fills the shared
 * item collection with image-less placeholders. Images are requested from the thumbnail manager
 * only for index ranges around what is visible or around a scroll target, and arrive later through
 * UpdateThumbnailImage. Scrolls to the current page, image requests and the end of a user scroll
 * are each held back by delayed dispatcher callbacks (150, 50 and 250 ms) guarded by flags, and a
 * programmatic jump holds off user-scroll handling for 300 ms before merging the ranges it needs.
 * The column count follows the view width, and the colors and several sizes are bound to bindable
 * properties fed from theme resource keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Mobile view for thumbnail navigation using CollectionView with virtualization.
    /// </summary>
    internal class ThumbnailMobileView : SfView, IThemeElement
    {
        /// <summary>
        /// Single item list shared by the CollectionView, the thumbnail manager and the highlight
        /// logic. It is cleared and refilled in place rather than replaced, and index i holds page
        /// i + 1.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<ThumbnailItemBindingContext> m_thumbnailItems = new();
        /// <summary>
        /// Source of placeholder dimensions and thumbnail images. Every call on it is
        /// null-conditional, so with a null manager nothing is requested from here.
        /// </summary>
        private readonly ThumbnailManager m_thumbnailManager;
        /// <summary>
        /// Created once in InitializeView. Later layout changes swap its ItemsLayout and
        /// WidthRequest instead of rebuilding it.
        /// </summary>
        private CollectionView m_thumbnailCollectionView;
        /// <summary>
        /// Optional viewer. When it is null the header keeps its own flow direction, and taps only
        /// move the highlight without navigating or closing.
        /// </summary>
        private SfPdfViewer m_pdfViewer;
        /// <summary>
        /// Zero-based page waiting to be scrolled into view. It is kept while the list is empty or
        /// not yet measured, so LoadThumbnails or the next size change can apply it. It is cleared
        /// once a scroll runs, or when a layout change, a user scroll or a card tap overrides it.
        /// </summary>
        private int? m_pendingScrollPageIndex;
        /// <summary>
        /// True while a 150 ms scroll callback is outstanding. Later requests only replace the
        /// waiting index, so several quick calls produce one scroll.
        /// </summary>
        private bool m_isThumbnailAutoScrollQueued;
        /// <summary>
        /// Zero-based index of the highlighted page. It may point past the end while the list is
        /// empty, so every indexed access checks the range first.
        /// </summary>
        private int m_currentPageIndex;
        /// <summary>
        /// True while a 50 ms generation callback is outstanding, so a burst of requests collapses
        /// into one call to the thumbnail manager.
        /// </summary>
        private bool m_isVisibleThumbnailGenerationQueued;
        /// <summary>
        /// Most recent index list handed to QueueThumbnailGeneration. A newer request overwrites an
        /// older one before the callback reads it, so only the last request in a burst is sent.
        /// </summary>
        private IReadOnlyList<int> m_pendingVisibleThumbnailIndices;
        /// <summary>
        /// Visible indices from the newest Scrolled event, in ascending order. It is nulled when a
        /// programmatic scroll starts, so the settle callback only sees positions reached after the
        /// jump.
        /// </summary>
        private IReadOnlyList<int> m_latestVisibleThumbnailIndices;
        /// <summary>
        /// True from a user scroll event until 250 ms pass without another one. While it is set,
        /// automatic scrolls to the current page are refused.
        /// </summary>
        private bool m_isThumbnailScrolling;
        /// <summary>
        /// True for 300 ms after a programmatic ScrollTo, so the Scrolled events it causes are not
        /// taken for user scrolling.
        /// </summary>
        private bool m_isProgrammaticScrollInProgress;
        /// <summary>
        /// Counter that identifies the newest scroll-idle callback. Each user scroll event and
        /// ClearThumbnails bump it, so older callbacks return without doing anything.
        /// </summary>
        private int m_scrollIdleVersion;
        /// <summary>
        /// Page targeted by the last programmatic scroll. The settle callback in
        /// ExecuteProgrammaticScroll consumes it to request the pages around it.
        /// </summary>
        private int? m_programmaticScrollTargetPageIndex;
        /// <summary>
        /// First and last visible indices from the previous counted Scrolled event, used to drop
        /// repeats. -1 means nothing is recorded, so the next event always counts.
        /// </summary>
        private int m_lastVisibleFirstIndex = -1;
        private int m_lastVisibleLastIndex = -1;
        /// <summary>
        /// Column count of the current items layout. It starts at 2, and ClearThumbnails resets it
        /// to 2.
        /// </summary>
        private int m_currentColumnCount = 2;

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail background color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileBackgroundColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileBackgroundColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.MobileBackgroundColor);

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail header background color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileHeaderBackgroundColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileHeaderBackgroundColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.MobileBackgroundColor);

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail text color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileTextColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileTextColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.TextColor);

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail page number text color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobilePageNumberTextColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobilePageNumberTextColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.TextColor);

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail title font size.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileTitleFontSizeProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileTitleFontSize),
                typeof(double),
                typeof(ThumbnailMobileView),
                16d);

        /// <summary>
        /// Backing BindableProperty for the mobile thumbnail header separator color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileSeparatorColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileSeparatorColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.PaneBorderColor);

        /// <summary>
        /// Backing BindableProperty for the thumbnail card background color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileCardBackgroundColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileCardBackgroundColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.ThumbnailCardBackgroundColor);

        /// <summary>
        /// Backing BindableProperty for the thumbnail normal border color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileCardBorderColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileCardBorderColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.NormalThumbnailBorderColor);

        /// <summary>
        /// Backing BindableProperty for the back button normal background color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileBackButtonNormalBackgroundColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileBackButtonNormalBackgroundColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                Colors.Transparent);

        /// <summary>
        /// Backing BindableProperty for the back button normal foreground color.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileBackButtonNormalForegroundColorProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileBackButtonNormalForegroundColor),
                typeof(Color),
                typeof(ThumbnailMobileView),
                ThumbnailConstants.IconColor);

        /// <summary>
        /// Backing BindableProperty for the back button icon font size.
        /// </summary>
        public static readonly BindableProperty ThumbnailMobileBackButtonFontSizeProperty =
            BindableProperty.Create(
                nameof(ThumbnailMobileBackButtonFontSize),
                typeof(double),
                typeof(ThumbnailMobileView),
                24d);

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailMobileView"/> class.
        /// </summary>
        /// <param name="thumbnailManager">The thumbnail manager for generating thumbnails.</param>
        /// <param name="pdfViewer">The PDF viewer instance.</param>
        public ThumbnailMobileView(ThumbnailManager thumbnailManager, SfPdfViewer pdfViewer = null)
            : base()
        {
            m_thumbnailManager = thumbnailManager;
            m_pdfViewer = pdfViewer;

            InitializeView();
            // Attaches the theme resource keys to the bindable properties at construction. Until a
            // key resolves, the defaults from the property declarations stay in effect. That
            // method ignores its theme-name arguments, so empty strings suffice.
            OnControlThemeChanged(string.Empty, string.Empty);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile background color property for the view.
        /// </summary>
        public Color ThumbnailMobileBackgroundColor
        {
            // Like the other style properties, this one is read by bindings created with source:
            // this in the header and the item template, so setting it, or a theme resource change,
            // restyles existing cards.
            get => (Color)GetValue(ThumbnailMobileBackgroundColorProperty);
            set => SetValue(ThumbnailMobileBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile header background color property for the view.
        /// </summary>
        public Color ThumbnailMobileHeaderBackgroundColor
        {
            get => (Color)GetValue(ThumbnailMobileHeaderBackgroundColorProperty);
            set => SetValue(ThumbnailMobileHeaderBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile text color property for the view.
        /// </summary>
        public Color ThumbnailMobileTextColor
        {
            get => (Color)GetValue(ThumbnailMobileTextColorProperty);
            set => SetValue(ThumbnailMobileTextColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile page number text color property for the view.
        /// </summary>
        public Color ThumbnailMobilePageNumberTextColor
        {
            get => (Color)GetValue(ThumbnailMobilePageNumberTextColorProperty);
            set => SetValue(ThumbnailMobilePageNumberTextColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile title font size property for the view.
        /// </summary>
        public double ThumbnailMobileTitleFontSize
        {
            get => (double)GetValue(ThumbnailMobileTitleFontSizeProperty);
            set => SetValue(ThumbnailMobileTitleFontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile separator color property for the view.
        /// </summary>
        public Color ThumbnailMobileSeparatorColor
        {
            get => (Color)GetValue(ThumbnailMobileSeparatorColorProperty);
            set => SetValue(ThumbnailMobileSeparatorColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile card background color property for the view.
        /// </summary>
        public Color ThumbnailMobileCardBackgroundColor
        {
            get => (Color)GetValue(ThumbnailMobileCardBackgroundColorProperty);
            set => SetValue(ThumbnailMobileCardBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile card border color property for the view.
        /// </summary>
        public Color ThumbnailMobileCardBorderColor
        {
            get => (Color)GetValue(ThumbnailMobileCardBorderColorProperty);
            set => SetValue(ThumbnailMobileCardBorderColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile back button normal background color for the view.
        /// </summary>
        public Color ThumbnailMobileBackButtonNormalBackgroundColor
        {
            get => (Color)GetValue(ThumbnailMobileBackButtonNormalBackgroundColorProperty);
            set => SetValue(ThumbnailMobileBackButtonNormalBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile back button normal foreground color for the view.
        /// </summary>
        public Color ThumbnailMobileBackButtonNormalForegroundColor
        {
            get => (Color)GetValue(ThumbnailMobileBackButtonNormalForegroundColorProperty);
            set => SetValue(ThumbnailMobileBackButtonNormalForegroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the thumbnail mobile back button font size property for the view.
        /// </summary>
        public double ThumbnailMobileBackButtonFontSize
        {
            get => (double)GetValue(ThumbnailMobileBackButtonFontSizeProperty);
            set => SetValue(ThumbnailMobileBackButtonFontSizeProperty, value);
        }

        /// <summary>
        /// Gets the mobile thumbnail binding contexts.
        /// </summary>
        internal IReadOnlyList<ThumbnailItemBindingContext> ThumbnailItems => m_thumbnailItems;

        /// <summary>
        /// Initializes the mobile thumbnail view layout.
        /// </summary>
        private void InitializeView()
        {
            // Filling in both directions makes the view take the space its parent gives it, and
            // SizeChanged then reports the width used for the column count.
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
            InputTransparent = false;
            
            // Handle size changes to recalculate column layout
            SizeChanged += ThumbnailMobileView_SizeChanged;

            // Create main container
            var mainGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(56d) },
                    new RowDefinition { Height = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                InputTransparent = false
            };

            // Row 0 is the fixed 56-unit header and row 1 takes the rest for the list. The grid
            // background follows the themed background color.
            mainGrid.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackgroundColor, source: this);

            // Create header with back button and title
            var headerLayout = CreateHeader();
            mainGrid.Children.Add(headerLayout);
            Grid.SetRow(headerLayout, 0);

            // Create CollectionView for thumbnail list with virtualization
            m_thumbnailCollectionView = CreateThumbnailCollectionView(m_currentColumnCount);
            
            // The list starts with the default two columns; the first SizeChanged with a real
            // width recalculates the count.
            mainGrid.Children.Add(m_thumbnailCollectionView);
            Grid.SetRow(m_thumbnailCollectionView, 1);

            Children.Add(mainGrid);
        }

        /// <summary>
        /// Creates the header with back button and page name.
        /// </summary>
        private Grid CreateHeader()
        {
            // Five columns: a 24-unit leading gap, the 24-unit back glyph, a 16-unit gap, the
            // auto-sized title, and a star column that takes the remaining width.
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(24d) },
                    new ColumnDefinition { Width = new GridLength(24d) },
                    new ColumnDefinition { Width = new GridLength(16d) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            headerGrid.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileHeaderBackgroundColor, source: this);

            // Following the viewer's flow direction reverses the column order in right-to-left
            // layouts, which moves the back glyph and the title to the other side.
            if (m_pdfViewer != null)
            {
                headerGrid.SetBinding(VisualElement.FlowDirectionProperty, static (SfPdfViewer viewer) => viewer.FlowDirection, source: m_pdfViewer);
            }

            // Back button
            var backLabel = new Label
            {
                Text = "\uE72D",
                FontFamily = "MauiMaterialAssets",
                LineHeight = 1d,
                CharacterSpacing = 0.25,
                WidthRequest = 24d,
                HeightRequest = 24d,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAutoScalingEnabled = false,
                AutomationId = "ThumbnailMobileViewBack"
            };
            
            // The background, glyph size and glyph color follow the themed back-button properties;
            // the label itself is a fixed 24 by 24 square.
            backLabel.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackButtonNormalBackgroundColor, source: this);
            backLabel.SetBinding(Label.FontSizeProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackButtonFontSize, source: this);
            backLabel.SetBinding(Label.TextColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackButtonNormalForegroundColor, source: this);

            var backTapGesture = new TapGestureRecognizer();
            // A tap only asks the viewer to hide the thumbnail view; no state of this view
            // changes.
            backTapGesture.Tapped += (_, _) => HandleBackButtonPress();
            backLabel.GestureRecognizers.Add(backTapGesture);
            
            headerGrid.Children.Add(backLabel);
            // Column 1 leaves the 24-unit column 0 as leading padding.
            Grid.SetColumn(backLabel, 1);

            // Page name
            var pageNameLabel = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("PageThumbnails") ?? "Page Thumbnails",
                LineHeight = 1.5,
                CharacterSpacing = 0.15,
                FontAttributes = GetFontAttributes(500),
                WidthRequest = 127d,
                HeightRequest = 24d,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // The title size and color are themed. The text is the localized string, or the
            // literal fallback when the lookup returns null, and GetFontAttributes(500) makes it
            // bold.
            pageNameLabel.SetBinding(Label.FontSizeProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileTitleFontSize, source: this);
            pageNameLabel.SetBinding(Label.TextColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileTextColor, source: this);
            
            headerGrid.Children.Add(pageNameLabel);
            // Column 3 is Auto, so its width comes from the title's 127-unit width request.
            Grid.SetColumn(pageNameLabel, 3);

            // Separator line at bottom
            var separator = new BoxView
            {
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                InputTransparent = true
            };
            
            // A one-unit line pinned to the bottom of the header; InputTransparent lets taps pass
            // through it.
            separator.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileSeparatorColor, source: this);
            
            headerGrid.Children.Add(separator);
            Grid.SetColumn(separator, 0);
            // Spanning all five columns draws the line across the full header width.
            Grid.SetColumnSpan(separator, 5);

            return headerGrid;
        }

        /// <summary>
        /// Creates the CollectionView with virtualization and data binding.
        /// </summary>
        private CollectionView CreateThumbnailCollectionView(int columnCount)
        {
            // Selection is off because taps are handled by a gesture on each card. The 40-unit top
            // margin separates the first row from the header. The width request equals the exact
            // width of the columns plus their gaps, so HorizontalOptions.Center centers the grid.
            var collectionView = new CollectionView
            {
                ItemsSource = m_thumbnailItems,
                ItemsLayout = CreateItemsLayout(columnCount),
                ItemTemplate = CreateThumbnailTemplate(),
                SelectionMode = SelectionMode.None,
                WidthRequest = GetMobileThumbnailCollectionWidth(columnCount),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 40d, 0, 0),
                AutomationId = "ThumbnailMobileCollectionView"
            };
            
            collectionView.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackgroundColor, source: this);
            // Scrolled drives both the lazy image requests and the user-scroll state.
            collectionView.Scrolled += ThumbnailCollectionView_Scrolled;

            return collectionView;
        }

        /// <summary>
        /// Creates the vertical grid items layout for the given column count.
        /// </summary>
        private static GridItemsLayout CreateItemsLayout(int columnCount)
        {
            // Both gaps are 60 units. The same 60 appears in the column-count and width formulas,
            // so the three must change together.
            return new GridItemsLayout(columnCount, ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 60d,
                VerticalItemSpacing = 60d
            };
        }

        /// <summary>
        /// Handles responsive mobile thumbnail column layout recalculation on size change.
        /// </summary>
        private void ThumbnailMobileView_SizeChanged(object sender, EventArgs e)
        {
            // Width is the view's own width, so the column count follows the space given to the
            // whole view, not the list's current width request.
            UpdateResponsiveColumnLayout(Width);

            // Scrolling needs a measured list with items. When the list is not ready, the stored
            // waiting index survives for a later size change.
            if (m_thumbnailCollectionView == null ||
                m_thumbnailCollectionView.Width <= 0 ||
                m_thumbnailCollectionView.Height <= 0 ||
                m_thumbnailItems.Count == 0)
            {
                return;
            }

            // A waiting scroll target wins over the current page, so a target set before the list
            // was measured is applied on the first usable resize.
            int targetIndex = m_pendingScrollPageIndex ?? m_currentPageIndex;
            if (targetIndex >= 0 && targetIndex < m_thumbnailItems.Count)
            {
                QueueScrollThumbnailIntoView(targetIndex);
            }
        }

        /// <summary>
        /// Updates the mobile thumbnail view's responsive column layout.
        /// </summary>
        private void UpdateResponsiveColumnLayout(double availableWidth)
        {
            // A zero or negative width, as during early layout, keeps the current column count.
            if (m_thumbnailCollectionView == null || availableWidth <= 0)
            {
                return;
            }

            var columnCount = GetResponsiveMobileColumnCount(availableWidth);
            // When the count is unchanged, only the width request is reapplied; the layout,
            // visible range and waiting scroll stay as they are.
            if (columnCount == m_currentColumnCount)
            {
                m_thumbnailCollectionView.WidthRequest = GetMobileThumbnailCollectionWidth(columnCount);
                return;
            }

            // The old visible range no longer matches item positions, so it is reset and the next
            // Scrolled event counts as new.
            m_lastVisibleFirstIndex = -1;
            m_lastVisibleLastIndex = -1;
            // Any waiting target is dropped, and the list is re-anchored to the current page under
            // the new layout.
            m_pendingScrollPageIndex = null;
            m_currentColumnCount = columnCount;
            m_thumbnailCollectionView.ItemsLayout = CreateItemsLayout(columnCount);
            m_thumbnailCollectionView.WidthRequest = GetMobileThumbnailCollectionWidth(columnCount);

            QueueScrollThumbnailIntoView(m_currentPageIndex);
        }

        /// <summary>
        /// Gets the supported mobile thumbnail column count for the available width.
        /// </summary>
        private static int GetResponsiveMobileColumnCount(double availableWidth)
        {
            // A non-positive width falls back to the default two columns.
            if (availableWidth <= 0)
            {
                return 2;
            }

            // Each column except the last needs its 132-unit item plus a 60-unit gap, so n columns
            // fit when n × 192 − 60 ≤ width. A width of 400 gives floor(460 / 192) = 2, and a
            // width of 800 gives floor(860 / 192) = 4.
            var columnTrackWidth = GetMobileThumbnailColumnWidth() + 60d;
            var resolvedColumnCount = (int)Math.Floor((availableWidth + 60d) / columnTrackWidth);

            // The result is kept between 1 and 6 columns, so a narrow view still shows one column
            // and a very wide one stops at a 1092-unit grid.
            return Math.Clamp(resolvedColumnCount, 1, 6);
        }

        /// <summary>
        /// Gets the mobile thumbnail item width used by both the items layout and collection width.
        /// </summary>
        private static double GetMobileThumbnailColumnWidth()
        {
            // Math.Max(100, 132) always evaluates to 132, so every width formula here uses a
            // 132-unit column.
            return Math.Max(100d, 132d);
        }

        /// <summary>
        /// Gets the full mobile thumbnail collection width for a column count and shared spacing.
        /// </summary>
        private static double GetMobileThumbnailCollectionWidth(int columnCount)
        {
            // Gaps sit only between columns. Two columns give 2 × 132 + 60 = 324, four give 4 ×
            // 132 + 3 × 60 = 708, and one column is just 132.
            var totalSpacing = columnCount > 1
                ? 60d * (columnCount - 1)
                : 0;

            return (GetMobileThumbnailColumnWidth() * columnCount) + totalSpacing;
        }
        
        /// <summary>
        /// Creates the elevation shadow used by mobile thumbnail cards.
        /// </summary>
        /// <returns>The configured thumbnail card shadow.</returns>
        private static Shadow CreateThumbnailCardShadow()
        {
            // Returns a new instance on each call, so the shadow refresh in the item template can
            // assign a fresh one: black, one unit downward, radius 3, 15% opacity.
            return new Shadow
            {
                Brush = new SolidColorBrush(Colors.Black),
                Offset = new Point(0d, 1d),
                Radius = 3f,
                Opacity = 0.15f
            };
        }

        /// <summary>
        /// Creates the data template for thumbnail items in mobile view.
        /// </summary>
        private DataTemplate CreateThumbnailTemplate()
        {
            // The factory runs each time the CollectionView creates an item container, and it
            // builds the card without an item. Bindings with source: this follow the view's themed
            // properties. Bindings without a source resolve against the
            // ThumbnailItemBindingContext that becomes the container's BindingContext.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start
                };

                grid.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileBackgroundColor, source: this);

                var cardStack = new VerticalStackLayout
                {
                    Spacing = 4d,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                
                // The stack, container, card and highlight all take their size from the item's
                // MobileThumbnailImageWidth and MobileThumbnailImageHeight, so the four layers
                // stay the same size as the item's dimensions change.
                cardStack.SetBinding(VisualElement.WidthRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageWidth);

                var thumbnailContainer = new Grid
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                
                thumbnailContainer.SetBinding(VisualElement.WidthRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageWidth);
                thumbnailContainer.SetBinding(VisualElement.HeightRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageHeight);

                // The literal 100 by 132 request is followed by bindings to the item's own width
                // and height on the same properties.
                var cardBorder = new Border
                {
                    WidthRequest = 100d,
                    HeightRequest = 132d,
                    Padding = 0,
                    StrokeThickness = 0d,
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius(4d)
                    },
                    Shadow = CreateThumbnailCardShadow(),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Content = new Image
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill
                    }
                };

                cardBorder.SetBinding(VisualElement.WidthRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageWidth);
                cardBorder.SetBinding(VisualElement.HeightRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageHeight);
                cardBorder.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileCardBackgroundColor, source: this);
                cardBorder.SetBinding(Border.StrokeProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileCardBorderColor, source: this);

                // The image background matches the card color, so any area the AspectFit image
                // leaves uncovered blends with the card.
                if (cardBorder.Content is Image shadowImage)
                {
                    shadowImage.SetBinding(VisualElement.BackgroundColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobileCardBackgroundColor, source: this);
                }

                // Closure state per container: the size the shadow was last refreshed for (-1
                // means never), and a counter that identifies the newest refresh.
                double shadowWidth = -1;
                double shadowHeight = -1;
                int shadowRefreshVersion = 0;

                // Some mobile renderers recalculate the rounded card layout only at creation time,
                // which can leave the shadow cached at an older size. Reapplying the shadow
                // after the real card size is available gives it a deterministic refresh point
                // without changing the rounded clipping behavior used to keep the shadow contained.
                cardBorder.SizeChanged += (_, _) =>
                {
                    // Nothing happens until the card has a real size, or when both sides changed
                    // by less than 0.01 from the last refreshed size. Layout passes that do not
                    // resize the card therefore trigger no refresh.
                    if (cardBorder.Width <= 0 ||
                        cardBorder.Height <= 0 ||
                        (Math.Abs(cardBorder.Width - shadowWidth) < 0.01 &&
                         Math.Abs(cardBorder.Height - shadowHeight) < 0.01))
                    {
                        return;
                    }

                    shadowWidth = cardBorder.Width;
                    shadowHeight = cardBorder.Height;
                    // The counter value captured here lets the dispatched callback tell whether a
                    // newer resize has started its own refresh.
                    int refreshVersion = ++shadowRefreshVersion;

                    // The shadow is removed now and reassigned on a later dispatcher turn, not
                    // inside this handler.
                    cardBorder.ClearValue(VisualElement.ShadowProperty);
                    cardBorder.Dispatcher.Dispatch(() =>
                    {
                        // Only the latest refresh applies, and only while the card still has a
                        // positive size. Two resizes in a row set the counter to 1 and then 2, so
                        // the first callback sees 1 ≠ 2 and does nothing.
                        if (refreshVersion == shadowRefreshVersion &&
                            cardBorder.Width > 0 &&
                            cardBorder.Height > 0)
                        {
                            cardBorder.Shadow = CreateThumbnailCardShadow();
                        }
                    });
                };

                if (cardBorder.Content is Image image)
                {
                    // The source is the item's ThumbnailImage, which stays null for a placeholder
                    // until UpdateThumbnailImage sets it.
                    image.SetBinding(Image.SourceProperty, static (ThumbnailItemBindingContext item) => item.ThumbnailImage);
                }

                // An overlay in the same grid cell as the card. InputTransparent lets taps through
                // to the card stack underneath.
                var highlightBorder = new Border
                {
                    Padding = 0,
                    InputTransparent = true,
                    BackgroundColor = Colors.Transparent,
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = new CornerRadius(4d)
                    },
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                
                highlightBorder.SetBinding(VisualElement.WidthRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageWidth);
                highlightBorder.SetBinding(VisualElement.HeightRequestProperty, static (ThumbnailItemBindingContext item) => item.MobileThumbnailImageHeight);
                // Shown only for the current page; the converters turn IsCurrentPage into the
                // stroke color and thickness.
                highlightBorder.SetBinding(VisualElement.IsVisibleProperty, static (ThumbnailItemBindingContext item) => item.IsCurrentPage);
                highlightBorder.SetBinding(Border.StrokeProperty, static (ThumbnailItemBindingContext item) => item.IsCurrentPage, converter: new BoolToHighlightColorConverter());
                highlightBorder.SetBinding(Border.StrokeThicknessProperty, static (ThumbnailItemBindingContext item) => item.IsCurrentPage, converter: new BoolToThumbnailBorderThicknessConverter());

                // Add card to thumbnail container
                thumbnailContainer.Children.Add(cardBorder);
                // Children added later draw on top, so the highlight outline sits over the card.
                thumbnailContainer.Children.Add(highlightBorder);

                // Page number label
                var pageNumberLabel = new Label
                {
                    FontSize = 14d,
                    LineHeight = 1.4285714285714286,
                    CharacterSpacing = 0.1,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                
                // The page number color is themed and the text comes from the item's
                // FormattedPageNumber. The 1.4285714285714286 line height times the 14 font size
                // gives a 20-unit line.
                pageNumberLabel.SetBinding(Label.TextColorProperty, static (ThumbnailMobileView view) => view.ThumbnailMobilePageNumberTextColor, source: this);
                pageNumberLabel.SetBinding(Label.TextProperty, static (ThumbnailItemBindingContext item) => item.FormattedPageNumber);

                // Add thumbnail container and label to card stack
                cardStack.Children.Add(thumbnailContainer);
                cardStack.Children.Add(pageNumberLabel);
                
                // Add tap gesture to the whole card
                var tapGesture = new TapGestureRecognizer();
                // The item is read from the stack's BindingContext at tap time, because the
                // template was built without one and whichever item is bound at that moment is the
                // one to open.
                tapGesture.Tapped += (_, _) =>
                {
                    if (cardStack.BindingContext is ThumbnailItemBindingContext context)
                    {
                        NavigateToThumbnailPage(context);
                    }
                };
                cardStack.GestureRecognizers.Add(tapGesture);

                grid.Children.Add(cardStack);
                
                // Each container carries its item's AutomationId, which LoadThumbnails sets to
                // ThumbnailItem_ followed by the one-based page number.
                grid.SetBinding(VisualElement.AutomationIdProperty, static (ThumbnailItemBindingContext item) => item.AutomationId);

                return grid;
            });
        }

        /// <summary>
        /// Gets the font attributes for the specified font weight.
        /// </summary>
        private static FontAttributes GetFontAttributes(int fontWeight)
        {
            // Maps a numeric weight onto the two available attributes: 500 or more is bold,
            // anything lighter is none.
            return fontWeight >= 500 ? FontAttributes.Bold : FontAttributes.None;
        }

        /// <summary>
        /// Navigates to a thumbnail page.
        /// </summary>
        private void NavigateToThumbnailPage(ThumbnailItemBindingContext context)
        {
            // PageNumber is one-based, while the list and the highlight use zero-based indices.
            int pageIndex = context.PageNumber - 1;

            // Clearing the waiting target makes an already queued 150 ms scroll callback return
            // without scrolling, and the highlight is moved with scrolling turned off.
            m_pendingScrollPageIndex = null;
            UpdateCurrentPage(pageIndex, scrollIntoView: false);

            // GoToPage receives the one-based number; after that the thumbnail view is hidden, the
            // same way the back glyph hides it.
            m_pdfViewer?.GoToPage(context.PageNumber);

            // Close the thumbnail view
            if (m_pdfViewer != null)
            {
                m_pdfViewer.IsThumbnailViewVisible = false;
            }
        }

        /// <summary>
        /// Populates the collection with placeholder items for all pages in the document.
        /// Placeholders are created immediately; thumbnail images are generated lazily
        /// for visible items only, providing memory-efficient virtualization.
        /// </summary>
        /// <param name="pageCount">The total number of pages.</param>
        public void LoadThumbnails(int pageCount)
        {
            // Clearing first means a second call replaces the whole list, and earlier items are
            // dropped from the collection.
            m_thumbnailItems.Clear();

            // Pre-populate all items with null images (placeholders/shimmer will show initially)
            for (int i = 0; i < pageCount; i++)
            {
                // Every page gets a placeholder with a null image, and only the item at the
                // current index starts highlighted. For a pageCount of 0 or less the list stays
                // empty.
                m_thumbnailItems.Add(new ThumbnailItemBindingContext
                {
                    PageNumber = i + 1,
                    ThumbnailImage = null,
                    IsCurrentPage = i == m_currentPageIndex,
                    AutomationId = $"ThumbnailItem_{i + 1}"
                });
            }

            // Initialize dimension tracking for shimmer loader heights
            m_thumbnailManager?.InitializeThumbnailDimensions(m_thumbnailItems);

            // Apply any pending scroll
            if (m_pendingScrollPageIndex.HasValue)
            {
                // A target remembered while the list was empty is consumed here. It is cleared
                // first, then UpdateCurrentPage highlights it and queues it again as the scroll
                // target. A target beyond the new page count is discarded.
                int pendingIndex = m_pendingScrollPageIndex.Value;
                m_pendingScrollPageIndex = null;

                if (pendingIndex >= 0 && pendingIndex < m_thumbnailItems.Count)
                {
                    UpdateCurrentPage(pendingIndex, scrollIntoView: true);
                }
            }
            else if (m_currentPageIndex >= 0 && m_currentPageIndex < m_thumbnailItems.Count)
            {
                // Without a stored target the list is still scrolled to the current page. Once
                // that scroll runs, it also requests images for the pages around it.
                QueueScrollThumbnailIntoView(m_currentPageIndex);
            }
        }

        /// <summary>
        /// Updates the current page highlight in the mobile thumbnail list.
        /// </summary>
        public void UpdateCurrentPage(int pageIndex)
        {
            // The public entry point always scrolls the new page into view.
            UpdateCurrentPage(pageIndex, scrollIntoView: true);
        }

        internal void BringThumbnailIntoView(int pageIndex)
        {
            // Negative indices are ignored. While the list is empty, the index is stored both as
            // the current page and as the waiting target, so LoadThumbnails highlights and scrolls
            // to it once pages exist.
            if (pageIndex < 0)
            {
                return;
            }

            if (m_thumbnailItems.Count == 0)
            {
                m_currentPageIndex = pageIndex;
                m_pendingScrollPageIndex = pageIndex;
                return;
            }

            // An index past the last page of a loaded list is ignored, and the highlight is left
            // unchanged.
            if (pageIndex >= m_thumbnailItems.Count)
            {
                return;
            }

            UpdateCurrentPage(pageIndex, scrollIntoView: true);
        }

        private void UpdateCurrentPage(int pageIndex, bool scrollIntoView)
        {
            // An out-of-range index changes nothing, including the highlight.
            if (pageIndex < 0 || pageIndex >= m_thumbnailItems.Count)
            {
                return;
            }

            // Clearing uses the old index, so it must run before the index is overwritten.
            ClearCurrentPageHighlight();
            m_currentPageIndex = pageIndex;
            m_thumbnailItems[pageIndex].IsCurrentPage = true;

            if (scrollIntoView)
            {
                QueueScrollThumbnailIntoView(pageIndex);
            }
        }

        private void ClearCurrentPageHighlight()
        {
            // The range check covers an index left beyond the end, such as one stored while the
            // list was empty.
            if (m_currentPageIndex >= 0 && m_currentPageIndex < m_thumbnailItems.Count)
            {
                m_thumbnailItems[m_currentPageIndex].IsCurrentPage = false;
            }
        }

        /// <summary>
        /// Performs the actual jump; callers reach it through QueueScrollThumbnailIntoView and
        /// ExecuteProgrammaticScroll.
        /// </summary>
        private void ScrollThumbnailIntoView(int pageIndex)
        {
            if (m_thumbnailCollectionView == null || pageIndex < 0 || pageIndex >= m_thumbnailItems.Count)
            {
                return;
            }

            // The target is remembered for the settle callback. Images from two pages before to
            // six pages after it are requested before the jump, so they are already on their way
            // when the list lands.
            m_programmaticScrollTargetPageIndex = pageIndex;
            QueueThumbnailGeneration(BuildProgrammaticGenerationRange(pageIndex));
            // ScrollToPosition.Start places the target's row at the top, without animation.
            m_thumbnailCollectionView.ScrollTo(pageIndex, position: ScrollToPosition.Start, animate: false);
        }

        private void QueueScrollThumbnailIntoView(int pageIndex)
        {
            // Requests made while the user is scrolling are dropped, as are out-of-range indices.
            if (pageIndex < 0 || pageIndex >= m_thumbnailItems.Count || m_isThumbnailScrolling)
            {
                return;
            }

            // The newest request always replaces the stored target, even when a callback is
            // already queued. Requests for pages 3 and then 7 within 150 ms scroll once, to 7.
            m_pendingScrollPageIndex = pageIndex;

            if (m_isThumbnailAutoScrollQueued)
            {
                return;
            }

            m_isThumbnailAutoScrollQueued = true;
            // The 150 ms delay lets layout and further requests settle before a single scroll
            // runs.
            Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(150), () =>
            {
                m_isThumbnailAutoScrollQueued = false;

                // A user scroll, a cleared target or a missing list cancels the scroll.
                if (m_isThumbnailScrolling ||
                    !m_pendingScrollPageIndex.HasValue ||
                    m_thumbnailCollectionView == null)
                {
                    return;
                }

                // An unmeasured list keeps the target stored, so the next SizeChanged can retry
                // it.
                if (m_thumbnailCollectionView.Width <= 0 ||
                    m_thumbnailCollectionView.Height <= 0)
                {
                    return;
                }

                int pendingPageIndex = m_pendingScrollPageIndex.Value;
                ExecuteProgrammaticScroll(() => ScrollThumbnailIntoView(pendingPageIndex));
                // The target is cleared only after the scroll call. A Scrolled event raised while
                // ScrollTo runs still sees a waiting target, and later ones see the
                // programmatic-scroll flag.
                m_pendingScrollPageIndex = null;
            });
        }

        /// <summary>
        /// Handles CollectionView scroll events to lazily generate visible thumbnail images.
        /// </summary>
        private void ThumbnailCollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Collects the reported range, clamped to valid item indices. With an empty list, or a
            // reported range outside the items, the result is empty and the event is ignored.
            var visibleIndices = new List<int>();
            int firstVisible = Math.Max(0, e.FirstVisibleItemIndex);
            int lastVisible = Math.Min(m_thumbnailItems.Count - 1, e.LastVisibleItemIndex);

            for (int i = firstVisible; i <= lastVisible; i++)
            {
                visibleIndices.Add(i);
            }

            if (visibleIndices.Count == 0)
            {
                return;
            }

            // The latest visible range is stored before any later early return, so settle
            // callbacks see where the list ended up even when this event is otherwise ignored.
            m_latestVisibleThumbnailIndices = visibleIndices;

            int newFirstIndex = visibleIndices[0];
            int newLastIndex = visibleIndices[^1];

            // Events that repeat the previous first and last index are dropped, so scroll offsets
            // within the same rows cause no work.
            if (newFirstIndex == m_lastVisibleFirstIndex && newLastIndex == m_lastVisibleLastIndex)
            {
                return;
            }

            m_lastVisibleFirstIndex = newFirstIndex;
            m_lastVisibleLastIndex = newLastIndex;

            // While a programmatic scroll is running, queued or waiting, the event is taken as its
            // side effect and not as a user scroll.
            if (m_isProgrammaticScrollInProgress ||
                m_isThumbnailAutoScrollQueued ||
                m_pendingScrollPageIndex.HasValue)
            {
                return;
            }

            // This is a user scroll: scrolling is marked and only the visible items are requested
            // now; the wider range follows once scrolling stops.
            BeginThumbnailScroll();
            QueueThumbnailGeneration(visibleIndices);
        }

        private void BeginThumbnailScroll()
        {
            // Each event restarts the 250 ms idle timer by bumping the version. Only the callback
            // whose version is still current clears the scrolling flag.
            m_isThumbnailScrolling = true;
            m_pendingScrollPageIndex = null;

            int idleVersion = ++m_scrollIdleVersion;
            Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(250), () =>
            {
                if (idleVersion != m_scrollIdleVersion)
                {
                    return;
                }

                m_isThumbnailScrolling = false;

                if (m_latestVisibleThumbnailIndices is { Count: > 0 } latestVisibleIndices)
                {
                    // Once scrolling has stopped, the visible items plus up to twelve pages on
                    // either side are requested.
                    QueueThumbnailGeneration(BuildThumbnailGenerationRange(latestVisibleIndices));
                }
            });
        }

        private void ExecuteProgrammaticScroll(Action scrollAction)
        {
            // The flag keeps Scrolled from treating the jump's own events as user scrolling.
            // Clearing the latest range discards positions from before the jump.
            m_isProgrammaticScrollInProgress = true;
            m_latestVisibleThumbnailIndices = null;

            scrollAction.Invoke();

            // After 300 ms the flag is released, and the target's neighbourhood is merged with the
            // extended range around where the list settled: target range first, duplicates
            // removed, one request. Target 10 with rows 10–15 visible in 100 pages gives 8–16,
            // then 17–27, then 7 down to 0.
            Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(300), () =>
            {
                m_isProgrammaticScrollInProgress = false;

                var combinedGenerationIndices = new List<int>();
                var seenIndices = new HashSet<int>();

                if (m_programmaticScrollTargetPageIndex is int targetPageIndex)
                {
                    foreach (int index in BuildProgrammaticGenerationRange(targetPageIndex))
                    {
                        if (seenIndices.Add(index))
                        {
                            combinedGenerationIndices.Add(index);
                        }
                    }
                }

                if (m_latestVisibleThumbnailIndices != null)
                {
                    foreach (int index in BuildThumbnailGenerationRange(m_latestVisibleThumbnailIndices))
                    {
                        if (seenIndices.Add(index))
                        {
                            combinedGenerationIndices.Add(index);
                        }
                    }
                }

                // The target is consumed, so a later settle without a new jump requests nothing
                // for it.
                m_programmaticScrollTargetPageIndex = null;

                if (combinedGenerationIndices.Count > 0)
                {
                    QueueThumbnailGeneration(combinedGenerationIndices);
                }
            });
        }

        private void QueueThumbnailGeneration(IReadOnlyList<int> generationIndices)
        {
            // The last request wins: a newer list replaces an older one that has not been sent
            // yet.
            m_pendingVisibleThumbnailIndices = generationIndices;

            if (m_isVisibleThumbnailGenerationQueued)
            {
                return;
            }

            m_isVisibleThumbnailGenerationQueued = true;
            // One 50 ms callback per burst sends whatever list is newest at that moment, then
            // frees the slot for the next request.
            Dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(50), () =>
            {
                m_isVisibleThumbnailGenerationQueued = false;
                var pendingIndices = m_pendingVisibleThumbnailIndices;
                m_pendingVisibleThumbnailIndices = null;

                // A null or empty list, as left by ClearThumbnails, sends nothing.
                if (pendingIndices == null || pendingIndices.Count == 0)
                {
                    return;
                }
                m_thumbnailManager?.StartGenerationAsync(m_thumbnailItems, pendingIndices);
            });
        }

        /// <summary>
        /// Returns pages from two before to six after the target, clipped to the list. Index 10 of
        /// 100 gives 8 to 16, index 0 gives 0 to 6, and an invalid index gives an empty list.
        /// </summary>
        private IReadOnlyList<int> BuildProgrammaticGenerationRange(int pageIndex)
        {
            var generationIndices = new List<int>();
            if (pageIndex < 0 || pageIndex >= m_thumbnailItems.Count)
            {
                return generationIndices;
            }

            int start = Math.Max(0, pageIndex - 2);
            int end = Math.Min(m_thumbnailItems.Count - 1, pageIndex + 6);

            for (int index = start; index <= end; index++)
            {
                generationIndices.Add(index);
            }

            return generationIndices;
        }

        /// <summary>
        /// Puts the visible indices first, then up to twelve following pages in ascending order,
        /// then up to twelve preceding pages counting down, with no duplicates. Visible 20 to 25 of
        /// 100 gives 20–25, 26–37, then 19 down to 8.
        /// </summary>
        private IReadOnlyList<int> BuildThumbnailGenerationRange(IReadOnlyList<int> visibleIndices)
        {
            var generationIndices = new List<int>();
            if (visibleIndices.Count == 0 || m_thumbnailItems.Count == 0)
            {
                return generationIndices;
            }

            var seenIndices = new HashSet<int>();

            foreach (int index in visibleIndices)
            {
                if (index < 0 || index >= m_thumbnailItems.Count)
                {
                    continue;
                }

                if (seenIndices.Add(index))
                {
                    generationIndices.Add(index);
                }
            }

            // First and last are taken by position, so the input must be in ascending order, as
            // the Scrolled handler produces it.
            int firstVisible = visibleIndices[0];
            int lastVisible = visibleIndices[^1];
            int upperBound = Math.Min(m_thumbnailItems.Count - 1, lastVisible + 12);
            int lowerBound = Math.Max(0, firstVisible - 12);

            for (int index = lastVisible + 1; index <= upperBound; index++)
            {
                if (seenIndices.Add(index))
                {
                    generationIndices.Add(index);
                }
            }

            for (int index = firstVisible - 1; index >= lowerBound; index--)
            {
                if (seenIndices.Add(index))
                {
                    generationIndices.Add(index);
                }
            }

            return generationIndices;
        }

        /// <summary>
        /// Updates the thumbnail image when it's generated.
        /// </summary>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="imageSource">The thumbnail image source.</param>
        public void UpdateThumbnailImage(int pageIndex, ImageSource imageSource)
        {
            // Null images and out-of-range indices are ignored, so this path never turns a loaded
            // thumbnail back into a placeholder.
            if (pageIndex >= 0 && pageIndex < m_thumbnailItems.Count && imageSource != null)
            {
                m_thumbnailItems[pageIndex].ThumbnailImage = imageSource;
            }
        }

        internal void ClearThumbnails()
        {
            // Bumping the version makes an outstanding scroll-idle callback return without
            // requesting images.
            m_scrollIdleVersion++;

            // Each item's image is released before the items are removed from the collection.
            foreach (var thumbnailItem in m_thumbnailItems)
            {
                thumbnailItem.ThumbnailImage = null;
            }

            m_thumbnailItems.Clear();
            // All scroll, highlight and generation state returns to its initial value. As long as
            // nothing new is set in the meantime, callbacks already dispatched find no target or
            // index list to act on.
            m_currentPageIndex = 0;
            m_currentColumnCount = 2;
            m_lastVisibleFirstIndex = -1;
            m_lastVisibleLastIndex = -1;
            m_pendingScrollPageIndex = null;
            m_programmaticScrollTargetPageIndex = null;
            m_pendingVisibleThumbnailIndices = null;
            m_latestVisibleThumbnailIndices = null;
            m_isThumbnailAutoScrollQueued = false;
            m_isVisibleThumbnailGenerationQueued = false;
            m_isThumbnailScrolling = false;
            m_isProgrammaticScrollInProgress = false;

            if (m_thumbnailCollectionView != null)
            {
                // The collection view is pointed at the same collection again, with the default
                // two-column layout and width; the next size change recalculates the column count.
                m_thumbnailCollectionView.ItemsSource = m_thumbnailItems;
                m_thumbnailCollectionView.ItemsLayout = CreateItemsLayout(2);
                m_thumbnailCollectionView.WidthRequest = GetMobileThumbnailCollectionWidth(2);
            }
        }

        /// <summary>
        /// Handles the back button press.
        /// </summary>
        internal void HandleBackButtonPress()
        {
            // Close the thumbnail view
            if (m_pdfViewer != null)
            {
                // Hiding is left to the viewer; without a viewer the back tap does nothing.
                m_pdfViewer.IsThumbnailViewVisible = false;
            }
        }

        /// <summary>
        /// Handles the theme changes of the view.
        /// </summary>
        /// <param name="color">The color.</param>
        public void OnThemeChanged(string color)
        {
        }

        /// <summary>
        /// Handles the control theme changes of the view.
        /// </summary>
        /// <param name="oldTheme">The old theme.</param>
        /// <param name="newTheme">The new theme.</param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Each property is tied to a theme resource key with SetDynamicResource, so its value
            // follows the active theme. The pane background key feeds both the view background and
            // the header background.
            SetDynamicResource(ThumbnailMobileBackgroundColorProperty, "SfPdfViewerThumbnailPaneBackgroundColor");
            SetDynamicResource(ThumbnailMobileHeaderBackgroundColorProperty, "SfPdfViewerThumbnailPaneBackgroundColor");
            SetDynamicResource(ThumbnailMobileTextColorProperty, "SfPdfViewerThumbnailPaneTitleTextColor");
            SetDynamicResource(ThumbnailMobilePageNumberTextColorProperty, "SfPdfViewerThumbnailPageNumberTextColor");
            SetDynamicResource(ThumbnailMobileTitleFontSizeProperty, "SfPdfViewerThumbnailPaneTitleFontSize");
            SetDynamicResource(ThumbnailMobileSeparatorColorProperty, "SfPdfViewerThumbnailPaneHeaderSeparatorColor");
            SetDynamicResource(ThumbnailMobileCardBackgroundColorProperty, "SfPdfViewerThumbnailCardBackgroundColor");
            SetDynamicResource(ThumbnailMobileCardBorderColorProperty, "SfPdfViewerNormalThumbnailCardBorderColor");
            SetDynamicResource(ThumbnailMobileBackButtonNormalBackgroundColorProperty, "SfPdfViewerThumbnailPaneBackButtonNormalBackgroundColor");
            SetDynamicResource(ThumbnailMobileBackButtonNormalForegroundColorProperty, "SfPdfViewerThumbnailPaneBackButtonNormalForegroundColor");
            SetDynamicResource(ThumbnailMobileBackButtonFontSizeProperty, "SfPdfViewerThumbnailPaneBackButtonFontSize");
        }

        /// <summary>
        /// Handles the common theme changes of the view.
        /// </summary>
        /// <param name="oldTheme">The old theme.</param>
        /// <param name="newTheme">The new theme.</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }
    }
}
