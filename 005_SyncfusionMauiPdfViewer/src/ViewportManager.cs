/*
 * Maps scroll offsets, viewport size and zoom onto a table of page rectangles to find which pages
 * are visible, which page is current and where to scroll to reach a page or a region. Offsets and
 * viewport size are in zoomed screen pixels, while PagesBoundsInfo holds unzoomed document
 * coordinates, so the code divides by ZoomFactor or multiplies by it when moving between the two.
 * Scrolling flows through UpdateScrollData, navigation through GoToPage and GoToPageAndBounds, and
 * both reach SetCurrentPageNumber. That method recomputes the visible pages through
 * GetViewPortInfo and then raises the page and viewport events. Callers must set scroll data and
 * zoom before these methods run, because each reads the stored offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Manages viewport related functionality.
    /// </summary>
    internal class ViewportManager : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// A single instance is reused for every PagesRequested raise and is cleared once the
        /// handlers return.
        /// </summary>
        private PagesChangedEventArgs? m_pagesChangedEventArgs;

        /// <summary>
        /// A 1-based page number, where 0 means no page is current, such as before a load or after
        /// Unload.
        /// </summary>
        private int m_currentPageNumber;

        /// <summary>
        /// Starts at 1 because it is used as a divisor when offsets are turned into document
        /// coordinates.
        /// </summary>
        private double m_zoomFactor = 1;

        /// <summary>
        /// Viewport height in zoomed screen pixels, set only through SetScrollData.
        /// </summary>
        private double m_viewportHeight;
        
        private double m_viewportWidth;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the viewport horizontal offset
        /// </summary>
        internal double HorizontalOffset { get; private set; }

        /// <summary>
        /// Gets the viewport vertical offset.
        /// </summary>
        internal double VerticalOffset { get; private set; }

        /// <summary>
        /// Stores page size and location of all pages.
        /// </summary>
        internal Dictionary<int, Rect>? PagesBoundsInfo { get; set; }

        /// <summary>
        /// Stores total no.of pages.
        /// </summary>
        internal double PageCount { get; set; }

        /// <summary>
        /// Stores current viewport info.
        /// </summary>
        internal Dictionary<int, Rect>? CurrentViewportInfo { get; private set; }

        /// <summary>
        /// Stores the starting page number for rendering.
        /// </summary>
        internal int StartingPageNumber { get; private set; }

        /// <summary>
        /// Gets or sets the zoom factor.
        /// </summary>
        internal double ZoomFactor
        {
            get
            {
                return m_zoomFactor;
            }
            set
            {
                m_zoomFactor = value;
                // Notifies on every assignment, even when the value does not change;
                // UpdateZoomData is the path that skips equal values.
                NotifyPropertyChanged("ZoomFactor");
            }
        }

        /// <summary>
        /// Gets or sets the current PageNumber
        /// </summary>
        internal int CurrentPageNumber
        {
            get
            {
                return m_currentPageNumber;
            }
            set
            {
                // The guard keeps PropertyChanged from firing when the same page number is
                // assigned again.
                if (m_currentPageNumber != value)
                {
                    m_currentPageNumber = value;
                    this.NotifyPropertyChanged("CurrentPageNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the single page view is enabled.
        /// </summary>
        internal bool IsSinglePageView { get; set; }

        /// <summary>
        /// Gets or sets the page size multiplier.
        /// </summary>
        internal double PageSizeMultiplier { get; set; } = 1;

        /// <summary>
        /// Gets or sets the scroll velocity in pixels per millisecond.
        /// </summary>
        internal double ScrollVelocityPixelsPerMs { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when vertical scrolling requested.
        /// </summary>
        internal event EventHandler<EventArgs>? ScrollRequested;

        /// <summary>
        /// Event raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Event raised when single page scrolling requested.
        /// </summary>
        internal event EventHandler<EventArgs>? SinglePageScrollRequested;

        /// <summary>
        /// Event raised when ZoomChanged started.
        /// </summary>
        internal event EventHandler<EventArgs>? ZoomStarted;

        /// <summary>
        /// Event raised when ZoomChanged ended.
        /// </summary>
        internal event EventHandler<EventArgs>? ZoomEnded;

        /// <summary>
        /// Event raised when zoom changed.
        /// </summary>
        internal event EventHandler<EventArgs>? ZoomChanged;

        /// <summary>
        /// Event raised when scroll changed.
        /// </summary>
        internal event EventHandler<EventArgs>? ScrollChanged;

        /// <summary>
        /// Event raised when when contents requested.
        /// </summary>
        internal event EventHandler<EventArgs>? PageContentsRequested;

        /// <summary>
        /// Event raised when pages requested.
        /// </summary>
        internal event EventHandler<PagesChangedEventArgs>? PagesRequested;

        /// <summary>
        /// Event raised when viewport changed.
        /// </summary>
        internal event EventHandler<EventArgs>? ViewportChanged;

        /// <summary>
        /// Occurs when scrolling is requested to be paused.
        /// </summary>
        internal event EventHandler<EventArgs>? PauseScrollRequested;

        /// <summary>
        /// Occurs when scrolling is requested to be resumed.
        /// </summary>
        internal event EventHandler<EventArgs>? ResumeScrollRequested;

        /// <summary>
        /// Requests scroll pause
        /// </summary>
        internal void RequestToPauseScroll()
        {
            // Handlers receive null instead of EventArgs, so they must not read the args.
            PauseScrollRequested?.Invoke(this, null!);
        }

        /// <summary>
        /// Requests scroll resume
        /// </summary>
        internal void RequestToResumeScroll()
        {
            ResumeScrollRequested?.Invoke(this, null!);
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ViewportManager class.
        /// </summary>
        public ViewportManager()
        {
        }

        #endregion

        #region Methods

        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Get the current viewport rectangle.
        /// </summary>
        internal Dictionary<int, Rect> GetViewPortInfo()
        {
            // Converts the zoomed viewport into document units. For example, offset 1000 at zoom 2
            // becomes 500, so the rectangle can be intersected directly with page bounds.
            Rect screenBounds = new Rect(HorizontalOffset / ZoomFactor, VerticalOffset / ZoomFactor, m_viewportWidth / ZoomFactor, m_viewportHeight / ZoomFactor);
            
            // Reset so the helpers below can treat 0 as "no visible page found yet".
            this.StartingPageNumber = 0;

            var viewportPages = new Dictionary<int, Rect>();

            if (IsSinglePageView)
            {
                this.CheckSinglePageBackward(screenBounds, viewportPages);
            }
            else
            {
                // The forward scan covers pages from index CurrentPageNumber upward, and the
                // backward scan covers index CurrentPageNumber-1 downward. The two ranges never
                // overlap, so Add cannot meet a duplicate key.
                CheckForward(screenBounds, viewportPages);
                CheckBackward(screenBounds, viewportPages);
            }

            return viewportPages;
        }

        private void CheckBackward(Rect screenBounds, Dictionary<int, Rect> viewportPages)
        {
            if (this.CurrentPageNumber < 1)
                return;
            for (var index = this.CurrentPageNumber - 1; index >= 0; index--)
            {
                // Stops at the first missing page rectangle instead of throwing.
                if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(index))
                    break;
                var size = this.PagesBoundsInfo[index];
                var intersection = screenBounds.Intersect(size);
                if (!intersection.IsEmpty)
                {
                    // Rebases the intersection's Y onto the page's own top, so consumers get
                    // page-relative rows while X stays in document coordinates.
                    intersection.Y -= size.Y;
                    viewportPages.Add(index, intersection);
                    // Keeps the smallest 1-based page number that has been found visible.
                    this.StartingPageNumber = this.StartingPageNumber == 0 ? index + 1 : Math.Min(this.StartingPageNumber, index + 1);
                }
                else if (viewportPages.Count > 0)
                    break;
            }
        }

        /// <summary>
        /// In single page view only the current page is considered, so at most one entry is ever
        /// added.
        /// </summary>
        private void CheckSinglePageBackward(Rect screenBounds, Dictionary<int, Rect> viewportPages)
        {
            if (this.CurrentPageNumber < 1)
                return;
            var index = this.CurrentPageNumber - 1;
            if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(index))
                return;

            Rect size = this.PagesBoundsInfo[index];
            // Zeroes the page's Y because in single page view the page is laid out from the top of
            // the content.
            size.Y = 0;
            var intersection = screenBounds.Intersect(size);
            if (!intersection.IsEmpty)
            {
                if (index == (this.CurrentPageNumber - 1))
                {
                    intersection.Y -= size.Y;
                    viewportPages.Add(index, intersection);
                    this.StartingPageNumber = this.StartingPageNumber == 0 ? index + 1 : Math.Min(this.StartingPageNumber, index + 1);
                }
            }
        }

        private void CheckForward(Rect screenBounds, Dictionary<int, Rect> viewportPages)
        {
            for (var index = this.CurrentPageNumber; index < this.PageCount; index++)
            {
                if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(index))
                    break;
                Rect size = this.PagesBoundsInfo[index];
                var intersection = screenBounds.Intersect(size);
                if (!intersection.IsEmpty)
                {
                    intersection.Y -= size.Y;
                    viewportPages.Add(index, intersection);
                    this.StartingPageNumber = this.StartingPageNumber == 0 ? index + 1 : Math.Min(this.StartingPageNumber, index + 1);
                }
                else if (viewportPages.Count > 0)
                    break;
            }
        }

        /// <summary>
        /// Picks the page under the vertical middle of the viewport, starting from the current page
        /// and scanning in the scroll direction. It returns -1 when no bounds exist and falls back
        /// to the current page's index when no page contains the probe point.
        /// </summary>
        private int GetCurrentPageIndex(bool isOffsetIncreased)
        {
            var suggested_index = Math.Max(0, this.CurrentPageNumber - 1);
            if (this.PagesBoundsInfo == null || this.PagesBoundsInfo.Count == 0)
            {
                return -1;
            }

            if (this.VerticalOffset <= 0)
            {
                return 0;
            }

            // Looks up the last page by the key Count-1, so this assumes keys run from 0 without
            // gaps.
            var lastPageIndex = this.PagesBoundsInfo[this.PagesBoundsInfo.Count - 1];
            var endVerticalOffset = lastPageIndex.Bottom * this.ZoomFactor;

            // When the viewport bottom reaches the zoomed bottom of the last page, the last page
            // counts as current even if the middle probe lands on an earlier page.
            if (this.VerticalOffset + this.m_viewportHeight >= endVerticalOffset)
            {
                return this.PagesBoundsInfo.Count - 1;
            }

            if (isOffsetIncreased)
            {
                for (var index = suggested_index; index < this.PagesBoundsInfo.Count; index++)
                {
                    var pageRect = this.PagesBoundsInfo[index];
                    // Example: at zoom 2, offset 1500 and viewport height 800, the probe is 1900.
                    // A page spanning 800 to 1600 in document units covers 1600 to 3200 when
                    // zoomed, so its index is returned.
                    if (RectContainsY(pageRect, this.VerticalOffset + (this.m_viewportHeight / 2)))
                    {
                        return index;
                    }
                }
            }
            else
            {
                for (var index = suggested_index; index >= 0; index--)
                {
                    if (this.PagesBoundsInfo.ContainsKey(index))
                    {
                        var pageRect = this.PagesBoundsInfo[index];
                        if (RectContainsY(pageRect, this.VerticalOffset + (this.m_viewportHeight / 2)))
                        {
                            return index;
                        }
                    }
                }
            }

            return suggested_index;
        }

        /// <summary>
        /// Both edges are inclusive, so a y on the boundary between two pages matches both, and the
        /// scan order decides which page wins.
        /// </summary>
        private bool RectContainsY(Rect bounds, double y)
        {
            if (bounds.Top * this.ZoomFactor <= y && bounds.Bottom * this.ZoomFactor >= y)
            {
                return true;
            }

            return false;
        }

        private void CreatePageChangedEventArgs(List<int>? currentPages = null)
        {
            // Created lazily once and then refilled with the page list on each request.
            this.m_pagesChangedEventArgs ??= new PagesChangedEventArgs();
            this.m_pagesChangedEventArgs.SetData(currentPages);
        }

        /// <summary>
        /// Check whether rectangle inside viewport or not.
        /// </summary>
        internal bool IsRectInsideViewport(Rect bounds, int pageIndex)
        {
            if (this.PagesBoundsInfo != null && this.PagesBoundsInfo.ContainsKey(pageIndex))
            {
                Rect viewportRect = new Rect(
                    this.HorizontalOffset / this.ZoomFactor,
                    this.VerticalOffset / this.ZoomFactor,
                    this.m_viewportWidth / this.ZoomFactor,
                    this.m_viewportHeight / this.ZoomFactor);


                // Bounds are relative to the page. In continuous view they are shifted by the
                // page's document position; in single page view the page sits at the origin, so no
                // shift is needed.
                if (!this.IsSinglePageView)
                {
                    bounds.X += this.PagesBoundsInfo[pageIndex].X;
                    bounds.Y += this.PagesBoundsInfo[pageIndex].Y;
                }

                // Only full containment counts, so a rectangle that partly overlaps the viewport
                // returns false.
                if (viewportRect.Contains(bounds))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Set the scroll data for single page view.
        /// </summary>
        internal void SetScrollDataForSinglePageView(double scrollX = 0, double scrollY = 0)
        {
            // Keeps the stored viewport size and changes only the offsets.
            this.SetScrollData(scrollX, scrollY, m_viewportWidth, m_viewportHeight);
        }

        /// <summary>
        /// Goto the required page index.
        /// </summary>
        internal void GoToPage(int pageIndex)
        {
            if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(pageIndex))
            {
                return;
            }

            double offsetY = this.PagesBoundsInfo[pageIndex].Y;

            // In single page view, a page whose stored Y is larger than its height is scrolled to
            // the top of the content rather than to its position in the continuous layout.
            if (this.IsSinglePageView)
            {
                if (this.PagesBoundsInfo[pageIndex].Y > this.PagesBoundsInfo[pageIndex].Height)
                {
                    offsetY = 0;
                }
            }
            // The offsets must be stored before the events and the page-number update, because
            // SetCurrentPageNumber recomputes the visible pages from them.
            SetScrollData(
                this.PagesBoundsInfo[pageIndex].X * this.ZoomFactor,
                offsetY * this.ZoomFactor,
                this.m_viewportWidth,
                this.m_viewportHeight);
           
            ScrollRequested?.Invoke(this, null!);

            if (this.IsSinglePageView)
            {
                // Passing true in single page view skips PageContentsRequested and ViewportChanged
                // for this navigation.
                this.SetCurrentPageNumber(pageIndex + 1, true);
            }
            else
            {
                this.SetCurrentPageNumber(pageIndex + 1);
            }

            this.InvokeScrollChanged();
        }

        /// <summary>
        /// Goto the required page and bounds.
        /// </summary>
        internal void GoToPageAndBounds(int pageIndex, Rect bounds, DisplayPosition boundsDisplayLocation = DisplayPosition.Auto)
        {
            if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(pageIndex))
            {
                return;
            }

            // Page-relative bounds are converted to zoomed document pixels in continuous view. In
            // single page view the page sits at the origin, so only the bounds are scaled.
            var offsetX = (this.PagesBoundsInfo[pageIndex].X + bounds.X) * this.ZoomFactor;
            var offsetY = (this.PagesBoundsInfo[pageIndex].Y + bounds.Y) * this.ZoomFactor;

            if (this.IsSinglePageView)
            {
                offsetX = (bounds.X) * this.ZoomFactor;
                offsetY = (bounds.Y) * this.ZoomFactor;
            }

            if (boundsDisplayLocation == DisplayPosition.Center)
            {
                // Centres the region by subtracting half of the leftover space. For example,
                // viewport width 1000 with bounds width 100 at zoom 2 leaves 800, so the offset
                // moves back by 400.
                offsetX -= (this.m_viewportWidth - (bounds.Width * this.ZoomFactor)) / 2;
                offsetY -= (this.m_viewportHeight - (bounds.Height * this.ZoomFactor)) / 2;
            }
            else if (boundsDisplayLocation == DisplayPosition.End)
            {
                // Moves the region so that its right and bottom edges line up with the viewport's
                // edges.
                offsetX -= (this.m_viewportWidth - (bounds.Width * this.ZoomFactor));
                offsetY -= (this.m_viewportHeight - (bounds.Height * this.ZoomFactor));
            }
            else if (boundsDisplayLocation == DisplayPosition.Auto)
            {
                // Auto only changes an axis when the target lies before the current offset: the
                // region is then aligned to the far edge, otherwise it stays at the leading edge.
                // Nothing here clamps the result, so offsets can go negative.
                if (offsetX < this.HorizontalOffset)
                {
                    offsetX -= (this.m_viewportWidth - (bounds.Width * this.ZoomFactor));
                }

                if (offsetY < this.VerticalOffset)
                {
                    offsetY -= (this.m_viewportHeight - (bounds.Height * this.ZoomFactor));
                }
            }

            this.SetScrollData(offsetX, offsetY, this.m_viewportWidth, this.m_viewportHeight);

            if (this.IsSinglePageView)
            {
                SinglePageScrollRequested?.Invoke(this, null!);
            }
            else
            {
                ScrollRequested?.Invoke(this, null!);
            }

            // Unlike GoToPage, this path raises no ScrollChanged.
            this.SetCurrentPageNumber(pageIndex + 1, this.IsSinglePageView);
        }

        /// <summary>
        /// Invokes zoom started.
        /// </summary>
        internal void InvokeZoomStarted()
        {
            this.ZoomStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes zoom ended.
        /// </summary>
        internal void InvokeZoomEnded()
        {
            this.ZoomEnded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes zoom changed.
        /// </summary>
        internal void InvokeZoomChanged()
        {
            ZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes scroll changed.
        /// </summary>
        internal void InvokeScrollChanged()
        {
            ScrollChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes pages request.
        /// </summary>
        internal void InvokePagesRequest()
        {
            var viewportInfo = this.GetViewPortInfo();
            // The keys are the 0-based indexes of the visible pages, in the order the forward and
            // backward scans added them.
            var currentPages = viewportInfo?.Keys.ToList();
            this.CurrentViewportInfo = viewportInfo;
            this.CreatePageChangedEventArgs(currentPages);
            // Single page view still refreshes CurrentViewportInfo but raises no PagesRequested.
            if (!IsSinglePageView)
                PagesRequested?.Invoke(this, m_pagesChangedEventArgs!);
            // The args are cleared as soon as the handlers return, so handlers must copy any page
            // list they need to keep.
            this.m_pagesChangedEventArgs?.ClearData();

        }

        /// <summary>
        /// Invokes page contents request.
        /// </summary>
        internal void InvokePageContentsRequest()
        {
            // Page contents are requested before ViewportChanged is raised, so listeners of
            // ViewportChanged see the request already issued.
            PageContentsRequested?.Invoke(this, EventArgs.Empty);
            ViewportChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Update scroll data.
        /// </summary>
        internal void SetScrollData(double horizontalOffset, double verticalOffset, double viewportWidth, double viewportHeight)
        {
            // Only stores values and raises no events, so callers must trigger a page update
            // themselves when one is needed.
            this.HorizontalOffset = horizontalOffset;
            this.VerticalOffset = verticalOffset;
            this.m_viewportWidth = viewportWidth;
            this.m_viewportHeight = viewportHeight;
        }

        internal void SetCurrentPageNumber(int pageNumber, bool isIntermediateScrolling = false)
        {
            if (pageNumber != this.CurrentPageNumber)
            {
                this.CurrentPageNumber = pageNumber;
            }

            // Runs even when the page number is unchanged, so every scroll update recomputes the
            // visible pages.
            this.InvokePagesRequest();

            if (!isIntermediateScrolling)
            {
                this.InvokePageContentsRequest();
            }
        }

        /// <summary>
        /// The entry point for user scrolling. isIntermediate marks updates that arrive during a
        /// scroll, and for those only the visible-page list is refreshed.
        /// </summary>
        internal void UpdateScrollData(double horizontalOffset, double verticalOffset, double viewportWidth, double viewportHeight, bool isIntermediate, bool isVerticallyIncreased = false)
        {
            this.SetScrollData( horizontalOffset, verticalOffset, viewportWidth, viewportHeight);

            var pageIndex = this.GetCurrentPageIndex(isVerticallyIncreased);
            if (pageIndex >= 0)
            {
                if (this.IsSinglePageView)
                {
                    // In single page view, scrolling moves within the current page and never
                    // changes the page number, so the computed index is used only to check that
                    // pages exist.
                    this.SetCurrentPageNumber(this.CurrentPageNumber, true);
                    if (!isIntermediate)
                    {
                        ViewportChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // The index is 0-based, so 1 is added to get the page number.
                    SetCurrentPageNumber(pageIndex + 1, isIntermediate);
                }
            }
        }

        /// <summary>
        /// Checks whether the viewport rendering is required or not.
        /// </summary>
        internal bool IsViewportRenderingRequired(int pageIndex)
        {
            if (this.PagesBoundsInfo == null || !this.PagesBoundsInfo.ContainsKey(pageIndex))
            {
                return false;
            }

            Rect size = this.PagesBoundsInfo[pageIndex];
            // Compares the zoomed page with the viewport by the square root of their area ratio.
            // For example, a 600x800 page at zoom 3 gives 4,320,000 against a 1000x800 viewport of
            // 800,000; the ratio is 5.4, its root is about 2.32, and so the result is true.
            var area = size.Width * size.Height * Math.Pow(this.ZoomFactor, 2);
            var viewportArea = this.m_viewportWidth * this.m_viewportHeight;
            // With a zero viewport area the ratio is infinite and returns true, unless the page
            // area is also zero, which gives NaN and returns false.
            if (Math.Sqrt(area / viewportArea) > 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the zoom data.
        /// </summary>
        internal void UpdateZoomData(double zoomFactor)
        {
            // Skips equal values so that PropertyChanged fires only on a real zoom change.
            if (this.ZoomFactor != zoomFactor)
            {
                this.ZoomFactor = zoomFactor;
            }
        }

        /// <summary>
        /// Clears resources.
        /// </summary>
        internal void Unload()
        {
            // Resets paging and zoom state, but PagesBoundsInfo and the scroll offsets are left as
            // they are.
            this.PageCount = 0;
            // Goes through the property setters, so PropertyChanged can fire for both ZoomFactor
            // and CurrentPageNumber during unload.
            this.ZoomFactor = 1;
            this.CurrentPageNumber = 0;
            // Empties the dictionary in place, so any code still holding a reference to it sees it
            // become empty.
            this.CurrentViewportInfo?.Clear();
            if (this.m_pagesChangedEventArgs != null)
            {
                this.m_pagesChangedEventArgs.ClearData();
                this.m_pagesChangedEventArgs = null;
            }
            this.StartingPageNumber = 0;
        }

        #endregion
    }

}
