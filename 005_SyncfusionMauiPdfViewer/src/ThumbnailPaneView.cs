/*
 * Shows a side pane of page thumbnails and keeps it in step with the viewer. LoadThumbnails fills
 * an observable list with one binding item per page, which the CollectionView displays through
 * CreateItem, then hands that list to the ThumbnailManager for sizing and rendering. Scroll events
 * and BringThumbnailIntoView ask the manager to render only the indices in view. UpdateCurrentPage
 * and item taps move the single highlighted item, which m_currentPageIndex tracks. A tap also
 * sends the viewer to that page.
 */
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop side pane of page thumbnails: one item per page, the current page highlighted, a tap goes to the page.
    /// Images are rendered by the <see cref="ThumbnailManager"/> for the items shown.
    /// </summary>
    internal class ThumbnailPaneView : ContentView
    {
        readonly System.Collections.ObjectModel.ObservableCollection<ThumbnailItemBindingContext> m_thumbnailItems = new();
        readonly ThumbnailManager m_thumbnailManager;
        readonly SfPdfViewer m_pdfViewer;
        readonly CollectionView m_collectionView;
        /// <summary>
        /// Zero-based index of the highlighted item. It starts at 0 and is kept across reloads, so
        /// after a LoadThumbnails with fewer pages than this index, no item is highlighted.
        /// </summary>
        int m_currentPageIndex;

        internal ThumbnailPaneView(ThumbnailManager thumbnailManager, SfPdfViewer pdfViewer)
        {
            this.m_thumbnailManager = thumbnailManager;
            this.m_pdfViewer = pdfViewer;
            this.WidthRequest = ThumbnailConstants.CollapsedPaneWidth;
            this.m_collectionView = new CollectionView
            {
                ItemsSource = this.m_thumbnailItems,
                SelectionMode = SelectionMode.None,
                ItemTemplate = new DataTemplate(this.CreateItem),
            };
            // Scrolling is what triggers rendering of items as they appear; ClearThumbnails
            // detaches this handler.
            this.m_collectionView.Scrolled += this.OnScrolled;
            this.Content = new Border
            {
                Stroke = ThumbnailConstants.PaneBorderColor,
                StrokeThickness = ThumbnailConstants.PaneBorderThickness,
                Padding = new Thickness(0, ThumbnailConstants.PaneTopContentPadding, 0, 0),
                Content = this.m_collectionView,
            };
        }

        /// <summary>
        /// Makes one item per page (images come as they are rendered) and starts rendering them.
        /// </summary>
        internal void LoadThumbnails(int pageCount)
        {
            this.m_thumbnailItems.Clear();
            for (int i = 0; i < pageCount; i++)
            {
                this.m_thumbnailItems.Add(new ThumbnailItemBindingContext
                {
                    PageNumber = i + 1,
                    IsCurrentPage = i == this.m_currentPageIndex,
                    AutomationId = $"ThumbnailItem_{i + 1}",
                });
            }

            // Dimensions are set on the items before generation starts. The generation task is not
            // awaited, so loading returns at once.
            this.m_thumbnailManager.InitializeThumbnailDimensions(this.m_thumbnailItems);
            _ = this.m_thumbnailManager.StartGenerationAsync(this.m_thumbnailItems);
        }

        /// <summary>
        /// Highlights the page (zero-based) as the current one.
        /// </summary>
        internal void UpdateCurrentPage(int pageIndex)
        {
            // Out-of-range requests are ignored and leave the current highlight unchanged.
            if (pageIndex < 0 || pageIndex >= this.m_thumbnailItems.Count)
            {
                return;
            }

            // The stored index is checked again because the list may have been reloaded with fewer
            // pages since it was set.
            if (this.m_currentPageIndex >= 0 && this.m_currentPageIndex < this.m_thumbnailItems.Count)
            {
                this.m_thumbnailItems[this.m_currentPageIndex].IsCurrentPage = false;
            }

            this.m_currentPageIndex = pageIndex;
            this.m_thumbnailItems[pageIndex].IsCurrentPage = true;
        }

        /// <summary>
        /// Scrolls the pane so the page's thumbnail shows, rendering it first.
        /// </summary>
        internal void BringThumbnailIntoView(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= this.m_thumbnailItems.Count)
            {
                return;
            }

            // Only this one index is requested, and before the scroll, so the target's image does
            // not wait for the scroll event to ask for it.
            _ = this.m_thumbnailManager.StartGenerationAsync(this.m_thumbnailItems, new[] { pageIndex });
            this.m_collectionView.ScrollTo(pageIndex, position: ScrollToPosition.MakeVisible, animate: false);
        }

        internal void ClearThumbnails()
        {
            this.m_collectionView.Scrolled -= this.OnScrolled;
            // Emptying the observable collection also empties the CollectionView bound to it.
            this.m_thumbnailItems.Clear();
        }

        /// <summary>
        /// Renders the thumbnails that scrolled into view first.
        /// </summary>
        void OnScrolled(object? sender, ItemsViewScrolledEventArgs e)
        {
            // The reported range is clamped to the list. For example, first 3 and last 7 on a
            // 20-page list give Range(3, 5), that is indices 3 through 7. An empty list gives last
            // -1, so nothing is requested.
            int first = Math.Max(0, e.FirstVisibleItemIndex), last = Math.Min(this.m_thumbnailItems.Count - 1, e.LastVisibleItemIndex);
            if (last >= first)
            {
                _ = this.m_thumbnailManager.StartGenerationAsync(this.m_thumbnailItems, Enumerable.Range(first, last - first + 1).ToList());
            }
        }

        View CreateItem()
        {
            var image = new Image { Aspect = Aspect.AspectFit };
            image.SetBinding(Image.SourceProperty, static (ThumbnailItemBindingContext item) => item.ThumbnailImage);
            image.SetBinding(VisualElement.WidthRequestProperty, static (ThumbnailItemBindingContext item) => item.ThumbnailImageWidth);
            image.SetBinding(VisualElement.HeightRequestProperty, static (ThumbnailItemBindingContext item) => item.ThumbnailImageHeight);
            var card = new Border { Content = image, StrokeThickness = 1, HorizontalOptions = LayoutOptions.Center };
            // Both the border's colour and its thickness follow IsCurrentPage through converters,
            // so setting that flag in UpdateCurrentPage is enough to repaint the highlight.
            card.SetBinding(Border.StrokeProperty, static (ThumbnailItemBindingContext item) => item.IsCurrentPage, converter: new BoolToHighlightColorConverter());
            card.SetBinding(Border.StrokeThicknessProperty, static (ThumbnailItemBindingContext item) => item.IsCurrentPage, converter: new BoolToThumbnailBorderThicknessConverter());
            var label = new Label { HorizontalOptions = LayoutOptions.Center, TextColor = ThumbnailConstants.TextColor };
            label.SetBinding(Label.TextProperty, static (ThumbnailItemBindingContext item) => item.PageNumber);
            var stack = new VerticalStackLayout { Spacing = 4, Padding = new Thickness(0, 0, 0, 16), Children = { card, label } };
            stack.SetBinding(VisualElement.AutomationIdProperty, static (ThumbnailItemBindingContext item) => item.AutomationId);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // PageNumber is one-based. The pane highlights the zero-based index first, then
                // the viewer is given the page number as it is.
                if (stack.BindingContext is ThumbnailItemBindingContext context)
                {
                    this.UpdateCurrentPage(context.PageNumber - 1);
                    this.m_pdfViewer.GoToPage(context.PageNumber);
                }
            };
            stack.GestureRecognizers.Add(tap);
            return stack;
        }
    }
}
