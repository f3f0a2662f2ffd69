using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Manages memory-based caching for PDF pages with background warmup.
    /// </summary>
    internal class PdfPageCacheManager
    {
        #region Fields

        /// <summary>
        /// Rendered page images by page index. The cache owns each stream and disposes it when the
        /// page is trimmed, unloaded or disposed.
        /// </summary>
        private readonly ConcurrentDictionary<int, MemoryStream> _cache = new ConcurrentDictionary<int, MemoryStream>();
        /// <summary>
        /// Marks pages that are queued or still rendering, so one page is never queued twice at
        /// once. It is keyed by page only, so a page already queued is not queued again at a
        /// different zoom until its entry clears.
        /// </summary>
        private readonly ConcurrentDictionary<int, byte> _enqueued = new ConcurrentDictionary<int, byte>();
        private readonly ConcurrentQueue<WarmupRequest> _highPriorityQueue = new ConcurrentQueue<WarmupRequest>();
        private readonly ConcurrentQueue<WarmupRequest> _mediumPriorityQueue = new ConcurrentQueue<WarmupRequest>();
        private readonly ConcurrentQueue<WarmupRequest> _lowPriorityQueue = new ConcurrentQueue<WarmupRequest>();
        /// <summary>
        /// Caps concurrent page renders at two. The worker loop waits on this before starting each
        /// render.
        /// </summary>
        private readonly SemaphoreSlim _concurrencyLimiter = new SemaphoreSlim(2); // Max 2 concurrent warmup tasks

        private System.Threading.Tasks.Task? _worker;
        private CancellationTokenSource _warmupCancellationSource = new CancellationTokenSource();
        private CancellationTokenSource _workerCancellationSource = new CancellationTokenSource();

        #endregion

        #region Properties

        internal event EventHandler<int>? PageCached;

        internal double PageSizeMultiplier { get; set; } = 1.0;

        internal PdfPageContentManager? PdfPageContentManager { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the first manager is accepted. Later calls are ignored until Unload sets the
        /// property back to null.
        /// </summary>
        internal void SetContentManager(PdfPageContentManager manager)
        {
            if (this.PdfPageContentManager == null)
            {
                this.PdfPageContentManager = manager;
                EnsureWorker();
            }
        }

        void EnsureWorker()
        {
            if (_worker == null || _worker.IsCompleted || _worker.IsCanceled || _worker.IsFaulted)
            {
                // A cancelled token source cannot be reset. Without a fresh one, the new loop
                // would exit at once.
                if (_workerCancellationSource.IsCancellationRequested)
                {
                    _workerCancellationSource = new CancellationTokenSource();
                }

                // The loop ends as canceled when its token fires during Task.Delay, which is why
                // IsCanceled counts as stopped above.
                _worker = Task.Run(() => ProcessQueuesAsync(_workerCancellationSource.Token));
            }
        }

        /// <summary>
        /// Attempts to get a cached page. Returns false if not cached.
        /// </summary>
        internal bool TryGetCachedPage(int pageIndex, out MemoryStream stream)
        {
            if (_cache.TryGetValue(pageIndex, out var cached))
            {
                // Return a copy to allow slider to work (MemoryStream position issues)
                stream = new MemoryStream(cached.ToArray());
                stream.Position = 0;
                return true;
            }

            // On a miss the out value is null despite its type, so callers must check the return
            // value first.
            stream = null!;
            return false;
        }

        /// <summary>
        /// Schedules background warmup for upcoming pages.
        /// </summary>
        internal void ScheduleWarmupDeferred(
            IReadOnlyList<int> viewportPages,
            int minIndex,
            int maxIndex,
            Func<int, Size> pageSize,
            double zoomFactor,
            int nearWindow = 2,
            Func<int, bool>? isViewportRenderingRequired = null,
            double velocityPixelsPerMs = 0,
            double velocityThreshold = 2.0)
        {
            ScheduleWarmup(viewportPages, minIndex, maxIndex, pageSize, zoomFactor, nearWindow, isViewportRenderingRequired);
        }

        /// <summary>
        /// Enqueues background warmup work based on the current viewport and nearby pages.
        /// All work is deferred to a background task to avoid blocking the UI/scroll thread with synchronous image generation.
        /// </summary>
        /// <param name="viewportPages">Indices of pages currently visible in the viewport.</param>
        /// <param name="minIndex">Lowest page index in the current window (inclusive).</param>
        /// <param name="maxIndex">Highest page index in the current window (inclusive).</param>
        /// <param name="pageSize">Callback that returns the logical page size for a given page index.</param>
        /// <param name="zoomFactor">Current zoom factor applied when generating warmup images.</param>
        /// <param name="nearWindow">Number of pages around the viewport to consider &quot;near&quot; for prioritized warmup.</param>
        /// <param name="isViewportRenderingRequired">Optional delegate indicating which pages require viewport rendering.</param>
        internal void ScheduleWarmup(
            IReadOnlyList<int> viewportPages,
            int minIndex,
            int maxIndex,
            Func<int, Size> pageSize,
            double zoomFactor,
            int nearWindow = 2,
            Func<int, bool>? isViewportRenderingRequired = null)
        {
            // With no visible pages nothing is scheduled and the worker is not restarted.
            if (viewportPages == null || viewportPages.Count == 0)
            {
                return;
            }

            // Renders read this field when they start, so renders launched after this call use the
            // new token. The previous source is not cancelled here.
            _warmupCancellationSource = new CancellationTokenSource();

            // Above zoom 1 the scale grows by PageSizeMultiplier, so zoom 2 with multiplier 1.5
            // gives 3.0. At zoom 1 or below the zoom is used as is.
            double quality = zoomFactor;
            if (zoomFactor > 1.0)
            {
                quality = zoomFactor * PageSizeMultiplier;
            }

            // Priority 1: Viewport pages - rehydrate first so visible content is ready
            foreach (int pageIndex in viewportPages)
            {
                // Pages that need viewport rendering get a coarse full-page image. EnqueueIfNeeded
                // raises the requested 0.25 to 1.0.
                if (isViewportRenderingRequired?.Invoke(pageIndex) == true)
                {
                    EnqueueIfNeeded(pageIndex, priority: 1, pageSize(pageIndex), zoomFactor: 0.25);
                    continue;
                }

                EnqueueIfNeeded(pageIndex, priority: 1, pageSize(pageIndex), zoomFactor: quality);
            }

            // Gives constant-time lookups when the visible pages are skipped in the range loops
            // below.
            var viewportSet = new HashSet<int>(viewportPages);

            // Priority 2: Near pages (within window but not in viewport)
            for (int i = minIndex; i <= maxIndex; i++)
            {
                if (viewportSet.Contains(i))
                {
                    continue;
                }

                // A page is near when it lies within nearWindow of any visible page. With window 2
                // and visible page 10, pages 8, 9, 11 and 12 are near.
                bool isNear = false;
                foreach (int viewportPage in viewportPages)
                {
                    if (Math.Abs(i - viewportPage) <= nearWindow)
                    {
                        isNear = true;
                        break;
                    }
                }

                if (isNear)
                {
                    if (isViewportRenderingRequired?.Invoke(i) == true)
                    {
                        EnqueueIfNeeded(i, priority: 2, pageSize(i), zoomFactor: 0.25);
                        continue;
                    }
                    EnqueueIfNeeded(i, priority: 2, pageSize(i), zoomFactor: quality);
                }
            }

            // Priority 3: Other pages in window (background warmup)
            for (int i = minIndex; i <= maxIndex; i++)
            {
                if (viewportSet.Contains(i))
                {
                    continue;
                }

                bool isNear = false;
                foreach (int viewportPage in viewportPages)
                {
                    if (Math.Abs(i - viewportPage) <= nearWindow)
                    {
                        isNear = true;
                        break;
                    }
                }

                // This test is the inverse of the one in the near loop, so each page in range
                // lands in exactly one priority.
                if (!isNear)
                {
                    if (isViewportRenderingRequired?.Invoke(i) == true)
                    {
                        EnqueueIfNeeded(i, priority: 3, pageSize(i), zoomFactor: 0.25);
                        continue;
                    }
                    EnqueueIfNeeded(i, priority: 3, pageSize(i), zoomFactor: quality);
                }
            }

            // Restarts the worker if it was cancelled or ended. Requests still do no rendering
            // while no content manager is set.
            EnsureWorker();
        }

        /// <summary>
        /// Trims cached pages outside the virtualization window.
        /// </summary>
        internal void TrimOutsideRange(int minIndex, int maxIndex)
        {
            // Removing entries while enumerating a ConcurrentDictionary does not throw. TryRemove
            // ensures only one caller disposes a stream, and copies already handed out stay valid.
            foreach (var kvp in _cache)
            {
                int pageIndex = kvp.Key;
                if (pageIndex < minIndex || pageIndex > maxIndex)
                {
                    if (_cache.TryRemove(pageIndex, out var stream))
                    {
                        stream.Dispose();
                    }
                }
            }
        }

        #endregion

        #region Private Methods
        private void EnqueueIfNeeded(int pageIndex, int priority, Size size, double zoomFactor)
        {
            if (_cache.ContainsKey(pageIndex))
            {
                return;
            }

            // TryAdd is atomic, so concurrent schedulers cannot queue the same page twice.
            if (!_enqueued.TryAdd(pageIndex, 0))
            {
                return; // Already queued
            }

            // The scale is never below 1.0, so 0.25 and 0.5 both render at 1.0.
            var request = new WarmupRequest(pageIndex, priority, size, Math.Max(1.0, zoomFactor));

            switch (priority)
            {
                case 1:
                    _highPriorityQueue.Enqueue(request);
                    break;
                case 2:
                    _mediumPriorityQueue.Enqueue(request);
                    break;
                // Any priority other than 1 or 2 goes to the low queue.
                default:
                    _lowPriorityQueue.Enqueue(request);
                    break;
            }
        }

        private async Task ProcessQueuesAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                if (!TryDequeue(out var req))
                {
                    // When all queues are empty, the loop polls every 50 ms.
                    await Task.Delay(50, ct);
                    continue;
                }

                // Check if already cached (could happen if multiple requests queued)
                if (_cache.ContainsKey(req.PageIndex))
                {
                    // Clearing the marker lets the page be queued again if it is later trimmed.
                    _enqueued.TryRemove(req.PageIndex, out _);
                    continue;
                }

                // The request is dequeued before this wait. A higher-priority request that arrives
                // meanwhile runs only after this one.
                await _concurrencyLimiter.WaitAsync(ct);

                // The marker is cleared and the slot released in finally, even when rendering
                // throws. Until then the page cannot be queued again.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await WarmupOneAsync(req, _warmupCancellationSource.Token).ConfigureAwait(false);
                    }
                    finally
                    {
                        _enqueued.TryRemove(req.PageIndex, out _);
                        _concurrencyLimiter.Release();
                    }
                }, ct);
            }
        }

        /// <summary>
        /// Strict priority order: medium is taken only when high is empty, and low only when both
        /// are empty.
        /// </summary>
        private bool TryDequeue(out WarmupRequest req)
        {
            if (_highPriorityQueue.TryDequeue(out req))
            {
                return true;
            }

            if (_mediumPriorityQueue.TryDequeue(out req))
            {
                return true;
            }

            if (_lowPriorityQueue.TryDequeue(out req))
            {
                return true;
            }

            req = default!;
            return false;
        }

        private async Task WarmupOneAsync(WarmupRequest req, CancellationToken ct)
        {
            // Another render may have cached the page since it was dequeued. Without a content
            // manager nothing is rendered.
            if (_cache.ContainsKey(req.PageIndex) || this.PdfPageContentManager == null)
            {
                return;
            }

            var stream = await this.PdfPageContentManager.GetPageAsync(req.PageIndex, req.Size, req.ZoomFactor, ct).ConfigureAwait(false);
            if (stream == null)
            {
                return;
            }

            MemoryStream memStream;
            // Only MemoryStream results are cached and reported through PageCached.
            if (stream is MemoryStream ms)
            {
                if (ms.CanSeek)
                {
                    ms.Position = 0;
                }
                memStream = ms;

                // The cache takes ownership of the stream. The indexer overwrites any existing
                // entry.
                _cache[req.PageIndex] = memStream;

                // Raised on a background thread, so handlers that touch UI must marshal to it.
                PageCached?.Invoke(this, req.PageIndex);
            }
        }

        /// <summary>
        /// Stops only the queue loop. Renders already started keep running on the warmup token.
        /// </summary>
        internal void CancelQueueProcess()
        {
            _workerCancellationSource.Cancel();
            _worker = null;
        }

        /// <summary>
        /// Unloads worker and clears all cached pages but keeps the manager alive for reuse.
        /// </summary>
        internal void Unload()
        {
            // Cancel worker
            CancelQueueProcess();

            // Cancels renders in flight, then replaces the source so scheduling works again after
            // reuse.
            _warmupCancellationSource.Cancel();
            _warmupCancellationSource.Dispose();
            _warmupCancellationSource = new CancellationTokenSource();

            // Clear all cached pages
            foreach (var kvp in _cache)
            {
                kvp.Value.Dispose();
            }

            _cache.Clear();
            _enqueued.Clear();

            // Clear queues
            while (_highPriorityQueue.TryDequeue(out _)) ;
            while (_mediumPriorityQueue.TryDequeue(out _)) ;
            while (_lowPriorityQueue.TryDequeue(out _)) ;

            // Clear document reference
            PdfPageContentManager = null;
        }

        /// <summary>
        /// Unlike Unload, the token source and semaphore are disposed and not recreated, so the
        /// manager must not schedule work again afterwards.
        /// </summary>
        internal void Dispose()
        {
            _workerCancellationSource.Cancel();
            _warmupCancellationSource.Cancel();
            _warmupCancellationSource.Dispose();

            // Clear all cached pages
            foreach (var kvp in _cache)
            {
                kvp.Value.Dispose();
            }

            _cache.Clear();
            _enqueued.Clear();

            // Clear queues
            while (_highPriorityQueue.TryDequeue(out _)) ;
            while (_mediumPriorityQueue.TryDequeue(out _)) ;
            while (_lowPriorityQueue.TryDequeue(out _)) ;

            _concurrencyLimiter.Dispose();

            PageCached = null;
            PdfPageContentManager = null;
            _worker = null;
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Represents a queued request to warm up a page image into the cache.
        /// </summary>
        /// <param name="PageIndex">Zero-based index of the page to warm up.</param>
        /// <param name="Priority">Priority bucket (1 = high, 2 = medium, 3 = low).</param>
        /// <param name="Size">Logical size of the page.</param>
        /// <param name="ZoomFactor">Zoom factor to use while generating the warmup image.</param>
        private readonly struct WarmupRequest
        {
            internal WarmupRequest(int pageIndex, int priority, Size size, double zoomFactor)
            {
                PageIndex = pageIndex;
                Priority = priority;
                Size = size;
                ZoomFactor = zoomFactor;
            }

            internal int PageIndex { get; }

            internal int Priority { get; }

            internal Size Size { get; }

            internal double ZoomFactor { get; }
        }
        #endregion
    }
}
