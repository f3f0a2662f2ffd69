/*
 * Shows a PDF one page at a time. Three scroll-view slots sit side by side in this horizontal
 * stack, and the stack slides with TranslationX. Intialize loads the requested page and its
 * neighbours into the slots and records their zero-based indexes in m_currentPagesInLayout, kept
 * in the same order as Children. GoToNextPage and GoToPreviousPage slide the stack, then move the
 * slot that fell off one end to the far end, loaded with a page two away from the current one. The
 * viewport, document, text, search and redaction managers are assigned after construction. Their
 * events reach the PdfPageView that currently holds the page, which GetPage finds.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The Assign methods must run before Intialize. Until the viewport manager and its
    /// PagesBoundsInfo are set, AddChild returns without creating any page view.
    /// </summary>
    internal class SinglePageViewContainer : HorizontalStackLayout
    {
        private PdfDocumentManager? m_documentManager;
        /// <summary>
        /// The Assign method also hands this manager to each slot. Dispose sets it to null, and
        /// every handler here checks for null before use.
        /// </summary>
        internal ViewportManager? m_viewportManager { get; set; }
        private RedactionManager? m_redactionManager;

        private AnnotationsLoader? m_annotationLoader;

        /// <summary>
        /// While true, RenderPage redraws the page content but does not render form fields and
        /// annotations again. RenderPagesContent sets it back to false after calling RenderPage for
        /// each page.
        /// </summary>
        internal bool IsRerenderingRequired { get; set; }

        /// <summary>
        /// Zero-based page indexes of the loaded pages, in the same order as Children.
        /// GetChildIndex maps a page index to a child position through this list, so it must be
        /// updated whenever children are rotated. Null until the first RequestPage.
        /// </summary>
        List<int>? m_currentPagesInLayout;

        private double m_previousWidth = -1;

        /// <summary>
        /// The last selection arguments passed to ShowContextMenu. HighlightSelectedText reads them
        /// again when a page is re-rendered, so the menu reappears unless a handler marked them
        /// Handled.
        /// </summary>
        TextSelectionChangedEventArgs? m_selectionChangedEventArgs;

        /// <summary>
        /// Created on the first word selection and reused afterwards for the selection handles on
        /// whichever page is current.
        /// </summary>
        private SelectionEndHelper? m_selectionEndHelper;

        private TextInfoManager? m_textInfoManager;

        private TextSearchManager? m_textSearchManager;

        /// <summary>
        /// One-based, unlike the zero-based page indexes in m_currentPagesInLayout. It is compared
        /// directly with PdfPageView.PageNumber.
        /// </summary>
        internal int CurrentPageNumber { get; set; } = 1;
        /// <summary>
        /// Copied from the viewport manager in Intialize. PositionChildren uses it to tell a
        /// multi-page document from a single page.
        /// </summary>
        internal int PageCount { get; set; }

        /// <summary>
        /// Set while a page slide is in progress, so a second GoToNextPage or GoToPreviousPage is
        /// ignored rather than rotating the slots twice.
        /// </summary>
        private bool m_isAsyncOperationRunning;

        /// <summary>
        /// The array order never changes. Only the order inside Children is rotated by
        /// ArrangeChildren and restored by ResetChildrenPosition.
        /// </summary>
        internal SinglePageScrollView[] Pages { get; private set; }

        private SfPdfViewer pdfViewer;

        /// <summary>
        /// When true, page changes jump straight to the target translation instead of animating.
        /// </summary>
        internal bool IsMovedByScrollHead {get;set;}

        /// <summary>
        /// Creates the three slots with the given size and zoom limits and adds them to Children in
        /// array order. Zoom and viewport-size changes on any slot are forwarded to the viewer, and
        /// each slot copies the viewer's flow direction.
        /// </summary>
        internal SinglePageViewContainer(double width, double height, double minZoomFactor, double maxZoomFactor,SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Pages = new SinglePageScrollView[3];
            for (int i = 0; i < Pages.Length; i++)
            {
                Pages[i] = new SinglePageScrollView(width, height);
                Pages[i].MinZoomFactor = minZoomFactor;
                Pages[i].MaxZoomFactor = maxZoomFactor;
                Pages[i].PropertyChanged += SinglePage_PropertyChanged;
                Pages[i].ZoomEnded += SinglePageViewContainer_ZoomEnded;
                Pages[i].FlowDirection = pdfViewer.FlowDirection;
                Children.Add(Pages[i]);
            }
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Forwards a redaction mode change to the page view in each of the three slots. Slots
        /// whose content is not yet a PdfPageView are skipped.
        /// </summary>
        private void OnRedactionModeChanged(object? sender, EventArgs e)
        {
            if (Children.Count > 0)
            {
                foreach (var page in Pages)
                {
                    if (page != null && page.Content is PdfPageView pdfPageView)
                    {
                        pdfPageView.OnRedactionModeChanged(sender);
                    }
                }
            }
        }

        /// <summary>
        /// When a pinch or zoom gesture on a slot finishes, its final factor is stored on the
        /// viewport manager and annotation views are refreshed to match the new scale.
        /// </summary>
        private void SinglePageViewContainer_ZoomEnded(object? sender, ZoomEventArgs e)
        {
            if (m_viewportManager != null)
            {
                m_viewportManager.ZoomFactor = e.ZoomFactor;
            }
            m_annotationLoader?.RefreshAnnotations();
        }

        /// <summary>
        /// A slot's zoom change becomes the viewer's ZoomFactor. A change in its viewport width or
        /// height makes the viewer recompute the zoom for its current ZoomMode.
        /// </summary>
        private void SinglePage_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is SinglePageScrollView scrollView)
            {
                if (e.PropertyName == nameof(scrollView.ZoomFactor))
                {
                    pdfViewer.ZoomFactor = scrollView.ZoomFactor;
                }
                else if (e.PropertyName == nameof(scrollView.ViewportWidth) ||
                        e.PropertyName == nameof(scrollView.ViewportHeight))
                {
                    pdfViewer.AdjustZoomForZoomMode(pdfViewer.ZoomMode);
                }
            }
        }

        /// <summary>
        /// Keeps every slot as wide as the first one, then re-applies the translation so the
        /// current page stays in view after a resize.
        /// </summary>
        private void OnSizeChanged(object? sender, EventArgs e)
        {
            ResizeChildren();
            PositionChildren();
            m_previousWidth = Children[0].Width;
        }

        /// <summary>
        /// Gives every slot the viewer's allocated size and matches the container height to it. The
        /// slots, not this stack, define the visible page area.
        /// </summary>
        internal void PdfViewerSizeAllocated(double width, double height)
        {
            foreach (var child in Pages)
            {
                var view = (child as View)!;
                view.WidthRequest = width;
                view.HeightRequest = height;
            }
            HeightRequest = height;
        }

        internal void Activate()
        {
            foreach (var child in Pages)
                child.Activate();
        }

        /// <summary>
        /// Stored for later use. WireSelectionEvents subscribes to it, and AddChild passes it to
        /// every page view, so it should be assigned before either runs.
        /// </summary>
        internal void AssignTextInfoManager(TextInfoManager textInfoManager)
        {
            m_textInfoManager = textInfoManager;
        }

        /// <summary>
        /// Runs when the text manager reports a word selection. The handles are attached only to
        /// the page view for CurrentPageNumber, and only then is the selection marked as
        /// bubble-based.
        /// </summary>
        void OnWordSelected(object? sender, EventArgs e)
        {
            if (sender is not TextInfoManager textInfoManager)
            {
                return;
            }
            if (m_selectionEndHelper == null)
            {
                m_selectionEndHelper = new SelectionEndHelper();
                if (m_textInfoManager != null)
                {
                    m_selectionEndHelper.AssignTextInfoManager(m_textInfoManager);
                }
            }
            var pageView = GetPage(CurrentPageNumber);
            if (pageView != null)
            {
                // The helper is given the text manager only when it is first created, so a text
                // manager assigned later does not reach an existing helper.
                pageView?.AddSelectionEnds(m_selectionEndHelper);
                textInfoManager.IsSelectionBubbleBased = true;
            }
        }

        /// <summary>
        /// Removes the selection highlight, context menu and handles from the current page, and
        /// clears the bubble flag that HighlightSelectedText checks.
        /// </summary>
        void OnSelectionClearRequested(object? sender, EventArgs e)
        {
            if (sender is not TextInfoManager textInfoManager)
            {
                return;
            }
            var pageView = GetPage(CurrentPageNumber);
            if (pageView != null)
            {
                pageView.ClearSelectionRectangles();
                pageView.ClearContextMenu();
                pageView.RemoveSelectionEnds();
                textInfoManager.IsSelectionBubbleBased = false;
            }
        }

        internal void RemoveTextSelection()
        {
            var pageView = GetPage(CurrentPageNumber);
            if (pageView != null)
            {
                pageView.ClearSelectionRectangles();
                pageView.ClearContextMenu();
                pageView.RemoveSelectionEnds();
            }
        }

        /// <summary>
        /// The arguments are stored before the null check, so a later re-render can still show the
        /// menu. The menu appears only if no handler set Handled.
        /// </summary>
        internal void ShowContextMenu(TextSelectionChangedEventArgs e)
        {
            m_selectionChangedEventArgs = e;
            if (m_textInfoManager == null)
            {
                return;
            }
            PdfPageView? pageView = GetPage(CurrentPageNumber);
            if (pageView != null && !e.Handled)
            {
                pageView.ShowContextMenu();
            }
        }

        /// <summary>
        /// Also removes CurrentMatchChanged, which OnSearchStarted and InvokeMatchingTextChanged
        /// attach separately from AssignTextSearchManager.
        /// </summary>
        internal void UnwireSelectionAndTextSearchEvents()
        {
            if (m_textInfoManager != null)
            {
                m_textInfoManager.SelectionClearRequested -= OnSelectionClearRequested;
                m_textInfoManager.WordSelected -= OnWordSelected;
            }
            if (m_textSearchManager != null)
            {
                m_textSearchManager.SearchEnded -= OnSearchEnded;
                m_textSearchManager.CurrentMatchChanged -= OnCurrentMatchChanged;
                m_textSearchManager.SearchStarted -= OnSearchStarted;
            }
        }

        internal void WireSelectionEvents()
        {
            if (m_textInfoManager != null)
            {
                m_textInfoManager.SelectionClearRequested += OnSelectionClearRequested;
                m_textInfoManager.WordSelected += OnWordSelected;
            }
        }

        /// <summary>
        /// Searches only the three slots by one-based page number. It returns null for any page
        /// that is not currently loaded, so callers either skip the visual update or fall back to
        /// manager events.
        /// </summary>
        PdfPageView? GetPage(int pageNumber)
        {
            foreach (var child in Pages)
            {
                if (child.Content is PdfPageView v)
                {
                    if (v.PageNumber == pageNumber)
                    {
                        return v;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets each child's requested width to the first child's actual width. All slots therefore
        /// stay equal, which the translation arithmetic of page changes assumes.
        /// </summary>
        private void ResizeChildren()
        {
            if (this.Children.Count > 0)
            {
                int childrenCount = this.Children.Count;
                for (int i = 0; i < childrenCount; i++)
                {
                    if (this.Children[i] is View view)
                    {
                        view.WidthRequest = this.Children[0].Width;
                    }
                }
            }
        }

        /// <summary>
        /// Resets to 0 first, so page 1 and a single-page document end at 0. Otherwise the last
        /// page of a multi-page document shows the last slot at -(Children.Count-1)*Width, and any
        /// middle page shows the centre slot at -Width. Example with Width 400 and three children:
        /// page 1 gives 0, the last page gives -800, and page 5 of 10 gives -400.
        /// </summary>
        private void PositionChildren()
        {
            TranslationX = 0;
            TranslationX = CurrentPageNumber == 1 || (CurrentPageNumber == m_viewportManager?.PageCount) ?
                CurrentPageNumber == m_viewportManager?.PageCount && PageCount > 1 ? -((this.Children.Count - 1) * this.Width) : TranslationX : -this.Width;
        }

        /// <summary>
        /// Marks the viewport as single-page and hands it to each slot. It then listens for content
        /// requests and viewport changes so that only the loaded pages are rendered.
        /// </summary>
        internal void AssignViewportManager(ViewportManager viewportManager)
        {
            m_viewportManager = viewportManager;
            if (m_viewportManager != null)
            {
                m_viewportManager.IsSinglePageView = true;
                foreach (var page in Pages)
                {
                    page.AssignViewportManager(m_viewportManager);
                    page.AssignSinglePageViewPort(m_viewportManager);
                }
                if (m_viewportManager != null)
                {
                    m_viewportManager.PageContentsRequested += OnPageContentsRequested;
                    m_viewportManager.ViewportChanged += OnViewportChanged;
                }
            }
        }

        /// <summary>
        /// On every viewport change, only the slot that holds the current page redraws its visible
        /// region, and only when that page reports that it needs it. Neighbouring slots are left
        /// alone.
        /// </summary>
        private void OnViewportChanged(object? sender, EventArgs e)
        {
            if (this.m_currentPagesInLayout == null)
            {
                return;
            }

            for (int i = 0; i < this.m_currentPagesInLayout.Count; i++)
            {
                var index = this.GetChildIndex(this.m_currentPagesInLayout[i]);
                if (index != -1 && this.Children.Count > index)
                {
                    var updatableChild = this.Children[index] as SinglePageScrollView;
                    if (updatableChild?.Content is PdfPageView pdfPageView &&
                        this.CurrentPageNumber == pdfPageView.PageNumber &&
                        pdfPageView.IsViewportRenderingRequired)
                    {
                        pdfPageView?.RenderViewportRegion();
                    }
                }
            }
        }

        /// <summary>
        /// The layout list is cleared at once, so lookups by page index return -1 straight away.
        /// The page views are unloaded later through the dispatcher.
        /// </summary>
        internal void Unload()
        {
            m_currentPagesInLayout?.Clear();
            DispatcherUtils.Dispatch(this, UnloadChildren);
        }

        /// <summary>
        /// Unloads each page view and sets its requested size to zero. The slots themselves stay in
        /// Children for reuse.
        /// </summary>
        void UnloadChildren()
        {
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is SinglePageScrollView updatableChild)
                {
                    if (updatableChild?.Content is PdfPageView pdfPage)
                    {
                        pdfPage.Unload();
                        updatableChild.Content.HeightRequest = 0;
                        updatableChild.Content.WidthRequest = 0;
                    }
                }
            }
        }

        internal void ClearAnnotationViews()
        {
            PdfPageView? pageView = GetPage(this.CurrentPageNumber);
            if (pageView != null)
            {
                pageView.ClearAnnotationContainer();
            }
        }

        internal void AssignRedactionManager(RedactionManager? redactionManager)
        {
            m_redactionManager = redactionManager;
            if (m_redactionManager != null)
            {
                m_redactionManager.RedactionModeChanged += OnRedactionModeChanged;
            }
        }

        /// <summary>
        /// The annotations loader is taken from the document manager. Assigning null clears both,
        /// and later annotation calls then do nothing.
        /// </summary>
        internal void AssignDocumentManager(PdfDocumentManager? documentManager)
        {
            this.m_documentManager = documentManager;
            m_annotationLoader = m_documentManager?.annotationsLoader;
        }

        /// <summary>
        /// Only search start and end are wired here. CurrentMatchChanged is attached when a search
        /// starts and detached when it ends.
        /// </summary>
        internal void AssignTextSearchManager(TextSearchManager? searchManager)
        {
            m_textSearchManager = searchManager;
            if (m_textSearchManager != null)
            {
                m_textSearchManager.SearchStarted += OnSearchStarted;
                m_textSearchManager.SearchEnded += OnSearchEnded;
            }
        }

        /// <summary>
        /// Moves one page forward. Page number here is one-based and is compared with the
        /// document's page count, so the call does nothing on the last page, without managers, or
        /// while a slide is running.
        /// </summary>
        internal async Task GoToNextPage(float previousX)
        {
            if (CurrentPageNumber < m_documentManager?.PageCount && m_viewportManager != null && !m_isAsyncOperationRunning)
            {
                // The target is one slot width to the left of the caller's starting translation.
                // Example: from -400 with 400-wide slots the stack moves to -800, bringing the
                // third slot into view.
                float moveTo = previousX - (float)(this.Children[0] as View)!.Width;
                m_isAsyncOperationRunning = true;
                // Jumping without animation avoids a visible slide when the scroll head moved the
                // page or zoom must be kept across pages. Otherwise a 100 ms translation animates
                // the change.
                if (IsMovedByScrollHead || pdfViewer.PersistZoomOnPageChange)
                {
                    this.TranslationX = moveTo;
                }
                else
                {
                    await this.TranslateToAsync(moveTo, this.Y != 0 ? 0 : this.Y, 100, Easing.Default);
                }

                // Slots are rotated only when a page exists beyond the next one. Example with 10
                // pages, current 3 (slots 2,3,4): the first slot is reloaded as page 5 and
                // appended, giving 3,4,5. Pages 1 and 9 are excluded because their neighbours are
                // already loaded.
                if (CurrentPageNumber > 1 && CurrentPageNumber < (m_documentManager.PageCount - 1))
                {
                    this.ArrangeChildren(isLeft: true);
                    // Appending the first slot shifts all children one slot left. Adding one width
                    // back keeps the newly current page on screen, e.g. -800 returns to -400.
                    var translateX = Math.Round(TranslationX) + Math.Round((this.Children[0] as View)!.Width);
                    this.TranslationX = translateX;
                }

                m_isAsyncOperationRunning = false;
                // The page number is advanced only after the rotation. GetUpdateContent, called
                // during the rotation, reads the viewport's current page to choose the recycled
                // page (current+2), so the order matters.
                CurrentPageNumber++;
                ChangeCurrentPagesInLayout(CurrentPageNumber);
                m_viewportManager.SetCurrentPageNumber(CurrentPageNumber, true);
                if (pdfViewer.ZoomMode == PdfViewer.ZoomMode.FitToPage && pdfViewer.PersistZoomOnPageChange == false)
                {
                    this.ResetZoomState(CurrentPageNumber - 1);
                }
                ResetScrollData();
            }
        }

        /// <summary>
        /// Mirrors GoToNextPage in the other direction. Nothing happens on page 1 or while a slide
        /// is running.
        /// </summary>
        internal async Task GoToPreviousPage(float previousX)
        {
            if (CurrentPageNumber > 1 && m_viewportManager != null && !m_isAsyncOperationRunning)
            {
                float moveTo = previousX + (float)(this.Children[0] as View)!.Width;
                m_isAsyncOperationRunning = true;
                if (IsMovedByScrollHead || pdfViewer.PersistZoomOnPageChange)
                {
                    this.TranslationX = moveTo;
                }
                else
                {
                    await this.TranslateToAsync(moveTo, this.Y != 0 ? 0 : this.Y, 100, Easing.Default);
                }

                // Rotation happens only when a page exists before the previous one and the current
                // page is not the last. Example with 10 pages, current 5 (slots 4,5,6): the last
                // slot is reloaded as page 3 and inserted first, giving 3,4,5. From page 10 the
                // slots 8,9,10 are kept.
                if (CurrentPageNumber > 2 && CurrentPageNumber < (m_documentManager?.PageCount))
                {
                    this.ArrangeChildren(isLeft: false);
                    // Inserting a slot at the front pushes the visible page one slot right.
                    // Subtracting one width keeps it in place, e.g. 0 becomes -400.
                    var translateX = Math.Round(TranslationX) - Math.Round((this.Children[0] as View)!.Width);
                    this.TranslationX = translateX;
                }

                m_isAsyncOperationRunning = false;
                CurrentPageNumber--;
                m_viewportManager.SetCurrentPageNumber(CurrentPageNumber, true);
                ChangeCurrentPagesInLayout(CurrentPageNumber);
                if (pdfViewer.ZoomMode == PdfViewer.ZoomMode.FitToPage && pdfViewer.PersistZoomOnPageChange == false)
                {
                    this.ResetZoomState(CurrentPageNumber + 1);
                }
                ResetScrollData();
            }
        }

        /// <summary>
        /// Returns every vertically scrolled slot to the top without animation. The returned task
        /// is not awaited.
        /// </summary>
        private void ResetScrollData()
        {
            foreach (var page in Pages)
            {
                if (page.ScrollY > 0)
                {
                    page.ScrollToAsync(0, 0, false);
                }
            }
        }

        /// <summary>
        /// Keeps the layout list in step with the rotated children after a page change. Example:
        /// page 4 gives indexes 2,3,4 (pages 3 to 5). Page 1, page 2 and the last page leave the
        /// list unchanged, because those moves do not rotate the slots.
        /// </summary>
        private void ChangeCurrentPagesInLayout(int pageNumber)
        {
            if (this.m_currentPagesInLayout != null && pageNumber > 2 && pageNumber < this.m_viewportManager?.PageCount)
            {
                m_currentPagesInLayout.Clear();
                m_currentPagesInLayout.Add(pageNumber - 2);
                m_currentPagesInLayout.Add(pageNumber - 1);
                m_currentPagesInLayout.Add(pageNumber);
            }
        }

        /// <summary>
        /// Only the slot holding the page that was just left is zoomed back to 1, at its current
        /// scroll position. Every slot is asked for focus.
        /// </summary>
        internal void ResetZoomState(int pageNumber)
        {
            foreach (SinglePageScrollView pageView in Pages)
            {
                if (pageView != null)
                {
                    SinglePageScrollView? child = pageView as SinglePageScrollView;
                    if (child?.Content is PdfPageView pdfPage && pdfPage.PageNumber == pageNumber && child.ZoomFactor != 1)
                    {
                        child.ZoomTo(1, new Point(child.ScrollX, child.ScrollY));
                    }
                    pageView.Focus();
                }
            }
        }

        /// <summary>
        /// Left removes the first child and appends it. Right removes the last child and inserts it
        /// at the front. In both cases the moved slot is reloaded with a new page by
        /// GetUpdateContent before it is re-added.
        /// </summary>
        private void ArrangeChildren(bool isLeft)
        {
            if (this.Children.Count > 0 && m_viewportManager != null)
            {
                if (isLeft)
                {
                    var child = this.GetUpdateContent(0);
                    this.Children.Add(child);
                }
                else
                {
                    var child = this.GetUpdateContent(this.Children.Count - 1);
                    this.Children.Insert(0, child);
                }
            }
        }

        private void SetAnnotationContainerPageLayoutMode(PdfPageView pdfPage)
        {
            for (var j = 0; j < pdfPage.Children.Count; j++)
            {
                var annotationContainer = pdfPage.Children[j] as AnnotationContainerExt;
                if (annotationContainer != null)
                {
                    annotationContainer.PageLayoutMode = PageLayoutMode.Single;
                }
            }
        }

        internal void SetFlowDirection(FlowDirection flowDirection)
        {
            m_textInfoManager?.UpdateDirection(flowDirection);
        }

        /// <summary>
        /// Detaches the slot at the given child position and clears its content, annotations,
        /// selection and menu. It shows the busy indicator, reloads the slot with a new page, and
        /// returns it for ArrangeChildren to re-add.
        /// </summary>
        internal SinglePageScrollView GetUpdateContent(int childIndex)
        {
            var child = this.Children[childIndex] as SinglePageScrollView;
            this.Children.Remove(child);

            var pageView = child?.Content as PdfPageView;
            pageView?.RemoveContent();
            pageView?.StartShowBusy();
            pageView?.ClearAnnotationContainerInstance();
            pageView?.ClearSelectionRectangles();
            pageView?.ClearContextMenu();
            pageView?.RemoveSelectionEnds();

            if (pageView != null && m_viewportManager != null)
            {
                // Position 0 is recycled on a forward move and gets the viewport's current page
                // plus two. The last position gets current minus two, but only when that is at
                // least page 1. Example: current 3 gives page 5 forward, and current 5 gives page
                // 3 backward.
                if (childIndex == 0)
                {
                    pageView.PageNumber = m_viewportManager.CurrentPageNumber + 2;
                }
                else if (childIndex != 0 && m_viewportManager.CurrentPageNumber > 2)
                {
                    pageView.PageNumber = m_viewportManager.CurrentPageNumber - 2;
                }
                if (child != null)
                    child.PageIndex = pageView.PageNumber - 1;
                this.UpdateContentSize(pageView, child as SinglePageScrollView);
                pageView.RenderContent();
                if (m_annotationLoader != null)
                {
                    m_annotationLoader.RenderFormFields(pageView);
                    m_annotationLoader.RenderAnnotations(pageView);
                }
                SetAnnotationContainerPageLayoutMode(pageView);
            }

            return child!;
        }

        /// <summary>
        /// Prefers the viewport's stored bounds for the page (one-based number minus one as the
        /// index) over the view's own bounds. The slot's scrollable size and the page layout bounds
        /// then both follow those dimensions.
        /// </summary>
        private void UpdateContentSize(PdfPageView pdfPage, SinglePageScrollView updatableChild)
        {
            var bounds = pdfPage.Bounds;
            if (m_viewportManager != null && m_viewportManager.PagesBoundsInfo != null)
            {
                bounds = m_viewportManager.PagesBoundsInfo[pdfPage.PageNumber - 1];
            }
            updatableChild?.UpdateContentSize(bounds.Width, bounds.Height);
            this.LayoutView(pdfPage, bounds);
        }

        /// <summary>
        /// Builds the list of zero-based indexes to load around the one-based page. Pages 0 and 1
        /// give 0,1,2. The last page gives the three ending at it. Any other page p gives
        /// p-2,p-1,p, so the target sits in the middle slot. Example: page 5 gives 3,4,5, and page
        /// 10 of 10 gives 7,8,9.
        /// </summary>
        internal void Intialize(int pageNumber, bool isRenderRequired = false)
        {
            List<int> pageIndexes = new List<int>();
            // Counts of 1 or 2 pages drop the extra indexes, so small documents fill only one or
            // two slots.
            if (pageNumber == 1 || pageNumber == 0)
            {
                pageIndexes.Add(0);

                if (this.m_viewportManager?.PageCount > 1)
                {
                    pageIndexes.Add(1);
                }

                if (this.m_viewportManager?.PageCount > 2)
                {
                    pageIndexes.Add(2);
                }
            }
            else
            {
                // For a two-page document on page 2 the first index is -1. AddChild ignores
                // out-of-range indexes, so that slot stays empty.
                if (pageNumber == this.m_viewportManager?.PageCount)
                {
                    pageIndexes.Add(pageNumber - 3);
                    if (this.m_viewportManager?.PageCount > 1)
                    {
                        pageIndexes.Add(pageNumber - 2);
                        pageIndexes.Add(pageNumber - 1);
                    }
                }
                else
                {
                    pageIndexes.Add(pageNumber - 2);

                    if (this.m_viewportManager?.PageCount > 1)
                    {
                        pageIndexes.Add(pageNumber - 1);
                    }

                    if (this.m_viewportManager?.PageCount > 2)
                    {
                        pageIndexes.Add(pageNumber);
                    }
                }
            }

            // Page 0 is treated as page 1 from here on.
            if (pageNumber == 0)
            {
                pageNumber++;
            }
            this.CurrentPageNumber = pageNumber;
            if (m_viewportManager != null)
            {
                this.PageCount = (int)m_viewportManager.PageCount;
                m_viewportManager.IsSinglePageView = true;
                m_viewportManager.CurrentPageNumber = pageNumber;
            }

            // Existing page contents are cleared only for documents with more than two pages.
            if (m_viewportManager != null && m_viewportManager.PageCount > 2)
            {
                RemoveContent();
            }

            // Restoring the original child order and translation is dispatched, so it runs on the
            // UI dispatcher together with the AddChild calls queued by RequestPages.
            DispatcherUtils.Dispatch(this, () =>
            {
                this.ResetChildrenPosition();
                this.PositionChildren();
            });

            if (m_currentPagesInLayout != null)
            {
                m_currentPagesInLayout.Clear();
            }

            // The layout list was cleared just above. RequestPages refills it in the same order as
            // the indexes, so list position i matches slot Pages[i].
            RequestPages(pageIndexes);
            m_viewportManager?.SetCurrentPageNumber(CurrentPageNumber, isRenderRequired);
        }

        /// <summary>
        /// The viewer first recomputes its zoom for the current mode. That factor is then applied
        /// to the slot showing the given page, except in FitToPage mode.
        /// </summary>
        private void AdjustZoomModeInSinglePage(int pageNumber)
        {
            pdfViewer.AdjustZoomForZoomMode(pdfViewer.ZoomMode);
            foreach (SinglePageScrollView pageView in Pages)
            {
                PdfPageView? child = pageView.Content as PdfPageView;
                if (child?.PageNumber == pageNumber && pdfViewer.ZoomMode != PdfViewer.ZoomMode.FitToPage)
                {
                    pageView.ZoomTo(pdfViewer.ZoomFactor, new Point(pageView.ScrollX, pageView.ScrollY));
                }
            }
        }

        /// <summary>
        /// Applies the viewer's current zoom factor to the slot whose page view has the given
        /// one-based number, so zoom carries over to that page.
        /// </summary>
        private void PersistOnZoomChange(int pageNumber)
        {
            foreach (SinglePageScrollView pageView in Pages)
            {
                PdfPageView? child = pageView.Content as PdfPageView;
                if (child?.PageNumber == pageNumber)
                {
                    pageView.ZoomTo(pdfViewer.ZoomFactor, new Point(pageView.ScrollX, pageView.ScrollY));
                }
            }
        }

        /// <summary>
        /// Slot Pages[i] receives the i-th index, and the page is queued for creation. The caller's
        /// list is emptied afterwards.
        /// </summary>
        private void RequestPages(List<int> pageIndexes)
        {
            for (var i = 0; i < pageIndexes.Count; i++)
            {
                Pages[i].PageIndex = pageIndexes[i];
                int pageIndex = pageIndexes[i];
                this.RequestPage(pageIndex);
            }
            pageIndexes.Clear();
        }

        /// <summary>
        /// The index is recorded in the layout list immediately, but the page view is created later
        /// on the dispatcher. AddChild then finds its slot from the index's position in the list.
        /// </summary>
        private void RequestPage(int pageIndex)
        {
            if (m_currentPagesInLayout == null)
            {
                m_currentPagesInLayout = new List<int>();
            }

            m_currentPagesInLayout?.Add(pageIndex);
            DispatcherUtils.Dispatch(this, () =>
            {
                this.AddChild(pageIndex);
            });
        }

        /// <summary>
        /// Negative indexes, indexes past the page bounds, and a missing viewport manager or bounds
        /// list all return without effect.
        /// </summary>
        internal void AddChild(int pageIndex)
        {
            if (m_viewportManager == null || m_viewportManager.PagesBoundsInfo == null ||
                pageIndex < 0 || pageIndex >= this.m_viewportManager.PagesBoundsInfo.Count)
            {
                return;
            }

            Rect pageBounds = this.m_viewportManager.PagesBoundsInfo[pageIndex];

            // The viewer flag stays set while the new page view is built and placed, and is
            // cleared at the end of this method.
            pdfViewer.IsSinglePageScrollViewInitializing = true;

            PdfPageView pdfPage = new PdfPageView() { PageNumber = pageIndex + 1 };
            pdfPage.StartShowBusy();
            pdfPage.AssignViewportManager(m_viewportManager);
            pdfPage.AssignDocumentManager(m_documentManager);
            pdfPage.AssignTextInfoManager(m_textInfoManager);
            pdfPage.AssignAnnotationsLoader(m_annotationLoader);

            if (m_redactionManager != null)
            {
                pdfPage.AssignRedactionManager(m_redactionManager);
            }

            if (m_currentPagesInLayout != null)
            {
                // The slot is chosen by the index's position in the layout list. Example: with
                // layout 3,4,5, page index 4 goes to Pages[1].
                int index = m_currentPagesInLayout.IndexOf(pageIndex);
                this.Pages[index].Content = pdfPage;
                this.Pages[index]?.UpdateContentSize(pageBounds.Width, pageBounds.Height);
                if (pdfPage != null)
                {
                    this.LayoutView(pdfPage, pageBounds);
                    pdfPage.ChildAdded += Page_ChildAdded;
                }
            }

            if (m_documentManager != null && m_documentManager.LoadedDocument != null && pdfPage != null)
            {
                // The page view takes its rotation from the matching page of the loaded document.
                var page = m_documentManager.LoadedDocument.Pages[pageIndex];
                pdfPage.PdfPageRotateAngle = page.Rotation;
            }
            pdfViewer.IsSinglePageScrollViewInitializing = false;
        }

        /// <summary>
        /// Runs as parts are added to a page view. Annotation containers are switched to
        /// single-page layout. When the page content arrives, the zoom for the mode is applied.
        /// </summary>
        private void Page_ChildAdded(object? sender, ElementEventArgs e)
        {
            if (sender is PdfPageView view)
            {
                if (e.Element is AnnotationContainerExt container)
                {
                    container.PageLayoutMode = PageLayoutMode.Single;
                }
                else if (e.Element is PdfPageContentView && pdfViewer.ZoomMode != ZoomMode.FitToPage)
                {
                    AdjustZoomModeInSinglePage(view.PageNumber);
                }
                else if (e.Element is PdfPageContentView && pdfViewer.PersistZoomOnPageChange)
                {
                    // Reached only when ZoomMode is FitToPage, because other modes take the branch
                    // above.
                    PersistOnZoomChange(view.PageNumber);
                }
            }
        }

        internal void LayoutView(View view, Rect pageBounds)
        {
            // Places the view at 0.5, 0.5 with the page's width and height in its AbsoluteLayout
            // bounds.
            AbsoluteLayout.SetLayoutBounds(view, new Rect(0.5, 0.5, pageBounds.Width, pageBounds.Height));
        }
        /// <summary>
        /// Copies the zoom factor of the slot whose zero-based PageIndex matches the current
        /// one-based page to the viewport manager. Nothing is copied if no slot matches.
        /// </summary>
        private void UpdateViewPortZoomFactor()
        {
            foreach (SinglePageScrollView page in Pages)
            {
                if (page != null)
                {
                    if (page.PageIndex + 1 == this.CurrentPageNumber)
                    {
                        if (m_viewportManager != null)
                            m_viewportManager.ZoomFactor = page.ZoomFactor;
                    }
                }
            }
        }

        /// <summary>
        /// The flag set first makes page changes jump instead of animate. Intialize is asked to
        /// render the new page.
        /// </summary>
        internal void UpdatePageForScrollHeadMove(int pageNumber)
        {
            IsMovedByScrollHead = true;
            Intialize(pageNumber, true);
        }

        /// <summary>
        /// After the scroll head is released, the current page is reported without a render
        /// request. Zoom is re-applied for modes other than FitToPage, and kept when
        /// PersistZoomOnPageChange is set.
        /// </summary>
        internal void OnScrollHeadReleased()
        {
            _ = pdfViewer.ZoomFactor;
            m_viewportManager?.SetCurrentPageNumber(CurrentPageNumber, false);
            if (pdfViewer.ZoomMode != PdfViewer.ZoomMode.FitToPage)
            {
                pdfViewer.AdjustZoomForZoomMode(pdfViewer.ZoomMode);
            }

            if (pdfViewer.PersistZoomOnPageChange == true)
            {
                pdfViewer.PreserveZoomwhenPageChangeScrollhead();
            }
        }

        /// <summary>
        /// Ink erasing affects only the page view for the current page. Nothing happens if it is
        /// not loaded.
        /// </summary>
        internal void EraseInkPoints(Annotation annotation, PointF touchPoint, float eraserThickness)
        {
            PdfPageView? pdfPage = GetPage(this.CurrentPageNumber);
            pdfPage?.EraseInkPoints(annotation, touchPoint, eraserThickness);
        }

        /// <summary>
        /// The eraser thickness update is applied to the current page's view, whatever page number
        /// is passed.
        /// </summary>
        internal void InkEraserThicknessChanged(int pageNumber)
        {
            PdfPageView? pdfPage = GetPage(this.CurrentPageNumber);
            pdfPage?.UpdateInkEraserThickness();
        }

        /// <summary>
        /// Unconfirmed ink is discarded on every loaded slot, not only the current page.
        /// </summary>
        internal void ClearUnconfirmedInkAnnotation()
        {
            foreach(SinglePageScrollView page in Pages)
            {
                PdfPageView? pdfPage = page.Content as PdfPageView;
                if(pdfPage != null)
                {
                    pdfPage.ClearUnConfirmedInk();
                }
            }
        }

        /// <summary>
        /// Marks the search as running for the annotation loader and starts listening for match
        /// changes. If the first match is on another page, the slots are reloaded around it and its
        /// zoom is synced to the viewport. The match is then scrolled to the start of the view.
        /// </summary>
        private void OnSearchStarted(object? sender, EventArgs e)
        {
            if (m_annotationLoader != null)
            {
                m_annotationLoader.IsSearchStarted = true;
            }

            if (sender is TextSearchManager textSearchManager)
            {
                textSearchManager.CurrentMatchChanged += OnCurrentMatchChanged;
                int pageIndex = textSearchManager.CurrentInstancePageIndex;
                // Compares zero-based indexes. Example: current page 3 and a match on index 4
                // reload around page 5.
                if (CurrentPageNumber - 1 != textSearchManager.CurrentInstancePageIndex)
                {
                    Intialize(pageNumber: pageIndex + 1);
                    m_viewportManager?.SetCurrentPageNumber(CurrentPageNumber, false);
                    UpdateViewPortZoomFactor();
                }
                this.ShowCurrentInstance(pageIndex, DisplayPosition.Start);
            }
        }

        /// <summary>
        /// Attaches the match-change handler. Attaching it again while it is already attached means
        /// each match change calls it more than once.
        /// </summary>
        internal void InvokeMatchingTextChanged()
        {
            if (m_textSearchManager != null)
            {
                m_textSearchManager.CurrentMatchChanged += OnCurrentMatchChanged;
            }
        }

        /// <summary>
        /// Clears search rectangles and rebinds text info on each loaded page through the
        /// dispatcher. Slots whose page is not loaded are skipped. The handler stops listening for
        /// match changes.
        /// </summary>
        private void OnSearchEnded(object? sender, EventArgs e)
        {
            if (m_annotationLoader != null)
            {
                m_annotationLoader.IsSearchStarted = false;
            }

            if (sender is TextSearchManager textSearchManager)
            {
                if (m_currentPagesInLayout != null && m_currentPagesInLayout.Count > 0)
                {
                    DispatcherUtils.Dispatch(this, () =>
                    {
                        for (int i = 0; i < m_currentPagesInLayout.Count; i++)
                        {
                            PdfPageView? child = GetPage(m_currentPagesInLayout[i] + 1);
                            child?.ClearSearchRectangles();
                            if (child is null)
                            {
                                continue;
                            }
                            child.SetTextInfoManager();
                        }
                    });
                }
                textSearchManager.CurrentMatchChanged -= OnCurrentMatchChanged;
            }
        }

        /// <summary>
        /// Does nothing when the page has no match list. Otherwise it takes the current match's
        /// rectangle and navigates only when that rectangle is not already inside the viewport, so
        /// matches already on screen do not move the view.
        /// </summary>
        private void ShowCurrentInstance(int matchPageIndex, DisplayPosition displayLocation)
        {
            if (m_textSearchManager == null || m_textSearchManager.MatchCollection == null || !m_textSearchManager.MatchCollection.ContainsKey(matchPageIndex))
            {
                return;
            }
            List<Rect>? indices = m_textSearchManager.MatchCollection[matchPageIndex];
            if (indices != null)
            {
                // CurrentInstanceItemIndex selects the rectangle within this page's list of
                // matches.
                Rect bounds = indices[m_textSearchManager.CurrentInstanceItemIndex];
                if (m_viewportManager?.IsRectInsideViewport(bounds, matchPageIndex) == false)
                {
                    m_viewportManager?.GoToPageAndBounds(matchPageIndex, bounds, displayLocation);
                }
            }
        }

        /// <summary>
        /// Called as the search parses pages. It returns at once if nothing has matched yet.
        /// Highlights are drawn only when the parsed page is loaded and its content is already
        /// rendered. Otherwise OnContentRendered applies them when rendering finishes.
        /// </summary>
        internal void OnSearchProgress(TextSearchProgressEventArgs e)
        {
            if (m_textSearchManager is TextSearchManager instance)
            {
                if (instance.SearchResults == null || instance.SearchResults.TotalMatchesCount == 0)
                {
                    return;
                }
                int pageIndex = instance.SearchResults.CurrentParsedPageIndex;
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (m_currentPagesInLayout != null && m_currentPagesInLayout.Contains(pageIndex))
                    {
                        if (instance.MatchCollection.TryGetValue(pageIndex, out var pageMatches) && pageMatches != null)
                        {
                            PdfPageView? child = GetPage(pageIndex + 1);
                            if (child != null && child.IsContentRendered)
                            {
                                this.HighlightMatches(child);
                                this.EmphasizeCurrentInstance(child);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// All matches on the page are drawn in the colour for other matches.
        /// EmphasizeCurrentInstance then recolours the current one.
        /// </summary>
        private void HighlightMatches(PdfPageView page)
        {
            List<Rect>? indices;
            if (m_textSearchManager != null && m_textSearchManager.MatchCollection.TryGetValue(page.PageNumber - 1, out indices))
            {
                if (indices != null)
                {
                    TextSearchSettings? settings = m_textSearchManager.Settings;
                    if (settings != null)
                    {
                        page.AddSearchHighlights(indices, settings.OtherMatchesHighlightColor);
                    }
                }
            }
        }

        /// <summary>
        /// When the current match moves to another page, the slots are reloaded around it and zoom
        /// is resynced. The view moves only when needed: Auto while the search is still running,
        /// Centered after it finishes.
        /// </summary>
        private void OnCurrentMatchChanged(object? sender, EventArgs e)
        {
            if (sender is TextSearchManager textSearchManager)
            {
                int pageIndex = textSearchManager.CurrentInstancePageIndex;
                if (CurrentPageNumber != textSearchManager.CurrentInstancePageIndex + 1)
                {
                    Intialize(pageNumber: pageIndex + 1);
                    m_viewportManager?.SetCurrentPageNumber(pageIndex + 1, false);
                    UpdateViewPortZoomFactor();
                    if (pdfViewer.ZoomMode != Syncfusion.Maui.PdfViewer.ZoomMode.FitToPage)
                        {
                       AdjustZoomModeInSinglePage(pageIndex);
                    }
                }
                // IsSearchProgressing decides where the match is placed: Auto while searching,
                // Center once done.
                if (textSearchManager.IsSearchProgressing)
                {
                    this.ShowCurrentInstance(pageIndex, DisplayPosition.Auto);
                }
                else
                {
                    this.ShowCurrentInstance(pageIndex, DisplayPosition.Center);
                }
                //To emphasize the selected match
                var currentPageView = GetPage(pageIndex + 1);
                if (currentPageView != null)
                {
                    EmphasizeCurrentInstance(currentPageView);
                }

                //To remove emphasis of the previous match
                var otherPageView = GetPage(textSearchManager.PreviousInstancePageIndex + 1);
                if (otherPageView != null)
                {
                    DeEmphasizePreviousInstance(otherPageView);
                }
            }
        }

        /// <summary>
        /// Recolours the current match, but only on its own page. Calling this for another page
        /// does nothing.
        /// </summary>
        private void EmphasizeCurrentInstance(PdfPageView page)
        {
            if (m_textSearchManager == null || m_textSearchManager.Settings == null)
            {
                return;
            }
            if (m_textSearchManager.CurrentInstancePageIndex == page.PageNumber - 1)
            {
                page.ChangeMatchColor(m_textSearchManager.CurrentInstanceItemIndex, m_textSearchManager.Settings.CurrentMatchHighlightColor);
            }
        }

        /// <summary>
        /// Returns the previous match to the normal match colour, only on the page that held it.
        /// </summary>
        private void DeEmphasizePreviousInstance(PdfPageView page)
        {
            if (m_textSearchManager == null || m_textSearchManager.Settings == null)
            {
                return;
            }
            if (m_textSearchManager.PreviousInstancePageIndex == page.PageNumber - 1)
            {
                page.ChangeMatchColor(m_textSearchManager.PreviousInstanceItemIndex, m_textSearchManager.Settings.OtherMatchesHighlightColor);
            }
        }

        /// <summary>
        /// Responds to the viewport's content requests only in Single page layout mode, and only
        /// once pages are loaded.
        /// </summary>
        private void OnPageContentsRequested(object? sender, EventArgs e)
        {
            if (pdfViewer.PageLayoutMode == PageLayoutMode.Single &&
                m_currentPagesInLayout != null && m_currentPagesInLayout.Count > 0)
            {
                this.RenderPagesContent(m_currentPagesInLayout);
            }
        }

        /// <summary>
        /// Renders each loaded page and then clears the rerendering flag.
        /// </summary>
        private void RenderPagesContent(List<int> pages)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                this.RenderPage(pages[i]);
            }

            // Reset after RenderPage has been called for every page. RenderPage reads the flag
            // inside its dispatched callback.
            IsRerenderingRequired = false;
        }

        /// <summary>
        /// Finds the slot through the layout list. Pages that are no longer loaded are skipped.
        /// </summary>
        private void RenderPage(int pageIndex)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                int index = GetChildIndex(pageIndex);
                if (index != -1)
                {
                    var child = this.Children[index] as SinglePageScrollView;
                    if (child != null)
                    {
                        var pageView = child.Content as PdfPageView;
                        if (pageView != null)
                        {
                            // Subscribed before rendering so search and selection highlights can
                            // be added once the content is ready. OnContentRendered removes the
                            // handler after one call.
                            pageView.ContentRendered += OnContentRendered;
                            pageView?.RenderContent();
                            // Form fields and annotations are added only on a full render. During
                            // a rerender they are left as they are.
                            if (!IsRerenderingRequired)
                            {
                                if (pageView != null)
                                {
                                    m_annotationLoader?.RenderFormFields(pageView);
                                    m_annotationLoader?.RenderAnnotations(pageView);
                                    SetAnnotationContainerPageLayoutMode(pageView);
                                }
                            }
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Runs once per render request. It re-applies search highlights if any page has matches,
        /// and selection highlights if the selection lies on this page, because re-rendering
        /// cleared them.
        /// </summary>
        private void OnContentRendered(object? sender, EventArgs e)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                if (sender is PdfPageView pageView)
                {
                    pageView.ContentRendered -= OnContentRendered;

                    if (m_textSearchManager != null && m_textSearchManager.MatchCollection.Count > 0)
                    {
                        this.HighlightMatches(pageView);
                        this.EmphasizeCurrentInstance(pageView);
                    }
                    if (m_textInfoManager != null && m_textInfoManager.CurrentSelectionPageNumber == pageView.PageNumber)
                    {
                        this.HighlightSelectedText(pageView);
                    }
                }
            });
        }


        /// <summary>
        /// Draws the stored selection line bounds on the page. Handles are added only for a
        /// bubble-based selection with an existing helper. The menu is shown only if the last
        /// selection event was not handled.
        /// </summary>
        internal void HighlightSelectedText(PdfPageView page)
        {
            if (m_textInfoManager != null)
            {
                var regions = m_textInfoManager.SelectedTextLineBoundsInPixels;
                page?.AddSelectionHighlights(regions);
                if (m_textInfoManager.IsSelectionBubbleBased && m_selectionEndHelper != null)
                {
                    page?.AddSelectionEnds(m_selectionEndHelper);
                }
                if (m_selectionChangedEventArgs != null && !m_selectionChangedEventArgs.Handled)
                {
                    page?.ShowContextMenu();
                }
            }
        }

        /// <summary>
        /// Clears the rendered content of every slot's page view. The views stay in their slots.
        /// </summary>
        internal void RemoveContent()
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                var child = this.Children[i] as SinglePageScrollView;
                if (child != null)
                {
                    var pageView = child.Content as PdfPageView;
                    if (pageView != null)
                    {
                        pageView.RemoveContent();
                    }
                }
            }
        }

        /// <summary>
        /// Removing all three slots and re-adding them in array order undoes any earlier rotation.
        /// Children positions then match Pages again, which the freshly rebuilt layout list
        /// assumes.
        /// </summary>
        private void ResetChildrenPosition()
        {
            foreach (SinglePageScrollView scrollView in Pages)
            {
                this.Children.Remove(scrollView);
            }

            foreach (SinglePageScrollView scrollView in Pages)
            {
                this.Children.Add(scrollView);
            }
        }

        /// <summary>
        /// Returns the child position for a zero-based page index, or -1 when the index is not
        /// loaded or the list does not exist.
        /// </summary>
        private int GetChildIndex(int pageIndex)
        {
            if (m_currentPagesInLayout != null)
            {
                return m_currentPagesInLayout.IndexOf(pageIndex);
            }

            return -1;
        }

        /// <summary>
        /// For each loaded page, the content, text data and link views are refreshed. Positions
        /// past the end of Children are skipped.
        /// </summary>
        internal void ReloadPages()
        {
            if (m_currentPagesInLayout == null)
            {
                return;
            }

            for (int i = 0; i < this.m_currentPagesInLayout.Count; i++)
            {
                var index = GetChildIndex(this.m_currentPagesInLayout[i]);
                if (index != -1 && this.Children.Count >= index + 1)
                {
                    var child = this.Children[index] as SinglePageScrollView;
                    if (child != null)
                    {
                        var pageContent = child.Content as PdfPageView;
                        if (pageContent != null)
                        {
                            pageContent.RefreshContent();
                            pageContent.ReloadText(pageContent.PageNumber);
                            pageContent.RefreshLinkViews();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the rendered content of every loaded page, one index at a time.
        /// </summary>
        internal void RefreshPages()
        {
            if (m_currentPagesInLayout == null)
            {
                return;
            }
            for (int i = 0; i < this.m_currentPagesInLayout.Count; i++)
            {
                this.RefreshContent(this.m_currentPagesInLayout[i]);
            }
        }

        /// <summary>
        /// Ignores indexes that are not in the layout list or whose child position is out of range.
        /// </summary>
        private void RefreshContent(int pageIndex)
        {
            if (m_currentPagesInLayout == null)
            {
                return;
            }
            if (m_currentPagesInLayout.Contains(pageIndex))
            {
                var index = GetChildIndex(pageIndex);
                if (index != -1 && this.Children.Count >= index + 1)
                {
                    var child = this.Children[index] as SinglePageScrollView;
                    if (child != null)
                    {
                        var pageContent = child.Content as PdfPageView;
                        if (pageContent != null)
                        {
                            pageContent.RefreshContent();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the content of every slot's page view in the current child order.
        /// </summary>
        internal void UnfocusFormFields()
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                var child = this.Children[i] as SinglePageScrollView;
                if (child != null)
                {
                    var pageContent = child.Content as PdfPageView;
                    if (pageContent != null)
                    {
                        pageContent.RefreshContent();
                    }
                }
            }
        }

        /// <summary>
        /// The mark is always added to the manager's collection. It is drawn only if its page is
        /// currently loaded.
        /// </summary>
        internal void AddRedactionMark(RedactionMark redactionMark)
        {
            if (m_redactionManager != null && m_redactionManager.RedactionMarks != null)
            {
                m_redactionManager.RedactionMarks.Add(redactionMark);
                var pageView = GetPage(redactionMark.PageNumber);
                pageView?.AddRedactionMark(redactionMark);
            }
        }

        /// <summary>
        /// When ZOrder is -1, the annotation goes on top of the existing annotations on its page.
        /// Example: existing orders 0 and 2 give 3, and an empty page gives 0. The collections and
        /// page view are then updated through the dispatcher.
        /// </summary>
        internal void AddAnnotation(Annotation annotation)
        {
            if (m_annotationLoader != null && m_annotationLoader.Annotations != null)
            {
                var AnnotationsInPage = m_annotationLoader.Annotations.Where(x => x.PageNumber == annotation.PageNumber);
                if (annotation.ZOrder == -1)
                {
                    // The count and maximum are computed before the dispatched Add, so the new
                    // annotation is not counted yet.
                    annotation.ZOrder = AnnotationsInPage.Count() > 0 ? AnnotationsInPage.Max(x => x.ZOrder) + 1 : 0;
                }

                // Adds the annotation to the loader's collections and comments panel, then to the
                // page view if loaded. The view either draws it or queues it. The annotation is
                // also recorded as no longer removed.
                DispatcherUtils.Dispatch(this, () =>
                {
                    m_annotationLoader?.Annotations?.Add(annotation);
                    m_annotationLoader?.AddToAnnotationsList(annotation);
                    m_annotationLoader?.UpdateCommentsPanelAnnotationsCollection(annotation, true);
                    m_annotationLoader?.CommentsPanel?.InsertAnnotation(annotation);
                    var pageView = GetPage(annotation.PageNumber);
                    pageView?.AddOrQueueAnnotation(annotation);
                    m_annotationLoader?.UpdateRemovedAnnotationCollection(annotation, false);
                });
            }
        }

        /// <summary>
        /// Removes the mark from the manager's collection and from its page view when that page is
        /// loaded.
        /// </summary>
        internal void RemoveRedactionMark(RedactionMark redactionMark)
        {
            if (m_redactionManager != null)
            {
                m_redactionManager?.RedactionMarks.Remove(redactionMark);
                var pageView = GetPage(redactionMark.PageNumber);
                pageView?.RemoveRedactionMark(redactionMark);
            }
        }

        /// <summary>
        /// Unlike AddAnnotation, removal runs synchronously. The annotation leaves the loader's
        /// collections and comments data, leaves its page view if loaded, and is recorded as
        /// removed.
        /// </summary>
        internal void RemoveAnnotation(Annotation? annotation)
        {
            if (annotation != null)
            {
                m_annotationLoader?.Annotations?.Remove(annotation);
                m_annotationLoader?.RemoveFromAnnotationsList(annotation);
                m_annotationLoader?.UpdateCommentsPanelAnnotationsCollection(annotation, false);
                var pageView = GetPage(annotation.PageNumber);
                pageView?.RemoveAnnotation(annotation);
                m_annotationLoader?.UpdateRemovedAnnotationCollection(annotation, true);
            }
        }

        internal void RemoveFormWidget(Widget? formWidget)
        {
            if (formWidget != null)
            {
                // Widget page indexes are zero-based, so one is added to find the page view.
                var pageview = GetPage(formWidget.PageIndex + 1);
                pageview?.RemoveFormWidget(formWidget);

                m_annotationLoader?.FormWidgets?.Remove(formWidget);
            }
        }

        internal void SelectAnnotation(Annotation annotation)
        {
            annotation.IsSelected = true;
            PdfPageView? pageView = GetPage(annotation.PageNumber);
            pageView?.SelectAnnotation(annotation);
        }

        internal void DeselectAnnotation(Annotation? annotation)
        {
            if (annotation != null)
            {
                annotation.IsSelected = false;
                PdfPageView? pageView = GetPage(annotation.PageNumber);

                // When the page is not loaded, the loader raises the deselection event itself so
                // listeners are still told.
                if (pageView != null)
                    pageView?.DeselectAnnotation(annotation);
                else
                    m_annotationLoader?.OnAnnotationDeselected(new AnnotationEventArgs(annotation));
            }
        }

        /// <summary>
        /// Selection is shown only if the field's page is loaded.
        /// </summary>
        internal void SelectFormField(SignatureFormField field)
        {
            PdfPageView? pageView = GetPage(field.PageNumber);
            pageView?.SelectFormField(field);
        }

        internal void DeselectFormField(SignatureFormField field)
        {
            PdfPageView? pageView = GetPage(field.PageNumber);
            pageView?.DeselectFormField(field);
        }

        internal void DeselectRedactionMark(RedactionMark redactionMark)
        {
            if (redactionMark != null)
            {
                PdfPageView? pageView = GetPage(redactionMark.PageNumber);

                // As with annotations, an unloaded page falls back to the manager's deselected
                // event.
                if (pageView != null)
                    pageView?.DeselectRedactionMark(redactionMark);
                else
                    m_redactionManager?.OnRedactionMarkDeselected(new RedactionEventArgs(redactionMark));
            }
        }

        /// <summary>
        /// The page view is looked up only when a document manager exists. Without a view, the
        /// annotation's dirty mark is cleared instead of being updated.
        /// </summary>
        internal void UpdateAnnotationView(Annotation? annotation, string propertyToUpdate)
        {
            PdfPageView? pageView = null;
            if (m_documentManager != null && annotation != null)
            {
                pageView = GetPage(annotation.PageNumber);
            }

            if (pageView != null)
            {
                pageView.UpdateAnnotationView(annotation, propertyToUpdate);
            }
            else
            {
                annotation?.SetMarkAnnotationViewDirty(false);
            }
        }

        internal bool ShouldAllowPanGesture()
        {
            if (pdfViewer == null) return false;

            // Allow pan gesture when no annotation or redaction mode is active
            if (pdfViewer.AnnotationMode == AnnotationMode.None && pdfViewer.RedactionMode == RedactionMode.None)
                return true;

            // In ink mode, allow pan gesture with finger input
            if (pdfViewer.AnnotationMode == AnnotationMode.Ink)
            {
                // Returns true only when the touch input mode is Stylus. A null Ink setting
                // compares as false, so panning is then blocked.
                var inkSettings = pdfViewer.AnnotationSettings.Ink;
                return inkSettings?.TouchScreenInputMode == TouchScreenInputMode.Stylus;
            }

            return false;
        }

        /// <summary>
        /// Unloads and disposes each slot's page view and sets its requested size to zero. It then
        /// drops the manager references, so later calls through them do nothing.
        /// </summary>
        internal void Dispose()
        {
            for (var i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is SinglePageScrollView updatableChild)
                {
                    if (updatableChild?.Content is PdfPageView pdfPage)
                    {
                        pdfPage.Unload();
                        pdfPage.Dispose();
                        updatableChild.Content.HeightRequest = 0;
                        updatableChild.Content.WidthRequest = 0;
                    }
                }
            }
            if (m_viewportManager != null)
            {
                m_viewportManager = null;
            }
            if (m_documentManager != null)
            {
                m_documentManager = null;
            }
            if (m_annotationLoader != null)
            {
                m_annotationLoader = null;
            }
            if (m_redactionManager != null)
            {
                // The redaction event is detached before the reference is dropped, so the disposed
                // container no longer receives mode changes.
                m_redactionManager.RedactionModeChanged -= OnRedactionModeChanged;
                m_redactionManager = null;
            }
        }
    }
}
