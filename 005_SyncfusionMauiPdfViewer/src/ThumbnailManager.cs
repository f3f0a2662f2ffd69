/*
 * Renders page thumbnails of the loaded PDF at a quarter of page size, keeps them in a
 * least-recently-used cache keyed by page index, and assigns them to ThumbnailItemBindingContext
 * items on the main thread. StartGenerationAsync builds a queue, either the given visible indices
 * or the first pages, and stamps it with a new version number. GenerateRequestedPagesAsync then
 * runs up to three ProcessPageAsync calls at a time. A newer request, or Dispose, makes older
 * requests stop at their next ShouldStopRequest check. Requests for the same page share one render
 * task through m_inFlightRenders, and a semaphore caps running renders at three across all
 * requests. The cache, its LRU list and the in-flight map are read and written only under
 * m_cacheLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Manages thumbnail generation, caching and disposal for the PDF viewer thumbnail view.
    /// </summary>
    internal sealed class ThumbnailManager : IDisposable
    {
        #region Constants
        /// <summary>
        /// When the cache holds 150 entries, AddToCache evicts the least recently used page before
        /// adding a new one.
        /// </summary>
        private const int MaxCacheSize = 150;
        private const int InitialGenerationCount = 12;
        private const int MaxConcurrentRenderCount = 3;
        /// <summary>
        /// At this scale, a 612 x 792 page is requested at 153 x 198.
        /// </summary>
        private const double ThumbnailScale = 0.25;
        #endregion

        #region Fields
        private readonly PdfDocumentManager? m_documentManager;
        /// <summary>
        /// The cache dictionary and this LRU list must stay in step. Each cached page index appears
        /// once in the list, with the least recently used at the front and the most recent at the
        /// end. LinkedList.Remove(value) searches the list linearly, which is bounded here by the
        /// 150-entry cap.
        /// </summary>
        private readonly Dictionary<int, ThumbnailCacheEntry> m_thumbnailCache = new Dictionary<int, ThumbnailCacheEntry>();
        private readonly LinkedList<int> m_thumbnailCacheLruOrder = new LinkedList<int>();
        /// <summary>
        /// Holds only renders that are still running, so callers asking for the same page share a
        /// single task.
        /// </summary>
        private readonly Dictionary<int, Task<ThumbnailRenderResult?>> m_inFlightRenders = new Dictionary<int, Task<ThumbnailRenderResult?>>();
        private readonly object m_cacheLock = new object();
        private readonly SemaphoreSlim m_renderSemaphore = new SemaphoreSlim(MaxConcurrentRenderCount, MaxConcurrentRenderCount);
        private readonly CancellationTokenSource m_disposeCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Each StartGenerationAsync call increments this with Interlocked, and ShouldStopRequest
        /// reads it with Volatile.Read. A request whose stamped version no longer matches is
        /// treated as superseded.
        /// </summary>
        private long m_generationRequestVersion;
        private bool m_isDisposed;
        #endregion

        #region Constructor
        public ThumbnailManager(PdfDocumentManager? documentManager = null)
        {
            m_documentManager = documentManager;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets every item's size from its page size before any image exists, so cells take their
        /// final shape early. Only the first min(item count, page count) items are updated. Items
        /// whose page is not a PdfLoadedPage keep their current size. This runs synchronously, and
        /// change notifications are raised on the caller's thread.
        /// </summary>
        internal void InitializeThumbnailDimensions(IReadOnlyList<ThumbnailItemBindingContext> items)
        {
            if (m_isDisposed || items.Count == 0 || m_documentManager?.LoadedDocument is null)
            {
                return;
            }

            PdfLoadedDocument loadedDocument = m_documentManager.LoadedDocument;
            int pageCount = Math.Min(items.Count, loadedDocument.PageCount);
            for (int i = 0; i < pageCount; i++)
            {
                if (loadedDocument.Pages[i] is not PdfLoadedPage loadedPage)
                {
                    continue;
                }

                Size effectivePageSize = GetEffectivePageSize(loadedPage);
                items[i].UpdateThumbnailImageSize(effectivePageSize.Width, effectivePageSize.Height);
            }
        }

        /// <summary>
        /// Starts thumbnail generation using a versioned cancellable request.
        /// </summary>
        /// <param name="items">The thumbnail item binding contexts.</param>
        /// <param name="visibleIndices">An optional list of visible item indices for priority loading.</param>
        public Task StartGenerationAsync(IReadOnlyList<ThumbnailItemBindingContext> items, IReadOnlyList<int>? visibleIndices = null)
        {
            if (m_isDisposed || items.Count == 0)
            {
                return Task.CompletedTask;
            }

            // If every visible index is out of range, the queue is empty. The method then returns
            // before the version is incremented, so a request that is already running continues.
            List<int> generationQueue = BuildGenerationQueue(items.Count, visibleIndices);
            if (generationQueue.Count == 0)
            {
                return Task.CompletedTask;
            }

            // Incrementing the version makes every earlier request stale from its next check
            // onward.
            long requestVersion = Interlocked.Increment(ref m_generationRequestVersion);
            // The only token used is the dispose token. Replacing one request with a newer one is
            // handled by the version number, not by cancellation.
            CancellationToken cancellationToken = m_disposeCancellationTokenSource.Token;
            return GenerateRequestedPagesAsync(items, generationQueue, requestVersion, cancellationToken);
        }

        private async Task GenerateRequestedPagesAsync(
            IReadOnlyList<ThumbnailItemBindingContext> items,
            IReadOnlyList<int> generationQueue,
            long requestVersion,
            CancellationToken cancellationToken)
        {
            // This is a sliding window: once three page tasks are active, the loop waits for any
            // one to finish before queuing the next. Awaiting the finished task rethrows any
            // exception it ended with, which ends the loop.
            List<Task> activeTasks = new List<Task>(MaxConcurrentRenderCount);
            foreach (int pageIndex in generationQueue)
            {
                if (ShouldStopRequest(requestVersion, cancellationToken))
                {
                    break;
                }

                activeTasks.Add(ProcessPageAsync(items, pageIndex, requestVersion, cancellationToken));
                if (activeTasks.Count >= MaxConcurrentRenderCount)
                {
                    Task completedTask = await Task.WhenAny(activeTasks).ConfigureAwait(false);
                    activeTasks.Remove(completedTask);
                    await completedTask.ConfigureAwait(false);
                }
            }

            // Waits for the last partial window. Without this wait, the returned task could
            // complete while pages are still being rendered.
            if (activeTasks.Count > 0)
            {
                await Task.WhenAll(activeTasks).ConfigureAwait(false);
            }
        }

        private async Task ProcessPageAsync(
            IReadOnlyList<ThumbnailItemBindingContext> items,
            int pageIndex,
            long requestVersion,
            CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex >= items.Count || ShouldStopRequest(requestVersion, cancellationToken))
            {
                return;
            }

            try
            {
                // A page that already shows an image is skipped. Removing its cache entry alone
                // therefore does not re-render it; the item's ThumbnailImage must also be null.
                if (items[pageIndex].ThumbnailImage is not null)
                {
                    return;
                }

                if (TryGetCachedThumbnail(pageIndex, out ThumbnailCacheEntry? cachedThumbnail) && cachedThumbnail is not null)
                {
                    if (!ShouldStopRequest(requestVersion, cancellationToken))
                    {
                        // With replaceExistingImage set to false, the image is assigned only if
                        // the item still has none when the update reaches the main thread.
                        await UpdateThumbnailItemOnMainThreadAsync(items, pageIndex, cachedThumbnail, replaceExistingImage: false, cancellationToken).ConfigureAwait(false);
                    }
                    return;
                }

                // Several requests for the same page await the same task. Each of them then adds
                // the result to the cache and updates the item.
                ThumbnailRenderResult? renderResult = await GetOrCreateRenderTaskAsync(pageIndex, cancellationToken).ConfigureAwait(false);
                if (renderResult is null)
                {
                    return;
                }

                ThumbnailCacheEntry cacheEntry = new ThumbnailCacheEntry(renderResult.ImageSource, renderResult.ImageWidth, renderResult.ImageHeight);
                // The result is cached before the staleness check below, so a superseded request
                // still leaves the image in the cache for the next request to reuse.
                AddToCache(pageIndex, cacheEntry);

                if (ShouldStopRequest(requestVersion, cancellationToken))
                {
                    return;
                }

                await UpdateThumbnailItemOnMainThreadAsync(items, pageIndex, cacheEntry, replaceExistingImage: true, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Only a task that is still running is reused; a finished or faulted one is removed and
        /// replaced. The continuation removes the entry only if the map still holds this exact task
        /// (ReferenceEquals), so it never drops a newer task for the same page. Later callers share
        /// the task started with the first caller's token. RenderWithConcurrencyLimitAsync is
        /// started inside the lock, so its synchronous part, up to its first await that does not
        /// complete at once, also runs while the lock is held.
        /// </summary>
        private Task<ThumbnailRenderResult?> GetOrCreateRenderTaskAsync(int pageIndex, CancellationToken cancellationToken)
        {
            lock (m_cacheLock)
            {
                if (m_inFlightRenders.TryGetValue(pageIndex, out Task<ThumbnailRenderResult?>? inFlightRender))
                {
                    if (!inFlightRender.IsCompleted && !inFlightRender.IsCanceled && !inFlightRender.IsFaulted)
                    {
                        return inFlightRender;
                    }

                    m_inFlightRenders.Remove(pageIndex);
                }

                Task<ThumbnailRenderResult?> renderTask = RenderWithConcurrencyLimitAsync(pageIndex, cancellationToken);
                m_inFlightRenders[pageIndex] = renderTask;
                _ = renderTask.ContinueWith(
                    completedTask =>
                    {
                        lock (m_cacheLock)
                        {
                            if (m_inFlightRenders.TryGetValue(pageIndex, out Task<ThumbnailRenderResult?>? currentTask) && ReferenceEquals(currentTask, completedTask))
                            {
                                m_inFlightRenders.Remove(pageIndex);
                            }
                        }
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);

                return renderTask;
            }
        }

        private async Task<ThumbnailRenderResult?> RenderWithConcurrencyLimitAsync(int pageIndex, CancellationToken cancellationToken)
        {
            // If the token is cancelled while waiting, WaitAsync throws
            // OperationCanceledException, which ProcessPageAsync catches. Because the wait sits
            // outside the try block, a cancelled wait never reaches Release.
            await m_renderSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // This re-checks after the possibly long wait for a slot, so no render starts
                // after Dispose.
                if (m_isDisposed || cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                return await RenderThumbnailAsync(pageIndex, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                m_renderSemaphore.Release();
            }
        }

        private bool ShouldStopRequest(long requestVersion, CancellationToken cancellationToken)
        {
            return m_isDisposed
                || cancellationToken.IsCancellationRequested
                || requestVersion != Volatile.Read(ref m_generationRequestVersion);
        }

        /// <summary>
        /// Given visible indices are de-duplicated and kept in their original order, and
        /// out-of-range ones are dropped. When any indices are given, only those are queued. For
        /// example, [5, 5, -1, 40, 6] with 30 items gives [5, 6]. With no indices, the queue holds
        /// pages 0 up to min(item count, 12) - 1.
        /// </summary>
        private static List<int> BuildGenerationQueue(int itemCount, IReadOnlyList<int>? visibleIndices)
        {
            List<int> queue = new List<int>();
            HashSet<int> scheduledIndices = new HashSet<int>();

            if (visibleIndices is not null && visibleIndices.Count > 0)
            {
                foreach (int visibleIndex in visibleIndices)
                {
                    if (visibleIndex >= 0 && visibleIndex < itemCount && scheduledIndices.Add(visibleIndex))
                    {
                        queue.Add(visibleIndex);
                    }
                }

                return queue;
            }

            int initialCount = Math.Min(itemCount, InitialGenerationCount);
            for (int i = 0; i < initialCount; i++)
            {
                queue.Add(i);
            }

            return queue;
        }

        private async Task<ThumbnailRenderResult?> RenderThumbnailAsync(int pageIndex, CancellationToken cancellationToken)
        {
            if (m_isDisposed || cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            PdfDocumentManager? documentManager = m_documentManager;
            if (documentManager?.PageContentManager is null || documentManager.LoadedDocument is null)
            {
                return null;
            }

            PdfPageContentManager pageContentManager = documentManager.PageContentManager;
            PdfLoadedDocument loadedDocument = documentManager.LoadedDocument;

            try
            {
                if (pageIndex < 0 || pageIndex >= loadedDocument.PageCount)
                {
                    return null;
                }

                if (loadedDocument.Pages[pageIndex] is not PdfLoadedPage loadedPage)
                {
                    return null;
                }

                // Rotated pages swap width and height. For example, a 612 x 792 page rotated 90
                // degrees is rendered at 198 x 153.
                Size effectivePageSize = GetEffectivePageSize(loadedPage);
                double pageWidth = effectivePageSize.Width > 0 ? effectivePageSize.Width : 200d;
                double pageHeight = effectivePageSize.Height > 0 ? effectivePageSize.Height : 267d;
                double thumbnailWidth = Math.Max(1d, pageWidth * ThumbnailScale);
                double thumbnailHeight = Math.Max(1d, pageHeight * ThumbnailScale);

                Stream? thumbnailStream = await pageContentManager.GetPageAsync(pageIndex, new Size(thumbnailWidth, thumbnailHeight), 1d, cancellationToken).ConfigureAwait(false);
                if (thumbnailStream is null || m_isDisposed || cancellationToken.IsCancellationRequested)
                {
                    // The stream is disposed here because it is discarded before the using block
                    // below could take ownership of it.
                    thumbnailStream?.Dispose();
                    return null;
                }

                using (thumbnailStream)
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    await thumbnailStream.CopyToAsync(memoryStream, 81920, cancellationToken).ConfigureAwait(false);
                    if (m_isDisposed || cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    // The bytes are copied into an array so the ImageSource factory can create a
                    // fresh read-only stream each time it is called, independent of the streams
                    // disposed when this block ends.
                    byte[] imageBytes = memoryStream.ToArray();
                    ImageSource imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes, writable: false));
                    // The result carries the page size, not the thumbnail size.
                    // UpdateThumbnailImageSize needs only the aspect ratio from it to fit the
                    // cell.
                    return new ThumbnailRenderResult(imageSource, pageWidth, pageHeight);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled render yields null, which makes ProcessPageAsync return without
                // caching anything or updating the item.
                return null;
            }
        }

        private async Task UpdateThumbnailItemOnMainThreadAsync(
            IReadOnlyList<ThumbnailItemBindingContext> items,
            int pageIndex,
            ThumbnailCacheEntry entry,
            bool replaceExistingImage,
            CancellationToken cancellationToken)
        {
            // The checks run both here and again on the main thread, because disposal or
            // cancellation can happen while the call waits to be marshalled.
            if (m_isDisposed || cancellationToken.IsCancellationRequested || pageIndex < 0 || pageIndex >= items.Count)
            {
                return;
            }

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (m_isDisposed || cancellationToken.IsCancellationRequested || pageIndex < 0 || pageIndex >= items.Count)
                {
                    return;
                }

                ThumbnailItemBindingContext item = items[pageIndex];
                // The size is updated before the image is assigned, so the cell is already resized
                // when the image binding fires.
                item.UpdateThumbnailImageSize(entry.ImageWidth, entry.ImageHeight);
                if (replaceExistingImage || item.ThumbnailImage is null)
                {
                    item.ThumbnailImage = entry.ImageSource;
                }
            });
        }

        private bool TryGetCachedThumbnail(int pageIndex, out ThumbnailCacheEntry? thumbnail)
        {
            lock (m_cacheLock)
            {
                if (!m_thumbnailCache.TryGetValue(pageIndex, out thumbnail))
                {
                    return false;
                }

                // A cache hit moves the page to the end of the list, the most recently used
                // position, which protects it from the next eviction.
                m_thumbnailCacheLruOrder.Remove(pageIndex);
                m_thumbnailCacheLruOrder.AddLast(pageIndex);
                return true;
            }
        }

        /// <summary>
        /// Only the cache entry is removed. The item's current image and any running render for the
        /// page are left in place. The work is synchronous, and the method returns a completed
        /// task.
        /// </summary>
        public Task InvalidatePageAsync(int pageIndex, CancellationToken cancellationToken)
        {
            if (m_isDisposed || cancellationToken.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            lock (m_cacheLock)
            {
                if (m_thumbnailCache.Remove(pageIndex))
                {
                    m_thumbnailCacheLruOrder.Remove(pageIndex);
                }
            }

            return Task.CompletedTask;
        }

        public Task InvalidatePagesAsync(IEnumerable<int> pageIndices, CancellationToken cancellationToken)
        {
            if (m_isDisposed || cancellationToken.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            lock (m_cacheLock)
            {
                // Distinct removes duplicate indices. Cancellation is checked between pages, and
                // removals already made stay in effect.
                foreach (int pageIndex in pageIndices.Distinct())
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    if (m_thumbnailCache.Remove(pageIndex))
                    {
                        m_thumbnailCacheLruOrder.Remove(pageIndex);
                    }
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Holds what one render produced. It is turned into a ThumbnailCacheEntry with the same
        /// three values before it is stored.
        /// </summary>
        private sealed class ThumbnailRenderResult
        {
            internal ThumbnailRenderResult(ImageSource imageSource, double imageWidth, double imageHeight)
            {
                ImageSource = imageSource;
                ImageWidth = imageWidth;
                ImageHeight = imageHeight;
            }

            internal ImageSource ImageSource { get; }

            internal double ImageWidth { get; }

            internal double ImageHeight { get; }
        }

        private sealed class ThumbnailCacheEntry
        {
            internal ThumbnailCacheEntry(ImageSource imageSource, double imageWidth, double imageHeight)
            {
                ImageSource = imageSource;
                ImageWidth = imageWidth;
                ImageHeight = imageHeight;
            }

            internal ImageSource ImageSource { get; }

            internal double ImageWidth { get; }

            internal double ImageHeight { get; }
        }

        /// <summary>
        /// Removing an existing entry first keeps the page from counting toward the limit and puts
        /// it back at the most recent end. Eviction runs while the count is 150 or more, so after
        /// the add the cache holds at most 150 entries. For example, with 150 entries, adding a new
        /// page evicts the front page and leaves 150.
        /// </summary>
        private void AddToCache(int pageIndex, ThumbnailCacheEntry thumbnail)
        {
            if (m_isDisposed)
            {
                return;
            }

            lock (m_cacheLock)
            {
                if (m_thumbnailCache.Remove(pageIndex))
                {
                    m_thumbnailCacheLruOrder.Remove(pageIndex);
                }

                while (m_thumbnailCache.Count >= MaxCacheSize && m_thumbnailCacheLruOrder.First is not null)
                {
                    int evictedPageIndex = m_thumbnailCacheLruOrder.First!.Value;
                    _ = m_thumbnailCache.Remove(evictedPageIndex);
                    m_thumbnailCacheLruOrder.RemoveFirst();
                }

                m_thumbnailCache[pageIndex] = thumbnail;
                m_thumbnailCacheLruOrder.AddLast(pageIndex);
            }
        }

        private static Size GetEffectivePageSize(PdfLoadedPage loadedPage)
        {
            // A zero or negative page size falls back to 200 x 267 before any rotation is applied.
            double logicalWidth = loadedPage.Size.Width > 0 ? loadedPage.Size.Width : 200d;
            double logicalHeight = loadedPage.Size.Height > 0 ? loadedPage.Size.Height : 267d;
            if (!IsRotatedPage(loadedPage))
            {
                return new Size(logicalWidth, logicalHeight);
            }

            return new Size(logicalHeight, logicalWidth);
        }

        /// <summary>
        /// Only 90 and 270 degree rotations swap the axes; 0 and 180 keep the page's orientation.
        /// </summary>
        private static bool IsRotatedPage(PdfLoadedPage loadedPage)
        {
            return loadedPage.Rotation == PdfPageRotateAngle.RotateAngle90
                || loadedPage.Rotation == PdfPageRotateAngle.RotateAngle270;
        }
        #endregion

        #region IDisposable Implementation
        public void Dispose()
        {
            // A second call does nothing. After the first call, every public entry point returns
            // early because m_isDisposed is set.
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;
            // Cancelling first wakes semaphore waits and render calls that use the token. The
            // version increment then makes every running request stale at its next check.
            m_disposeCancellationTokenSource.Cancel();
            _ = Interlocked.Increment(ref m_generationRequestVersion);

            lock (m_cacheLock)
            {
                m_thumbnailCache.Clear();
                m_thumbnailCacheLruOrder.Clear();
                m_inFlightRenders.Clear();
            }

            // The token source is disposed only after the cache, LRU list and in-flight map have
            // been cleared under the lock.
            m_disposeCancellationTokenSource.Dispose();
        }
        #endregion
    }
}
