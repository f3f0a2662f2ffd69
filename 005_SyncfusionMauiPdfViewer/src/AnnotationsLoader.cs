using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Holds the annotations, form fields and custom bookmarks of the loaded document for the viewer: reads them
    /// from the document when they are first asked for, hands each page view those on its page, keeps the lists
    /// the comments panel and saving use, and passes on what happens on the pages (taps, selections, edits) as
    /// its events. Saving, printing and the import and export of annotations and form data go through it too.
    /// </summary>
    internal partial class AnnotationsLoader : INotifyPropertyChanged, IDisposable
    {
        private readonly object loadLock = new object();

        private PdfDocumentManager? documentManager;

        private PdfLoadedDocument? annotationsDocument;

        private PdfLoadedDocument? formFieldsDocument;

        private PdfLoadedDocument? bookmarksDocument;

        private AnnotationMode annotationMode;

        private PageLayoutMode pageLayoutMode;

        private StickyNoteAnnotation? hoveredStickyNote;

        /// <summary>
        /// The annotations of each page (1 for the first), in the order they are drawn.
        /// </summary>
        private readonly Dictionary<int, List<Annotation>> pageAnnotations = new Dictionary<int, List<Annotation>>();

        /// <summary>
        /// The annotations removed since the document was read; saving takes them out of the document.
        /// </summary>
        private readonly List<Annotation> removedAnnotations = new List<Annotation>();

        public event PropertyChangedEventHandler? PropertyChanged;

        internal event EventHandler<AnnotationEventArgs>? AnnotationAdded;

        internal event EventHandler<AnnotationEventArgs>? AnnotationSelected;

        internal event EventHandler<AnnotationEventArgs>? AnnotationDeselected;

        internal event PropertyChangedEventHandler? AnnotationPropertyChanged;

        internal event EventHandler<AnnotationPropertyChangingEventArgs>? AnnotationPropertyChanging;

        internal event EventHandler? AnnotationContainerTapped;

        internal event EventHandler? PageTapped;

        internal event EventHandler<AnnotationEventArgs>? PageTappedToAddSignature;

        internal event EventHandler<PanModeChangeRequestedEventArgs>? PanModeChangeRequested;

        internal event EventHandler<InkErasedEventArgs>? InkErased;

        internal event EventHandler<InkSessionEndedEventArgs>? InkSessionEnded;

        internal event EventHandler<LinkTappedEventArgs>? LinkTapped;

        internal event EventHandler<AnnotationEventArgs>? StickyNoteDoubleTapped;

        internal event EventHandler<AnnotationEventArgs>? StickyNoteSelected;

        internal event EventHandler<AnnotationEventArgs>? StickyNotePointerEntered;

        internal event EventHandler<AnnotationEventArgs>? StickyNotePointerExited;

        internal event EventHandler<AnnotationEventArgs>? FreeTextDoubleTapped;

        internal event PropertyChangedEventHandler? FormFieldPropertyChanged;

        internal event PropertyChangedEventHandler? FormWidgetPropertyChanged;

        internal event EventHandler<FormFieldFocusChangedEvenArgs>? FormFieldFocusChanged;

        internal event EventHandler<FormFieldEventArgs>? FormFieldTapped;

        internal event EventHandler<TapEventArgs>? TextFormFieldTapped;

        internal event EventHandler<SignatureFormField>? SignedSignatureFieldTapped;

        /// <summary>
        /// Gets the annotations of the loaded document, read from it the first time they are asked for.
        /// </summary>
        internal ObservableCollection<Annotation> Annotations
        {
            get
            {
                this.EnsureAnnotationsLoaded();
                return this.annotations;
            }
        }

        private readonly ObservableCollection<Annotation> annotations = new ObservableCollection<Annotation>();

        /// <summary>
        /// Gets the form fields of the loaded document, read from it the first time they are asked for.
        /// </summary>
        internal ObservableCollection<FormField> FormFields
        {
            get
            {
                this.EnsureFormFieldsLoaded();
                return this.formFields;
            }
        }

        private readonly ObservableCollection<FormField> formFields = new ObservableCollection<FormField>();

        /// <summary>
        /// Gets the widgets of the form fields, which the page views show.
        /// </summary>
        internal ObservableCollection<Widget> FormWidgets { get; } = new ObservableCollection<Widget>();

        /// <summary>
        /// Gets the bookmarks the user added to the loaded document.
        /// </summary>
        internal ObservableCollection<Bookmark> CustomBookmarks { get; } = new ObservableCollection<Bookmark>();

        /// <summary>
        /// Gets the inks drawn in the current ink session, not yet dried.
        /// </summary>
        internal List<InkAnnotation> UnconfirmedInks { get; } = new List<InkAnnotation>();

        /// <summary>
        /// Gets the annotations of each page (1 for the first), as the comments panel lists them.
        /// </summary>
        internal SortedDictionary<int, List<Annotation>> CommentsPanelAnnotations
        {
            get
            {
                this.EnsureAnnotationsLoaded();
                return this.commentsPanelAnnotations;
            }
        }

        private readonly SortedDictionary<int, List<Annotation>> commentsPanelAnnotations = new SortedDictionary<int, List<Annotation>>();

        /// <summary>
        /// Gets the comments panel, once it was shown.
        /// </summary>
        internal CommentsPanel? CommentsPanel { get; private set; }

        /// <summary>
        /// Gets or sets the annotation settings of the viewer.
        /// </summary>
        internal AnnotationSettings? Settings { get; set; }

        /// <summary>
        /// Gets or sets the inks the viewer keeps while the eraser is used; they belong to the loaded document.
        /// </summary>
        internal List<Annotation>? BackupAnnotation { get; set; }

        /// <summary>
        /// Gets or sets the annotation mode; the page views follow it. Leaving ink mode ends the ink session, so
        /// that the inks drawn in it dry.
        /// </summary>
        internal AnnotationMode AnnotationMode
        {
            get
            {
                return this.annotationMode;
            }

            set
            {
                if (this.annotationMode != value)
                {
                    if (this.annotationMode == AnnotationMode.Ink)
                    {
                        this.EndInkSession(-1);
                    }

                    this.annotationMode = value;
                    this.OnPropertyChanged(nameof(this.AnnotationMode));
                }
            }
        }

        /// <summary>
        /// Gets or sets the page layout mode; the page views follow it.
        /// </summary>
        internal PageLayoutMode PageLayoutMode
        {
            get
            {
                return this.pageLayoutMode;
            }

            set
            {
                if (this.pageLayoutMode != value)
                {
                    this.pageLayoutMode = value;
                    this.OnPropertyChanged(nameof(this.PageLayoutMode));
                }
            }
        }

        /// <summary>
        /// Gets whether the mode marks selected text: highlight, underline, strikeout or squiggly.
        /// </summary>
        internal bool IsTextMarkupAnnotationMode => this.annotationMode == AnnotationMode.Highlight || this.annotationMode == AnnotationMode.Underline
            || this.annotationMode == AnnotationMode.StrikeOut || this.annotationMode == AnnotationMode.Squiggly;

        /// <summary>
        /// Gets whether ink is drawn with a stylus only, so that fingers still pan and zoom.
        /// </summary>
        internal bool IsInkModeWithStylus => this.annotationMode == AnnotationMode.Ink && this.Settings?.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus;

        /// <summary>
        /// Gets whether the form fields can be edited.
        /// </summary>
        internal bool AllowEditFormFields { get; private set; } = true;

        /// <summary>
        /// Gets or sets whether links to places of the document are shown and followed.
        /// </summary>
        internal bool EnableDocumentLinkNavigation { get; set; } = true;

        /// <summary>
        /// Gets or sets whether links to web addresses are shown and followed.
        /// </summary>
        internal bool EnableHyperlinkNavigation { get; set; } = true;

        /// <summary>
        /// Gets or sets whether a text search is running.
        /// </summary>
        internal bool IsSearchStarted { get; set; }

        /// <summary>
        /// Gets or sets whether a polyline or polygon is being drawn with taps.
        /// </summary>
        internal bool IsPolylineOrPolygonStarted { get; set; }

        /// <summary>
        /// Gets or sets the page the polyline or polygon being drawn was started on.
        /// </summary>
        internal int PreviouslyTappedPageNumber { get; set; }

        /// <summary>
        /// Gets or sets whether the last tap fell on the page the polyline or polygon was started on.
        /// </summary>
        internal bool TappedOnSamePage { get; set; }

        /// <summary>
        /// Gets the document the viewer shows.
        /// </summary>
        private PdfLoadedDocument? Document => this.documentManager?.LoadedDocument;

        /// <summary>
        /// Gets the factor from page points to view units.
        /// </summary>
        private double PageSizeMultiplier => this.documentManager?.PageSizeMultiplier ?? AnnotationConstants.PageSizeMultiplier;

        internal void SetDocumentManager(PdfDocumentManager? manager)
        {
            this.documentManager = manager;
        }

        internal void SetCommentPanel(CommentsPanel panel)
        {
            this.CommentsPanel = panel;
        }

        internal void SetAllowEditFormFields(bool value)
        {
            this.AllowEditFormFields = value;
        }

        /// <summary>
        /// Starts the custom bookmarks of a newly loaded document afresh; those of the document shown before are
        /// not carried over.
        /// </summary>
        internal void GetLoadedCustomBookmarks()
        {
            if (this.Document != this.bookmarksDocument)
            {
                this.CustomBookmarks.Clear();
                this.bookmarksDocument = this.Document;
            }
        }

        #region Pages

        /// <summary>
        /// Hands the page view the annotations on its page.
        /// </summary>
        internal void RenderAnnotations(PdfPageView pageView)
        {
            foreach (Annotation annotation in this.Annotations.Where(annotation => annotation.PageNumber == pageView.PageNumber).ToList())
            {
                pageView.AddOrQueueAnnotation(annotation);
            }
        }

        /// <summary>
        /// Hands the page view the form field widgets on its page.
        /// </summary>
        internal void RenderFormFields(PdfPageView pageView)
        {
            foreach (FormField field in this.FormFields.ToList())
            {
                foreach (Widget widget in field.Widgets.Where(widget => widget.PageIndex == pageView.PageNumber - 1))
                {
                    pageView.AddOrQueueFormWidget(widget);
                }
            }
        }

        /// <summary>
        /// Puts a tappable view over each link of the page view's page: links to places of the document while
        /// document link navigation is on, and links to web addresses while hyperlink navigation is on.
        /// </summary>
        internal void RenderLinkAnnotations(PdfPageView pageView)
        {
            PdfLoadedDocument? document = this.Document;
            if (document == null || pageView.PageNumber < 1 || pageView.PageNumber > document.PageCount)
            {
                return;
            }

            var page = (PdfLoadedPage)document.Pages[pageView.PageNumber - 1];
            double factor = this.PageSizeMultiplier;
            var linkViews = new List<(LinkView View, Rect Bounds)>();
            foreach (Syncfusion.Pdf.Interactive.PdfAnnotation link in page.Annotations)
            {
                LinkView? linkView = null;
                if (link is Syncfusion.Pdf.Interactive.PdfLoadedUriAnnotation uri && this.EnableHyperlinkNavigation)
                {
                    linkView = new LinkView { Uri = uri.Uri };
                }
                else if (link is Syncfusion.Pdf.Interactive.PdfLoadedDocumentLinkAnnotation documentLink && this.EnableDocumentLinkNavigation)
                {
                    linkView = new LinkView
                    {
                        Destination = new Point(documentLink.Destination.Location.X, documentLink.Destination.Location.Y),
                        DestinationPageNumber = documentLink.Destination.PageIndex + 1,
                    };
                }

                if (linkView != null)
                {
                    Rect bounds = ConversionUtil.AdjustForRotation(page.Size.Width, page.Size.Height, page.Rotation, ConversionUtil.ConvertRectangleFToRectF(link.Bounds));
                    linkView.PageNumber = pageView.PageNumber;
                    linkView.UnscaledBounds = bounds;
                    linkViews.Add((linkView, new Rect(bounds.X * factor, bounds.Y * factor, bounds.Width * factor, bounds.Height * factor)));
                }
            }

            if (linkViews.Count > 0)
            {
                DispatcherUtils.Dispatch(pageView, () =>
                {
                    foreach (var (view, bounds) in linkViews)
                    {
                        AbsoluteLayout.SetLayoutBounds(view, bounds);
                        pageView.Children.Add(view);
                    }
                });
            }
        }

        /// <summary>
        /// Marks every annotation's view to be laid out again, as after a zoom.
        /// </summary>
        internal void RefreshAnnotations()
        {
            foreach (Annotation annotation in this.Annotations.ToList())
            {
                annotation.MarkAnnotationViewDirty = true;
            }
        }

        #endregion

        #region Lists

        /// <summary>
        /// Adds the annotation to the list of its page.
        /// </summary>
        internal void AddToAnnotationsList(Annotation annotation)
        {
            if (!this.pageAnnotations.TryGetValue(annotation.PageNumber, out List<Annotation>? list))
            {
                list = new List<Annotation>();
                this.pageAnnotations[annotation.PageNumber] = list;
            }

            if (!list.Contains(annotation))
            {
                list.Add(annotation);
            }
        }

        /// <summary>
        /// Takes the annotation out of the list of its page.
        /// </summary>
        internal void RemoveFromAnnotationsList(Annotation annotation)
        {
            if (this.pageAnnotations.TryGetValue(annotation.PageNumber, out List<Annotation>? list))
            {
                list.Remove(annotation);
            }
        }

        /// <summary>
        /// Adds the annotation to, or takes it out of, the comments panel's list of its page.
        /// </summary>
        internal void UpdateCommentsPanelAnnotationsCollection(Annotation annotation, bool isAdded)
        {
            if (isAdded)
            {
                if (!this.commentsPanelAnnotations.TryGetValue(annotation.PageNumber, out List<Annotation>? list))
                {
                    list = new List<Annotation>();
                    this.commentsPanelAnnotations[annotation.PageNumber] = list;
                }

                if (!list.Contains(annotation))
                {
                    list.Add(annotation);
                }
            }
            else if (this.commentsPanelAnnotations.TryGetValue(annotation.PageNumber, out List<Annotation>? list))
            {
                list.Remove(annotation);
                if (list.Count == 0)
                {
                    this.commentsPanelAnnotations.Remove(annotation.PageNumber);
                }
            }
        }

        /// <summary>
        /// Records that the annotation was removed, so that saving takes it out of the document, or that it was
        /// added back.
        /// </summary>
        internal void UpdateRemovedAnnotationCollection(Annotation annotation, bool isRemoved)
        {
            if (isRemoved)
            {
                if (!this.removedAnnotations.Contains(annotation))
                {
                    this.removedAnnotations.Add(annotation);
                }
            }
            else
            {
                this.removedAnnotations.Remove(annotation);
            }
        }

        #endregion

        #region Page events

        /// <summary>
        /// Takes in an annotation the user just drew on a page: it joins the document's annotations, its changes
        /// are passed on, and a wet ink joins the ink session.
        /// </summary>
        internal void OnAnnotationAdded(Annotation annotation)
        {
            if (!string.IsNullOrEmpty(this.Settings?.Author))
            {
                annotation.Author = this.Settings.Author;
            }

            if (!this.Annotations.Contains(annotation))
            {
                if (annotation.ZOrder == -1)
                {
                    annotation.ZOrder = this.pageAnnotations.TryGetValue(annotation.PageNumber, out List<Annotation>? list) && list.Count > 0 ? list.Max(item => item.ZOrder) + 1 : 0;
                }

                this.Listen(annotation);
                this.annotations.Add(annotation);
                this.AddToAnnotationsList(annotation);
                this.UpdateCommentsPanelAnnotationsCollection(annotation, true);
                this.UpdateRemovedAnnotationCollection(annotation, false);
                this.CommentsPanel?.InsertAnnotation(annotation);
            }

            if (annotation is InkAnnotation ink && ink.State == InkState.Wet && !this.UnconfirmedInks.Contains(ink))
            {
                this.UnconfirmedInks.Add(ink);
            }

            this.AnnotationAdded?.Invoke(this, new AnnotationEventArgs(annotation));
        }

        internal void OnAnnotationSelected(AnnotationEventArgs args)
        {
            this.AnnotationSelected?.Invoke(this, args);
        }

        internal void OnAnnotationDeselected(AnnotationEventArgs args)
        {
            this.AnnotationDeselected?.Invoke(this, args);
        }

        internal void OnAnnotationContainerTapped()
        {
            this.AnnotationContainerTapped?.Invoke(this, EventArgs.Empty);
        }

        internal void OnPageTapped(PdfPageView pageView)
        {
            this.PageTapped?.Invoke(pageView, EventArgs.Empty);
        }

        internal void OnInkErased(InkErasedEventArgs args)
        {
            this.InkErased?.Invoke(this, args);
        }

        internal void OnLinkTapped(LinkView linkView)
        {
            this.LinkTapped?.Invoke(this, new LinkTappedEventArgs(linkView));
        }

        internal void OnFormFieldTapped(Widget widget)
        {
            this.FormFieldTapped?.Invoke(this, new FormFieldEventArgs(widget));
        }

        internal void OnSignedSignatureFieldTapped(PdfPageView pageView, SignatureFormField field)
        {
            this.SignedSignatureFieldTapped?.Invoke(pageView, field);
        }

        /// <summary>
        /// Passes on a tap on a text box, with the point moved from the page into the scrolled content.
        /// </summary>
        internal void OnTextFormFieldTapped(PdfPageView pageView, TapEventArgs e)
        {
            double zoomFactor = AnnotationConstants.ZoomFactor;
            var point = new Point((pageView.X + e.TapPoint.X) * zoomFactor, (pageView.Y + e.TapPoint.Y) * zoomFactor);
            this.TextFormFieldTapped?.Invoke(this, new TapEventArgs(point, e.NoOfTapCount));
        }

        internal void OnStickyNoteDoubleTapped(StickyNoteAnnotation stickyNote)
        {
            this.StickyNoteDoubleTapped?.Invoke(this, new AnnotationEventArgs(stickyNote));
        }

        internal void OnStickyNoteSelected(StickyNoteAnnotation stickyNote)
        {
            this.StickyNoteSelected?.Invoke(this, new AnnotationEventArgs(stickyNote));
        }

        internal void OnStickyNotePointerEntered(StickyNoteAnnotation stickyNote)
        {
            this.hoveredStickyNote = stickyNote;
            this.StickyNotePointerEntered?.Invoke(this, new AnnotationEventArgs(stickyNote));
        }

        /// <summary>
        /// Passes on that the pointer left the sticky note it entered last, or else the note whose pop-up is shown.
        /// </summary>
        internal void OnStickyNotePointerExited()
        {
            StickyNoteAnnotation? stickyNote = this.hoveredStickyNote ?? this.annotations.OfType<StickyNoteAnnotation>().FirstOrDefault(note => note.IsFocused);
            this.hoveredStickyNote = null;
            if (stickyNote != null)
            {
                this.StickyNotePointerExited?.Invoke(this, new AnnotationEventArgs(stickyNote));
            }
        }

        internal void OnFreeTextDoubleTapped(FreeTextAnnotation freeText)
        {
            this.FreeTextDoubleTapped?.Invoke(this, new AnnotationEventArgs(freeText));
        }

        /// <summary>
        /// Places the signature the user chose on the tapped point of the page, centred on it: a drawn signature
        /// as a copy of its ink, any other as a stamp showing its view, sized by the view.
        /// </summary>
        internal void OnTapToAddSignature(int pageNumber, Syncfusion.Drawing.PointF point, double zoomFactor)
        {
            SignatureItem? signature = SignatureHelper.CurrentSignatureItem;
            Annotation? annotation = null;
            if (signature is InkSignatureItem inkItem && inkItem.Ink.PointsCollection.Count > 0)
            {
                RectF box = InkAnnotation.GetInkBounds(inkItem.Ink.PointsCollection, 0);
                float offsetX = point.X - box.Center.X, offsetY = point.Y - box.Center.Y;
                var strokes = inkItem.Ink.PointsCollection.Select(stroke => stroke.Select((value, i) => value + (i % 2 == 0 ? offsetX : offsetY)).ToList()).ToList();
                var ink = new InkAnnotation(strokes, pageNumber) { IsSignature = true };
                ink.SetColor(inkItem.Ink.Color);
                ink.SetThickness(inkItem.Ink.BorderWidth);
                ink.SetOpacity(inkItem.Ink.Opacity);
                annotation = ink;
            }
            else if (signature?.View != null)
            {
                annotation = new StampAnnotation(signature.View, pageNumber, RectF.Zero, new PointF(point.X, point.Y)) { IsSignature = true };
            }

            if (annotation != null)
            {
                this.PageTappedToAddSignature?.Invoke(this, new AnnotationEventArgs(annotation));
            }
        }

        internal void RequestPanModeChange(bool enablePan, PointerDeviceType pointerType)
        {
            this.PanModeChangeRequested?.Invoke(this, new PanModeChangeRequestedEventArgs(enablePan, pointerType));
        }

        /// <summary>
        /// Ends the ink session: the viewer dries the wet inks of every page but the given one (-1 for none).
        /// </summary>
        internal void EndInkSession(int pageNumberToSkip)
        {
            if (this.UnconfirmedInks.Count > 0)
            {
                this.InkSessionEnded?.Invoke(this, new InkSessionEndedEventArgs(this.UnconfirmedInks, pageNumberToSkip));
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Reads the annotations of the loaded document once: each page's annotations, but its links and the
        /// replies, which are the comments of the annotation they answer.
        /// </summary>
        private void EnsureAnnotationsLoaded()
        {
            PdfLoadedDocument? document = this.Document;
            if (document == null || document == this.annotationsDocument)
            {
                return;
            }

            lock (this.loadLock)
            {
                if (document == this.annotationsDocument)
                {
                    return;
                }

                this.ClearAnnotations();
                this.annotationsDocument = document;
                for (int i = 0; i < document.PageCount; i++)
                {
                    var page = (PdfLoadedPage)document.Pages[i];
                    int zOrder = 0;
                    foreach (Syncfusion.Pdf.Interactive.PdfAnnotation pdfAnnotation in page.Annotations)
                    {
                        Annotation? annotation = this.ReadAnnotation(page, i + 1, pdfAnnotation);
                        if (annotation == null)
                        {
                            continue;
                        }

                        annotation.PageNumber = i + 1;
                        annotation.ZOrder = zOrder++;
                        this.pdfAnnotations[annotation] = pdfAnnotation;
                        this.Listen(annotation);
                        this.annotations.Add(annotation);
                        this.AddToAnnotationsList(annotation);
                        this.UpdateCommentsPanelAnnotationsCollection(annotation, true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the form fields of the loaded document once, with their widgets.
        /// </summary>
        private void EnsureFormFieldsLoaded()
        {
            PdfLoadedDocument? document = this.Document;
            if (document == null || document == this.formFieldsDocument)
            {
                return;
            }

            lock (this.loadLock)
            {
                if (document == this.formFieldsDocument)
                {
                    return;
                }

                this.ClearFormFields();
                this.formFieldsDocument = document;
                if (document.Form == null)
                {
                    return;
                }

                var token = this.documentManager?.CancellationTokenSource?.Token ?? System.Threading.CancellationToken.None;
                foreach (object loadedField in document.Form.Fields)
                {
                    int pageIndex = GetPageIndex(document, (loadedField as PdfLoadedStyledField)?.Page);
                    double factor = this.PageSizeMultiplier;
                    FormField? field = loadedField switch
                    {
                        PdfLoadedTextBoxField text => new TextFormField(text, pageIndex, factor, token),
                        PdfLoadedCheckBoxField check => new CheckboxFormField(check, pageIndex, factor, token),
                        PdfLoadedComboBoxField combo => new ComboBoxFormField(combo, pageIndex, factor, token),
                        PdfLoadedListBoxField list => new ListBoxFormField(list, pageIndex, factor, token),
                        PdfLoadedRadioButtonListField radio => new RadioButtonFormField(radio, pageIndex, factor, token),
                        PdfLoadedSignatureField signature => new SignatureFormField(signature, pageIndex, factor, token),
                        PdfLoadedButtonField button => new ButtonFormField(button, pageIndex, factor, token),
                        _ => null,
                    };
                    if (field == null)
                    {
                        continue;
                    }

                    field.PropertyChanged += this.FormField_PropertyChanged;
                    field.FormFieldFocusChanged += this.FormField_FocusChanged;
                    this.formFields.Add(field);
                    foreach (Widget widget in field.Widgets)
                    {
                        widget.PropertyChanged += this.Widget_PropertyChanged;
                        this.FormWidgets.Add(widget);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the index of the page in the document; 0 when it is not known.
        /// </summary>
        private static int GetPageIndex(PdfLoadedDocument document, Syncfusion.Pdf.PdfPageBase? page)
        {
            for (int i = 0; page != null && i < document.PageCount; i++)
            {
                if (ReferenceEquals(document.Pages[i], page))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Passes on the changes of an annotation the viewer did not add itself: one read from the document or
        /// drawn on a page. The viewer listens to those it adds.
        /// </summary>
        private void Listen(Annotation annotation)
        {
            if (this.listened.Add(annotation))
            {
                annotation.PropertyChanged += this.Annotation_PropertyChanged;
                annotation.PropertyChanging += this.Annotation_PropertyChanging;
            }
        }

        private readonly HashSet<Annotation> listened = new HashSet<Annotation>();

        private void Annotation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A text box changed while no view shows it is saved from its own text and colours, as its view makes it
            // once it changes on a shown page.
            if (sender is FreeTextAnnotation freeText && e.PropertyName is not ("MarkAnnotationViewDirty" or "IsLocked"))
            {
                freeText.IsEditedFromAppearance = true;
            }

            this.AnnotationPropertyChanged?.Invoke(sender, e);
        }

        private void Annotation_PropertyChanging(object? sender, AnnotationPropertyChangingEventArgs e)
        {
            this.AnnotationPropertyChanging?.Invoke(sender, e);
        }

        private void FormField_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.FormFieldPropertyChanged?.Invoke(sender, e);
        }

        private void Widget_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.FormWidgetPropertyChanged?.Invoke(sender, e);
        }

        private void FormField_FocusChanged(object? sender, FormFieldFocusChangedEvenArgs e)
        {
            this.FormFieldFocusChanged?.Invoke(sender, e);
        }

        private void ClearAnnotations()
        {
            foreach (Annotation annotation in this.listened)
            {
                annotation.PropertyChanged -= this.Annotation_PropertyChanged;
                annotation.PropertyChanging -= this.Annotation_PropertyChanging;
            }

            this.listened.Clear();
            this.pdfAnnotations.Clear();
            this.annotations.Clear();
            this.pageAnnotations.Clear();
            this.commentsPanelAnnotations.Clear();
            this.removedAnnotations.Clear();
            this.UnconfirmedInks.Clear();
            this.hoveredStickyNote = null;
            this.annotationsDocument = null;
        }

        private void ClearFormFields()
        {
            foreach (FormField field in this.formFields)
            {
                field.PropertyChanged -= this.FormField_PropertyChanged;
                field.FormFieldFocusChanged -= this.FormField_FocusChanged;
            }

            foreach (Widget widget in this.FormWidgets)
            {
                widget.PropertyChanged -= this.Widget_PropertyChanged;
            }

            this.formFields.Clear();
            this.FormWidgets.Clear();
            this.formFieldsDocument = null;
        }

        #endregion

        /// <summary>
        /// Forgets the annotations, form fields and bookmarks of the document unloaded.
        /// </summary>
        internal void Unload()
        {
            lock (this.loadLock)
            {
                this.ClearAnnotations();
                this.ClearFormFields();
            }

            this.CustomBookmarks.Clear();
            this.bookmarksDocument = null;
            this.BackupAnnotation?.Clear();
            this.IsPolylineOrPolygonStarted = false;
            this.TappedOnSamePage = false;
            this.PreviouslyTappedPageNumber = 0;
        }

        public void Dispose()
        {
            this.Unload();
            this.documentManager = null;
            this.CommentsPanel = null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
