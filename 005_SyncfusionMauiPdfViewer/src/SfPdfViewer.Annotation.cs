/*
 * Handles the viewer's side of the annotation lifecycle: selecting, deselecting, adding and
 * removing annotations, forwarding modal-view events, and applying redactions. Selection and
 * deselection work as a pair. Selecting turns off single-page panning and, for sticky notes and
 * free text, double-tap zoom, then sets up the desktop and mobile toolbars and the sticky-note
 * dialog. Deselecting reverses those changes. Adding or removing an annotation calls
 * CheckChangeTrackerReady, registers an AnnotationAddRemoveCommand with changeTracker and marks
 * the document modified. Public events are held back while changeTracker reports an undo or redo
 * in progress. Applying a redaction reloads the document and clears all undo and redo history.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Point = Microsoft.Maui.Graphics.Point;
using Size = Microsoft.Maui.Graphics.Size;
using Rect = Microsoft.Maui.Graphics.Rect;
using SelectionChangedEventArgs = Microsoft.Maui.Controls.SelectionChangedEventArgs;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.SignaturePad;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The SfPdfViewer control is used to view the PDF files.
    /// </summary>
    public partial class SfPdfViewer: Syncfusion.Maui.Core.SfView, ITouchListener, Syncfusion.Maui.Themes.IThemeElement
    {
        /// <summary>
        /// Handles the AnnotationDeselected event from the AnnotationsLoader.
        /// Invokes the AnnotationDeselected event of the SfPdfViewer and propagates the event arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments containing information about the deselected annotation.</param>
        private void AnnotationsLoader_AnnotationDeselected(object? sender, AnnotationEventArgs e)
        {
            // Double-tap zoom is turned back on here, which pairs with the sticky-note and
            // free-text selection path. The main ScrollView listener and every single-page scroll
            // view listener are re-enabled by this handler.
            if (this.ScrollView != null && this.ScrollView.m_panZoomListener != null && !this.ScrollView.m_panZoomListener.AllowDoubleTapZoom)
            {
                this.ScrollView.m_panZoomListener.AllowDoubleTapZoom = true;
            }
            // The single pages get the viewer's setting back, now or once they are made.
            m_allowDoubleTapZoomRequest = this.AllowDoubleTapZoom;
            this.ApplyDoubleTapZoomToSinglePages();
            // Passing true re-enables single-page panning; AnnotationsLoader_AnnotationSelected
            // passes false when an annotation is selected.
            this.DisableOrEnableSinglePagePanMode(true);
            // Clearing SelectedAnnotation here means a later selection of another annotation finds
            // nothing to deselect first.
            this.SelectedAnnotation = null;

            // The comments panel is only told about the deselection while it is shown and the
            // event carries an annotation.
            if (this.IsCommentsPanelVisible && this.CommentsPanel != null && e.Annotation != null)
            {
                this.CommentsPanel.DeselectAnnotation(e.Annotation);
            }

            // Closes the sticky-note dialog that selection opens for sticky notes.
            this.CloseDialog(this.StickyNoteDialog, false);
            // Re-enables every desktop toolbar item, which undoes
            // DisableAnnotationsEditToolbarDesktop when the selection was not editable under
            // AnnotationSettings.CanEdit.
            this.EnableAnnotationsEditToolbarDesktopItems();

            // Only an enabled signature button has its background reset to transparent.
            if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.SignatureButton != null && this.AnnotationsToolbarViewDesktop.SignatureButton.IsEnabled)
            {
                this.AnnotationsToolbarViewDesktop.SignatureButton.Background = Colors.Transparent;
            }

            if (this.AnnotationsToolbarViewDesktop != null)
            {
                // The separator is found by its name "ColorPickerSeparator". Each null-conditional
                // step gives null if the toolbar or its items are missing, or if no item has that
                // name, and then nothing changes. Selecting a signature ink or stamp shows this
                // separator, and deselecting hides it again.
                View? item = this.AnnotationsToolbarViewDesktop.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(item => item.Name == "ColorPickerSeparator")?.View;
                if (item != null)
                {
                    item.IsVisible = false;
                    item.IsEnabled = true;
                }
                if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.DeleteButton != null)
                {
                    // Hides the delete button, which selection shows only for signature ink and
                    // stamp annotations.
                    this.AnnotationsToolbarViewDesktop.DeleteButton.IsVisible = false;
                }
            }
            // While an undo or redo is being replayed, the public AnnotationDeselected event is
            // not raised; without a change tracker it is always raised.
            if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
                this.AnnotationDeselected?.Invoke(this, e);
        }

        /// <summary>
        /// Enables the View of each item in the main desktop annotations toolbar, in each of the
        /// eight shape and text secondary toolbars, and in the stamp toolbar. A toolbar that has
        /// not been created, or an item with no View, is skipped. Only IsEnabled changes;
        /// visibility is left as it is.
        /// </summary>
        internal void EnableAnnotationsEditToolbarDesktopItems()
        {
            if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.AnnotationsToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.AnnotationsToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.InkSecondaryAnnotationToolbarViewDesktop != null && this.InkSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.InkSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.InkSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.FreeTextSecondaryAnnotationToolbarViewDesktop != null && this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.CircleSecondaryAnnotationToolbarViewDesktop != null && this.CircleSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.CircleSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.CircleSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.RectangleSecondaryAnnotationToolbarViewDesktop != null && this.RectangleSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.RectangleSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.RectangleSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.LineSecondaryAnnotationToolbarViewDesktop != null && this.LineSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.LineSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.LineSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.ArrowSecondaryAnnotationToolbarViewDesktop != null && this.ArrowSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.ArrowSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.ArrowSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.PolygonSecondaryAnnotationToolbarViewDesktop != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.PolygonSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.PolygonSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.StickyNoteSecondaryAnnotationToolbarViewDesktop != null && this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }

            if (this.StampAnnotationToolbarViewDesktop != null && this.StampAnnotationToolbarViewDesktop.Items != null)
            {
                for (int i = 0; i < this.StampAnnotationToolbarViewDesktop.Items.Count; i++)
                {
                    ToolbarItem? item = this.StampAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null)
                    {
                        item.View.IsEnabled = true;
                    }
                }
            }
        }

        private void OnAnnotationRemoved(Annotation annotation)
        {
            // If a signature form field holds this annotation as its Signature, that link is
            // cleared so the field no longer points at a removed annotation. Only the first
            // matching field is changed.
            var field = FormFields.Where(field => field is SignatureFormField && (field as SignatureFormField)!.Signature == annotation).FirstOrDefault() as SignatureFormField;
            if (field != null)
            {
                field.Signature = null;
            }
            // The tracker must be made ready before the command is registered, or changeTracker
            // may be null and the removal would not be recorded for undo.
            CheckChangeTrackerReady();
            // AddAnnotation and RemoveAnnotation are passed in the reverse order from
            // OnAnnotationAdded, so the removal command and the add command mirror each other.
            IChangeCommand command = new AnnotationAddRemoveCommand(annotation, AddAnnotation, RemoveAnnotation);
            changeTracker?.RegisterChange(command);
            SetDocumentModifiedState(true);
            if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
                this.AnnotationRemoved?.Invoke(this, new AnnotationEventArgs(annotation));
            // modificationMade is set and the undo/redo buttons are refreshed after the change is
            // registered, so the buttons reflect the new stack.
            modificationMade = true;
            UpdateUndoRedoButtons();
            // An ink still in the wet state and held in UnconfirmedInks has never been committed,
            // so its pending strokes must also be dropped from the page canvases.
            if (annotation is InkAnnotation ink && ink.State == InkState.Wet && this.annotationsLoader != null && this.annotationsLoader.UnconfirmedInks != null && this.annotationsLoader.UnconfirmedInks.Contains(ink))
            {
                this.annotationsLoader.UnconfirmedInks.Remove(ink);
                // If DocumentView is null, the comparison with a null count is false and the loop
                // does not run. Otherwise only the page views whose PageNumber matches the ink's
                // page have their ink canvas reset.
                for (int i = 0; i < DocumentView?.Children.Count; i++)
                {
                    if (DocumentView.Children[i] is PdfPageView pdfPageView && pdfPageView.PageNumber == ink.PageNumber)
                    {
                        pdfPageView.ResetInkCanvas();
                    }
                }
                // In single-page layout the container's unconfirmed ink is cleared as well, so
                // both layouts drop the removed strokes.
                if (this.SinglePageViewContainer != null && this.SinglePageViewContainer.Pages != null)
                {
                    this.SinglePageViewContainer.ClearUnconfirmedInkAnnotation();
                }
            }
            // Hides the mobile color toolbar and clears both its stroke and fill visibility flags,
            // so they do not stay open for an annotation that no longer exists.
            if (ColorToolbarViewMobile?.FixedToolbarView != null)
            {
                ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                ColorToolbarViewMobile.IsFillColorToolbarVisible = false;                
            }

            // The mobile thickness and opacity slider toolbar is hidden in the same way.
            if (SliderToolbarViewMobile?.FixedToolbarView != null)
            {
                SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
            }

            // When an unselected annotation is deleted, hide the visible sticky note icons tool bar.
            if (StickyNoteIconsViewMobile?.ScrollableToolbar != null)
            {
                StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
            }
        }

        /// <summary>
        /// Handles the <see cref="FreeTextModalViewAppearing"/> event from the <see cref="annotationsLoader"/> instance.
        /// Invokes the <see cref="FreeTextModalViewAppearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="AnnotationModalViewAppearingEventArgs"/> as an argument when the free text modal view is about to be visible.</param>
        internal void OnFreeTextModalViewAppearing(AnnotationModalViewAppearingEventArgs e)
        {
            // The event is raised with the viewer as sender, so subscribers see the control and
            // not the annotations loader.
            FreeTextModalViewAppearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="StickyNoteModalViewAppearing"/> event from the <see cref="annotationsLoader"/> instance.
        /// Invokes the <see cref="StickyNoteModalViewAppearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="AnnotationModalViewAppearingEventArgs"/> as an argument when the sticky note modal view is about to be visible.</param>
        internal void OnStickyNoteModalViewAppearing(AnnotationModalViewAppearingEventArgs e)
        {
            StickyNoteModalViewAppearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="SignatureModalViewAppearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="SignatureModalViewAppearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="FormFieldModalViewAppearingEventArgs"/> as an argument when the signature modal view is about to be visible.</param>
        internal void OnSignatureModalViewAppearing(FormFieldModalViewAppearingEventArgs e)
        {
            SignatureModalViewAppearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="CustomStampModalViewAppearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="CustomStampModalViewAppearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="AnnotationModalViewAppearingEventArgs"/> as an argument when the custom stamp modal view is about to be visible.</param>
        internal void OnCustomStampModalViewAppearing(AnnotationModalViewAppearingEventArgs e)
        {
            CustomStampModalViewAppearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="FreeTextModalViewDisappearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="FreeTextModalViewDisappearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="EventArgs"/> as an argument when the free text modal view is about to be hide.</param>
        internal void OnFreeTextModalViewDisappearing(EventArgs e)
        {
            FreeTextModalViewDisappearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles to the <see cref="StickyNoteModalViewDisappearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="StickyNoteModalViewDisappearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="EventArgs"/> as an argument when the sticky note modal view is about to be hide.</param>
        internal void OnStickyNoteModalViewDisappearing(EventArgs e)
        {
            StickyNoteModalViewDisappearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="SignatureModalViewDisappearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="SignatureModalViewDisappearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="EventArgs"/> as an argument when the signature modal view is about to be hide.</param>
        internal void OnSignatureModalViewDisappearing(EventArgs e)
        {
            SignatureModalViewDisappearing?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the <see cref="CustomStampModalViewDisappearing"/> event from the <see cref="annotationsLoader"/>.
        /// Invokes the <see cref="CustomStampModalViewDisappearing"/> event of the current <see cref="PdfViewer"/> and passes the event arguments.
        /// </summary>
        /// <param name="e">Passes the <see cref="EventArgs"/> as an argument when the custom stamp modal view is about to be hide.</param>
        internal void OnCustomStampModalViewDisappearing(EventArgs e)
        {
            CustomStampModalViewDisappearing?.Invoke(this, e);
        }

        private void OnAnnotationAdded(Annotation annotation)
        {
            // The matching field is found by AssociatedSignature rather than Signature, and the
            // new annotation then becomes that field's Signature. OnAnnotationRemoved clears that
            // same link.
            var field = FormFields.Where(field => field is SignatureFormField && (field as SignatureFormField)!.AssociatedSignature == annotation).FirstOrDefault() as SignatureFormField;
            // RemoveAnnotation is passed before AddAnnotation, the reverse of the removal command.
            IChangeCommand command = new AnnotationAddRemoveCommand(annotation, RemoveAnnotation, AddAnnotation);
            if (field != null)
            {
                field.Signature = annotation;
            }
            // The tracker is made ready before the command is registered, the same as in the
            // removal path.
            CheckChangeTrackerReady();
            changeTracker?.RegisterChange(command);
            SetDocumentModifiedState(true);

            // The public AnnotationAdded event is skipped during undo/redo replay, but the command
            // above is still registered.
            if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
                this.AnnotationAdded?.Invoke(this, new AnnotationEventArgs(annotation));
            modificationMade = true;
            UpdateUndoRedoButtons();
            // Placing one sticky note or one free text ends its placement mode; for example,
            // adding a sticky note while in StickyNote mode sets the mode to None. Other
            // annotation types leave the mode unchanged.
            if (annotation is StickyNoteAnnotation && this.AnnotationMode == AnnotationMode.StickyNote)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            else if (annotation is FreeTextAnnotation && this.AnnotationMode == AnnotationMode.FreeText)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            // previousToolbar is hidden only once the mode has ended at None, so it stays visible
            // while the user is still in a drawing mode.
            if (previousToolbar != null && this.AnnotationMode == AnnotationMode.None)
            {
                previousToolbar.IsVisible = false;
            }
            
        }

        /// <summary>
        /// Handles the AnnotationAdded event from the AnnotationsLoader.
        /// Invokes the AnnotationAdded event of the SfPdfViewer and propagates the event arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments containing information about the added annotation.</param>
        private void AnnotationsLoader_AnnotationAdded(object? sender, AnnotationEventArgs e)
        {
            // The loader's add path records modification and undo state before it decides whether
            // to raise the event. It does not check whether an undo or redo is in progress.
            CheckChangeTrackerReady();
            modificationMade = true;
            SetDocumentModifiedState(true);
            UpdateUndoRedoButtons();
            // A command is registered only when the event carries an annotation; a null annotation
            // still marks the document modified.
            if (e.Annotation != null)
            {
                IChangeCommand command = new AnnotationAddRemoveCommand(e.Annotation, RemoveAnnotation, AddAnnotation);
                changeTracker?.RegisterChange(command);
            }
            // With aggregated ink strokes in Ink mode the public event is not raised here. For
            // example, an InkAnnotation added while AnnotationMode is Ink and AggregateInkStrokes
            // is true returns early, although the undo command and modified state are already
            // recorded above.
            if (this.AnnotationMode == Syncfusion.Maui.PdfViewer.AnnotationMode.Ink && e.Annotation is InkAnnotation && this.AnnotationSettings.Ink.AggregateInkStrokes)
            {
                return;
            }
            this.AnnotationAdded?.Invoke(this, e);
        }

        /// <summary>
        /// All the work is queued through DispatcherUtils.Dispatch. The steps run in order: clear
        /// single-page annotation views, reset the redaction marks, reload the document, then drop
        /// the undo history.
        /// </summary>
        private void OnRedactionApplied(object sender, RedactionAppliedEventArgs e)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                if (this.PageLayoutMode == PageLayoutMode.Single)
                {
                    // Only the single-page layout's annotation views are cleared; the continuous
                    // layout is rebuilt by ReloadDocument.
                    this.SinglePageViewContainer?.ClearAnnotationViews();
                }
                ResetRedactionManager();
                ReloadDocument();
                CheckChangeTrackerReady();
                // ClearStacks drops every undo and redo entry, so no change made before the
                // redaction can be undone afterwards.
                changeTracker?.ClearStacks();
                modificationMade = true;
                // isRedactionApplied is set together with modificationMade and the modified state,
                // before the undo/redo buttons and toolbar are refreshed.
                isRedactionApplied = true;
                SetDocumentModifiedState(true);
                UpdateUndoRedoButtons();
                UpdateUndoRedoToolbarVisibility();
            });
        }

        /// <summary>
        /// Returns at once when there is no RedactionManager. Otherwise it queues the removal of
        /// the drawn marks, sets RedactionMode to None and empties RedactionMarks, then refreshes
        /// the undo/redo toolbar.
        /// </summary>
        internal void ResetRedactionManager()
        {
            if (this.RedactionManager == null)
            {
                return;
            }

            DispatcherUtils.Dispatch(this, () =>
            {
                // The drawn marks are removed before the RedactionMarks collection is cleared.
                RemoveAllRedactionMarks();
                this.RedactionMode = RedactionMode.None;
                this.RedactionManager.RedactionMarks.Clear();
                CheckChangeTrackerReady();
                UpdateUndoRedoToolbarVisibility();
            });
        }

        internal void ReloadDocument()
        {
            // The document is reloaded first, so that the page views rebuilt next read the
            // reloaded content.
            this.m_documentManager?.ReloadDocument();
            // Only the view for the current layout is reloaded: DocumentView for Continuous, and
            // SinglePageViewContainer for any other mode.
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.DocumentView?.ReloadPages();
            }
            else
            {
                this.SinglePageViewContainer?.ReloadPages();
            }
            // The viewport manager then requests pages and page contents again, so the reloaded
            // views are filled.
            this.m_viewportManager?.InvokePagesRequest();
            this.m_viewportManager?.InvokePageContentsRequest();
        }

        /// <summary>
        /// For each redaction mark, removes the annotations and form-field widgets on the same page
        /// whose bounds intersect the mark. Cancellation is checked before each mark and before
        /// each annotation, and returning early keeps the removals already made.
        /// </summary>
        internal void RemoveAnnotationsWithinRedactionBounds(CancellationToken cancellationToken)
        {
            foreach (var redactionMark in RedactionMarks)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                _ = m_documentManager?.LoadedDocument?.Pages[redactionMark.PageNumber - 1];
                if (this.annotationsLoader?.Annotations?.Count > 0)
                {
                    // The loop runs backward, so if a removal shrinks the list, the indices still
                    // to be visited are not shifted. For example, removing index 3 of 5 leaves
                    // indices 0 to 2 in place.
                    for (int i = annotationsLoader.Annotations.Count - 1; i >= 0; i--)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        var annotation = annotationsLoader.Annotations[i];
                        // An annotation must be on the mark's page, and its BoundingBox must
                        // intersect the mark's Bounds; touching a different page never removes it.
                        if (annotation.PageNumber == redactionMark.PageNumber &&
                            redactionMark.Bounds.IntersectsWith(annotation.BoundingBox))
                        {
                            RemoveAnnotationWithoutNotification(annotation);
                            // Because the removal itself sends no notification, AnnotationRemoved
                            // is raised here explicitly for each removed annotation.
                            AnnotationRemoved?.Invoke(this, new AnnotationEventArgs(annotation));
                        }
                    }
                }

                if (this.annotationsLoader?.FormFields?.Count > 0)
                {
                    // Fields are walked backward because FormFields.Remove below shrinks the list
                    // during the loop.
                    for (int i = annotationsLoader.FormFields.Count - 1; i >= 0; i--)
                    {
                        var field = annotationsLoader.FormFields[i];
                        if (field.PageNumber == redactionMark.PageNumber && field.Widgets.Count > 0)
                        {
                            // Widgets are also walked backward because field.Widgets.Remove
                            // shrinks the list being indexed.
                            for (int j = field.Widgets.Count - 1; j >= 0; j--)
                            {
                                var widget = field.Widgets[j];
                                if (redactionMark.Bounds.IntersectsWith(widget.Bounds))
                                {
                                    RemoveFormWidgetWithoutNotification(widget);
                                    field.Widgets.Remove(widget);
                                    // A field left with no widgets is removed entirely. For
                                    // example, a field with two widgets that both intersect the
                                    // mark loses index 1, then index 0, and at count 0 it is
                                    // dropped from FormFields.
                                    if (field.Widgets.Count == 0)
                                    {
                                        annotationsLoader.FormFields.Remove(field);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the AnnotationSelected event from the AnnotationsLoader.
        /// Invokes the AnnotationSelected event of the SfPdfViewer and propagates the event arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments containing information about the selected annotation.</param>
        private void AnnotationsLoader_AnnotationSelected(object? sender, AnnotationEventArgs e)
        {
            // Selecting a different annotation first deselects the current one through
            // DeselectAnnotation. Selecting the annotation that is already selected skips this
            // step.
            if (this.SelectedAnnotation != null && this.SelectedAnnotation != e.Annotation)
            {
                this.DeselectAnnotation(this.SelectedAnnotation);
            }

            this.SelectedAnnotation = e.Annotation;

            // The comments panel follows the selection only while it is visible and the event
            // carries an annotation.
            if (this.IsCommentsPanelVisible && this.CommentsPanel != null && e.Annotation != null)
            {
                this.CommentsPanel.SelectAnnotation(e.Annotation);
            }

            // Passing false disables single-page panning while an annotation is selected;
            // deselection passes true.
            this.DisableOrEnableSinglePagePanMode(false);
            // For sticky notes and free text, double-tap zoom is turned off on the main scroll
            // view and on every single-page scroll view. The per-page loop only runs when the main
            // scroll view and its listener exist.
            if (this.SelectedAnnotation is StickyNoteAnnotation || this.SelectedAnnotation is FreeTextAnnotation)
            {
                if (this.ScrollView != null && this.ScrollView.m_panZoomListener != null)
                {
                    this.ScrollView.m_panZoomListener.AllowDoubleTapZoom = false;

                    // If SinglePageViewContainer is null, the comparison with a null length is
                    // false and no page is visited.
                    for (int i = 0; i < this.SinglePageViewContainer?.Pages.Length; i++)
                    {
                        SinglePageScrollView? singlePageScrollView = this.SinglePageViewContainer?.Pages[i];
                        if (singlePageScrollView != null && singlePageScrollView.m_panZoomListener != null)
                        {
                            singlePageScrollView.m_panZoomListener.AllowDoubleTapZoom = false;
                        }
                    }
                }
            }

            // The desktop toolbar views are initialized before the polygon, signature and
            // font-size lookups below read from them.
            this.InitializeAnnotationToolbarViewDesktop();
            if (this.SelectedAnnotation != null)
            {
                // A solid polygon shows the Polygon button and hides the Cloud button; a cloudy
                // polygon does the opposite. Either change happens only when the button being
                // shown is enabled. Button highlights are cleared unless Polygon mode is active.
                if (this.SelectedAnnotation is PolygonAnnotation polygonAnnotation && polygonAnnotation.BorderStyle == Syncfusion.Maui.PdfViewer.BorderStyle.Solid)
                {
                    if (this.PolygonSecondaryAnnotationToolbarViewDesktop != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsEnabled && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton != null)
                    {
                        if (this.AnnotationMode != AnnotationMode.Polygon)
                        {
                            this.PolygonSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                        }
                        this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsVisible = true;
                        this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsVisible = false;
                    }
                }
                if (this.SelectedAnnotation is PolygonAnnotation cloudAnnotation && cloudAnnotation.BorderStyle == Syncfusion.Maui.PdfViewer.BorderStyle.Cloudy)
                {
                    if (this.PolygonSecondaryAnnotationToolbarViewDesktop!= null && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsEnabled && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton != null)
                    {
                        if (this.AnnotationMode != AnnotationMode.Polygon)
                        {
                            this.PolygonSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                        }
                        this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsVisible = false;
                        this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsVisible = true;
                    }
                }

                // Selecting a signature ink or signature stamp makes sure the secondary toolbar is
                // shown when toolbars are enabled. It also shows the color-picker separator and
                // the delete button, which deselection hides again.
                if ((this.SelectedAnnotation is InkAnnotation inkAnnotation && inkAnnotation.IsSignature) ||
                (this.SelectedAnnotation is StampAnnotation stampAnnotation && stampAnnotation.IsSignature))
                {
                    if (this.ShowToolbars)
                    {
                        this.EnsureSecondaryToolbarVisible();
                    }
                    if (this.AnnotationsToolbarViewDesktop != null)
                    {
                        View? item = this.AnnotationsToolbarViewDesktop.ScrollableToolbar?.Items?.OfType<SfToolbarItem>()?.FirstOrDefault(item => item.Name == "ColorPickerSeparator")?.View;
                        if (item != null)
                        {
                            item.IsVisible = true;
                        }
                        if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.DeleteButton != null)
                        {
                            this.AnnotationsToolbarViewDesktop.DeleteButton.IsVisible = true;
                        }
                    }
                }

                if (this.SelectedAnnotation != null)
                {
                    if (this.SelectedAnnotation is FreeTextAnnotation freeTextAnnotation)
                    {
                        // The as-cast gives null when the font-size button is missing or of
                        // another type, and then the label is not touched. For example, a FontSize
                        // of 12 shows the text "12px".
                        var textLabel = this.FreeTextSecondaryAnnotationToolbarViewDesktop?.FreeTextFontSizeButton as ToolbarIconWithDropdownforZoomPercentage;
                        if (textLabel != null)
                        {
                            textLabel!.TextLabel!.Text = freeTextAnnotation!.FontSize.ToString() + "px";
                        }
                    }
                }

                // An annotation that AnnotationSettings.CanEdit rejects gets the edit toolbar
                // disabled; EnableAnnotationsEditToolbarDesktopItems on deselect turns it back on.
                if (this.SelectedAnnotation != null && this.AnnotationSettings != null && !this.AnnotationSettings.CanEdit(this.SelectedAnnotation))
                {
                    this.DisableAnnotationsEditToolbarDesktop();
                }
            }

            if (this.SelectedAnnotation is StickyNoteAnnotation)
            {
                // The sticky-note dialog is opened only if it is not already open.
                if (this.StickyNoteDialog == null || !this.StickyNoteDialog.IsOpen)
                {
                    this.ShowStickyNoteDialog(this.SelectedAnnotation, false, true);
                }
                if (this.StickyNoteDialog != null)
                {
                    if (this.StickyNoteDialog.StickyNoteEditor != null)
                    {
                        // The editor is read-only only when the annotation is not editable.
                        if (this.AnnotationSettings != null && this.AnnotationSettings.CanEdit(this.SelectedAnnotation))
                        {
                            this.StickyNoteDialog.StickyNoteEditor.IsReadOnly = false;
                        }
                        else
                        {
                            this.StickyNoteDialog.StickyNoteEditor.IsReadOnly = true;
                        }
                        // The editor itself is always disabled here, and edits start from the Edit
                        // button.
                        this.StickyNoteDialog.StickyNoteEditor.IsEnabled = false;
                    }
                    // The Edit button is enabled only when CanEdit allows it, but it is always
                    // shown. Close is shown and Save hidden, which sets up the dialog's viewing
                    // state.
                    if (this.StickyNoteDialog.EditButton != null)
                    {
                        if (this.AnnotationSettings != null && this.AnnotationSettings.CanEdit(this.SelectedAnnotation))
                        {
                            this.StickyNoteDialog.EditButton.IsEnabled = true;
                        }
                        else
                        {
                            this.StickyNoteDialog.EditButton.IsEnabled = false;
                        }

                        this.StickyNoteDialog.EditButton.IsVisible = true;
                    }

                    if (this.StickyNoteDialog.CloseButton != null)
                    {
                        this.StickyNoteDialog.CloseButton.IsVisible = true;
                    }

                    if (this.StickyNoteDialog.SaveButton != null)
                    {
                        this.StickyNoteDialog.SaveButton.IsVisible = false;
                    }
                }
            }

            // The edit toolbar is opened for the current SelectedAnnotation after all the desktop
            // toolbar changes above.
            this.OpenOrCloseAnnotationEditToolbar(this.SelectedAnnotation, true);

            // The public AnnotationSelected event is suppressed during undo/redo replay, the same
            // as deselection.
            if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
                this.AnnotationSelected?.Invoke(this, e);

            // Hides the mobile color toolbar and resets its stroke, fill and free-text font-color
            // flags, so a newly selected annotation starts with these toolbars closed.
            if (ColorToolbarViewMobile?.FixedToolbarView != null)
            {
                ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                ColorToolbarViewMobile.IsFreetextFontColorChanging = false;
            }
        }
    }
}
