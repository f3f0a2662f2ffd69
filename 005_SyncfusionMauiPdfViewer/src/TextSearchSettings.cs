using System;
using Syncfusion.Maui.PdfViewer;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Configures the appearance of search highlights.
    /// </summary>
    public class TextSearchSettings
    {
        /// <summary>
        /// Gets or sets the highlight color for the current match.
        /// </summary>
        public Microsoft.Maui.Graphics.Color CurrentMatchHighlightColor { get; set; } = Microsoft.Maui.Graphics.Color.FromRgba(249, 125, 0, 80);

        /// <summary>
        /// Gets or sets the highlight color for non current matches.
        /// </summary>
        public Microsoft.Maui.Graphics.Color OtherMatchesHighlightColor { get; set; } = Microsoft.Maui.Graphics.Color.FromRgba(255, 255, 0, 50);
    }
    /// <summary>
    /// Contains data for search progress.
    /// </summary>
    public class TextSearchProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers receive the live TextSearchResult rather than a copy. TotalPagesSearched starts
        /// at 0 and the manager raises it by one per page searched.
        /// </summary>
        internal TextSearchProgressEventArgs(TextSearchResult searchResults)
        {
            SearchResult = searchResults;
        }

        /// <summary>
        /// Gets the search results.
        /// </summary>
        public TextSearchResult SearchResult { get; internal set; }

        /// <summary>
        /// Gets the number of pages searched so far.
        /// </summary>
        public int TotalPagesSearched { get; internal set; }
    }

    /// <summary>
    /// Represents results returned for a search operation.
    /// </summary>
    public class TextSearchResult
    {
        /// <summary>
        /// This is the owning manager. Navigation and Clear go through it so its page/item position
        /// moves together with the indices here.
        /// </summary>
        TextSearchManager m_textSearchManager;
        internal TextSearchResult(TextSearchManager textSearchManager)
        {
            m_textSearchManager = textSearchManager;
        }

        /// <summary>
        /// Gets the total number of matches.
        /// </summary>
        public int TotalMatchesCount { get; internal set; }

        /// <summary>
        /// Gets the zero-based index of the current match.
        /// </summary>
        public int CurrentMatchIndex { get; internal set; } = -1;

        /// <summary>
        /// -1 means no page has been searched yet. It then holds the index of the last page
        /// searched, which follows search order rather than page order.
        /// </summary>
        internal int CurrentParsedPageIndex = -1;

        /// <summary>
        /// Navigates to the next match.
        /// </summary>
        public void GoToNextMatch()
        {
            // The manager moves first and does nothing when there are fewer than two matches.
            // Wraps around: with 5 matches, index 4 goes to 0.
            if (TotalMatchesCount == 0)
            {
                return;
            }
            m_textSearchManager.GoToNextMatch();
            if (CurrentMatchIndex < TotalMatchesCount - 1)
            {
                CurrentMatchIndex++;
            }
            else
            {
                CurrentMatchIndex = 0;
            }
        }

        /// <summary>
        /// Navigates to the previous match.
        /// </summary>
        public void GoToPreviousMatch()
        {
            // Wraps backwards: with 5 matches, index 0 goes to 4.
            m_textSearchManager.GoToPreviousMatch();
            if (CurrentMatchIndex > 0)
            {
                CurrentMatchIndex--;
            }
            else
            {
                CurrentMatchIndex = TotalMatchesCount - 1;
            }
        }

        /// <summary>
        /// Clears the current search results.
        /// </summary>
        public void Clear()
        {
            // Counters are zeroed before the manager clears, so SearchEnded handlers already see 0
            // and -1. The manager then drops its reference to this object, and later navigation on
            // it returns early.
            TotalMatchesCount = 0;
            CurrentMatchIndex = -1;
            CurrentParsedPageIndex = -1;
            m_textSearchManager.Clear();
        }
    }
}
