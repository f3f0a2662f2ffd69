/*
 * Turns horizontal pans on a single PDF page into page navigation, and defines a signature item
 * that keeps a typed label's text, font family and color. Pan events from the pan-zoom listener
 * and from OnPan both reach OnPanUpdated, which runs only when the parent SinglePageViewContainer
 * allows it. A pan start records the touch point, time and the container's TranslationX. Slow
 * drags at a scroll edge shift the container while the finger moves. On release, a slow drag
 * navigates by distance and a fast one by velocity, then the shared flags are reset.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Viewport.Internal;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The getter-only properties take the label's values once, in the constructor, so later
    /// assignments to the label's Text, FontFamily or TextColor do not change them.
    /// </summary>
    internal class TypeSignatureItem : SignatureItem
    {
        internal string Text { get; }

        internal string FontFamily { get; }

        internal Color TextColor { get; }

        internal TypeSignatureItem(Label signatureView) : base(signatureView)
        {
            this.Text = signatureView.Text;
            this.FontFamily = signatureView.FontFamily;
            this.TextColor = signatureView.TextColor;
            this.View = signatureView;
        }
    }

    internal class SinglePageScrollView : SfInteractiveScrollViewExt
    {
        #region Fields

        /// <summary>
        /// Set at pan start; Running updates are ignored until this is true.
        /// </summary>
        private bool isPanStarted;

        /// <summary>
        /// Set by the first Running update; Completed only navigates when this and isPanStarted are
        /// both true, so a pan with no movement changes nothing.
        /// </summary>
        private bool isPanMove;

        /// <summary>
        /// Start point and panStartTime give the average pan speed, in units per second, used both
        /// while dragging and on release.
        /// </summary>
        private Microsoft.Maui.Graphics.PointF panStartPoint;

        /// <summary>
        /// Holds the last touch point so each Running update translates by the movement since the
        /// previous update.
        /// </summary>
        private Microsoft.Maui.Graphics.PointF previousPoint;

        /// <summary>
        /// The container's TranslationX at pan start; used to restore the container and passed to
        /// GoToNextPage and GoToPreviousPage.
        /// </summary>
        private float previousTranslateX;

        private DateTime panStartTime;

        /// <summary>
        /// Speed that separates a slow drag from a swipe: 200 units in 0.25 s is 800 per second,
        /// which counts as a swipe.
        /// </summary>
        private double slowPanThreshold = 500;

        /// <summary>
        /// Set only when a slow drag actually moved the container; on release it selects
        /// distance-based navigation instead of velocity.
        /// </summary>
        private bool isSlowPan;

        /// <summary>
        /// This flag and isPartiallyMovedBackward exclude each other: once a gesture moves pages
        /// one way, the other direction is blocked until ResetPanState.
        /// </summary>
        private bool isPartiallyMovedForward;

        private bool isPartiallyMovedBackward;

        #endregion

        #region Properties

        internal ViewportManager? ViewportManager { get; set; }

        internal int PageIndex { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The listener only reports two-finger pans; both pan sources share one handler, so its
        /// state flags guard against partial sequences.
        /// </summary>
        internal SinglePageScrollView(double width, double height)
        {
            this.WidthRequest = width;
            this.HeightRequest = height;
            if (m_panZoomListener != null)
            {
                m_panZoomListener.PanMode = PanMode.TwoFingerPanOnly;
                m_panZoomListener.PanUpdated += this.OnPanUpdated;
                m_panZoomListener.OnDoubleTap += this.OnDoubleTapOccurred;
            }

            ZoomChangingCompleted += this.SinglePageView_ZoomChangingCompleted;
            this.OnPan += this.OnPanUpdated;
            this.SizeChanged += this.SinglePageScrollView_SizeChanged;
        }

        /// <summary>
        /// Marks the page view as handling a double tap for about 300 ms, then clears the flag from
        /// a task continuation if the content is still a PdfPageView.
        /// </summary>
        private void OnDoubleTapOccurred(object? sender, TapEventArgs e)
        {
            // Set flag when double tap occurs
            if (Content != null)
            {
                if (Content is PdfPageView pdfPageView)
                {
                    pdfPageView.isDoubleTapInProgress = true;
                }
            }

            // Clear after some time
            Task.Delay(300).ContinueWith(_ =>
            {
                if (Content != null)
                {
                    if (Content is PdfPageView pdfPageView)
                    {
                        pdfPageView.isDoubleTapInProgress = false;
                    }
                }
            });
        }

        /// <summary>
        /// Keeps ContentSize at least as large as the view: with Width 400 and an extent of 300 by
        /// 1000, ContentSize becomes 400 by 1000.
        /// </summary>
        private void SinglePageScrollView_SizeChanged(object? sender, EventArgs e)
        {
            if (ExtentSize.HasValue)
            {
                double width = Math.Max(Width, ExtentSize.Value.Width);
                double height = Math.Max(Height, ExtentSize.Value.Height);
                ContentSize = new Size(width, height);
            }
        }

        #endregion

        #region Methods

        #region Internal methods

        internal void AssignSinglePageViewPort(ViewportManager viewportManager)
        {
            this.ViewportManager = viewportManager;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Once a zoom finishes, the parent container refreshes its pages.
        /// </summary>
        private void SinglePageView_ZoomChangingCompleted(object? sender, EventArgs e)
        {
            if (this.Parent is SinglePageViewContainer singlePageViewContainer)
            {
                singlePageViewContainer.RefreshPages();
            }
        }

        /// <summary>
        /// Canceled is handled like Completed, and the reset runs after either one whether or not
        /// navigation happened.
        /// </summary>
        private void OnPanUpdated(object? sender, PanEventArgs e)
        {
            if (this.ShouldAllowPanGesture())
            {
                switch (e.Status)
                {
                    case GestureStatus.Started:
                        this.OnPanStarted(e.TouchPoint);
                        break;

                    case GestureStatus.Running:
                        if (this.isPanStarted)
                        {
                            this.OnPanRunning(e.TouchPoint);
                        }

                        break;

                    case GestureStatus.Canceled:
                    case GestureStatus.Completed:
                        if (this.isPanStarted && this.isPanMove)
                        {
                            this.OnPanCompleted(e.TouchPoint);
                        }

                        this.ResetPanState();
                        break;
                }
            }
        }

        /// <summary>
        /// Flags the page view as swiping before recording the start state used by the later
        /// Running and Completed steps.
        /// </summary>
        private void OnPanStarted(Microsoft.Maui.Graphics.Point touchPoint)
        {
            if (this.Content != null && this.Content is PdfPageView pdfPageView)
            {
                pdfPageView.IsSinglePageSwipeStarted = true;
            }
            this.AssignPanStartedInfo(touchPoint);

            if (this.Parent is SinglePageViewContainer singlePageViewContainer)
            {
                this.previousTranslateX = (float)singlePageViewContainer.TranslationX;
            }
        }

        private void OnPanRunning(Microsoft.Maui.Graphics.Point touchPoint)
        {
            this.isPanMove = true;
            this.UpdatePageTranslationWithPan(touchPoint);
            this.previousPoint = touchPoint;
        }

        /// <summary>
        /// Velocity is signed, so positive means a rightward drag; moving -300 in 0.5 s gives -600,
        /// which can lead to the next page. diffX measures how far the container's translation
        /// magnitude moved from its start value.
        /// </summary>
        private void OnPanCompleted(Microsoft.Maui.Graphics.Point touchPoint)
        {
            TimeSpan diffTime = DateTime.Now - this.panStartTime;
            double velocity = (touchPoint.X - this.panStartPoint.X) / diffTime.TotalSeconds;

            double diffX = 0;
            if (this.Parent is SinglePageViewContainer singlePageViewContainer)
            {
                diffX = Math.Abs(Math.Abs(this.previousTranslateX) - Math.Abs(singlePageViewContainer.TranslationX));
            }

            if (isSlowPan && Content != null)
            {
                this.NavigatePageOrRestoreTranslationX(diffX);
                return;
            }

            this.NavigatePageBySwipe(velocity);
        }

        /// <summary>
        /// Clears every gesture flag so the next pan starts with no direction lock.
        /// </summary>
        private void ResetPanState()
        {
            this.isPanStarted = this.isPanMove = this.isSlowPan = this.isPartiallyMovedForward = this.isPartiallyMovedBackward = false;
            this.previousPoint = Point.Zero;

            if (this.Content != null && this.Content is PdfPageView pdfPageView)
            {
                pdfPageView.IsSinglePageSwipeStarted = false;
            }
        }

        /// <summary>
        /// The passed width is replaced by half the view width: with Width 400, a diffX of 250
        /// navigates, while 150 snaps the container back.
        /// </summary>
        private void NavigatePageOrRestoreTranslationX(double diffX, double width = 0)
        {
            width = this.Width / 2;
            if (diffX >= width)
            {
                this.NavigatePageByPan();
                return;
            }

            this.RestorePageTranslationIfNeeded();
        }

        private void AssignPanStartedInfo(Microsoft.Maui.Graphics.PointF touchPoint)
        {
            this.isPanStarted = true;
            this.panStartPoint = touchPoint;
            this.panStartTime = DateTime.Now;
            this.previousPoint = touchPoint;
        }

        /// <summary>
        /// Moving forward shifts the container left; it is skipped on the last page or when this
        /// gesture already moved backward.
        /// </summary>
        internal void TranslatePagesForward(float translationDelta)
        {
            if (this.Parent is SinglePageViewContainer singlePageViewContainer && singlePageViewContainer.CurrentPageNumber != this.ViewportManager?.PageCount && !this.isPartiallyMovedBackward)
            {
                singlePageViewContainer.TranslationX -= translationDelta;
                this.isPartiallyMovedForward = true;
            }
        }

        /// <summary>
        /// Moving backward shifts the container right; it is skipped on page 1 or when this gesture
        /// already moved forward.
        /// </summary>
        internal void TranslatePagesBackward(float translationDelta)
        {
            if (this.Parent is SinglePageViewContainer singlePageViewContainer && singlePageViewContainer.CurrentPageNumber != 1 && !this.isPartiallyMovedForward)
            {
                singlePageViewContainer.TranslationX += translationDelta;
                this.isPartiallyMovedBackward = true;
            }
        }

        /// <summary>
        /// The direction comes from whichever partial-move flag is set; if neither is set, no page
        /// change occurs.
        /// </summary>
        private async void NavigatePageByPan()
        {
            if (this.Parent is SinglePageViewContainer singlePageViewContainer)
            {
                singlePageViewContainer.IsMovedByScrollHead = false;
                if (this.isPartiallyMovedForward)
                {
                    await singlePageViewContainer.GoToNextPage(this.previousTranslateX);
                }

                else if (this.isPartiallyMovedBackward)
                {
                    await singlePageViewContainer.GoToPreviousPage(this.previousTranslateX);
                }
            }
        }

        /// <summary>
        /// A fast rightward swipe with ScrollX at 0 goes to the previous page, except on page 1. A
        /// fast leftward swipe goes to the next page only when the visible right edge reaches the
        /// extent; both sides are truncated, so ScrollX 600 plus WidthRequest 400 meets an extent
        /// of 1000.4.
        /// </summary>
        private async void NavigatePageBySwipe(double velocity)
        {
            double remainingScroll = this.ScrollX + this.WidthRequest;

            if (velocity > slowPanThreshold && this.ScrollX == 0)
            {
                if (this.Parent is SinglePageViewContainer singlePageViewContainer && singlePageViewContainer.CurrentPageNumber != 1)
                {
                    singlePageViewContainer.IsMovedByScrollHead = false;
                    await singlePageViewContainer.GoToPreviousPage(this.previousTranslateX);
                }
            }

            else if (this.ExtentSize.HasValue && velocity < -slowPanThreshold)
            {
                if ((int)remainingScroll >= (int)this.ExtentSize.Value.Width)
                {
                    if (this.Parent is SinglePageViewContainer singlePageViewContainer)
                    {
                        singlePageViewContainer.IsMovedByScrollHead = false;
                        await singlePageViewContainer.GoToNextPage(this.previousTranslateX);
                    }
                }
            }
        }

        /// <summary>
        /// Snaps back only when this gesture actually moved the container.
        /// </summary>
        private void RestorePageTranslationIfNeeded()
        {
            if (this.isPartiallyMovedForward || this.isPartiallyMovedBackward)
            {
                if (this.Parent is SinglePageViewContainer singlePageViewContainer)
                {
                    singlePageViewContainer.IsMovedByScrollHead = false;
                    singlePageViewContainer.TranslationX = this.previousTranslateX;
                }
            }
        }

        /// <summary>
        /// Updates within the first 100 ms are ignored, and only drags whose average speed since
        /// the start stays within the threshold move pages. A rightward step at the left scroll
        /// edge moves pages backward, and a leftward step at the right edge moves them forward.
        /// </summary>
        private void UpdatePageTranslationWithPan(Microsoft.Maui.Graphics.PointF touchPoint)
        {
            double remainingScroll = this.ScrollX + this.WidthRequest;

            TimeSpan diffTime = DateTime.Now - this.panStartTime;

            if (diffTime.TotalMilliseconds <= 100)
            {
                return;
            }

            if (Math.Abs((touchPoint.X - this.panStartPoint.X) / diffTime.TotalSeconds) <= slowPanThreshold)
            {
                double diffX = touchPoint.X - this.previousPoint.X;

                if (diffX > 0)
                {
                    if (this.ScrollX == 0)
                    {
                        this.TranslatePagesBackward(Math.Abs((float)diffX));
                        this.isSlowPan = true;
                    }
                }
                else if (diffX < 0)
                {
                    if (this.ExtentSize.HasValue)
                    {
                        if (remainingScroll >= this.ExtentSize.Value.Width)
                        {
                            this.TranslatePagesForward(Math.Abs((float)diffX));
                            this.isSlowPan = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the view is not hosted in a SinglePageViewContainer, which blocks
        /// every pan status.
        /// </summary>
        internal bool ShouldAllowPanGesture()
        {
            return this.Parent is SinglePageViewContainer singlePageViewContainer && singlePageViewContainer.ShouldAllowPanGesture();
        }

        #endregion
        #endregion
    }
}
