using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Point = Microsoft.Maui.Graphics.Point;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The viewer's scroll view: shows its content (laid out at its unzoomed size) scaled by <see cref="ZoomFactor"/>,
    /// scrolled by <see cref="ScrollX"/> and <see cref="ScrollY"/> and centred when smaller than the viewport. Dragging
    /// scrolls it, a double tap zooms it; its scrolling and zooming drive the viewport manager.
    /// </summary>
    internal class SfInteractiveScrollViewExt : SfView, ITouchListener
    {
        double m_zoomFactor = 1;
        double m_scrollX;
        double m_scrollY;
        double m_viewportWidth;
        double m_viewportHeight;
        Size m_unzoomedSize;
        bool m_isActive;
        ViewportManager? m_viewportManager;
        readonly ScrollContentPresenter m_presenter;

        /// <summary>
        /// Turns this view's pointer input into pans, taps and double taps.
        /// </summary>
        internal PanZoomListener? m_panZoomListener;

        internal SfInteractiveScrollViewExt()
        {
            this.m_presenter = new ScrollContentPresenter(this);
            this.Children.Add(this.m_presenter);
            this.m_panZoomListener = new PanZoomListener(this);
            this.ScrollChanged += this.OnScrollChanged;
        }

        internal event EventHandler<ScrollChangedEventArgs>? ScrollChanged;

        /// <summary>
        /// Occurs when a zoom has been applied and laid out.
        /// </summary>
        internal event EventHandler? ZoomChangingCompleted;

        internal event EventHandler<ZoomEventArgs>? ZoomEnded;

        /// <summary>
        /// Occurs for each step of a pan made with the mouse.
        /// </summary>
        internal event EventHandler<PanEventArgs>? OnPan;

        /// <summary>
        /// Gets or sets the scrolled view.
        /// </summary>
        internal View? Content
        {
            get => this.m_presenter.Content;
            set => this.m_presenter.Content = value;
        }

        /// <summary>
        /// Gets the view that hosts the content and reports taps on it.
        /// </summary>
        internal ScrollContentPresenter PresentedContent => this.m_presenter;

        /// <summary>
        /// Gets or sets the size of the presented area: the zoomed content, at least the viewport.
        /// </summary>
        internal Size ContentSize { get; set; }

        /// <summary>
        /// Gets the size of the zoomed content, null until a content size is given.
        /// </summary>
        internal Size? ExtentSize { get; private set; }

        internal ScrollOrientation Orientation { get; set; } = ScrollOrientation.Both;

        internal bool AllowZoom { get; set; } = true;

        internal bool IsScrolling { get; set; }

        internal double MinZoomFactor { get; set; } = 0.25;

        internal double MaxZoomFactor { get; set; } = 4;

        internal double ZoomFactor
        {
            get => this.m_zoomFactor;
            private set
            {
                if (this.m_zoomFactor != value)
                {
                    this.m_zoomFactor = value;
                    this.OnPropertyChanged(nameof(this.ZoomFactor));
                }
            }
        }

        internal double ScrollX
        {
            get => this.m_scrollX;
            private set
            {
                if (this.m_scrollX != value)
                {
                    this.m_scrollX = value;
                    this.OnPropertyChanged(nameof(this.ScrollX));
                }
            }
        }

        internal double ScrollY
        {
            get => this.m_scrollY;
            private set
            {
                if (this.m_scrollY != value)
                {
                    this.m_scrollY = value;
                    this.OnPropertyChanged(nameof(this.ScrollY));
                }
            }
        }

        internal double ViewportWidth
        {
            get => this.m_viewportWidth;
            private set
            {
                if (this.m_viewportWidth != value)
                {
                    this.m_viewportWidth = value;
                    this.OnPropertyChanged(nameof(this.ViewportWidth));
                }
            }
        }

        internal double ViewportHeight
        {
            get => this.m_viewportHeight;
            private set
            {
                if (this.m_viewportHeight != value)
                {
                    this.m_viewportHeight = value;
                    this.OnPropertyChanged(nameof(this.ViewportHeight));
                }
            }
        }

        /// <summary>
        /// Starts listening to the pointer and to the viewport manager's scroll requests.
        /// </summary>
        internal void Activate()
        {
            if (this.m_isActive)
            {
                return;
            }

            this.m_isActive = true;
            this.AddTouchListener(this);
            this.SubscribeViewportManager();
        }

        internal void AssignViewportManager(ViewportManager viewportManager)
        {
            this.UnsubscribeViewportManager();
            this.m_viewportManager = viewportManager;
            if (this.m_isActive)
            {
                this.SubscribeViewportManager();
            }
        }

        /// <summary>
        /// Sets the unzoomed size of the content; the extent follows from the zoom.
        /// </summary>
        internal void UpdateContentSize(double width, double height)
        {
            this.m_unzoomedSize = new Size(width, height);
            this.UpdateExtent();
            this.ScrollTo(this.ScrollX, this.ScrollY);
        }

        internal object GetCoercedZoom(object value) => Math.Clamp(Convert.ToDouble(value), this.MinZoomFactor, Math.Max(this.MinZoomFactor, this.MaxZoomFactor));

        internal object GetCoercedMinZoom(object value) => Math.Clamp(Convert.ToDouble(value), double.Epsilon, this.MaxZoomFactor);

        internal object GetCoercedMaxZoom(object value) => Math.Max(Convert.ToDouble(value), this.MinZoomFactor);

        /// <summary>
        /// Zooms to the factor (kept within the minimum and maximum), keeping the content point at the offset the
        /// focus names where it is; tells the viewport manager and raises the zoom events.
        /// </summary>
        internal void ZoomTo(double zoomFactor, Point? focus = null)
        {
            double newZoom = (double)this.GetCoercedZoom(zoomFactor);
            double oldZoom = this.ZoomFactor;
            var origin = focus ?? new Point(this.ScrollX, this.ScrollY);
            if (newZoom != oldZoom)
            {
                this.m_viewportManager?.InvokeZoomStarted();
                this.ZoomFactor = newZoom;
                this.m_viewportManager?.UpdateZoomData(newZoom);
                this.UpdateExtent();
                if (!this.ScrollTo(origin.X * newZoom / oldZoom, origin.Y * newZoom / oldZoom))
                {
                    // The offset stayed, but other pages may show at the new zoom.
                    this.OnScrollChanged(this, new ScrollChangedEventArgs(this.ScrollX, this.ScrollY));
                }

                this.m_viewportManager?.InvokeZoomChanged();
                this.m_viewportManager?.InvokeZoomEnded();
            }

            this.ZoomEnded?.Invoke(this, new ZoomEventArgs(newZoom));
            this.ZoomChangingCompleted?.Invoke(this, EventArgs.Empty);
        }

        internal Task ScrollToAsync(double scrollX, double scrollY, bool animated)
        {
            this.ScrollTo(scrollX, scrollY);
            return Task.CompletedTask;
        }

        internal Task ScrollByAsync(double deltaX, double deltaY, bool animated)
        {
            this.ScrollTo(this.ScrollX + deltaX, this.ScrollY + deltaY);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Feeds a scroll to the viewport manager, when this view shows what it tracks: the document in continuous
        /// layout, or the current page in single page layout.
        /// </summary>
        internal void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            if (this.m_viewportManager is not { } viewportManager || !this.IsDrivingViewport(viewportManager))
            {
                return;
            }

            bool increased = e.ScrollY >= viewportManager.VerticalOffset;
            viewportManager.UpdateScrollData(e.ScrollX, e.ScrollY, this.ViewportWidth, this.ViewportHeight, this.IsScrolling, increased);
            viewportManager.InvokeScrollChanged();
        }

        /// <summary>
        /// Back to no content size, zoom 1 and offset 0.
        /// </summary>
        internal void Unload()
        {
            this.m_unzoomedSize = Size.Zero;
            this.ExtentSize = null;
            this.ZoomFactor = 1;
            this.ScrollX = 0;
            this.ScrollY = 0;
            this.ContentSize = Size.Zero;
            this.m_presenter.InvalidateLayout();
        }

        internal void Dispose()
        {
            this.UnsubscribeViewportManager();
            this.RemoveTouchListener(this);
            this.ScrollChanged -= this.OnScrollChanged;
            this.m_isActive = false;
            this.Content = null;
        }

        void ITouchListener.OnTouch(PointerEventArgs e)
        {
            this.m_panZoomListener?.HandleTouch(e);
        }

        /// <summary>
        /// Scrolls by a pan step (the content follows the pointer) within the orientation allowed.
        /// </summary>
        internal void PanBy(double deltaX, double deltaY)
        {
            bool horizontal = this.Orientation == ScrollOrientation.Horizontal || this.Orientation == ScrollOrientation.Both;
            bool vertical = this.Orientation == ScrollOrientation.Vertical || this.Orientation == ScrollOrientation.Both;
            this.ScrollTo(this.ScrollX - (horizontal ? deltaX : 0), this.ScrollY - (vertical ? deltaY : 0));
        }

        internal void RaiseOnPan(PanEventArgs e) => this.OnPan?.Invoke(this, e);

        /// <summary>
        /// A viewport takes the room it is given, whatever the size of its content.
        /// </summary>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var size = base.MeasureContent(widthConstraint, heightConstraint);
            return new Size(double.IsFinite(widthConstraint) ? widthConstraint : size.Width, double.IsFinite(heightConstraint) ? heightConstraint : size.Height);
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            this.ViewportWidth = bounds.Width;
            this.ViewportHeight = bounds.Height;
            this.UpdateExtent();
            ((IView)this.m_presenter).Arrange(new Rect(0, 0, bounds.Width, bounds.Height));
            return bounds.Size;
        }

        bool IsDrivingViewport(ViewportManager viewportManager)
        {
            return viewportManager.IsSinglePageView
                ? this.Content is PdfPageView page && page.PageNumber == viewportManager.CurrentPageNumber
                : this is not SinglePageScrollView;
        }

        /// <summary>
        /// Scrolls to the offset kept within the extent; tells whether it changed.
        /// </summary>
        bool ScrollTo(double scrollX, double scrollY)
        {
            var extent = this.ExtentSize ?? Size.Zero;
            double x = Math.Clamp(scrollX, 0, Math.Max(0, extent.Width - this.ViewportWidth));
            double y = Math.Clamp(scrollY, 0, Math.Max(0, extent.Height - this.ViewportHeight));
            this.m_presenter.InvalidateLayout();
            if (x == this.ScrollX && y == this.ScrollY)
            {
                return false;
            }

            this.ScrollX = x;
            this.ScrollY = y;
            this.ScrollChanged?.Invoke(this, new ScrollChangedEventArgs(x, y));
            return true;
        }

        void UpdateExtent()
        {
            if (this.m_unzoomedSize == Size.Zero)
            {
                return;
            }

            var extent = new Size(this.m_unzoomedSize.Width * this.ZoomFactor, this.m_unzoomedSize.Height * this.ZoomFactor);
            this.ExtentSize = extent;
            this.ContentSize = new Size(Math.Max(extent.Width, this.ViewportWidth), Math.Max(extent.Height, this.ViewportHeight));
            this.m_presenter.InvalidateLayout();
        }

        void SubscribeViewportManager()
        {
            if (this.m_viewportManager != null)
            {
                this.m_viewportManager.ScrollRequested += this.OnScrollRequested;
                this.m_viewportManager.SinglePageScrollRequested += this.OnScrollRequested;
            }
        }

        void UnsubscribeViewportManager()
        {
            if (this.m_viewportManager != null)
            {
                this.m_viewportManager.ScrollRequested -= this.OnScrollRequested;
                this.m_viewportManager.SinglePageScrollRequested -= this.OnScrollRequested;
            }
        }

        /// <summary>
        /// The viewport manager asks to show its offsets (going to a page or to bounds).
        /// </summary>
        void OnScrollRequested(object? sender, EventArgs e)
        {
            if (this.m_viewportManager is { } viewportManager && this.IsDrivingViewport(viewportManager))
            {
                this.ScrollTo(viewportManager.HorizontalOffset, viewportManager.VerticalOffset);
            }
        }

        /// <summary>
        /// Hosts the content at its unzoomed size, scaled by the zoom from its top-left corner, shifted by the offset
        /// and centred when the zoomed content is smaller than the viewport; raises <see cref="Tapped"/>.
        /// </summary>
        internal class ScrollContentPresenter : SfView
        {
            readonly SfInteractiveScrollViewExt m_owner;
            View? m_content;

            internal ScrollContentPresenter(SfInteractiveScrollViewExt owner)
            {
                this.m_owner = owner;
            }

            internal event EventHandler<TapEventArgs>? Tapped;

            internal View? Content
            {
                get => this.m_content;
                set
                {
                    if (this.m_content != null)
                    {
                        this.Children.Remove(this.m_content);
                    }

                    this.m_content = value;
                    if (value != null)
                    {
                        value.AnchorX = 0;
                        value.AnchorY = 0;
                        this.Children.Add(value);
                    }
                }
            }

            internal void RaiseTapped(TapEventArgs e) => this.Tapped?.Invoke(this, e);

            internal void InvalidateLayout() => this.InvalidateMeasure();

            protected override Size ArrangeContent(Rect bounds)
            {
                if (this.m_content != null)
                {
                    var owner = this.m_owner;
                    var extent = owner.ExtentSize ?? Size.Zero;
                    double left = Math.Max(0, (bounds.Width - extent.Width) / 2) - owner.ScrollX;
                    double top = Math.Max(0, (bounds.Height - extent.Height) / 2) - owner.ScrollY;
                    var size = owner.m_unzoomedSize == Size.Zero ? bounds.Size : owner.m_unzoomedSize;
                    this.m_content.Scale = owner.ZoomFactor;
                    // Measured at its own size, as a scroll view's content is, not within the viewport.
                    ((IView)this.m_content).Measure(size.Width, size.Height);
                    ((IView)this.m_content).Arrange(new Rect(left, top, size.Width, size.Height));
                }

                return bounds.Size;
            }
        }
    }

    /// <summary>
    /// Turns the pointer input of a scroll view into pans (which scroll it unless the pan mode says otherwise), taps on
    /// its content and double taps (which zoom it when allowed); every pointer event is handed on through
    /// <see cref="OnTouch"/> first.
    /// </summary>
    internal class PanZoomListener
    {
        const double TapSlop = 6;
        static readonly TimeSpan DoubleTapTime = TimeSpan.FromMilliseconds(300);
        readonly SfInteractiveScrollViewExt m_scrollView;
        Point? m_pressedPoint;
        Point m_lastPoint;
        bool m_isPanning;
        DateTime m_lastTapTime;
        Point m_lastTapPoint;

        internal PanZoomListener(SfInteractiveScrollViewExt scrollView)
        {
            this.m_scrollView = scrollView;
        }

        internal event EventHandler<PointerEventArgs>? OnTouch;

        internal event EventHandler<PanEventArgs>? PanUpdated;

        internal event EventHandler<TapEventArgs>? OnDoubleTap;

        internal PanMode PanMode { get; set; } = PanMode.DefaultPan;

        internal bool AllowDoubleTapZoom { get; set; } = true;

        internal void HandleTouch(PointerEventArgs e)
        {
            this.OnTouch?.Invoke(this.m_scrollView, e);
            var point = e.TouchPoint;
            switch (e.Action)
            {
                case PointerActions.Pressed:
                    this.m_pressedPoint = this.m_lastPoint = point;
                    this.m_isPanning = false;
                    break;
                case PointerActions.Moved:
                    if (this.m_pressedPoint is not { } start || this.PanMode == PanMode.None)
                    {
                        break;
                    }

                    if (!this.m_isPanning && (Math.Abs(point.X - start.X) > TapSlop || Math.Abs(point.Y - start.Y) > TapSlop))
                    {
                        this.m_isPanning = true;
                        this.m_scrollView.IsScrolling = true;
                        this.RaisePan(e, new PanEventArgs(GestureStatus.Started, start));
                    }

                    if (this.m_isPanning)
                    {
                        if (this.PanMode != PanMode.TwoFingerPanOnly)
                        {
                            this.m_scrollView.PanBy(point.X - this.m_lastPoint.X, point.Y - this.m_lastPoint.Y);
                        }

                        this.RaisePan(e, new PanEventArgs(GestureStatus.Running, point));
                    }

                    this.m_lastPoint = point;
                    break;
                case PointerActions.Released:
                case PointerActions.Cancelled:
                    if (this.m_isPanning)
                    {
                        this.m_isPanning = false;
                        this.m_scrollView.IsScrolling = false;
                        this.RaisePan(e, new PanEventArgs(e.Action == PointerActions.Released ? GestureStatus.Completed : GestureStatus.Canceled, point));
                        var scrollView = this.m_scrollView;
                        scrollView.OnScrollChanged(scrollView, new ScrollChangedEventArgs(scrollView.ScrollX, scrollView.ScrollY));
                    }
                    else if (e.Action == PointerActions.Released && this.m_pressedPoint != null)
                    {
                        this.OnTap(point);
                    }

                    this.m_pressedPoint = null;
                    break;
            }
        }

        /// <summary>
        /// A tap goes to the content; a second tap near the first within the double-tap time is a double tap, which
        /// zooms in to twice the zoom (or back to 1 from a zoom above 1) at the tapped point when allowed.
        /// </summary>
        void OnTap(Point point)
        {
            var now = DateTime.UtcNow;
            var tap = new TapEventArgs(point, 1);
            if (now - this.m_lastTapTime <= DoubleTapTime && Math.Abs(point.X - this.m_lastTapPoint.X) <= TapSlop * 2 && Math.Abs(point.Y - this.m_lastTapPoint.Y) <= TapSlop * 2)
            {
                this.m_lastTapTime = DateTime.MinValue;
                var doubleTap = new TapEventArgs(point, 2);
                this.OnDoubleTap?.Invoke(this.m_scrollView, doubleTap);
                if (this.AllowDoubleTapZoom && this.m_scrollView.AllowZoom)
                {
                    var scrollView = this.m_scrollView;
                    double zoom = scrollView.ZoomFactor > 1 ? 1 : scrollView.ZoomFactor * 2;
                    double contentX = scrollView.ScrollX + point.X, contentY = scrollView.ScrollY + point.Y;
                    scrollView.ZoomTo(zoom, new Point(contentX - (point.X * scrollView.ZoomFactor / zoom), contentY - (point.Y * scrollView.ZoomFactor / zoom)));
                }

                return;
            }

            this.m_lastTapTime = now;
            this.m_lastTapPoint = point;
            this.m_scrollView.PresentedContent.RaiseTapped(tap);
        }

        void RaisePan(PointerEventArgs e, PanEventArgs pan)
        {
            if (e.PointerDeviceType == PointerDeviceType.Mouse)
            {
                this.m_scrollView.RaiseOnPan(pan);
            }
            else
            {
                this.PanUpdated?.Invoke(this.m_scrollView, pan);
            }
        }
    }
}
