/*
 * Turns events from the annotations loader into the viewer's public events, dialogs, toolbar
 * updates and undo/redo records. Taps and hovers open or close sticky-note, free-text, signature
 * and combo-box UI. Property changes on annotations and form fields are checked against edit
 * permission, sent to the active page layout, and wrapped in commands on the change tracker. The
 * change tracker is created lazily by CheckChangeTrackerReady, so every recording path calls it
 * before registering a command. IsDocumentModified, modificationMade, focusedStickyNote and the
 * tracker's undo and redo stacks are the state these handlers share, and the toolbar undo and redo
 * buttons are refreshed from those stacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Themes;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.ListView;

using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Grid;
using Syncfusion.Drawing;
using System.ComponentModel.DataAnnotations;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Xfa;
using Syncfusion.Pdf.Redaction;
using Syncfusion.Maui.Core;
using Microsoft.Maui.Devices;
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Point = Microsoft.Maui.Graphics.Point;
using Size = Microsoft.Maui.Graphics.Size;
using PointF = Syncfusion.Drawing.PointF;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a control that displays and manages the viewing, navigation, and annotation editing of PDF documents.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        /// <summary>
        /// Builds a GestureEventArgs for a tap on a text form field and raises Tapped. Position is
        /// filled only when both control offsets have values. PagePosition and PageNumber are
        /// filled only when the tap lands on a page.
        /// </summary>
        private void AnnotationsLoader_TextFormFieldTapped(object sender, TapEventArgs e)
        {
            GestureEventArgs gestureEventArgs = new GestureEventArgs();
            if (HorizontalOffset != null)
            {
                if (VerticalOffset != null)
                {
                    // Starts from the control's offsets. In single-page mode these are replaced by
                    // the current page's viewport offsets, but only when the page view, its
                    // extent, its viewport manager and the document manager are all present.
                    double horizontalOffset = HorizontalOffset.Value;
                    double verticalOffset = VerticalOffset.Value;
                    Size sinlePageExtentSize = new Size();
                    if (this.PageLayoutMode == PageLayoutMode.Single)
                    {
                        SinglePageScrollView singlePageScrollView = this.GetCurrentSinglePageView(PageNumber);
                        if (singlePageScrollView != null)
                        {
                            if (singlePageScrollView.ExtentSize != null)
                            {
                                if (singlePageScrollView.ViewportManager != null)
                                {
                                    if (m_documentManager != null)
                                    {
                                        sinlePageExtentSize = (Size)singlePageScrollView?.ExtentSize;
                                        horizontalOffset = singlePageScrollView.ViewportManager.HorizontalOffset;
                                        verticalOffset = singlePageScrollView.ViewportManager.VerticalOffset;
                                    }
                                }
                            }
                        }
                        // If the page view was missing, the extent keeps its default height of 0,
                        // so any positive offset such as 120 exceeds it and becomes 0. The
                        // position then uses the raw tap Y.
                        if (verticalOffset > sinlePageExtentSize.Height)
                        {
                            verticalOffset = 0;
                        }
                    }
                    // Converts the tap into a position relative to the scrolled content. For
                    // example, a tap at (300, 500) with offsets (20, 100) gives (280, 400).
                    Point scrolledPoint = new Point(e.TapPoint.X - horizontalOffset, e.TapPoint.Y - verticalOffset);
                    gestureEventArgs.Position = scrolledPoint;
                }
            }
            // The returned page index is zero-based, and -1 means the tap hit no page. outputPoint
            // receives the tap position inside that page in displayed units.
            int pageNumber = this.GetPageIndexFromScrollPoint(e.TapPoint, out Point outputPoint);
            if (pageNumber != -1)
            {
                if (m_documentManager != null)
                {
                    // Dividing by PageSizeMultiplier turns displayed units into page units. For
                    // example, (150, 300) with a multiplier of 1.5 gives (100, 200). The page
                    // number is then stored one-based.
                    PointF pagePoint = new PointF((float)(outputPoint.X / m_documentManager.PageSizeMultiplier), (float)(outputPoint.Y / m_documentManager.PageSizeMultiplier));
                    gestureEventArgs.PagePosition = pagePoint;
                    gestureEventArgs.PageNumber = pageNumber + 1;
                }
            }
            // Tapped is raised even when no page was hit. In that case only Position, or nothing
            // at all, is filled in.
            Tapped?.Invoke(this, gestureEventArgs);
        }

        /// <summary>
        /// A tap on the annotation container closes the overlay toolbar and the signature dialog,
        /// leaves Signature mode if it is active, and clears the desktop toolbar's button
        /// highlights.
        /// </summary>
        private void AnnotationsLoader_AnnotationContainerTapped(object sender, EventArgs e)
        {
            CloseOverlayToolbar(true);
            CloseSignatureDialog();
            if (this.AnnotationMode == AnnotationMode.Signature)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            this.AnnotationsToolbarViewDesktop?.ClearButtonHighlights();
        }

        /// <summary>
        /// Adds the signature annotation produced by a page tap through AddAnnotation. A null
        /// annotation is ignored.
        /// </summary>
        private void AnnotationsLoader_PageTappedToAddSignature(object? sender, AnnotationEventArgs e)
        {
            if (e.Annotation != null)
            {
                AddAnnotation(e.Annotation);
            }
        }

        /// <summary>
        /// Selecting a sticky note opens its dialog only when AnnotationSettings.CanEdit allows
        /// editing that annotation.
        /// </summary>
        private void AnnotationsLoader_StickyNoteSelected(object? sender, AnnotationEventArgs e)
        {
            if (e.Annotation != null)
            {
                if (this.AnnotationSettings.CanEdit(e.Annotation))
                {
                    ShowStickyNoteDialog(e.Annotation, false, true);
                }
            }
        }

        /// <summary>
        /// Closes the hover preview only while the dialog is read-only, meaning the editor is
        /// absent or disabled and the edit button is absent or hidden. A dialog that has been
        /// switched to editing stays open when the pointer leaves.
        /// </summary>
        private void AnnotationsLoader_StickyNotePointerExited(object? sender, AnnotationEventArgs e)
        {
            if (this.StickyNoteDialog != null)
            {
                if (this.StickyNoteDialog.StickyNoteEditor == null || !this.StickyNoteDialog.StickyNoteEditor.IsEnabled)
                {
                    if (StickyNoteDialog.EditButton == null || !this.StickyNoteDialog.EditButton.IsVisible)
                    {
                        CloseDialog(this.StickyNoteDialog);
                        if (e.Annotation is StickyNoteAnnotation stickyNoteAnnotation)
                        {
                            stickyNoteAnnotation.Unfocus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a preview only when no sticky note is already focused and this note has non-empty
        /// text. Storing the note in focusedStickyNote stops other notes from opening previews
        /// while it is set.
        /// </summary>
        private void AnnotationsLoader_StickyNotePointerEntered(object? sender, AnnotationEventArgs e)
        {
            if (e.Annotation != null && this.focusedStickyNote == null)
            {
                if (e.Annotation is StickyNoteAnnotation stickyNoteAnnotation)
                {
                    if (!string.IsNullOrEmpty(stickyNoteAnnotation.Text))
                    {
                        ShowStickyNoteDialog(e.Annotation, true);
                        stickyNoteAnnotation.Focus();
                        this.focusedStickyNote = stickyNoteAnnotation;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the modal-appearing event before any permission check, so a handler can set
        /// Cancel and stop the free-text dialog from opening. The dialog also needs
        /// AnnotationSettings to be present and to allow editing.
        /// </summary>
        private void AnnotationsLoader_FreeTextAnnotationDoubleTapped(object? sender, AnnotationEventArgs e)
        {
            if (e.Annotation != null)
            {
                var freeTextModalPopupArgs = new AnnotationModalViewAppearingEventArgs(e.Annotation);
                OnFreeTextModalViewAppearing(freeTextModalPopupArgs);
                if (!freeTextModalPopupArgs.Cancel)
                {
                    if (this.AnnotationSettings != null && this.AnnotationSettings.CanEdit(e.Annotation))
                    {
                        ShowFreeTextDialog(e.Annotation);
                    }
                }
            }
        }

        /// <summary>
        /// Focusing a text field closes any open combo-box list. The focus event is forwarded for
        /// every field type.
        /// </summary>
        private void AnnotationsLoader_FormFieldFocusChanged(object sender, FormFieldFocusChangedEvenArgs e)
        {
            if (e.FormField is TextFormField)
            {
                CloseComboBoxListView();
            }
            FormFieldFocusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Opens the sticky-note dialog in the same mode as a double tap, for the currently
        /// selected annotation. Nothing happens when no annotation is selected.
        /// </summary>
        internal void StickyNoteEditLayout()
        {
            if (SelectedAnnotation != null)
            {
                ShowStickyNoteDialog(SelectedAnnotation, false, false);
            }
        }

        /// <summary>
        /// Double tapping opens the sticky-note dialog for any visible annotation. Unlike the
        /// selection path, there is no CanEdit check here.
        /// </summary>
        private void AnnotationsLoader_StickyNoteDoubleTapped(object? sender, AnnotationEventArgs e)
        {
            if (e.Annotation != null)
            {
                if (!e.Annotation.Hidden)
                {
                    ShowStickyNoteDialog(e.Annotation, false, false);
                }
            }
        }
        /// <summary>
        /// Forwards to InkErased, which records erase operations and removes fully erased inks.
        /// </summary>
        private void AnnotationsLoader_InkErased(object? sender, Core.Annotations.InkErasedEventArgs e)
        {
            InkErased(sender, e);
        }

        /// <summary>
        /// Forwards to the edit-permission check that can cancel a pending change.
        /// </summary>
        private void AnnotationsLoader_AnnotationPropertyChanging(object? sender, AnnotationPropertyChangingEventArgs e)
        {
            OnAnnotationPropertyChanging(sender, e);
        }

        /// <summary>
        /// Forwards to the common handler that updates views and records undo commands.
        /// </summary>
        private void AnnotationsLoader_AnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnAnnotationPropertyChanged(sender, e);
        }

        /// <summary>
        /// Handles form-field and widget property changes. It keeps signature annotations in step
        /// with signature fields, closes UI tied to fields that become hidden, records undo
        /// commands and marks the document as modified.
        /// </summary>
        private void AnnotationsLoader_FormFieldPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is SignatureFormField signatureFormField)
            {
                // Assigning a Signature adds that annotation only if the Annotations collection
                // does not already hold it, which prevents duplicates. Clearing it removes the
                // associated signature, but only while that signature still overlaps the field's
                // first widget.
                if (e.PropertyName == "Signature")
                {
                    if (signatureFormField.Signature != null)
                    {
                        if (signatureFormField.Signature is Annotation annotaion)
                        {
                            if (!this.Annotations.Contains(annotaion))
                            {
                                this.AddAnnotation(annotaion);
                            }
                        }
                    }
                    else if (signatureFormField.AssociatedSignature != null)
                    {
                        if (signatureFormField.AssociatedSignature is Annotation annotation)
                        {
                            // Uses the bounds of the first widget only, so the field must have at
                            // least one widget.
                            if (signatureFormField.Widgets[0].Bounds.IntersectsWith(annotation.BoundingBox))
                            {
                                if (this.Annotations.Contains(annotation))
                                {
                                    this.RemoveAnnotation(annotation);
                                }
                            }
                        }
                    }
                }
                else if (e.PropertyName == "IsHidden")
                {
                    // A signature field that becomes hidden closes the signature dialog.
                    if (signatureFormField.IsHidden)
                    {
                        CloseSignatureDialog();
                    }
                }
            }
            // A hidden combo box closes its drop-down list. A hidden list box closes all dialogs.
            if (sender is ComboBoxFormField comboBoxFormField)
            {
                if (e.PropertyName == "IsHidden")
                {
                    if (comboBoxFormField.IsHidden)
                    {
                        CloseComboBoxListView();
                    }
                }
            }
            if (sender is ListBoxFormField listBoxFormField)
            {
                if (e.PropertyName == "IsHidden")
                {
                    if (listBoxFormField.IsHidden)
                    {
                        CloseAllDialogs();
                    }
                }
            }
            // A change on a FormField is recorded as a FormFieldEditCommand unless a bulk form
            // change is in progress. Signature changes are not recorded here, because they are
            // reflected through the annotation add or remove above. FormFieldValueChanged and the
            // modified flag are still raised during bulk changes.
            if (e is FormFieldPropertyChangedEventArgs formEvent)
            {
                if (sender is FormField field)
                {
                    var oldValue = formEvent.OldValue;
                    var newValue = formEvent.NewValue;
                    var propertyName = formEvent.PropertyName;
                    if (changeTracker == null || !changeTracker.IsBulkFormChangeInProgress)
                    {
                        if (formEvent.PropertyName != "Signature")
                        {
                            this.CheckChangeTrackerReady();
                            FormFieldEditCommand formEditCommand = new FormFieldEditCommand(new FormFieldChangeRecord(field, oldValue, newValue, propertyName));
                            this.changeTracker?.RegisterChange(formEditCommand);
                        }
                    }
                    FormFieldValueChangedEventArgs args = new FormFieldValueChangedEventArgs(field, oldValue, newValue);
                    this.SetDocumentModifiedState(true);
                    FormFieldValueChanged?.Invoke(this, args);
                }
            }
            // A change on a Widget becomes a FormWidgetEditCommand whether or not the tracker
            // exists yet. The change must have a non-empty property name other than Signature, and
            // CheckChangeTrackerReady creates the tracker when it is missing.
            if (e is FormFieldPropertyChangedEventArgs events)
            {
                if (sender is Widget widget)
                {
                    var oldValue = events.OldValue;
                    var newValue = events.NewValue;
                    var propertyName = events.PropertyName;
                    if (changeTracker == null && events.PropertyName != "Signature")
                    {
                        this.CheckChangeTrackerReady();
                        if (!string.IsNullOrEmpty(events.PropertyName))
                        {
                            FormWidgetEditCommand formEditCommand = new FormWidgetEditCommand(new FormWidgetChangeRecord(widget, oldValue, newValue, events.PropertyName));
                            this.changeTracker?.RegisterChange(formEditCommand);
                        }
                    }
                    else if (changeTracker != null && events.PropertyName != "Signature")
                    {
                        this.CheckChangeTrackerReady();
                        if (!string.IsNullOrEmpty(events.PropertyName))
                        {
                            FormWidgetEditCommand formEditCommand = new FormWidgetEditCommand(new FormWidgetChangeRecord(widget, oldValue, newValue, events.PropertyName));
                            this.changeTracker?.RegisterChange(formEditCommand);
                        }
                    }
                }
            }
            // Widget changes mark the document as modified. Any other sender sets modificationMade
            // and refreshes the undo and redo buttons.
            if (sender is Widget)
            {
                this.SetDocumentModifiedState(true);
            }
            else
            {
                this.modificationMade = true;
                this.UpdateUndoRedoButtons();
            }
        }

        /// <summary>
        /// Runs before an annotation property changes and cancels the change when
        /// AnnotationSettings.CanEdit returns false. Only the listed properties are checked, and
        /// any change on a StampAnnotation is checked whatever its property name. Changes not
        /// covered by the list always go through.
        /// </summary>
        private void OnAnnotationPropertyChanging(object? sender, AnnotationPropertyChangingEventArgs e)
        {
            if (sender is Annotation annotation)
            {
                if (e?.PropertyName == "Color" || e?.PropertyName == "FillColor" || e?.PropertyName == "Opacity" ||
                    e?.PropertyName == "BorderWidth" || e?.PropertyName == "BorderWidth" || e?.PropertyName == "Name" ||
                    e?.PropertyName == "BoundingBox" || e?.PropertyName == "IntermediateBounds"
                    || e?.PropertyName == "Hidden" || (annotation is LineAnnotation && e.PropertyName == "Points")
                    || (annotation is InkAnnotation && e.PropertyName == "PointsCollection")
                    || (annotation is StampAnnotation || (annotation is StickyNoteAnnotation && e.PropertyName == "Position"))
                    || (annotation is PolylineAnnotation && e.PropertyName == "Points")
                    || (annotation is PolygonAnnotation && e.PropertyName == "Points")
                    || (annotation is FreeTextAnnotation && e.PropertyName == "BorderColor")
                    || (annotation is FreeTextAnnotation && e.PropertyName == "BorderWidth")
                    || (annotation is FreeTextAnnotation && e.PropertyName == "FontSize")
                    || (annotation is FreeTextAnnotation && e.PropertyName == "Text")
                    || (annotation is StickyNoteAnnotation && e.PropertyName == "Icon")
                    || annotation is StickyNoteAnnotation && e.PropertyName == "Text")
                {
                    e!.CancelChange = !this.AnnotationSettings.CanEdit(annotation);
                }
            }
        }
        /// <summary>
        /// Handles one erase gesture. Each ink annotation it touches is collected. An ink with no
        /// strokes left is removed, and every other ink raises AnnotationEdited. The whole gesture
        /// is then registered as a single InkErasedCommand, with the old and new values and the add
        /// and remove methods as callbacks.
        /// </summary>
        private void InkErased(object? sender, Core.Annotations.InkErasedEventArgs e)
        {
            // Creates the tracker first, so the command registration at the end is not skipped by
            // the null-conditional call.
            CheckChangeTrackerReady();
            List<InkAnnotation> index = new List<InkAnnotation>();
            foreach (var view in e.ErasedInkViews)
            {
                if (view is IAnnotationView annotationView)
                {
                    if (annotationView.Annotation is InkAnnotation ink)
                    {
                        index.Add(ink);
                        if (ink.PointsCollection.Count == 0)
                        {
                            RemoveErasedInkAnnotation(ink);
                        }
                        else
                        {
                            AnnotationEventArgs args = new AnnotationEventArgs(ink);
                            AnnotationEdited?.Invoke(this, args);
                        }
                    }
                }
            }
            // An InkErasedCommand is registered even when none of the erased views held an ink
            // annotation, in which case its list is empty.
            InkErasedCommand command = new InkErasedCommand(index, e.OldValue, e.NewValue, AddEraseredInkAnnotion, RemoveErasedInkAnnotation);
            changeTracker?.RegisterChange(command);

        }

        /// <summary>
        /// Runs after an annotation property changes. It re-links form-field signatures that were
        /// moved, adjusts ink bounds when the width changes, refreshes the view for the active
        /// layout, and records the change for undo.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Annotation annotation)
            {
                if (annotation is StampAnnotation stampSignature)
                {
                    // When a stamp used as a field signature is moved, the field whose
                    // AssociatedSignature is that stamp is looked up. If the field's first widget
                    // still intersects the stamp's new bounds, the stamp is assigned as the
                    // Signature; otherwise the Signature is cleared. For example, a widget at
                    // (100, 100, 200, 50) and a stamp moved to (400, 400) do not intersect, so
                    // Signature becomes null.
                    if (e.PropertyName == "Bounds" && stampSignature.IsFormFieldSignature)
                    {
                        var signatureFormField = FormFields.Where((field) =>
                        {
                            if (field is SignatureFormField signatureFormField)
                            {
                                return signatureFormField.AssociatedSignature == stampSignature;
                            }
                            return false;
                        }).FirstOrDefault() as SignatureFormField;
                        if (signatureFormField != null)
                        {
                            if (signatureFormField.Widgets[0].Bounds.IntersectsWith(((StampAnnotation)annotation).Bounds))
                            {
                                signatureFormField.Signature = stampSignature;
                            }
                            else
                            {
                                signatureFormField.Signature = null;
                            }
                        }
                    }
                }
                if (annotation is InkAnnotation inkSignature)
                {
                    // Applies the same re-linking rule to ink signatures, comparing against the
                    // first widget of the matching signature field.
                    if (e.PropertyName == "Bounds" && inkSignature.IsFormFieldSignature)
                    {
                        var signatureFormField = FormFields.Where((field) =>
                        {
                            if (field is SignatureFormField signatureFormField)
                            {
                                return signatureFormField.AssociatedSignature == inkSignature;
                            }
                            return false;
                        }).FirstOrDefault() as SignatureFormField;
                        if (signatureFormField != null)
                        {
                            if (signatureFormField.Widgets[0].Bounds.IntersectsWith(((InkAnnotation)annotation).Bounds))
                            {
                                signatureFormField.Signature = inkSignature;
                            }
                            else
                            {
                                signatureFormField.Signature = null;
                            }
                        }
                    }
                }
                // A missing old or new width is treated as 0, and the ink bounds are grown or
                // shrunk by the difference between the two widths. The unboxing cast requires the
                // values to be boxed floats.
                if (e.PropertyName == "BorderWidth")
                {
                    if (annotation is InkAnnotation inkAnnotation)
                    {
                        if (e is AnnotationPropertyChangedEventArgs borderWidtheEvent)
                        {
                            float oldWidth = 0;
                            float newWidth = 0;
                            if (borderWidtheEvent.OldValue != null)
                            {
                                oldWidth = (float)borderWidtheEvent.OldValue;
                            }
                            if (borderWidtheEvent.NewValue != null)
                            {
                                newWidth = (float)borderWidtheEvent.NewValue;
                            }
                            inkAnnotation.UpdateBoundsWithThickness(oldWidth, newWidth);
                        }
                    }
                }
                // Sends the view refresh only to the container of the active layout. Any other
                // layout mode gets no refresh.
                if (this.PageLayoutMode == PageLayoutMode.Continuous)
                {
                    this.DocumentView?.UpdateAnnotationView(annotation, e.PropertyName);
                }
                else if (this.PageLayoutMode == PageLayoutMode.Single)
                {
                    this.SinglePageViewContainer?.UpdateAnnotationView(annotation, e.PropertyName);
                }
                // While ink is still being drawn (Ink mode with a Wet annotation), only
                // PointsCollection changes are recorded. The early return keeps in-progress
                // strokes from raising AnnotationEdited or updating the comment time.
                if (this.AnnotationMode == AnnotationMode.Ink)
                {
                    if (annotation is InkAnnotation ann && ann.State == InkState.Wet)
                    {
                        if (e is AnnotationPropertyChangedEventArgs ar)
                        {
                            if (ar.PropertyName == "PointsCollection")
                            {
                                CheckChangeTrackerReady();
                                AnnotationEditCommand annotationEditCommand =
                                    new AnnotationEditCommand(annotation, ar.PropertyName, ar.OldValue, ar.NewValue);
                                changeTracker?.RegisterChange(annotationEditCommand);
                            }
                        }
                        return;
                    }

                }
                // ModifiedDate, MarkAnnotationViewDirty, BoundingBox and SignatureBounds are
                // bookkeeping changes and are not treated as edits. The comment time, however,
                // updates for every change except the first two.
                if (e.PropertyName != "ModifiedDate" && e.PropertyName != "MarkAnnotationViewDirty" && e.PropertyName != "BoundingBox" && e.PropertyName != "SignatureBounds")
                {
                    OnAnnotationEdited(annotation, e as AnnotationPropertyChangedEventArgs);
                }
                if (e.PropertyName != "ModifiedDate" && e.PropertyName != "MarkAnnotationViewDirty")
                {
                    this.CommentsPanel?.UpdateTime(annotation);
                }
            }
        }

        /// <summary>
        /// Confirms pending ink when a session ends. Every unconfirmed ink not on PageNumberToSkip
        /// is switched to Dry, announced through AnnotationAdded, and then dropped from the
        /// loader's pending list in a separate pass. A PageNumberToSkip of -1 means no page is
        /// skipped.
        /// </summary>
        private void AnnotationsLoader_InkSessionEnded(object sender, InkSessionEndedEventArgs e)
        {
            List<InkAnnotation> inks = new List<InkAnnotation>();
            foreach (InkAnnotation ink in e.UnconfirmedInks)
            {
                if (e.PageNumberToSkip == -1 || ink.PageNumber != e.PageNumberToSkip)
                {
                    ink.State = InkState.Dry;
                    var currentAnnotation = ink;
                    AnnotationAdded?.Invoke(this, new AnnotationEventArgs(currentAnnotation));
                    inks.Add(currentAnnotation);
                }
            }

            foreach (var ink in inks)
            {
                if (annotationsLoader?.UnconfirmedInks != null)
                {
                    annotationsLoader.UnconfirmedInks.Remove(ink);
                }
            }
            // Resets the ink canvas on every page view except the skipped page. With -1, no page
            // number matches, so all canvases are reset.
            if (DocumentView?.Children != null)
            {
                for (int i = 0; i < DocumentView.Children.Count; i++)
                {
                    if (DocumentView.Children[i] is PdfPageView pageView)
                    {
                        if (pageView.PageNumber != e.PageNumberToSkip)
                        {
                            pageView.ResetInkCanvas();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the toast with the given message and fades it from full opacity to 0. The fade
        /// length depends on message length: 1–20 characters takes 2000 ms, 21–50 takes 3000,
        /// 51–100 takes 4000, and longer takes 5000. A null or empty message gives 0, so the toast
        /// fades at once; for example, a 35-character message fades over 3000 ms. Nothing happens
        /// unless CreateToast has run first.
        /// </summary>
        internal async void ShowToast(string message, LayoutOptions layoutOptions)
        {
            if (this.toast != null && this.toastText != null)
            {
                // Placement and margin are set only when the toast is first added to the view.
                // Later calls keep the earlier placement, whatever layoutOptions they pass.
                if (this.toast.Parent == null)
                {
                    this.toast.HorizontalOptions = LayoutOptions.Center;
                    this.toast.VerticalOptions = layoutOptions;
                    if (this.toast.VerticalOptions.Equals(LayoutOptions.End) && this.BottomToolbarGridViewMobile != null)
                    {
                        // Thickness(0, v) sets top and bottom to v, so a bottom-aligned toast sits
                        // the toolbar height plus 12 above the mobile bottom toolbar.
                        this.toast.Margin = new Thickness(0, this.BottomToolbarGridViewMobile.Height + 12);
                    }
                    this.Children.Add(this.toast);
                }
                this.toast.Opacity = 1;
                this.toastText.Text = message;
                // Makes the toast input-transparent, so taps pass through to the viewer
                // underneath.
                this.toast.InputTransparent = true;
                var timerCount = 0.0;
                if (message?.Length >= 1 && message?.Length <= 20)
                {
                    timerCount = 2000;
                }
                else if (message?.Length > 20 && message?.Length <= 50)
                {
                    timerCount = 3000;
                }
                else if (message?.Length > 50 && message?.Length <= 100)
                {
                    timerCount = 4000;
                }
                else if (message?.Length > 100)
                {
                    timerCount = 5000;
                }
                if (timerCount != null)
                {
                    await this.toast.FadeToAsync(0, (uint)timerCount, Easing.SinInOut);
                }
            }
        }

        /// <summary>
        /// Builds the toast border and label with opacity 0, so nothing shows until ShowToast runs.
        /// The toast colors are read only at this point, so later changes to them do not affect an
        /// existing toast.
        /// </summary>
        internal void CreateToast()
        {
            toast = new Border()
            {
                AutomationId = "toast",
                BackgroundColor = this.ToastBackgroundColor,
                Padding = new Thickness(8),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Opacity = 0.0,
            };
            toast.StrokeShape = new RoundRectangle
            {
                CornerRadius = 4
            };
            toastText = new Label()
            {
                AutomationId = "toastText",
                TextColor = ToastTextColor,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            toast.Content = toastText;
        }

        /// <summary>
        /// A tap on an empty page area clears the selected annotation, redaction mark and signature
        /// field. It then redraws the desktop toolbar for the current mode, closes the signature
        /// overlay if it is shown, and returns keyboard focus to the active layout's scroll
        /// container.
        /// </summary>
        private void AnnotationsLoader_PageTapped(object sender, EventArgs e)
        {
            this.DeselectAnnotation(this.SelectedAnnotation);
            this.DeselectRedactionMark(this.SelectedRedactionMark);
            this.DeselectSignatureFormField();
            RenderCurrentAnnotationToolbar();
            if (this.signatureViewOverlay != null && this.Children.Contains(this.signatureViewOverlay))
            {
                CloseSignatureDialog();
            }
            if (this.PageLayoutMode == PageLayoutMode.Continuous)
            {
                this.ScrollView?.Focus();
            }
            else
            {
                this.SinglePageViewContainer?.Focus();
            }
        }
        /// <summary>
        /// Renders the desktop secondary toolbar that matches the current annotation mode. Modes
        /// not checked here, such as None, render nothing.
        /// </summary>
        private void RenderCurrentAnnotationToolbar()
        {
            if (AnnotationMode == AnnotationMode.StrikeOut)
            {
                RenderToolbarView(this.StrikeOutAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Highlight)
            {
                RenderToolbarView(this.HighlightAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Underline)
            {
                RenderToolbarView(this.UnderlineAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Squiggly)
            {
                RenderToolbarView(this.SquigglyAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Ink)
            {
                RenderToolbarView(this.InkSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Circle)
            {
                RenderToolbarView(this.CircleSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Arrow)
            {
                RenderToolbarView(this.ArrowSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Line)
            {
                RenderToolbarView(this.LineSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Square)
            {
                RenderToolbarView(this.RectangleSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Polygon)
            {
                RenderToolbarView(this.PolygonSecondaryAnnotationToolbarViewDesktop);
            }
            if (AnnotationMode == AnnotationMode.Polyline)
            {
                RenderToolbarView(this.PolylineSecondaryAnnotationToolbarViewDesktop);
            }
        }

        /// <summary>
        /// Creates the tracker on first use and subscribes to its property changes at that point
        /// only, so the handler is attached once. Registrations elsewhere use null-conditional
        /// calls, so callers must run this method first or their commands are dropped.
        /// </summary>
        internal void CheckChangeTrackerReady()
        {
            if (this.changeTracker == null)
            {
                this.changeTracker = new ChangeTracker();
                this.changeTracker.PropertyChanged += ChangeTracker_PropertyChanged;
            }
        }

        /// <summary>
        /// Writes IsDocumentModified only when the value actually differs.
        /// </summary>
        private void SetDocumentModifiedState(bool isModified)
        {
            if (IsDocumentModified != isModified)
            {
                IsDocumentModified = isModified;
            }
        }

        /// <summary>
        /// Sets PanMode.Pan when enabling and PanMode.None when disabling, on each single page that
        /// has a pan-zoom listener. Null pages are skipped, and the loop does not run when there is
        /// no container.
        /// </summary>
        private void DisableOrEnableSinglePagePanMode(bool enable)
        {

            for (int index = 0; index < this.SinglePageViewContainer?.Pages.Length; index++)
            {
                var item = this.SinglePageViewContainer.Pages[index];
                if (item != null)
                {
                    if (item.m_panZoomListener != null)
                        item.m_panZoomListener.PanMode = enable ? PanMode.Pan : PanMode.None;
                }
            }
        }

        /// <summary>
        /// In continuous mode with a scroll view, only that scroll view's orientation is changed.
        /// Otherwise, including continuous mode without a scroll view, each single page that has a
        /// pan-zoom listener gets Both or Neither.
        /// </summary>
        private void DisableOrEnableScrollOrientation(bool enable)
        {
            if (this.PageLayoutMode == PageLayoutMode.Continuous && this.ScrollView != null)
            {
                this.ScrollView.Orientation = enable ? ScrollOrientation.Both : ScrollOrientation.Neither;
            }
            else
            {
                for (int index = 0; index < this.SinglePageViewContainer?.Pages.Length; index++)
                {
                    var item = this.SinglePageViewContainer.Pages[index];
                    if (item != null)
                    {
                        if (item.m_panZoomListener != null)
                            item.Orientation = enable ? ScrollOrientation.Both : ScrollOrientation.Neither;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the work onto the control's dispatcher. Undo and Redo commands are asked to
        /// re-query CanExecute when the tracker's CanUndo or CanRedo changes, so the controls bound
        /// to them update.
        /// </summary>
        private void ChangeTracker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                if (e.PropertyName == nameof(ChangeTracker.CanUndo))
                {
                    (this.UndoCommand as Command)?.ChangeCanExecute();
                }
                if (e.PropertyName == nameof(ChangeTracker.CanRedo))
                {
                    (this.RedoCommand as Command)?.ChangeCanExecute();
                }
            });
        }
        /// <summary>
        /// Returns false only for a PointsCollection change on an ink annotation while in InkEraser
        /// mode; every other case returns true. OnAnnotationEdited then skips its edit command,
        /// because erasing is recorded by the InkErasedCommand built in InkErased.
        /// </summary>
        private bool isErasedInkAnnotation(Annotation? annotation, AnnotationPropertyChangedEventArgs? e)
        {
            if (annotation is InkAnnotation && e != null)
            {
                if (this.AnnotationMode == AnnotationMode.InkEraser && e.PropertyName == "PointsCollection")
                {
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Always marks the document as modified. Comments changes, and Text changes on anything
        /// other than sticky notes and free text, return before any undo record is made or
        /// modificationMade is set. AnnotationEdited is not raised while the tracker is replaying
        /// an undo or redo.
        /// </summary>
        private void OnAnnotationEdited(Annotation? annotation, AnnotationPropertyChangedEventArgs? e)
        {
            SetDocumentModifiedState(true);
            if (e != null)
            {
                if (e.PropertyName == "Comments" || (e.PropertyName == "Text" && !(annotation is StickyNoteAnnotation || annotation is FreeTextAnnotation)))
                {
                    return;
                }

            }
            if (annotation != null && e != null && isErasedInkAnnotation(annotation, e))
            {
                CheckChangeTrackerReady();
                AnnotationEditCommand editCommand = new AnnotationEditCommand(annotation, e.PropertyName, e.OldValue, e.NewValue);
                changeTracker?.RegisterChange(editCommand);
                AnnotationEventArgs args = new AnnotationEventArgs(annotation);
                if (changeTracker == null || !changeTracker.UndoRedoOperationInProgress)
                {
                    AnnotationEdited?.Invoke(this, args);
                }

            }
            this.modificationMade = true;
            this.UpdateUndoRedoButtons();
        }

        /// <summary>
        /// Enables the desktop undo or redo view only when the matching stack holds at least one
        /// entry. Both are disabled when there is no tracker.
        /// </summary>
        private void UpdateUndoRedoToolbarVisibility()
        {
            if (this.TopToolbarDesktop?.UndoView?.View != null)
            {
                if (this.changeTracker != null && this.changeTracker.UndoStack.Count > 0)
                {
                    this.TopToolbarDesktop.UndoView.View.IsEnabled = true;
                }
                else
                {
                    this.TopToolbarDesktop.UndoView.View.IsEnabled = false;
                }
            }

            if (this.TopToolbarDesktop?.RedoView?.View != null)
            {
                if (this.changeTracker != null && this.changeTracker.RedoStack.Count > 0)
                {
                    this.TopToolbarDesktop.RedoView.View.IsEnabled = true;
                }
                else
                {
                    this.TopToolbarDesktop.RedoView.View.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// CanUndo is read before undoing, so the modified state is recomputed only if something
        /// was actually undone. The document stays modified while the undo stack is non-empty or a
        /// redaction has been applied. For example, undoing the only change with no redaction gives
        /// IsDocumentModified false.
        /// </summary>
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        internal void Undo()
        {
            bool undoCapability = this.changeTracker != null && this.changeTracker.CanUndo;
            this.changeTracker?.Undo();
            this.CloseAllDialogs();
            if (undoCapability)
            {
                if (this.changeTracker?.UndoStack != null)
                    this.SetDocumentModifiedState(((this.changeTracker.UndoStack.Count > 0) || this.isRedactionApplied));
            }
            if (this.TopToolbarDesktop?.UndoView?.View != null)
            {
                if (this.changeTracker != null && this.changeTracker.UndoStack.Count > 0)
                {
                    this.TopToolbarDesktop.UndoView.View.IsEnabled = true;
                }
                else
                {
                    this.TopToolbarDesktop.UndoView.View.IsEnabled = false;
                }
            }
            // After an undo, the redo view is enabled without checking the redo stack.
            if (this.TopToolbarDesktop?.RedoView?.View != null)
            {
                this.TopToolbarDesktop.RedoView.View.IsEnabled = true;
            }
        }

        /// <summary>
        /// CanRedo is read before redoing, and the modified state is then set to whether the undo
        /// stack is non-empty. The redo view is enabled only while redo entries remain, and the
        /// undo view only while undo entries remain.
        /// </summary>
        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        internal void Redo()
        {
            bool redoCapability = this.changeTracker != null && this.changeTracker.CanRedo;
            this.changeTracker?.Redo();
            this.CloseAllDialogs();
            if (redoCapability)
            {
                if (this.changeTracker?.RedoStack != null)
                    this.SetDocumentModifiedState((this.changeTracker.UndoStack.Count > 0));

            }
            if (this.TopToolbarDesktop?.RedoView?.View != null)
            {
                if (this.changeTracker != null && this.changeTracker.RedoStack.Count > 0)
                {
                    this.TopToolbarDesktop.RedoView.View.IsEnabled = true;
                }
                else
                {
                    this.TopToolbarDesktop.RedoView.View.IsEnabled = false;
                }
            }
            if (this.TopToolbarDesktop?.UndoView?.View != null)
            {
                this.TopToolbarDesktop.UndoView.View.IsEnabled = this.changeTracker != null && this.changeTracker.UndoStack.Count > 0;
            }
        }
    }
}
