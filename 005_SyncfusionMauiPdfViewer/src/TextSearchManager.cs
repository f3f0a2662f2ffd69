/*
 * Finds the occurrences of a text that FindText reports in the loaded PDF, page by page, and lets
 * the viewer step through them. SearchText scans from StartingPageIndex to the last page, then
 * wraps to the pages before it. Each page's hit rectangles are stored in MatchCollection, where a
 * page without hits holds null. The first page with hits becomes the current match and raises
 * SearchStarted, and SearchProgress fires after each scanned page. GoToNextMatch and
 * GoToPreviousMatch move the current page/item pair across pages that have hits, wrapping around.
 * Reset returns every index to -1.
 */
using System;
using Syncfusion.Maui.PdfViewer;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Drawing;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syncfusion.Maui.PdfViewer
{
    class TextSearchManager
    {
        /// <summary>
        /// Set through AssignDocumentManager. While it is null, SearchText returns without
        /// scanning.
        /// </summary>
        PdfDocumentManager m_documentManager;

        /// <summary>
        /// Token of the scan in progress. A new SearchText or Clear cancels it, and the page loop
        /// checks it before and after each page.
        /// </summary>
        CancellationTokenSource m_cancellationTokenSource;

        /// <summary>
        /// Created together with SearchResults on the first scanned page. The same instance is
        /// reused for every SearchProgress event, so TotalPagesSearched accumulates across both
        /// scan ranges.
        /// </summary>
        TextSearchProgressEventArgs m_searchProgressEventArgs;

        /// <summary>
        /// True from the start of a scan until every page has an entry in MatchCollection or the
        /// collection is cleared. SearchText polls this flag to wait for an earlier scan to stop.
        /// </summary>
        internal bool IsSearchProgressing;

        /// <summary>
        /// Description to get search result
        /// </summary>
        internal TextSearchResult SearchResults { get; private set; }

        /// <summary>
        /// Description to the search option.
        /// </summary>
        internal TextSearchSettings Settings { get; set; }

        /// <summary>
        /// Page where scanning begins. It also decides which hit becomes current first: the first
        /// hit at or after this page.
        /// </summary>
        internal int StartingPageIndex { get; set; }

        internal event EventHandler<EventArgs> SearchStarted;

        internal event EventHandler<EventArgs> CurrentMatchChanged;

        internal event EventHandler<TextSearchProgressEventArgs> SearchProgress;

        internal event EventHandler<EventArgs> SearchEnded;

        /// <summary>
        ///  To go next match.
        /// </summary>
        internal void GoToNextMatch()
        {
            // With zero or one match there is nowhere else to go, so the position stays as it is
            // and no event is raised.
            if (SearchResults == null || SearchResults.TotalMatchesCount <= 1)
            {
                return;
            }

            // Saves the old position before any index changes.
            UpdatePreviousData();

            var currentInstanceItems = MatchCollection[CurrentInstancePageIndex];

            // Only when the current item is the last hit on its page does the position move to
            // another page. Otherwise only the item index advances.
            if (currentInstanceItems != null && CurrentInstanceItemIndex == currentInstanceItems.Count -1)
            {
                // The document page count is used as the page count, and the loop skips null
                // (no-hit) pages. Example with 6 pages and hits only on pages 1 and 4: from the
                // last hit on page 4 it visits 5, wraps to 0, then stops at 1.
                CurrentInstancePageIndex = CurrentInstancePageIndex < m_documentManager.PageCount - 1 ? CurrentInstancePageIndex + 1 : 0;

                while (!MatchCollection.ContainsKey(CurrentInstancePageIndex) || MatchCollection[CurrentInstancePageIndex] == null)
                {
                    //When CurrentInstancePageIndex is at the end, reset it to the first element
                    if (CurrentInstancePageIndex == m_documentManager.PageCount - 1)
                    {
                        CurrentInstancePageIndex = 0;
                    }
                    else
                    {
                        CurrentInstancePageIndex++;
                    }
                }

                // Set to -1 so that the increment below lands on index 0, the first hit of the new
                // page.
                CurrentInstanceItemIndex = -1;
            }

            CurrentInstanceItemIndex++;
            // Raised after both indices are updated, so handlers read the new position.
            CurrentMatchChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// To go previous match.
        /// </summary>
        internal void GoToPreviousMatch()
        {
            // Same guard as in GoToNextMatch: with a single match, stepping back would change
            // nothing.
            if (SearchResults == null || SearchResults.TotalMatchesCount <= 1)
            {
                return;
            }

            UpdatePreviousData();
            // Stepping back from the first hit on a page moves to the last hit of the nearest
            // earlier page that has hits, wrapping from page 0 to the last page.
            if (CurrentInstanceItemIndex == 0)
            {
                CurrentInstancePageIndex = CurrentInstancePageIndex > 0 ? CurrentInstancePageIndex - 1 : m_documentManager.PageCount - 1;

                while (!MatchCollection.ContainsKey(CurrentInstancePageIndex) || MatchCollection[CurrentInstancePageIndex] == null)
                {
                    //When CurrentInstancePageIndex is at the start, reset it to the last element
                    if (CurrentInstancePageIndex == 0)
                    {
                        CurrentInstancePageIndex = m_documentManager.PageCount - 1;
                    }
                    else
                    {
                        CurrentInstancePageIndex--;
                    }
                }

                var currentInstanceItems = MatchCollection[CurrentInstancePageIndex];
                if (currentInstanceItems != null)
                {
                    // Set to Count so that the decrement below gives the last index. A page with 4
                    // hits ends at item 3.
                    CurrentInstanceItemIndex = currentInstanceItems.Count;
                }
            }

            CurrentInstanceItemIndex--;
            CurrentMatchChanged?.Invoke(this, EventArgs.Empty);
        }
        public TextSearchManager()
        {

        }

        /// <summary>
        /// Page and item of the current match, both zero-based. A value of -1 in both means there
        /// is no current match.
        /// </summary>
        internal int CurrentInstancePageIndex { get; private set; } = -1;
        internal int CurrentInstanceItemIndex { get; private set; } = -1;

        /// <summary>
        /// The position before the latest navigation step, copied by UpdatePreviousData.
        /// </summary>
        internal int PreviousInstanceItemIndex { get; private set; } = -1;
        internal int PreviousInstancePageIndex { get; private set; } = -1;

        /// <summary>
        /// Keyed by zero-based page index. The value is null for a page that was scanned without
        /// hits. The navigation loops need a page to be present with a non-null list.
        /// </summary>
        internal Dictionary<int, List<Rect>> MatchCollection { get; private set; } = new Dictionary<int, List<Rect>>();

        internal void AssignDocumentManager(PdfDocumentManager documentManager)
        {
            m_documentManager = documentManager;
        }

        internal void SearchText(string searchText, CancellationTokenSource cancellationTokenSource, TextSearchOptions searchOption = TextSearchOptions.None)
        {
            // Cancel ongoing search if any
            m_cancellationTokenSource?.Cancel();

            // Waits the progress to complete.
            while (IsSearchProgressing)
            {
                // Blocks the calling thread in 10 ms steps until the cancelled scan sets
                // IsSearchProgressing to false. It does this through Reset when it sees
                // cancellation, or after its last page.
                Task.Delay(10).Wait();
            }

            // Clearing the old result also runs this manager's Clear. That resets the indices and
            // MatchCollection and raises SearchEnded before the new scan begins.
            SearchResults?.Clear();

            // A null manager or empty text ends the call here, after the old results were already
            // cleared.
            if (m_documentManager == null || string.IsNullOrEmpty(searchText))
                return;

            var document = m_documentManager.LoadedDocument;

            if (document != null)
            {
                m_cancellationTokenSource = cancellationTokenSource;

                // Example: with 10 pages and StartingPageIndex 4, pages 4–9 are scanned first,
                // then pages 0–3.
                IsSearchProgressing = true;

                // Handle search from StartingPageIndex to last page.
                UpdateSearchInfo(searchText, searchOption, document, StartingPageIndex, document.PageCount - 1);

                // Handle search from from first page to StartingPageIndex.
                if (StartingPageIndex != 0 && !m_cancellationTokenSource.IsCancellationRequested)
                    UpdateSearchInfo(searchText, searchOption, document, 0, StartingPageIndex - 1);
                else if (StartingPageIndex != 0)
                    Reset();

                // Released after the scan, so a later Clear has no finished token to cancel.
                m_cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// To clear search results.
        /// </summary>
        internal void Clear()
        {
            // Cancel search if in progress
            m_cancellationTokenSource?.Cancel();

            // Drops all hits and indices. SearchResults becomes null, so navigation does nothing
            // until the next search.
            Reset();

            SearchEnded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// To store previous instances.
        /// </summary>
        void UpdatePreviousData()
        {
            // Copies the current page/item pair before navigation overwrites it.
            PreviousInstanceItemIndex = CurrentInstanceItemIndex;
            PreviousInstancePageIndex = CurrentInstancePageIndex;
        }

        /// <summary>
        /// To update search info.
        /// </summary>
        void UpdateSearchInfo(string text, TextSearchOptions searchOption, PdfLoadedDocument pdfLoadedDocument, int startPageIndex, int endPageIndex)
        {
            // The range is inclusive at both ends. An end index below the start, as in the
            // wrap-around call with StartingPageIndex 0, runs no iterations.
            for (var pageIndex = startPageIndex; pageIndex <= endPageIndex; pageIndex++)
            {
                // Cancellation is checked before and after the page lookup. Either way, Reset
                // discards everything found so far, so a cancelled scan leaves no partial results.
                if (m_cancellationTokenSource != null && m_cancellationTokenSource.IsCancellationRequested)
                {
                    Reset();
                    return;
                }

                System.Collections.Generic.List<RectangleF> matchedBounds = null;

                pdfLoadedDocument.FindText(text, pageIndex, searchOption, out matchedBounds);

                // An entry is added for every scanned page, with or without hits, so
                // MatchCollection.Count equals the number of pages scanned.
                MatchCollection.Add(pageIndex, GetMatchBounds(matchedBounds, pageIndex));

                // The converted Rect list was already stored, so the raw list is no longer needed
                // and can be emptied.
                matchedBounds?.Clear();

                if (m_cancellationTokenSource != null && m_cancellationTokenSource.IsCancellationRequested)
                {
                    Reset();
                    return;
                }

                // Initialize SearchResults and m_searchProgressEventArgs if they are null
                if (SearchResults == null)
                {
                    // Created on the first scanned page rather than up front. After Reset, a null
                    // SearchResults means no search is active.
                    SearchResults = new TextSearchResult(this);
                    m_searchProgressEventArgs = new TextSearchProgressEventArgs(SearchResults);
                }

                // Increment TotalPagesSearched if m_searchProgressEventArgs is not null
                if (m_searchProgressEventArgs != null)
                {
                    m_searchProgressEventArgs.TotalPagesSearched++;
                }

                SearchResults.CurrentParsedPageIndex = pageIndex;

                if (MatchCollection[pageIndex] != null)
                {
                    var matchedItems = MatchCollection[pageIndex];

                    if (matchedItems != null && matchedItems.Count > 0)
                    {
                        SearchResults.TotalMatchesCount += matchedItems.Count;

                        // Only the first page with hits, in scan order, sets the current position
                        // and raises SearchStarted. Later hits only add to TotalMatchesCount.
                        if (CurrentInstanceItemIndex == -1)
                        {
                            SearchResults.CurrentMatchIndex = 0;

                            CurrentInstanceItemIndex = 0;
                            CurrentInstancePageIndex = pageIndex;

                            SearchStarted?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }

                // Count reaches PageCount only once both ranges together have covered every page.
                if (m_documentManager != null && MatchCollection.Count == m_documentManager.PageCount)
                {
                    IsSearchProgressing = false;
                }

                SearchProgress?.Invoke(this, m_searchProgressEventArgs);
            }
        }

        /// <summary>
        /// Computes match bounds.
        /// </summary>
        List<Rect> GetMatchBounds(List<RectangleF> matchedItems, int pageIndex)
        {
            // Returns null rather than an empty list to mark a page without hits, which the
            // navigation loops skip.
            if (matchedItems == null || matchedItems.Count == 0)
            {
                return null;
            }

            var matchBounds = new List<Rect>();

            //To denote the char bounds of the matched items.
            for (int i = 0; i < matchedItems.Count; i++)
            {
                var bounds = matchedItems[i];
                if (m_documentManager != null)
                {
                    // Each PDF-space rectangle is passed through the document manager's page
                    // conversion before it is stored.
                    var rect = m_documentManager.ConvertPdfPageRectToClientPageRect(bounds, pageIndex);
                    matchBounds.Add(rect);
                }
            }

            return matchBounds;
        }

        /// <summary>
        /// Same conversion as the overload above, but reads each MatchedItem's Bounds.
        /// </summary>
        List<Rect> GetMatchBounds(List<MatchedItem> matchedItems, int pageIndex)
        {
            if (matchedItems == null || matchedItems.Count == 0)
            {
                return null;
            }

            var matchBounds = new List<Rect>();

            //To denote the char bounds of the matched items.
            for (int i = 0; i < matchedItems.Count; i++)
            {
                var bounds = matchedItems[i].Bounds;
                if (m_documentManager != null)
                {
                    var rect = m_documentManager.ConvertPdfPageRectToClientPageRect(bounds, pageIndex);
                    matchBounds.Add(rect);
                }
            }

            return matchBounds;
        }

        /// <summary>
        /// To clear matchBounds collection.
        /// </summary>
        void ClearMatchCollection()
        {
            // Empties each page's list before clearing the dictionary itself.
            foreach (var item in MatchCollection)
            {
                var matchBounds = item.Value;
                matchBounds?.Clear();
            }

            MatchCollection?.Clear();

            // Clearing the matches also ends the progress flag, which releases a SearchText call
            // that is waiting on this scan.
            IsSearchProgressing = false;
        }

        /// <summary>
        /// To reset default values.
        /// </summary>
        void Reset()
        {
            ClearMatchCollection();

            CurrentInstanceItemIndex = -1;
            CurrentInstancePageIndex = -1;

            CurrentInstanceItemIndex = -1;
            PreviousInstanceItemIndex = -1;
            PreviousInstancePageIndex = -1;

            // With SearchResults null, GoToNextMatch and GoToPreviousMatch return at once until a
            // new scan finds a hit.
            SearchResults = null;
            m_searchProgressEventArgs = null;
        }
    }
}
