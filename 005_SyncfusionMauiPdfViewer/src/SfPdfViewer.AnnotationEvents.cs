/*
 * Routes text search, annotation adding, removing and selecting, bulk redaction-mark changes,
 * text-selection handling and first/last page navigation to whichever page view is active. Most
 * operations branch on PageLayoutMode: Continuous sends the work to DocumentView, any other mode
 * to SinglePageViewContainer. The public add and remove paths apply defaults, raise events and
 * refresh the undo/redo buttons. The private WithoutNotification helpers only touch the view, so
 * undo and redo commands can replay them. Bulk add and remove helpers register
 * AnnotationAddRemoveCommand or RedactionAddRemoveCommand instances whose two delegates swap order
 * on each replay, so every undo or redo registers its own inverse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Drawing;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.PdfViewer.Annotations;
using RectF = Microsoft.Maui.Graphics.RectF;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The <see cref="SfPdfViewer" /> control is a flexible component that allows you to view any PDF document.
    /// It supports common functionalities like page navigation, search text, zooming, and handling password-protected PDF documents.
    /// It also supports annotation functionality to add sticky notes, text markup, shapes, stamps, ink, and handwritten signatures to the PDF document.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        /// <summary>
        /// Searches the given text in the PDF document.
        /// </summary>
        /// <param name="text">The text to be searched in the PDF document.</param>
        /// <param name="searchOption">The options used for the search.</param>
        /// <param name="cancellationTokenSource">The source used to cancel the search.</param>
        /// <returns>
        ///     The search results, or <c>null</c> when no document is loaded.
        /// </returns>   
        public async Task<TextSearchResult> SearchTextAsync(string text, TextSearchOptions searchOption = TextSearchOptions.None, CancellationTokenSource cancellationTokenSource = null)
        {
            // Telemetry is logged before the loaded-document check, so a call with no document is
            // still counted.
            TelemetryManager.LogTelemetry("Text Search");
            // Stays null unless a document is loaded and the manager produces results; that null
            // is what the caller gets back.
            TextSearchResult results = null;
            // Any current text selection is cleared on every call, even when no document is loaded
            // and no search runs.
            m_textInfoManager?.ClearSelectionInfo();
            DocumentView?.RemoveTextSelection();    
            if (m_isDocumentLoaded)
            {
                // The whole search, including creating the manager, runs inside Task.Run; the
                // method awaits it, so results are read only after SearchText has returned.
                await Task.Run(() =>
                {
                    // The manager is created once and then reused; the progress handler and the
                    // view binding are attached only here, so later searches don't subscribe
                    // OnSearchProgress a second time.
                    if (m_textSearchManager == null)
                    {
                        m_textSearchManager = new TextSearchManager();
                        m_textSearchManager.SearchProgress += OnSearchProgress;
                        m_textSearchManager.AssignDocumentManager(this.m_documentManager);
                        // The view that receives the manager is picked from the layout mode in
                        // effect when the manager is first created; later searches don't reassign
                        // it.
                        if (this.PageLayoutMode == PageLayoutMode.Continuous)
                        {
                            this.DocumentView?.AssignTextSearchManager(m_textSearchManager);
                        }
                        else
                        {
                            this.SinglePageViewContainer?.AssignTextSearchManager(m_textSearchManager);
                        }
                    }
                    // Settings are copied on every search, so changes to TextSearchSettings
                    // between calls take effect on the next search.
                    m_textSearchManager.Settings = this.TextSearchSettings;
                    // StartingPageNumber is 1-based and the index is 0-based: starting page 5
                    // gives StartingPageIndex 4. When there is no viewport manager or the number
                    // is 0, the index keeps whatever value it had before.
                    if (m_viewportManager != null && m_viewportManager.StartingPageNumber > 0)
                    {
                        m_textSearchManager.StartingPageIndex = m_viewportManager.StartingPageNumber - 1;
                    }
                    // Without a caller-supplied source a private one is created, and the search
                    // can then not be cancelled from outside.
                    if (cancellationTokenSource == null)
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                    }
                    m_textSearchManager.SearchText(text, cancellationTokenSource, searchOption);
                    if (m_textSearchManager != null)
                    {
                        // Results come from the manager's SearchResults property after SearchText
                        // returns, not from a return value.
                        results = m_textSearchManager.SearchResults;
                    }
                });
            }
            return results;
        }

        /// <summary>
        /// Forwards each progress report from TextSearchManager to the active page view first, then
        /// to subscribers of the public TextSearchProgress event.
        /// </summary>
        private void OnSearchProgress(object sender, TextSearchProgressEventArgs e)
        {
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.DocumentView?.OnSearchProgress(e);
            }
            else
            {
                this.SinglePageViewContainer?.OnSearchProgress(e);
            }

            // Raise the external TextSearchProgress event if subscribed
            TextSearchProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Builds a text-markup annotation from selection rectangles given in view pixels. Every
        /// rectangle is divided by PageSizeMultiplier to get page units, and the page's rotation is
        /// copied onto the annotation. The result then goes through AddAnnotation, so defaults,
        /// events and undo/redo handling apply as for any other added annotation.
        /// </summary>
        private void AddTextMarkupAnnotation(List<Microsoft.Maui.Graphics.Rect> lineBounds, Microsoft.Maui.Graphics.Rect boundingBox, int pageNumber, TextMarkupAnnotationType annotationType, Microsoft.Maui.Graphics.Color color, float opacity)
        {
            // Worked example: with a multiplier of 2, a box at X 200, Y 80, width 100, height 20
            // becomes X 100, Y 40, width 50, height 10.
            double pageSizeMultiplier = m_documentManager != null ? m_documentManager.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier;
            RectF bounds = new RectF((float)(boundingBox.X / pageSizeMultiplier), (float)(boundingBox.Y / pageSizeMultiplier), (float)(boundingBox.Width / pageSizeMultiplier), (float)(boundingBox.Height / pageSizeMultiplier));
            // Without a loaded document nothing is added, even though the overall bounds were
            // already converted.
            if (m_documentManager != null && m_documentManager.LoadedDocument != null)
            {
                // pageNumber is 1-based while the Pages collection is indexed from 0, so page 1 is
                // Pages[0].
                Syncfusion.Pdf.PdfPageBase page = m_documentManager.LoadedDocument.Pages[pageNumber - 1];
                List<RectF> textBounds = new List<RectF>();
                // Each line of the selection keeps its own rectangle; bounds is the single box
                // around all of them.
                for (int i = 0; i < lineBounds.Count; i++)
                {
                    RectF lineBound = new RectF((float)(lineBounds[i].X / pageSizeMultiplier), (float)(lineBounds[i].Y / pageSizeMultiplier), (float)(lineBounds[i].Width / pageSizeMultiplier), (float)(lineBounds[i].Height / pageSizeMultiplier));
                    textBounds.Add(lineBound);
                }
                // A markup type other than the four handled below leaves this null, and then
                // nothing is added.
                Annotation annotation = null;
                if (annotationType == TextMarkupAnnotationType.Highlight)
                {
                    annotation = new HighlightAnnotation(pageNumber, textBounds, bounds) { Rotation = page.Rotation };
                }
                else if (annotationType == TextMarkupAnnotationType.Underline)
                {
                    annotation = new UnderlineAnnotation(pageNumber, textBounds, bounds) { Rotation = page.Rotation };
                }
                else if (annotationType == TextMarkupAnnotationType.Squiggly)
                {
                    annotation = new SquigglyAnnotation(pageNumber, textBounds, bounds) { Rotation = page.Rotation };
                }
                else if (annotationType == TextMarkupAnnotationType.StrikeOut)
                {
                    annotation = new StrikeOutAnnotation(pageNumber, textBounds, bounds) { Rotation = page.Rotation };
                }
                if (annotation != null)
                {
                    // Color and opacity are set before AddAnnotation; SetDefaultProperties then
                    // replaces them only if the color is Transparent or the opacity is -1.
                    annotation.SetColor(color);
                    annotation.SetOpacity(opacity);
                    AddAnnotation(annotation);
                }
            }
        }

#region Annotations

        /// <summary>
        /// Adds a new annotation to an existing pdf Document.
        /// </summary>
        /// <param name="annotation">Annotation instance</param>
        public void AddAnnotation(Annotation annotation)
        {
            TelemetryManager.LogTelemetry("Annotation Add/Edit");
            // A null annotation is ignored, but the telemetry call above has already run.
            if (annotation == null)
            {
                return;
            }
            // Defaults are filled in before handlers are attached and before the view receives the
            // annotation, so the view gets the final appearance and filling them raises no handled
            // change notifications.
            this.SetDefaultProperties(annotation);
            // Property handlers are attached only when no undo or redo operation is running; an
            // annotation re-added during a replay is not subscribed here.
            if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
            {
                annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
                annotation.PropertyChanging += this.OnAnnotationPropertyChanging;
            }
            // The view insert happens before the added notification, so handlers of that
            // notification see the annotation already in the view.
            AddAnnotationWithoutNotification(annotation);
            OnAnnotationAdded(annotation);
            // A sticky note flagged as new takes focus from the previously focused note; an empty
            // text opens the edit dialog straight away.
            if (annotation is StickyNoteAnnotation stickyNoteAnnotation && stickyNoteAnnotation.IsNewlyAdded == true)
            {
                this.focusedStickyNote?.Unfocus();
                stickyNoteAnnotation.Focus();
                if (string.IsNullOrEmpty(stickyNoteAnnotation.Text))
                {
                    ////Show popUp when tapping the sticky note icon to add a new one
                    this.ShowStickyNoteDialog(stickyNoteAnnotation, false, false);
                    // focusedStickyNote changes only when the dialog is shown; for a new note with
                    // text it still refers to the note that was just unfocused.
                    focusedStickyNote = stickyNoteAnnotation;
                }
                // The flag is cleared, so adding the same instance again through AddAnnotation
                // skips this focus and dialog block.
                stickyNoteAnnotation.IsNewlyAdded = false;
            }
            // Each successful add marks the document as modified and refreshes the enabled state
            // of the undo and redo buttons.
            modificationMade = true;
            this.UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Adds a bookmark to a specified page in the PDF document.
        /// </summary>
        /// <param name="pageNumber">The page number are indexed from 1 to N</param>
        /// <param name="name"> name of the bookmark</param>
        public void Bookmark(int pageNumber, string name)
        {
            TelemetryManager.LogTelemetry("Bookmark");
            // The bookmark is stored only when the loader and its CustomBookmarks list exist;
            // otherwise the call does nothing. The page number is stored as given, with no range
            // check here.
            if (annotationsLoader != null)
            {
                annotationsLoader.CustomBookmarks?.Add(new Bookmark(name, pageNumber));
            }
        }

        /// <summary>
        /// Variant of AddAnnotation that always attaches the property handlers, even during undo or
        /// redo. It raises AnnotationAdded directly instead of going through OnAnnotationAdded. It
        /// does not set modificationMade or refresh the undo/redo buttons.
        /// </summary>
        private void AddEraseredInkAnnotion(Annotation annotation)
        {
            if (annotation == null)
            {
                return;
            }
            this.SetDefaultProperties(annotation);
            annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
            annotation.PropertyChanging += this.OnAnnotationPropertyChanging;
            AddAnnotationWithoutNotification(annotation);
            this.AnnotationAdded?.Invoke(this, new AnnotationEventArgs(annotation));
        }

        /// <summary>
        /// Fills unset redaction-mark values from RedactionSettings. Unset means Transparent for
        /// colors, -1 for font size and marker opacity, and null or empty for strings. A color set
        /// on purpose to Transparent can't be told apart from an unset one and is replaced too.
        /// </summary>
        private void SetRedactionMarkDefaultProperties(RedactionMark redactionMark)
        {
            if (redactionMark.FillColor == Colors.Transparent)
            {
                redactionMark.FillColor = this.RedactionSettings.FillColor;
            }
            if (redactionMark.FontColor == Colors.Transparent)
            {
                redactionMark.FontColor = this.RedactionSettings.FontColor;
            }
            if (redactionMark.MarkerBorderColor == Colors.Transparent)
            {
                redactionMark.MarkerBorderColor = this.RedactionSettings.MarkerBorderColor;
            }
            if (redactionMark.MarkerFillColor == Colors.Transparent)
            {
                redactionMark.MarkerFillColor = this.RedactionSettings.MarkerFillColor;
            }
            if (redactionMark.FontSize == -1)
            {
                redactionMark.FontSize = this.RedactionSettings.FontSize;
            }
            if (redactionMark.MarkerOpacity == -1)
            {
                redactionMark.MarkerOpacity = this.RedactionSettings.MarkerOpacity;
            }
            if (string.IsNullOrEmpty(redactionMark.FontFamily))
            {
                redactionMark.FontFamily = this.RedactionSettings.FontFamily;
            }
            if (string.IsNullOrEmpty(redactionMark.OverlayText))
            {
                redactionMark.OverlayText = this.RedactionSettings.OverlayText;
            }
            // IsRepeat can only be switched on here, when the settings ask for it; a mark already
            // set to repeat is never turned off.
            if (!redactionMark.IsRepeat && this.RedactionSettings.IsRepeat)
            {
                redactionMark.IsRepeat = this.RedactionSettings.IsRepeat;
            }
        }

        /// <summary>
        /// Applies per-type defaults from AnnotationSettings to values still holding their unset
        /// markers: Opacity and BorderWidth of -1, Color or FillColor of Transparent. Only the
        /// first matching type branch runs. Line, ink and polyline have no fill default, and stamps
        /// get only an opacity default.
        /// </summary>
        private void SetDefaultProperties(Annotation annotation)
        {
            if (annotation is SquareAnnotation squareAnnotation)
            {
                if (squareAnnotation.Opacity == -1)
                {
                    squareAnnotation.SetOpacity(this.AnnotationSettings.Square.Opacity);
                }

                if (squareAnnotation.BorderWidth == -1)
                {
                    squareAnnotation.SetThickness(this.AnnotationSettings.Square.BorderWidth);
                }

                if (squareAnnotation.Color == Colors.Transparent)
                {
                    squareAnnotation.SetColor(this.AnnotationSettings.Square.Color);
                }

                if (squareAnnotation.FillColor == Colors.Transparent)
                {
                    squareAnnotation.SetFillColor(this.AnnotationSettings.Square.FillColor);
                }
            }
            else if (annotation is CircleAnnotation circleAnnotation)
            {
                if (circleAnnotation.Opacity == -1)
                {
                    circleAnnotation.SetOpacity(this.AnnotationSettings.Circle.Opacity);
                }
                if (circleAnnotation.BorderWidth == -1)
                {
                    circleAnnotation.SetThickness(this.AnnotationSettings.Circle.BorderWidth);
                }
                if (circleAnnotation.Color == Colors.Transparent)
                {
                    circleAnnotation.SetColor(this.AnnotationSettings.Circle.Color);
                }
                if (circleAnnotation.FillColor == Colors.Transparent)
                {
                    circleAnnotation.SetFillColor(this.AnnotationSettings.Circle.FillColor);
                }
            }
            else if (annotation is LineAnnotation lineAnnotation)
            {
                if (lineAnnotation.Opacity == -1)
                {
                    lineAnnotation.SetOpacity(this.AnnotationSettings.Line.Opacity);
                }
                if (lineAnnotation.BorderWidth == -1)
                {
                    lineAnnotation.SetThickness(this.AnnotationSettings.Line.BorderWidth);
                }
                if (lineAnnotation.Color == Colors.Transparent)
                {
                    lineAnnotation.SetColor(this.AnnotationSettings.Line.Color);
                }
            }
            else if (annotation is InkAnnotation inkAnnotation)
            {
                if (inkAnnotation.Opacity == -1)
                {
                    inkAnnotation.SetOpacity(this.AnnotationSettings.Ink.Opacity);
                }
                if (inkAnnotation.BorderWidth == -1)
                {
                    inkAnnotation.SetThickness(this.AnnotationSettings.Ink.BorderWidth);
                }
                if (inkAnnotation.Color == Colors.Transparent)
                {
                    inkAnnotation.SetColor(this.AnnotationSettings.Ink.Color);
                }
            }
            else if (annotation is PolylineAnnotation polylineAnnotation)
            {
                if (polylineAnnotation.Opacity == -1)
                {
                    polylineAnnotation.SetOpacity(this.AnnotationSettings.Polyline.Opacity);
                }
                if (polylineAnnotation.BorderWidth == -1)
                {
                    polylineAnnotation.SetThickness(this.AnnotationSettings.Polyline.BorderWidth);
                }
                if (polylineAnnotation.Color == Colors.Transparent)
                {
                    polylineAnnotation.SetColor(this.AnnotationSettings.Polyline.Color);
                }
            }
            else if (annotation is PolygonAnnotation polygonAnnotation)
            {
                if (polygonAnnotation.Opacity == -1)
                {
                    polygonAnnotation.SetOpacity(this.AnnotationSettings.Polygon.Opacity);
                }
                if (polygonAnnotation.BorderWidth == -1)
                {
                    polygonAnnotation.SetThickness(this.AnnotationSettings.Polygon.BorderWidth);
                }
                if (polygonAnnotation.Color == Colors.Transparent)
                {
                    polygonAnnotation.SetColor(this.AnnotationSettings.Polygon.Color);
                }
                if (polygonAnnotation.FillColor == Colors.Transparent)
                {
                    polygonAnnotation.SetFillColor(this.AnnotationSettings.Polygon.FillColor);
                }
            }
            else if (annotation is StampAnnotation stampAnnotation)
            {
                if (stampAnnotation.Opacity == -1)
                {
                    stampAnnotation.SetOpacity(this.AnnotationSettings.Stamp.Opacity);
                }
            }
            else if (annotation is HighlightAnnotation highlightAnnotation)
            {
                if (highlightAnnotation.Opacity == -1)
                {
                    highlightAnnotation.SetOpacity(this.AnnotationSettings.Highlight.Opacity);
                }

                if (highlightAnnotation.Color == Colors.Transparent)
                {
                    highlightAnnotation.SetColor(this.AnnotationSettings.Highlight.Color);
                }
            }
            else if (annotation is UnderlineAnnotation underlineAnnotation)
            {
                if (underlineAnnotation.Opacity == -1)
                {
                    underlineAnnotation.SetOpacity(this.AnnotationSettings.Underline.Opacity);
                }

                if (underlineAnnotation.Color == Colors.Transparent)
                {
                    underlineAnnotation.SetColor(this.AnnotationSettings.Underline.Color);
                }
            }
            else if (annotation is SquigglyAnnotation squigglyAnnotation)
            {
                if (squigglyAnnotation.Opacity == -1)
                {
                    squigglyAnnotation.SetOpacity(this.AnnotationSettings.Squiggly.Opacity);
                }

                if (squigglyAnnotation.Color == Colors.Transparent)
                {
                    squigglyAnnotation.SetColor(this.AnnotationSettings.Squiggly.Color);
                }
            }
            else if (annotation is StrikeOutAnnotation strikeOutAnnotation)
            {
                if (strikeOutAnnotation.Opacity == -1)
                {
                    strikeOutAnnotation.SetOpacity(this.AnnotationSettings.StrikeOut.Opacity);
                }

                if (strikeOutAnnotation.Color == Colors.Transparent)
                {
                    strikeOutAnnotation.SetColor(this.AnnotationSettings.StrikeOut.Color);
                }
            }
            else if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                if (stickyNoteAnnotation.Opacity == -1)
                {
                    stickyNoteAnnotation.SetOpacity(this.AnnotationSettings.StickyNote.Opacity);
                }
                if (stickyNoteAnnotation.Color == Colors.Transparent)
                {
                    stickyNoteAnnotation.SetColor(this.AnnotationSettings.StickyNote.Color);
                }
                // The date is filled only when DateTime equals string.Empty; a null value doesn't
                // match and is left as it is.
                if (stickyNoteAnnotation.DateTime == string.Empty)
                {
                    CultureInfo cultureInfo = CultureInfo.CurrentCulture;
                    // Combines the current culture's short date and short time patterns with a
                    // space, so the stamp follows the user's regional format.
                    string dateTimeFormat = cultureInfo.DateTimeFormat.ShortDatePattern + " " + cultureInfo.DateTimeFormat.ShortTimePattern;
                    stickyNoteAnnotation.DateTime = DateTime.Now.ToString(dateTimeFormat, cultureInfo);
                }
            }
            else if (annotation is FreeTextAnnotation freeTextAnnotation)
            {
                // Free text differs from the shapes: FontSize uses 0 as its unset marker instead
                // of -1. Color, font size, border color and border width are assigned through
                // property setters, while opacity and fill use the Set methods.
                if (freeTextAnnotation.Opacity == -1)
                {
                    freeTextAnnotation.SetOpacity(this.AnnotationSettings.FreeText.Opacity);
                }

                if (freeTextAnnotation.Color == Colors.Transparent)
                {
                    freeTextAnnotation.Color = this.AnnotationSettings.FreeText.Color;
                }

                if (freeTextAnnotation.FontSize == 0)
                {
                    freeTextAnnotation.FontSize = this.AnnotationSettings.FreeText.FontSize;
                }

                if (freeTextAnnotation.FillColor == Colors.Transparent)
                {
                    freeTextAnnotation.SetFillColor(this.AnnotationSettings.FreeText.FillColor);
                }

                if (freeTextAnnotation.BorderColor == Colors.Transparent)
                {
                    freeTextAnnotation.BorderColor = this.AnnotationSettings.FreeText.BorderColor;
                }

                if (freeTextAnnotation.BorderWidth == -1)
                {
                    freeTextAnnotation.BorderWidth = this.AnnotationSettings.FreeText.BorderWidth;
                }
            }
        }

        /// <summary>
        /// When called, removes the annotation from the pdf viewer.
        /// </summary>
        /// <param name="annotation">Annotation instance</param>
        public void RemoveAnnotation(Annotation annotation)
        {
            // Removal needs a non-null annotation that AnnotationSettings.CanEdit allows; an
            // annotation it rejects is left in place without any notice.
            if (annotation != null && this.AnnotationSettings.CanEdit(annotation))
            {
                RemoveAnnotationWithoutNotification(annotation);
                OnAnnotationRemoved(annotation);
                (this.RemoveAllAnnotationsCommand as Command)?.ChangeCanExecute();
            }
        }


        /// <summary>
        /// Erase counterpart of RemoveAnnotation: no CanEdit check and no command refresh. It
        /// raises AnnotationRemoved directly instead of OnAnnotationRemoved.
        /// </summary>
        private void RemoveErasedInkAnnotation(Annotation annotation)
        {
            RemoveAnnotationWithoutNotification(annotation);
            this.AnnotationRemoved?.Invoke(this, new AnnotationEventArgs(annotation));
        }

        private void RemoveAnnotationWithoutNotification(Annotation annotation)
        {
            // A selected annotation is deselected first, which also clears the comments panel
            // selection, closes its edit toolbar and resets SelectedAnnotation if it matches.
            if (annotation.IsSelected)
            {
                this.DeselectAnnotation(annotation);
            }
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.DocumentView?.RemoveAnnotation(annotation);
            }
            else
            {
                this.SinglePageViewContainer?.RemoveAnnotation(annotation);
            }
        }

        /// <summary>
        /// Form widgets are removed from the active view only; no deselection or event happens
        /// here.
        /// </summary>
        private void RemoveFormWidgetWithoutNotification(Widget formWidget)
        {
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.DocumentView?.RemoveFormWidget(formWidget);
            }
            else
            {
                this.SinglePageViewContainer?.RemoveFormWidget(formWidget);
            }
        }

        /// <summary>
        /// Used by every add path, including undo replays; it only places the annotation, with no
        /// defaults, handlers or events.
        /// </summary>
        private void AddAnnotationWithoutNotification(Annotation annotation)
        {
            // Before DocumentView exists, the annotation is backed up. In Continuous mode the view
            // call below then does nothing, but in other modes SinglePageViewContainer still
            // receives it.
            if (this.DocumentView == null)
            {
                this.BackupAnnotation(annotation);
            }
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.DocumentView?.AddAnnotation(annotation);
            }
            else
            {
                this.SinglePageViewContainer?.AddAnnotation(annotation);
            }
        }

        /// <summary>
        /// Removes all the annotations from the PDF file.
        /// </summary>
        public void RemoveAllAnnotations()
        {
            // This condition is to remove all annotations when annotation is not locked.
            if (!this.AnnotationSettings.IsLocked)
            {
                // Only annotations that CanEdit allows are taken, and ToList fixes that set before
                // the loop removes them from the view.
                List<Annotation> annotations = this.Annotations.Where(annot => this.AnnotationSettings.CanEdit(annot)).ToList();
                if (annotations.Count > 0)
                {
                    foreach (Annotation annotation in annotations)
                    {
                        RemoveAnnotationWithoutNotification(annotation);
                        // One AnnotationRemoved event is raised per annotation, directly rather
                        // than through OnAnnotationRemoved.
                        this.AnnotationRemoved?.Invoke(this, new AnnotationEventArgs(annotation));
                    }
                    // The whole batch is registered as one command, so a single undo restores all
                    // removed annotations together. When nothing is editable, no command is
                    // registered.
                    CheckChangeTrackerReady();
                    var command = new AnnotationAddRemoveCommand(annotations, AddAnnotations, RemoveAnnotations);
                    changeTracker?.RegisterChange(command);
                }
            }
        }

        /// <summary>
        /// Re-adds a batch without raising added events. It then registers a command whose
        /// delegates are in the reverse order of the one RemoveAnnotations registers, so the next
        /// undo or redo removes the batch again.
        /// </summary>
        private void AddAnnotations(List<Annotation> annotations)
        {
            foreach (Annotation annotation in annotations)
            {
                AddAnnotationWithoutNotification(annotation);
            }
            CheckChangeTrackerReady();
            var command = new AnnotationAddRemoveCommand(annotations, RemoveAnnotations, AddAnnotations);
            changeTracker?.RegisterChange(command);
            modificationMade = true;
            // Unlike AddAnnotation, this path also flags the document as modified through
            // SetDocumentModifiedState.
            this.SetDocumentModifiedState(true);
            this.UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Each annotation goes through the public RemoveAnnotation, so CanEdit is checked again
        /// and removed notifications are raised. When the settings are locked, nothing is removed
        /// and no command is registered.
        /// </summary>
        private void RemoveAnnotations(List<Annotation> annotations)
        {
            if (!this.AnnotationSettings.IsLocked)
            {
                foreach (Annotation annotation in annotations)
                {
                    this.RemoveAnnotation(annotation);
                }
                CheckChangeTrackerReady();
                var command = new AnnotationAddRemoveCommand(annotations, AddAnnotations, RemoveAnnotations);
                changeTracker?.RegisterChange(command);
            }
        }

        /// <summary>
        /// Removes every redaction mark as one undoable batch without per-mark notifications. A
        /// copy of RedactionMarks is taken before the loop, and the batch is registered only when
        /// it held at least one mark. Unlike the private helpers below, it does not set
        /// modificationMade or refresh the undo/redo buttons.
        /// </summary>
        public void RemoveAllRedactionMarks()
        {
            List<RedactionMark> redactionMarks = new List<RedactionMark>(this.RedactionMarks);
            if (redactionMarks.Count > 0)
            {
                foreach (var redaction in redactionMarks)
                {
                    RemoveRedactionWithoutNotification(redaction);
                }
                CheckChangeTrackerReady();
                var command = new RedactionAddRemoveCommand(redactionMarks, AddRedactionMarks, RemoveRedactionMarks);
                this.changeTracker?.RegisterChange(command);
            }
        }

        private void AddRedactionMarks(List<RedactionMark> redactionMarks)
        {
            // Telemetry is logged once per batch, including batches re-added by undo or redo.
            TelemetryManager.LogTelemetry("Redaction");
            foreach (RedactionMark redactionMark in redactionMarks)
            {
                AddRedactionWithoutNotification(redactionMark);
            }
            CheckChangeTrackerReady();
            // Registers the inverse of the command RemoveRedactionMarks registers, so the batch
            // can be removed again by the next step.
            var command = new RedactionAddRemoveCommand(redactionMarks, RemoveRedactionMarks, AddRedactionMarks);
            this.changeTracker?.RegisterChange(command);
            modificationMade = true;
            this.UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Removes a batch and registers a command that will re-add it. Like AddRedactionMarks, it
        /// marks the document modified and refreshes the undo/redo buttons.
        /// </summary>
        private void RemoveRedactionMarks(List<RedactionMark> redactionMarks)
        {
            foreach (RedactionMark redactionMark in redactionMarks)
            {
                RemoveRedactionWithoutNotification(redactionMark);
            }
            CheckChangeTrackerReady();
            var command = new RedactionAddRemoveCommand(redactionMarks, AddRedactionMarks, RemoveRedactionMarks);
            this.changeTracker?.RegisterChange(command);
            modificationMade = true;
            this.UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Gets the annotation which is currently selected.
        /// </summary>
        internal Annotation SelectedAnnotation { get; private set; } = null;

        /// <summary>
        /// Selects an annotation in the pdf viewer.
        /// </summary>
        public void SelectAnnotation(Annotation annotation)
        {
            // Selecting the annotation that is already selected does nothing: no navigation, no
            // scroll.
            if (annotation != this.SelectedAnnotation)
            {
                if (this.SelectedAnnotation != null)
                {
                    this.DeselectAnnotation(this.SelectedAnnotation);
                }

                // Navigates to the annotation's page, then scrolls down by the top of its bounding
                // box converted to pixels, less SelectionBorderMargin. Example: Y 100 with a
                // multiplier of 1.5 adds 150 minus the margin to the current vertical offset.
                this.GoToPage(annotation.PageNumber);
                double offset;
                var bounds = annotation.BoundingBox;
                offset = bounds.Y * (m_documentManager != null ? m_documentManager.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier) - AnnotationConstants.SelectionBorderMargin;
                // Both offsets are nullable; the scroll is skipped when either is unknown.
                if (this.HorizontalOffset != null && this.VerticalOffset != null)
                {
                    this.ScrollToOffset((double)this.HorizontalOffset, (double)VerticalOffset + offset);
                }

                if (this.PageLayoutMode == PageLayoutMode.Continuous)
                {
                    DocumentView?.SelectAnnotation(annotation);
                }
                else
                {
                    this.SinglePageViewContainer?.SelectAnnotation(annotation);
                }
                // SelectedAnnotation is set only after the view has selected the annotation.
                this.SelectedAnnotation = annotation;
            }
        }

        /// <summary>
        /// Maps the annotation type to its desktop edit toolbar and shows or hides it according to
        /// IsOpen. A line gets the line toolbar for LineEndingStyle.None and the arrow toolbar for
        /// Open; other ending styles get none. Signature ink and signature stamps match no branch
        /// and get no toolbar.
        /// </summary>
        internal void OpenOrCloseAnnotationEditToolbar(Annotation selectedAnnotation, bool IsOpen)
        {
            if (selectedAnnotation is SquareAnnotation)
            {
                this.RenderToolbarView(this.RectangleSecondaryAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is CircleAnnotation)
            {
                this.RenderToolbarView(this.CircleSecondaryAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is LineAnnotation lineAnnotation)
            {
                if (lineAnnotation.LineEndingStyle == LineEndingStyle.None)
                {
                    this.RenderToolbarView(this.LineSecondaryAnnotationToolbarViewDesktop, IsOpen);
                    return;
                }
                else if (lineAnnotation.LineEndingStyle == LineEndingStyle.Open)
                {
                    this.RenderToolbarView(this.ArrowSecondaryAnnotationToolbarViewDesktop, IsOpen);
                }
            }
            else if (selectedAnnotation is PolygonAnnotation)
            {
                this.RenderToolbarView(this.PolygonSecondaryAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is PolylineAnnotation)
            {
                this.RenderToolbarView(this.PolylineSecondaryAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is FreeTextAnnotation)
            {
                this.RenderToolbarView(this.FreeTextSecondaryAnnotationToolbarViewDesktop, IsOpen);
                // Free text and sticky note toolbars also have their button highlights cleared on
                // every open or close.
                this.FreeTextSecondaryAnnotationToolbarViewDesktop?.ClearButtonHighlights();
            }
            else if (selectedAnnotation is InkAnnotation inkAnnotation && !inkAnnotation.IsSignature)
            {
                this.RenderToolbarView(this.InkSecondaryAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is HighlightAnnotation)
            {
                this.RenderToolbarView(this.HighlightAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is UnderlineAnnotation)
            {
                this.RenderToolbarView(this.UnderlineAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is StrikeOutAnnotation)
            {
                this.RenderToolbarView(this.StrikeOutAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is SquigglyAnnotation)
            {
                this.RenderToolbarView(this.SquigglyAnnotationToolbarViewDesktop, IsOpen);
            }
            else if (selectedAnnotation is StickyNoteAnnotation)
            {
                this.RenderToolbarView(this.StickyNoteSecondaryAnnotationToolbarViewDesktop, IsOpen);
                this.StickyNoteSecondaryAnnotationToolbarViewDesktop?.ClearButtonHighlights();
            }
            else if (selectedAnnotation is StampAnnotation stampAnnotation && !stampAnnotation.IsSignature)
            {
                this.RenderToolbarView(this.StampAnnotationToolbarViewDesktop, IsOpen);
            }
            else
            {
                // With no annotation, the previous toolbar is hidden only in None or Signature
                // mode and only while the comments panel is hidden.
                if(selectedAnnotation == null && this.previousToolbar != null)
                {
                    if((this.AnnotationMode == AnnotationMode.None) || (this.AnnotationMode == AnnotationMode.Signature))
                    {
                        if (this.IsCommentsPanelVisible == false)
                        {
                            this.previousToolbar.IsVisible = false;
                        }
                    }
                    
                }
            }
        }

        internal void OnAnnotationSelected(Annotation annotation)
        {
            // Raises the public AnnotationSelected event with the given annotation.
            this.AnnotationSelected?.Invoke(this, new AnnotationEventArgs(annotation));
        }

        /// <summary>
        /// Deselects an annotation in the pdf viewer.
        /// </summary>
        public void DeselectAnnotation(Annotation annotation)
        {
            // Deselection reaches the active view, the comments panel and the edit toolbar, in
            // that order.
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.DeselectAnnotation(annotation);
            }
            else
            {
                this.SinglePageViewContainer?.DeselectAnnotation(annotation);
            }
            this.CommentsPanel?.DeselectAnnotation(annotation);
            this.OpenOrCloseAnnotationEditToolbar(annotation, false);
            // SelectedAnnotation is cleared only when it is the annotation being deselected;
            // deselecting another annotation keeps the current selection.
            if (annotation == this.SelectedAnnotation)
            {
                this.SelectedAnnotation = null;
            }
        }

        #endregion
        
        /// <summary>
        /// Handles a text-selection change from TextInfoManager. It closes the search dialog,
        /// reports the selection to subscribers with line bounds in page units, creates a markup
        /// annotation when a markup mode is active, and updates the active view's flow direction
        /// and redaction context menu.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (m_textInfoManager == null)
            {
                return;
            }

            this.SearchDialog?.Close();
            if (sender is TextInfoManager textInfoManager)
            {
                // The args are built even without subscribers, because the markup and context-menu
                // steps below use them.
                TextSelectionChangedEventArgs args = new TextSelectionChangedEventArgs(textInfoManager.SelectedText.ToString(), textInfoManager.CurrentSelectionPageNumber);
                if (TextSelectionChanged != null)
                {
                    List<Microsoft.Maui.Graphics.Rect> selectedTextLineBounds = textInfoManager.SelectedTextLineBoundsInPixels;
                    // Pixel-to-page conversion is done only when someone subscribes. The factor is
                    // 1 / PageSizeMultiplier, so with a multiplier of 2 each line rectangle is
                    // halved.
                    if (selectedTextLineBounds != null && selectedTextLineBounds.Count > 0 && m_documentManager != null)
                    {
                        for (int i = 0; i < selectedTextLineBounds.Count; i++)
                        {
                            RectangleF maui2PdfCoordinates = m_documentManager.GetFactoredRectangle(new Syncfusion.Drawing.RectangleF((float)selectedTextLineBounds[i].X, (float)selectedTextLineBounds[i].Y, (float)selectedTextLineBounds[i].Width, (float)selectedTextLineBounds[i].Height), (float)(1.0 / m_documentManager.PageSizeMultiplier));
                            args.SelectedTextLineBounds.Add(maui2PdfCoordinates);
                        }
                    }

                    TextSelectionChanged(this, args);
                }
                // Handled is set after subscribers have run, so it reaches ShowContextMenu below
                // but not the TextSelectionChanged handlers.
                if (this.AnnotationMode == AnnotationMode.Highlight)
                {
                    this.AddTextMarkupAnnotation(TextMarkupAnnotationType.Highlight);
                    args.Handled = true;
                }
                else if (this.AnnotationMode == AnnotationMode.Underline)
                {
                    this.AddTextMarkupAnnotation(TextMarkupAnnotationType.Underline);
                    args.Handled = true;
                }
                else if (this.AnnotationMode == AnnotationMode.StrikeOut)
                {
                    this.AddTextMarkupAnnotation(TextMarkupAnnotationType.StrikeOut);
                    args.Handled = true;
                }
                else if (this.AnnotationMode == AnnotationMode.Squiggly)
                {
                    this.AddTextMarkupAnnotation(TextMarkupAnnotationType.Squiggly);
                    args.Handled = true;
                }

                if (this.PageLayoutMode.Equals(PageLayoutMode.Continuous))
                {
                    this.DocumentView?.SetFlowDirection(this.FlowDirection);
                    // The redaction context menu appears only while the redaction manager is in
                    // Create mode; otherwise only the flow direction is updated.
                    if (this.RedactionManager != null && this.RedactionManager.RedactionMode == RedactionMode.Create)
                    {
                        this.DocumentView?.ShowContextMenu(args);
                    }
                }
                else
                {
                    this.SinglePageViewContainer?.SetFlowDirection(this.FlowDirection);
                    if (this.RedactionManager != null && this.RedactionManager.RedactionMode == RedactionMode.Create)
                    {
                        this.SinglePageViewContainer?.ShowContextMenu(args);
                    }
                }
            }
        }

        /// <summary>
        /// Takes you to the first page of the loaded pdf document.
        /// </summary>
        public void GoToFirstPage()
        {
            // In Single layout the zoom is reset for the page reached, unless
            // PersistZoomOnPageChange keeps it; in Continuous layout only navigation happens.
            GoToPage(1);
            if (this.PageLayoutMode == PageLayoutMode.Single && this.SinglePageViewContainer != null && !PersistZoomOnPageChange)
            {
                this.SinglePageViewContainer.ResetZoomState(PageNumber);
            }
        }

        /// <summary>
        /// Takes you to the last page of the loaded pdf document.
        /// </summary>
        public void GoToLastPage()
        {
            // PageCount is the last page, because page numbers run from 1 to PageCount; zoom is
            // reset under the same rules as GoToFirstPage.
            GoToPage(PageCount);
            if (this.PageLayoutMode == PageLayoutMode.Single && this.SinglePageViewContainer != null && !PersistZoomOnPageChange)
            {
                this.SinglePageViewContainer.ResetZoomState(PageNumber);
            }
        }
        
    }
}
