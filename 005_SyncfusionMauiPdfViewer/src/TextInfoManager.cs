/*
 * Keeps per-page extracted PDF text and turns touch or pointer positions into a selection of line,
 * word and character indices on one page. StoreTextAsync extracts a page's text on a background
 * task into a locked cache keyed by page number. SelectWord, SelectText and the swap and crossing
 * helpers read that cache and move the start and end indices; each index setter flags a change.
 * When the flag is set, HandleSelectionChanged rebuilds the per-line highlight rectangles and the
 * selected string and raises SelectionInfoChanged. AssignDocumentManager must run before anything
 * else, because every lookup needs the document manager for page sizes and for scaling page units
 * to pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The selection holds one page at a time: the six index properties refer to lines, words and
    /// glyphs of the cached TextLineCollection for CurrentSelectionPageNumber.
    /// </summary>
    internal class TextInfoManager
    {
        #region Fields

        /// <summary>
        /// Set to true by any index setter whose value actually changes. SelectWord and
        /// UpdateSelectionInfo check it before rebuilding the bounds and text.
        /// HandleSelectionChanged sets it to true again rather than clearing it.
        /// </summary>
        bool isSelectionChanged;

        /// <summary>
        /// Written by AsssignPageColumnsInfo. When it is false, StartCharacterBounds is set and the
        /// page is unrotated, SelectText widens each line's hit area to the full page width.
        /// </summary>
        bool isMoreThanOneColumns;

        /// <summary>
        /// -1 means no selection. ClearSelectionInfo writes these backing fields directly, so a
        /// reset does not raise the change flag.
        /// </summary>
        int _currentStartCharacterIndex = -1;
        int _currentEndCharacterIndex = -1;

        /// <summary>
        /// Line indices point into TextLineCollection.TextLine of the selected page. The start is
        /// expected to be less than or equal to the end when the text is built.
        /// </summary>
        int _currentStartLineIndex = -1;
        int _currentEndLineIndex = -1;

        /// <summary>
        /// Word indices point into the WordCollection of the start or end line. Character indices
        /// point into that word's Glyphs, or its Text when a whole word is selected.
        /// </summary>
        int _currentStartWordIndex = -1;
        int _currentEndWordIndex = -1;

        /// <summary>
        /// Starts as Both, so the first Start or End passed to SwapSelectionInfo always counts as a
        /// change of the dragged end. ClearSelectionInfo resets it to Both.
        /// </summary>
        SelectionEnd previousSelectionEnd = SelectionEnd.Both;

        /// <summary>
        /// Keyed by one-based page number. A value can be null while that page's extraction is
        /// still running. Every access takes a lock on this dictionary because extraction writes to
        /// it from a thread-pool task.
        /// </summary>
        Dictionary<int, TextLineCollection> pageText = new Dictionary<int, TextLineCollection>();

        /// <summary>
        /// Supplies the loaded document, page sizes, rotation and the PageSizeMultiplier used by
        /// GetFactoredRect. When it is null, every lookup method returns without doing anything.
        /// </summary>
        PdfDocumentManager? documentManager;

        #endregion

        #region Public properties

        /// <summary>
        /// One rectangle per highlighted line, in unscaled page units, kept in the same order as
        /// SelectedTextLineBoundsInPixels.
        /// </summary>
        internal List<RectF> SelectionBounds { get; set; } = new List<RectF>();

        /// <summary>
        /// The same line rectangles after scaling with GetFactoredRect. GetBoundingBox takes their
        /// union.
        /// </summary>
        internal List<Rect> SelectedTextLineBoundsInPixels { get; set; } = new List<Rect>();

        /// <summary>
        /// Rebuilt from scratch by UpdateSelectedText, with a line break appended after each
        /// selected line.
        /// </summary>
        internal StringBuilder SelectedText { get; set; } = new StringBuilder();

        #endregion

        #region Internal properties

        /// <summary>
        /// Holds at most one task and token source per page, added by StoreTextAsync and removed by
        /// CancelExtractTextProcess. It is not locked, unlike pageText.
        /// </summary>
        internal Dictionary<int, (Task, CancellationTokenSource)> TextExtractionTasks = new Dictionary<int, (Task, CancellationTokenSource)>();

        #endregion

        #region Internal events

        /// <summary>
        /// Raised by HandleSelectionChanged after both the bounds and the text have been
        /// recomputed.
        /// </summary>
        internal event EventHandler? SelectionInfoChanged;

        /// <summary>
        /// SelectionStarted and ContextMenuNeeded are both raised by UpdateStartAndEndIndex,
        /// whether or not any index actually changed.
        /// </summary>
        internal event EventHandler? SelectionStarted;

        internal event EventHandler? ContextMenuNeeded;

        /// <summary>
        /// Raised after a word has been hit in SelectWord, even when the indices were already the
        /// same.
        /// </summary>
        internal event EventHandler? WordSelected;

        internal event EventHandler<TextMarkupRequestedEventArgs>? TextMarkupRequested;

        internal event EventHandler? SelectionChanged;

        /// <summary>
        /// Raised by ClearSelectionInfo before the indices are reset, so handlers still see the old
        /// selection.
        /// </summary>
        internal event EventHandler? SelectionClearRequested;

        #endregion

        #region Internal properties

        /// <summary>
        /// When true, TextSelectionCrossingRestriction rejects moves that would drag one handle
        /// past the other.
        /// </summary>
        internal bool IsSelectionBubbleBased { get; set; }

        /// <summary>
        /// Only whether this is null matters here: a non-null value enables the full-width line hit
        /// area in SelectText.
        /// </summary>
        internal Rect? StartCharacterBounds { get; set; }

        internal TextSelectionSettings? Settings { get; set; }

        internal bool EnableTextSelection { get; set; }

        /// <summary>
        /// Zero means no active selection. ClearSelectionInfo does nothing while it is zero.
        /// </summary>
        internal int CurrentSelectionPageNumber { get; set; }
        internal FlowDirection? Direction { get; set; }

        /// <summary>
        /// Each of the six index properties follows the same pattern: the setter stores the value
        /// and flags a change only when it differs, so writing the same value leaves
        /// isSelectionChanged untouched.
        /// </summary>
        int CurrentStartCharacterIndex
        {
            get
            {
                return _currentStartCharacterIndex;
            }

            set
            {
                if (_currentStartCharacterIndex != value)
                {
                    _currentStartCharacterIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        int CurrentEndCharacterIndex
        {
            get
            {
                return _currentEndCharacterIndex;
            }

            set
            {
                if (_currentEndCharacterIndex != value)
                {
                    _currentEndCharacterIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        int CurrentStartLineIndex
        {
            get
            {
                return _currentStartLineIndex;
            }

            set
            {
                if (_currentStartLineIndex != value)
                {
                    _currentStartLineIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        int CurrentEndLineIndex
        {
            get
            {
                return _currentEndLineIndex;
            }

            set
            {
                if (_currentEndLineIndex != value)
                {
                    _currentEndLineIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        int CurrentStartWordIndex
        {
            get
            {
                return _currentStartWordIndex;
            }

            set
            {
                if (_currentStartWordIndex != value)
                {
                    _currentStartWordIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        int CurrentEndWordIndex
        {
            get
            {
                return _currentEndWordIndex;
            }

            set
            {
                if (_currentEndWordIndex != value)
                {
                    _currentEndWordIndex = value;
                    SetSelectionChanged(true);
                }
            }
        }

        #endregion

        #region Internal methods

        #region Common method

        /// <summary>
        /// Drops the highlight rectangles, the markup subscribers, the cached page text and the
        /// references to the settings and document manager. After this, every lookup returns early
        /// until AssignDocumentManager runs again.
        /// </summary>
        internal void Unload()
        {
            SelectedTextLineBoundsInPixels.Clear();
            SelectionBounds.Clear();
            // Assigning null removes every subscriber at once.
            TextMarkupRequested = null!;
            lock (pageText)
            {
                pageText.Clear();
            }
            if (Settings != null)
            {
                Settings = null!;
            }
            if (documentManager != null)
            {
                documentManager = null!;
            }
        }

        internal void UpdateDirection(FlowDirection direction)
        {
            Direction = direction;
        }

        /// <summary>
        /// Returns the union of all selected line rectangles in pixels, or Rect.Zero when nothing
        /// is selected. For example, lines (10,20,100,12) and (5,34,80,12) give left 5, top 20,
        /// right 110, bottom 46, which is (5,20,105,26).
        /// </summary>
        internal Rect GetBoundingBox()
        {
            if (SelectedTextLineBoundsInPixels.Count > 0)
            {
                var left = SelectedTextLineBoundsInPixels[0].X;
                var top = SelectedTextLineBoundsInPixels[0].Y;
                var right = SelectedTextLineBoundsInPixels[0].Right;
                var bottom = SelectedTextLineBoundsInPixels[0].Bottom;
                for (var i = 1; i < SelectedTextLineBoundsInPixels.Count; i++)
                {
                    left = Math.Min(SelectedTextLineBoundsInPixels[i].X, left);
                    top = Math.Min(SelectedTextLineBoundsInPixels[i].Y, top);
                    right = Math.Max(SelectedTextLineBoundsInPixels[i].Right, right);
                    bottom = Math.Max(SelectedTextLineBoundsInPixels[i].Bottom, bottom);
                }
                return new Rect(left, top, right - left, bottom - top);
            }
            return Rect.Zero;
        }

        /// <summary>
        /// Lets callers raise SelectionChanged from outside. No method in this class raises it.
        /// </summary>
        internal void InformSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Command methods
        /// <summary>
        /// Wraps the markup type string in TextMarkupRequestedEventArgs for subscribers. With no
        /// subscribers, nothing happens.
        /// </summary>
        internal void RequestTextMarkup(string textMarkupType)
        {
            if (TextMarkupRequested != null)
            {
                TextMarkupRequested?.Invoke(this, new TextMarkupRequestedEventArgs(textMarkupType));
            }
        }

        #endregion

        #region Text info methods

        /// <summary>
        /// Selects the whole word under a pixel position. It does nothing when the page text is not
        /// cached yet or is still the null placeholder from a running extraction.
        /// </summary>
        internal void SelectWord(int pageNumber, Point positionInPixels)
        {
            if (documentManager == null || documentManager.LoadedDocument == null || !IsPageTextStored(pageNumber))
            {
                return;
            }

            TextLineCollection? textLineCollection = GetCachedText(pageNumber);
            if (textLineCollection == null)
            {
                return;
            }
            for (var i = 0; i < textLineCollection.TextLine.Count; i++)
            {
                TextLine textLine = textLineCollection.TextLine[i];
                // The fixed trial-notice line is never hit-tested, selected or measured. The same
                // test appears in every loop over lines.
                if (textLine.Text == ("Created with a trial version of Syncfusion PDF library."))
                {
                    continue;
                }
                // This changes the cached line itself: trailing space words are removed and its
                // bounds shrink to the remaining words before the hit test.
                RepairTextLine(textLine);
                var textLineRect = textLine.Bounds;
                // Line bounds come in page units and are scaled to pixels so they can be compared
                // with the pointer position.
                var lineBounds = documentManager.GetFactoredRect(new Rect(textLineRect.X, textLineRect.Y, textLineRect.Width, textLineRect.Height), documentManager.PageSizeMultiplier);
                if (lineBounds.Contains(positionInPixels))
                {
                    for (var j = 0; j < textLine.WordCollection.Count; j++)
                    {
                        TextWord wordInfo = textLine.WordCollection[j];
                        var textWordBounds = wordInfo.Bounds;
                        var wordAreaBounds = documentManager.GetFactoredRect(new Rect(textWordBounds.X, textWordBounds.Y, textWordBounds.Width, textWordBounds.Height), documentManager.PageSizeMultiplier);
                        // When a word is hit, the line and word indices are set to i and j, and
                        // the characters run from 0 to Text.Length-1. For example, "PDF" gives
                        // characters 0 to 2.
                        if (wordAreaBounds.Contains(positionInPixels))
                        {
                            //Sets the current page’s current selection info.
                            UpdateTextSelectionPageNumber(pageNumber);
                            //Sets the line start and end index of selected text.
                            //Sets the word start and end index of selected text.
                            //Sets the character start and end index of selected text.
                            UpdateStartAndEndIndex(i, i, j, j, 0, wordInfo.Text.Length - 1);

                            //Gets the selected text info.
                            if (isSelectionChanged)
                            {
                                // Rebuilds the bounds and text only when at least one index
                                // changed, so double-tapping the same word does not recompute
                                // them.
                                HandleSelectionChanged();
                            }

                            WordSelected?.Invoke(this, EventArgs.Empty);
                            return;
                        }
                    }
                    // Once a line contains the point, the search stops even if no word does. A
                    // point in the gap between words selects nothing.
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the selected string from the current indices. Boundary lines are assembled word
        /// by word from the start and end character offsets, while lines in between are copied
        /// whole.
        /// </summary>
        void UpdateSelectedText()
        {
            SelectedText.Clear();

            TextLineCollection textLineCollection;
            lock (pageText)
            {
                // The dictionary indexer requires the selection page to be in the cache. A missing
                // key throws instead of returning null.
                textLineCollection = pageText[CurrentSelectionPageNumber];
            }

            if (textLineCollection == null)
            {
                return;
            }

            // Relies on the start line being at or before the end line. If the order is reversed,
            // the loop does not run and the text stays empty.
            for (var k = CurrentStartLineIndex; k <= CurrentEndLineIndex; k++)
            {
                if (textLineCollection.TextLine[k].Text == ("Created with a trial version of Syncfusion PDF library."))
                {
                    continue;
                }
                int wordStartIndex;
                int wordEndIndex;
                int characterStartIndex;

                // Only the start line uses the stored start word and character. Every later line
                // starts at word 0, character 0.
                if (k == CurrentStartLineIndex)
                {
                    wordStartIndex = CurrentStartWordIndex;
                    characterStartIndex = CurrentStartCharacterIndex;
                }
                else
                {
                    wordStartIndex = 0;
                    characterStartIndex = 0;
                }

                int characterEndIndex;
                int wordCount = textLineCollection.TextLine[k].WordCollection.Count;
                int lineCount = textLineCollection.TextLine.Count;

                if (k == CurrentEndLineIndex)
                {
                    wordEndIndex = CurrentEndWordIndex;
                    characterEndIndex = CurrentEndCharacterIndex;
                }
                else
                {
                    wordEndIndex = wordCount - 1;

                    // A middle line with no words is skipped completely, including its line break.
                    if (wordCount <= 0 || k < 0 || k >= lineCount)
                    {
                        continue;
                    }
                    // For a line that is not the end line, the end is the last character of the
                    // last word.
                    characterEndIndex = textLineCollection.TextLine[k].WordCollection[wordEndIndex].Text.Length - 1;
                }

                // A boundary line whose range covers every word from its first character to its
                // last is copied as the line's own Text, which keeps the spacing between words.
                var isLineFullySelected = wordStartIndex == 0 && wordEndIndex == (wordCount - 1) &&
                                          characterStartIndex == 0 &&
                                          characterEndIndex == (textLineCollection.TextLine[k].WordCollection[wordEndIndex].Text.Length - 1);

                // Partial boundary lines join word texts directly, so no separators are added
                // between words.
                if (k == CurrentStartLineIndex || k == CurrentEndLineIndex)
                {
                    if (isLineFullySelected)
                    {
                        SelectedText.Append(textLineCollection.TextLine[k].Text);
                    }
                    else
                    {
                        for (var n = wordStartIndex; n <= wordEndIndex; n++)
                        {
                            if (n == wordStartIndex)
                            {
                                var startWordText = textLineCollection.TextLine[k].WordCollection[n].Text;
                                if (wordStartIndex == wordEndIndex)
                                {
                                    // The length is clamped to the word. For example, with start
                                    // 2, end 4 and "selection" (9 characters), min(3, 7) = 3,
                                    // which appends "lec".
                                    var length = Math.Min(characterEndIndex - characterStartIndex + 1, startWordText.Length - characterStartIndex);
                                    if (length > 0 && characterStartIndex < startWordText.Length)
                                    {
                                        SelectedText.Append(startWordText.Substring(characterStartIndex, length));
                                    }
                                    else
                                    {
                                        // If the clamped length is not positive or the start lies
                                        // past the word, the whole word is appended instead.
                                        SelectedText.Append(startWordText);
                                    }
                                }
                                else
                                {
                                    // In a multi-word span, the first word contributes everything
                                    // from the start character to its end.
                                    SelectedText.Append(startWordText.Substring(characterStartIndex));
                                }
                            }
                            else if (n == wordEndIndex)
                            {
                                var endWordText = textLineCollection.TextLine[k].WordCollection[n].Text;
                                // The last word contributes characters 0 through the end index. An
                                // end index past the word's length falls back to the whole word.
                                if (characterEndIndex < endWordText.Length)
                                {
                                    SelectedText.Append(endWordText.Substring(0, characterEndIndex + 1));
                                }
                                else
                                {
                                    SelectedText.Append(endWordText);
                                }
                            }
                            else
                            {
                                // Words strictly between the first and last are appended whole.
                                SelectedText.Append(textLineCollection.TextLine[k].WordCollection[n].Text);
                            }
                        }
                    }

                    // A line break follows every selected line, including the last one, so the
                    // text always ends with a newline.
                    SelectedText.AppendLine();
                }
                else
                {
                    SelectedText.Append(textLineCollection.TextLine[k].Text);
                    SelectedText.AppendLine();
                }
            }
        }


        private void SetSelectionChanged(bool selectionChanged)
        {
            isSelectionChanged = selectionChanged;
        }

        /// <summary>
        /// Checks key presence only. A page whose extraction is still running counts as stored even
        /// though its value is null.
        /// </summary>
        private bool IsPageTextStored(int pageNumber)
        {
            lock (pageText)
            {
                return pageText.ContainsKey(pageNumber);
            }
        }

        /// <summary>
        /// Returns null both for a missing page and for the in-progress placeholder. Callers treat
        /// both the same way.
        /// </summary>
        private TextLineCollection? GetCachedText(int pageNumber)
        {
            lock (pageText)
            {
                pageText.TryGetValue(pageNumber, out var value);
                return value;
            }
        }

        /// <summary>
        /// Also gives the manager a reference back to this instance when the manager is not null.
        /// </summary>
        internal void AssignDocumentManager(PdfDocumentManager pdfDocumentManager)
        {
            this.documentManager = pdfDocumentManager;
            if (pdfDocumentManager != null)
            {
                pdfDocumentManager.TextInfoManager = this;
            }
        }

        /// <summary>
        /// Starts background extraction for one page unless a search has started, the page is
        /// already cached or reserved, or no document is loaded. Being async void, its callers
        /// cannot await it or catch its exceptions.
        /// </summary>
        internal async void StoreTextAsync(int pageNumber)
        {
            if (documentManager != null && documentManager.annotationsLoader != null && documentManager.annotationsLoader.IsSearchStarted)
            {
                return;
            }

            if (IsPageTextStored(pageNumber) || documentManager?.LoadedDocument == null)
            {
                return;
            }

            var cancellationTokenSource = new CancellationTokenSource();
            // The token is passed to Task.Run, and the body also polls it between steps, so
            // cancellation can stop the work before the first or the later stages.
            var task = Task.Run(() =>
            {
                if (documentManager != null && !IsPageTextStored(pageNumber))
                {
                    TextLineCollection? textLineCollection = null;

                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Dispose();
                        return;
                    }

                    PdfLoadedDocument? loadedDocument = documentManager.LoadedDocument;

                    // TryAdd with a null value reserves the page. A second concurrent call for the
                    // same page fails here and returns, so each page is extracted at most once at
                    // a time.
                    lock (pageText)
                    {
                        if (!pageText.TryAdd(pageNumber, textLineCollection!))
                        {
                            return;
                        }
                    }
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Dispose();
                        return;
                    }

                    // Page numbers are one-based, and the Pages collection is zero-based.
                    loadedDocument?.Pages[pageNumber - 1].ExtractText(out textLineCollection);
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource.Dispose();
                        return;
                    }

                    lock (pageText)
                    {
                        // Replaces the null placeholder with the extracted lines. If the page was
                        // removed meanwhile, this adds it back.
                        pageText[pageNumber] = textLineCollection!;
                    }
                }
            }, cancellationTokenSource.Token);
            // If a task for this page is already recorded, the new task still runs but is not
            // tracked, so it cannot be canceled through CancelExtractTextProcess.
            if (!TextExtractionTasks.ContainsKey(pageNumber))
            {
                TextExtractionTasks.Add(pageNumber, (task, cancellationTokenSource));
            }
            // The continuation runs once the task reaches any final state, and disposes it then.
            await task.ContinueWith(t =>
            {
                if (t.IsCanceled || t.IsFaulted || t.IsCompleted)
                {
                    task.Dispose();
                }
            });
        }

        /// <summary>
        /// Signals cancellation for the page's tracked extraction and removes its entry. The task
        /// and token source are disposed right away only when the task has already finished.
        /// </summary>
        internal void CancelExtractTextProcess(int pageNumber)
        {
            foreach (var item in TextExtractionTasks)
            {
                if (item.Key == pageNumber)
                {
                    var (task, cancellationTokenSource) = item.Value;
                    if (task != null && cancellationTokenSource != null)
                    {
                        cancellationTokenSource.Cancel();
                        if (task.IsCanceled || task.IsFaulted || task.IsCompleted)
                        {
                            task.Dispose();
                            cancellationTokenSource.Dispose();
                        }
                        TextExtractionTasks.Remove(item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the Start or End handle, or sets a single-character selection for Both, to the
        /// glyph under the position. The scan order of words and glyphs depends on the page
        /// rotation.
        /// </summary>
        internal void SelectText(int pageNumber, Point positionInPixels, SelectionEnd selectionEnd)
        {
            if (documentManager == null || documentManager.LoadedDocument == null || !IsPageTextStored(pageNumber))
            {
                return;
            }

            TextLineCollection? textLineCollection = GetCachedText(pageNumber);
            if (textLineCollection == null)
            {
                return;
            }
            for (var i = 0; i < textLineCollection.TextLine.Count; i++)
            {
                TextLine textLine = textLineCollection.TextLine[i];
                if (textLine.Text == ("Created with a trial version of Syncfusion PDF library."))
                {
                    continue;
                }
                RepairTextLine(textLine);
                var textLineRect = textLine.Bounds;
                // For a single-column, unrotated page with a start point recorded, the line's hit
                // area spans the full page width. This lets a drag in the margin still land on the
                // line at that height.
                if (StartCharacterBounds != null && isMoreThanOneColumns == false && documentManager.LoadedDocument != null && documentManager.LoadedDocument.Pages[pageNumber - 1].Rotation == PdfPageRotateAngle.RotateAngle0)
                {
                    textLineRect.X = 0;
                    textLineRect.Width = documentManager.LoadedDocument.Pages[pageNumber - 1].Size.Width;
                }
                var lineBounds = documentManager.GetFactoredRect(new Rect(textLineRect.X, textLineRect.Y, textLineRect.Width, textLineRect.Height), documentManager.PageSizeMultiplier);
                if (lineBounds.Contains(positionInPixels))
                {
                    // The rotation enum is read as its integer value. The value 2 chooses the
                    // reverse scan below.
                    var rotation = 0;
                    if (documentManager?.LoadedDocument != null)
                    {
                        rotation = (int)documentManager.LoadedDocument.Pages[pageNumber - 1].Rotation;
                    }

                    // In the reverse case, words and glyphs are scanned from last to first, and
                    // the free-space padding is mirrored through the isReverse flag.
                    if (rotation == 2)
                    {
                        for (var j = textLine.WordCollection.Count - 1; j >= 0; j--)
                        {
                            TextWord wordInfo = textLine.WordCollection[j];
                            var textWordBounds = wordInfo.Bounds;
                            var wordAreaBounds = AdjustWordRectForFreeSpace(j, textWordBounds, textLine.WordCollection.Count - 1, pageNumber, true);
                            if (wordAreaBounds.Contains(positionInPixels))
                            {
                                for (var k = wordInfo.Glyphs.Count - 1; k >= 0; k--)
                                {
                                    var characterBounds = wordInfo.Glyphs[k].Bounds;
                                    var characterArea = AdjustCharacterRectForFreeSpace(j, k, pageNumber, characterBounds, textLine, true);
                                    if (characterArea.Contains(positionInPixels))
                                    {
                                        // A position that fails the crossing check is ignored and
                                        // the selection stays as it was.
                                        if (TextSelectionCrossingRestriction(i, j, k, selectionEnd))
                                        {
                                            UpdateSelectionInfo(selectionEnd, pageNumber, i, j, k);
                                            return;
                                        }
                                        return;
                                    }
                                }
                                // Hitting a word ends the search even when no glyph inside it
                                // contains the point.
                                return;
                            }
                        }
                    }
                    else
                    {
                        for (var j = 0; j < textLine.WordCollection.Count; j++)
                        {
                            TextWord wordInfo = textLine.WordCollection[j];
                            var textWordBounds = wordInfo.Bounds;
                            var wordAreaBounds = AdjustWordRectForFreeSpace(j, textWordBounds, textLine.WordCollection.Count - 1, pageNumber);
                            if (wordAreaBounds.Contains(positionInPixels))
                            {
                                for (var k = 0; k < wordInfo.Glyphs.Count; k++)
                                {
                                    var characterBounds = wordInfo.Glyphs[k].Bounds;
                                    // drawingArea gives the selected character boundBox by the mouse position
                                    var drawingArea = AdjustCharacterRectForFreeSpace(j, k, pageNumber, characterBounds, textLine);
                                    if (drawingArea.Contains(positionInPixels))
                                    {
                                        if (TextSelectionCrossingRestriction(i, j, k, selectionEnd))
                                        {
                                            UpdateSelectionInfo(selectionEnd, pageNumber, i, j, k);
                                            return;
                                        }
                                        return;
                                    }
                                }
                                return;
                            }
                        }
                    }
                    // The first line containing the point ends the search, whether or not a word
                    // was hit.
                    return;
                }
            }
        }

        /// <summary>
        /// Records whether the position meets more than one line's full-width band on this page.
        /// SelectText uses this to decide whether lines can be widened to the page width.
        /// </summary>
        internal void AsssignPageColumnsInfo(Point positionInPixels, int pageNumber)
        {
            if (documentManager == null || documentManager.LoadedDocument == null || !IsPageTextStored(pageNumber))
            {
                return;
            }

            TextLineCollection? textLineCollection = GetCachedText(pageNumber);
            if (textLineCollection == null)
            {
                return;
            }
            isMoreThanOneColumns = CheckMoreThanOneColumns(textLineCollection, positionInPixels, pageNumber - 1);
        }

        /// <summary>
        /// Each line's rectangle is stretched to the page width, scaled to pixels and tested
        /// against the point. Two or more hits mean lines overlap vertically at that height, which
        /// is read as side-by-side columns. For example, a left-column line and a right-column line
        /// both at y 100 to 112 give a count of 2, so the result is true.
        /// </summary>
        bool CheckMoreThanOneColumns(TextLineCollection textLineCollection, Point positionInPixels, int pageIndex)
        {
            if (documentManager?.LoadedDocument == null)
            {
                return false;
            }
            var i = 0;
            float width = documentManager.LoadedDocument.Pages[pageIndex].Size.Width;
            foreach (TextLine textLine in textLineCollection.TextLine)
            {
                if (textLine.Text == ("Created with a trial version of Syncfusion PDF library."))
                {
                    continue;
                }
                var textLineRect = textLine.Bounds;
                textLineRect.Width = width;
                var lineBounds = documentManager.GetFactoredRect(new Rect(textLineRect.X, textLineRect.Y, textLineRect.Width, textLineRect.Height), documentManager.PageSizeMultiplier);
                if (lineBounds.Contains(positionInPixels))
                {
                    if (++i > 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The wordCollectionCount parameter receives the last word index, not the count. In
        /// forward order, word 0 grows left to x = 0 and the last word grows right to the page
        /// width. For example, word 0 at X 50 with Width 20 becomes X 0 with Width 70, and a last
        /// word with Right 500 on a 612-wide page gains 112.
        /// </summary>
        Rect AdjustWordRectForFreeSpace(int wordIndex, Drawing.RectangleF wordBounds, int wordCollectionCount, int pageNumber, bool isReverse = false)
        {
            var wordAreaBounds = new Rect();
            if (documentManager != null && documentManager.LoadedDocument != null)
            {
                var size = documentManager.LoadedDocument.Pages[pageNumber - 1].Size;

                // In reverse order, the edges swap: the last word grows to x = 0 and word 0 grows
                // to the page width.
                if (isReverse)
                {
                    if (wordIndex == wordCollectionCount)
                    {
                        wordBounds.Width += wordBounds.X;
                        wordBounds.X = 0;
                    }
                    if (wordIndex == 0)
                    {
                        var leftSpace = size.Width - wordBounds.Right;
                        if (leftSpace > 0f)
                        {
                            wordBounds.Width += leftSpace;
                        }
                    }
                }
                else
                {
                    if (wordIndex == 0)
                    {
                        wordBounds.Width += wordBounds.X;
                        wordBounds.X = 0f;
                    }
                    if (wordIndex == wordCollectionCount)
                    {
                        // Width is added only when the word ends inside the page, so a word that
                        // already reaches or passes the right edge keeps its size.
                        var leftSpace = size.Width - wordBounds.Right;
                        if (leftSpace > 0f)
                        {
                            wordBounds.Width += leftSpace;
                        }
                    }
                }

                wordAreaBounds = documentManager.GetFactoredRect(new Rect(wordBounds.X, wordBounds.Y, wordBounds.Width, wordBounds.Height), documentManager.PageSizeMultiplier);
            }
            return wordAreaBounds;
        }

        /// <summary>
        /// Does the same as AdjustWordRectForFreeSpace at glyph level. Only the first glyph of the
        /// first word and the last glyph of the last word are stretched, so glyphs inside the line
        /// keep their exact bounds.
        /// </summary>
        Rect AdjustCharacterRectForFreeSpace(int wordIndex, int characterIndex, int pageNumber, Drawing.RectangleF characterBounds, TextLine textLine, bool isReverse = false)
        {
            var characterArea = new Rect();
            TextWord wordInfo = textLine.WordCollection[wordIndex];

            if (documentManager != null && documentManager.LoadedDocument != null)
            {
                var size = documentManager.LoadedDocument.Pages[pageNumber - 1].Size;

                if (isReverse)
                {
                    if (wordIndex == textLine.WordCollection.Count - 1 && characterIndex == wordInfo.Glyphs.Count - 1)
                    {
                        characterBounds.Width += characterBounds.X;
                        characterBounds.X = 0;
                    }
                    if (wordIndex == 0 && characterIndex == 0)
                    {
                        var leftSpace = size.Width - characterBounds.Right;
                        if (leftSpace > 0f)
                        {
                            characterBounds.Width += leftSpace;
                        }
                    }
                }
                else
                {
                    if (wordIndex == 0 && characterIndex == 0)
                    {
                        characterBounds.Width += characterBounds.X;
                        characterBounds.X = 0f;
                    }
                    if (wordIndex == textLine.WordCollection.Count - 1 && characterIndex == wordInfo.Glyphs.Count - 1)
                    {
                        var leftSpace = size.Width - characterBounds.Right;
                        if (leftSpace > 0f)
                        {
                            characterBounds.Width += leftSpace;
                        }
                    }
                }
                characterArea = documentManager.GetFactoredRect(new Rect(characterBounds.X, characterBounds.Y, characterBounds.Width, characterBounds.Height), documentManager.PageSizeMultiplier);
            }
            return characterArea;
        }
        /// <summary>
        /// Removes trailing words whose text is a single space, then resets the line bounds to the
        /// union of the remaining words. A line with no words keeps its original bounds.
        /// </summary>
        void RepairTextLine(TextLine textLine)
        {
            while (textLine.WordCollection.Count > 0 && textLine.WordCollection[textLine.WordCollection.Count - 1].Text == " ")
            {
                textLine.WordCollection.RemoveAt(textLine.WordCollection.Count - 1);
            }

            if (textLine.WordCollection.Count > 0)
            {
                float left = float.MaxValue, top = float.MaxValue;
                float right = float.MinValue, bottom = float.MinValue;
                foreach (TextWord word in textLine.WordCollection)
                {
                    left = Math.Min(left, word.Bounds.X);
                    top = Math.Min(top, word.Bounds.Y);
                    right = Math.Max(right, word.Bounds.Right);
                    bottom = Math.Max(bottom, word.Bounds.Bottom);
                }
                textLine.Bounds = new Drawing.RectangleF(left, top, right - left, bottom - top);
            }
        }

        /// <summary>
        /// Compares the candidate position with the opposite handle in (line, word, character)
        /// order. When the Start handle moves, the position must not be after the end. When the End
        /// handle moves, it must not be before the start. For example, with the end at (3, 2, 5), a
        /// start at (3, 2, 6) is rejected and (3, 1, 9) is accepted.
        /// </summary>
        bool TextSelectionCrossingRestriction(int i, int j, int k, SelectionEnd selectionEnd)
        {
            if (!this.IsSelectionBubbleBased)
            {
                return true;
            }

            if (selectionEnd == SelectionEnd.Start)
            {
                if (i < CurrentEndLineIndex)
                {
                    return true;
                }
                else if (i == CurrentEndLineIndex)
                {
                    if (j < CurrentEndWordIndex)
                    {
                        return true;
                    }
                    else if (j == CurrentEndWordIndex)
                    {
                        if (k <= CurrentEndCharacterIndex)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else if (selectionEnd == SelectionEnd.End)
            {
                if (i > CurrentStartLineIndex)
                {
                    return true;
                }
                else if (i == CurrentStartLineIndex)
                {
                    if (j > CurrentStartWordIndex)
                    {
                        return true;
                    }
                    else if (j == CurrentStartWordIndex)
                    {
                        if (k >= CurrentStartCharacterIndex)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            // Both, or any other value, is always allowed.
            return true;
        }

        /// <summary>
        /// Runs only when the dragged handle differs from the previous call. Switching to Start
        /// copies the start position onto the end, and switching to End copies the end onto the
        /// start, so the selection collapses to the fixed point before the new drag extends it.
        /// </summary>
        internal void SwapSelectionInfo(SelectionEnd selectionEnd)
        {
            if (previousSelectionEnd != selectionEnd)
            {
                previousSelectionEnd = selectionEnd;
                if (selectionEnd == SelectionEnd.Start)
                {
                    CurrentEndLineIndex = CurrentStartLineIndex;
                    CurrentEndWordIndex = CurrentStartWordIndex;
                    CurrentEndCharacterIndex = CurrentStartCharacterIndex;
                }
                else if (selectionEnd == SelectionEnd.End)
                {
                    CurrentStartLineIndex = CurrentEndLineIndex;
                    CurrentStartWordIndex = CurrentEndWordIndex;
                    CurrentStartCharacterIndex = CurrentEndCharacterIndex;
                }
            }
        }

        /// <summary>
        /// Start and End move only their own three indices and keep the current page. Both also
        /// sets the selection page and places both ends on the same glyph. The bounds and text are
        /// rebuilt only if something changed.
        /// </summary>
        void UpdateSelectionInfo(SelectionEnd selectionEnd, int pageNumber, int lineIndex, int wordIndex, int characterIndex)
        {
            if (selectionEnd == SelectionEnd.Start)
            {
                CurrentStartLineIndex = lineIndex;
                CurrentStartWordIndex = wordIndex;
                CurrentStartCharacterIndex = characterIndex;
            }
            else if (selectionEnd == SelectionEnd.End)
            {
                CurrentEndLineIndex = lineIndex;
                CurrentEndWordIndex = wordIndex;
                CurrentEndCharacterIndex = characterIndex;
            }
            else
            {
                //Sets the current page’s current selection info.
                UpdateTextSelectionPageNumber(pageNumber);
                //Sets the line start and end index of selected text.
                //Sets the word start and end index of selected text.
                //Sets the character start and end index of selected text.
                UpdateStartAndEndIndex(lineIndex, lineIndex, wordIndex, wordIndex, characterIndex, characterIndex);
            }

            //Gets the selected text info.
            if (isSelectionChanged)
            {
                HandleSelectionChanged();
            }
        }


        /// <summary>
        /// All six setters run before the events, so handlers of SelectionStarted and
        /// ContextMenuNeeded see the complete new range.
        /// </summary>
        void UpdateStartAndEndIndex(int startLineIndex, int endLineIndex, int startWordIndex, int endWordIndex, int startCharacterIndex, int endCharacterIndex)
        {
            CurrentStartLineIndex = startLineIndex;
            CurrentEndLineIndex = endLineIndex;
            CurrentStartWordIndex = startWordIndex;
            CurrentEndWordIndex = endWordIndex;
            CurrentStartCharacterIndex = startCharacterIndex;
            CurrentEndCharacterIndex = endCharacterIndex;

            // Need to re-draw the word bounds based on selection changed events.
            SelectionStarted?.Invoke(this, EventArgs.Empty);
            ContextMenuNeeded?.Invoke(this, EventArgs.Empty);
        }

        void UpdateTextSelectionPageNumber(int pageNumber)
        {
            CurrentSelectionPageNumber = pageNumber;
        }


        /// <summary>
        /// The bounds come first, then the text, then the event, so subscribers read up-to-date
        /// values from both SelectionBounds and SelectedText.
        /// </summary>
        void HandleSelectionChanged()
        {
            UpdateSelectedTextBounds();
            UpdateSelectedText();
            SelectionInfoChanged?.Invoke(this, EventArgs.Empty);
            SetSelectionChanged(true);
        }

        /// <summary>
        /// Like UpdateSelectedText, this uses the dictionary indexer, so the selection page must be
        /// cached when it runs.
        /// </summary>
        void UpdateSelectedTextBounds()
        {
            SelectedTextLineBoundsInPixels.Clear();
            SelectionBounds.Clear();
            TextLineCollection textLineCollection;
            lock (pageText)
            {
                textLineCollection = pageText[CurrentSelectionPageNumber];
            }
            if (textLineCollection == null)
            {
                return;
            }
            GetSelectedTextBounds(textLineCollection);
        }

        /// <summary>
        /// For each selected line, takes the union of the bounds of the selected glyphs and stores
        /// one rectangle in page units and one in pixels. Lines with only whitespace or the trial
        /// notice produce no rectangle.
        /// </summary>
        void GetSelectedTextBounds(TextLineCollection textLineCollection)
        {
            for (var i = CurrentStartLineIndex; i <= CurrentEndLineIndex; i++)
            {
                // Blank lines are skipped, so the rectangle lists can be shorter than the number
                // of selected lines.
                if (textLineCollection.TextLine[i].Text.Trim() == string.Empty)
                {
                    continue;
                }

                TextLine textLine = textLineCollection.TextLine[i];
                if (textLine.Text == ("Created with a trial version of Syncfusion PDF library."))
                {
                    continue;
                }
                float left = float.MaxValue, top = float.MaxValue;
                float right = float.MinValue, bottom = float.MinValue;

                var rotation = 0;
                if (documentManager?.LoadedDocument != null)
                {
                    rotation = (int)documentManager.LoadedDocument.Pages[CurrentSelectionPageNumber - 1].Rotation;
                }

                int startIndex = i == CurrentStartLineIndex ? CurrentStartWordIndex : 0;
                int endIndex = i == CurrentEndLineIndex ? CurrentEndWordIndex : textLine.WordCollection.Count - 1;
                // On a page with rotation value 2, a drag can leave the start word index after the
                // end word index on the same line. Swapping the two keeps the loop range
                // non-empty.
                bool needsSwap = (rotation == 2) && (startIndex > endIndex);

                if (needsSwap)
                {
                    int temp = startIndex;
                    startIndex = endIndex;
                    endIndex = temp;
                }

                for (var j = startIndex; j <= endIndex; j++)
                {
                    // Guards against an end index that is out of range after the line was trimmed
                    // by RepairTextLine.
                    if (j >= textLine.WordCollection.Count)
                    {
                        break;
                    }

                    TextWord word = textLine.WordCollection[j];

                    var chracterStartIndex = i == CurrentStartLineIndex && j == CurrentStartWordIndex ? CurrentStartCharacterIndex : 0;
                    // Glyph indices default to the whole word. Only the word at the start handle
                    // and the word at the end handle use the stored character offsets.
                    var characterEndIndex = i == CurrentEndLineIndex && j == CurrentEndWordIndex ? CurrentEndCharacterIndex : word.Glyphs.Count - 1;

                    if ((needsSwap) && (chracterStartIndex > characterEndIndex))
                    {
                        int temp = chracterStartIndex;
                        chracterStartIndex = characterEndIndex;
                        characterEndIndex = temp;
                    }
                    for (var k = chracterStartIndex; k <= characterEndIndex && k < word.Glyphs.Count; k++)
                    {
                        // Besides empty glyphs, a glyph whose X or Y is exactly 0 is also left out
                        // of the union by this test.
                        Drawing.RectangleF bounds = word.Glyphs[k].Bounds;

                        //Checks characters with the empty bounds and removes it from finding the selected text bounds.
                        if (bounds.X != 0 && bounds.Y != 0 && bounds.Width != 0 && bounds.Height != 0)
                        {
                            left = Math.Min(left, bounds.X);
                            top = Math.Min(top, bounds.Y);
                            right = Math.Max(right, bounds.Right);
                            bottom = Math.Max(bottom, bounds.Bottom);
                        }
                    }
                }

                // A line gets a rectangle only if at least one glyph passed the filter. Both lists
                // grow together, so their indices stay aligned.
                if (left != float.MaxValue && documentManager != null)
                {
                    float x = left, y = top, width = right - left, height = bottom - top;
                    SelectionBounds.Add(new RectF(x, y, width, height));
                    var adjustedBounds = new Rect(x, y, width, height);
                    var factoredLineBounds = documentManager.GetFactoredRect(adjustedBounds, documentManager.PageSizeMultiplier);
                    SelectedTextLineBoundsInPixels.Add(factoredLineBounds);
                }
            }
        }

        /// <summary>
        /// Raises SelectionClearRequested first, then resets the page, indices, start bounds,
        /// handle state, rectangles and text. When no page is selected, it does nothing.
        /// </summary>
        internal void ClearSelectionInfo()
        {
            if (CurrentSelectionPageNumber != 0)
            {
                SelectionClearRequested?.Invoke(this, EventArgs.Empty);
                CurrentSelectionPageNumber = 0;
                // These writes bypass the setters, so isSelectionChanged keeps its previous value.
                _currentStartCharacterIndex = -1;
                _currentEndCharacterIndex = -1;
                _currentStartLineIndex = -1;
                _currentEndLineIndex = -1;
                _currentStartWordIndex = -1;
                _currentEndWordIndex = -1;
                StartCharacterBounds = null;
                previousSelectionEnd = SelectionEnd.Both;

                SelectedTextLineBoundsInPixels.Clear();
                SelectionBounds.Clear();
                SelectedText.Clear();
            }
        }

        /// <summary>
        /// Empties each cached line's word collection and line list before dropping the entries,
        /// which also empties any TextLineCollection still referenced elsewhere.
        /// </summary>
        internal void ClearTextInfo()
        {
            lock (pageText)
            {
                foreach (var value in pageText.Values)
                {
                    if (value != null)
                    {
                        foreach (var textLine in value.TextLine)
                        {
                            textLine.WordCollection.Clear();
                        }
                        value.TextLine.Clear();
                    }
                }
                pageText.Clear(); // Clear the outer list
            }
        }

        /// <summary>
        /// Clears the cached text for the specified page from memory.
        /// </summary>
        /// <param name="pageNumber">The page number whose cached text should be removed.</param>
        /// <remarks>
        /// This method removes the extracted text for the specified page from the internal cache.
        /// Clearing cached text helps reduce memory usage when the page is no longer needed,
        /// especially for documents with a large number of pages.
        /// </remarks>
        internal void ClearTextCache(int pageNumber)
        {
            // Only the cache entry is removed. A running extraction for this page is not canceled
            // and will store its result again when it finishes.
            lock (pageText)
            {
                if (pageText.ContainsKey(pageNumber))
                {
                    pageText.Remove(pageNumber);
                }
            }
        }

        #endregion

        #endregion
    }
}
