using System.Collections.ObjectModel;
using System.ComponentModel;
using Color = Microsoft.Maui.Graphics.Color;
using Rect = Microsoft.Maui.Graphics.Rect;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Drawing;
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using Point = Microsoft.Maui.Graphics.Point;
using PointF = Microsoft.Maui.Graphics.PointF;
using Microsoft.Maui.Layouts;
using Syncfusion.Pdf;
using Syncfusion.Maui.Core;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a single page view in a PDF document, including its visual content and optional annotations.
    /// </summary>
    internal class PdfPageView : SfView, ILongPressGestureListener
    {
        #region Fields

        Rect m_currentViewportBounds;
        /// <summary>
        /// Cancel source for cancelling page rendering task.
        /// </summary>
        CancellationTokenSource? m_pageRenderingCancellation = null;
        PdfPageContentManager? m_pageContentManager = null;
        ViewportManager? m_viewportManager = null;
        PdfDocumentManager? m_documentManager = null;
        TextInfoManager? m_textInfoManager = null;
        AnnotationsLoader? annotationsLoader;
        RedactionManager? m_redactionManager = null;
        double m_currentRenderedZoomfactor = -1;
        int m_numberOfParts = 0;
        List<Microsoft.Maui.Controls.Shapes.Rectangle>? m_searchRectangles = null;
        private List<Annotation> pendingAnnotations = new List<Annotation>();
        private List<Widget> pendingFieldWidgets = new List<Widget>();
        private List<RedactionMark> pendingRedactionMarks = new List<RedactionMark>();
        private AnnotationContainerExt? annotationContainer = null;
        private SignatureFormField? pendingSignatureFormField;
        /// <summary>
        /// A list of options displayed in the context menu for text selection.
        /// </summary>
        private ObservableCollection<TextSelectionOptions> selectionOptions = new ObservableCollection<TextSelectionOptions>();
        /// <summary>
        /// The minimum gap between selection and context menu.
        /// </summary>
        private double minGapForSelectionContextMenu = 10;
        /// <summary>
        /// The Bounds of context menu.
        /// </summary>
        private Rect contextMenuBounds = Rect.Zero;
        /// <summary>
        /// The Width of the context menu.
        /// </summary>
        private double contextMenuWidth = 0;
        /// <summary>
        /// The Height of the context menu.
        /// </summary>
        private double contextMenuHeight = 0;
        private Point longPressedPoint = Point.Zero;
        /// <summary>
        /// Bounds of Selected Text.
        /// </summary>
        internal Rect boundingBox;
        /// <summary>
        /// Bounds of Current Viewport.
        /// </summary>
        internal Rect viewPortRect;
        /// <summary>
        /// A list of rectangles representing selected text areas displayed on the page.
        /// </summary>
        internal List<Microsoft.Maui.Controls.Shapes.Rectangle> m_selectionRectangles = null;
        /// <summary>
        /// Holds the helper class with methods to bubble based selection ends.
        /// </summary>
        private SelectionEndHelper? SelectionEndHelper = null;
        /// <summary>
        /// A bool value representing whether the bounds intersects with viewport.
        /// </summary>
        private bool isBoundingBoxIntersectsViewport = false;
        private List<string>? contextMenuItems;
        internal bool isDoubleTapInProgress = false;
        private PdfPageCacheManager? m_pdfPageCacheManager;

        private TextSelectionContextMenu TextSelectionContextMenu { get; set; }
        private BusyIndicator BusyIndicator { get; set; }
        private PdfPageContentView? CurrentViewportContent { get; set; }
        /// <summary>
        /// A bool value representing the visibility of viewport rendering.
        /// </summary>
        internal bool IsViewportRenderingRequired { get; private set; } = false;
        /// <summary>
        /// A bool value representing whether the pdf page content is rendered.
        /// </summary>
        internal bool IsContentRendered { get; private set; } = false;
        /// <summary>
        /// Value defining wheather the selection start position has been pressed or not.
        /// </summary>
        internal bool IsSelectionStartBubblePressed { get; set; } = false;
        /// <summary>
        /// Value defining wheather the selection end position has been pressed or not.
        /// </summary>
        internal bool IsSelectionEndBubblePressed { get; set; } = false;
        /// <summary>
        /// Value defining wheather the zoom level started.
        /// </summary>
        internal bool IsZoomStarted { get; set; } = false;
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        internal int PageNumber { get; set; }
        /// <summary>
        /// Refers to the position of the pointer.
        /// </summary>
        internal Point? PointerPressedPosition { get; set; }
        /// <summary>
        /// Represents PdfPageRotateAngle.
        /// </summary>
        internal PdfPageRotateAngle PdfPageRotateAngle { get; set; } = PdfPageRotateAngle.RotateAngle0;
        /// <summary>
        /// A value indicating whether swipe is started with single page layout mode.
        /// </summary>
        internal bool IsSinglePageSwipeStarted { get; set; }
        /// <summary>
        /// A value indicating whether the page must be rendered again after applying redaction.
        /// </summary>
        internal bool IsRenderingRequiredAfterApplyingRedaction { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Syncfusion.Maui.PdfViewer.PdfPageView"/> class.
        /// </summary>
        internal PdfPageView()
        {
            this.InitializeComponent();
            this.FlowDirection = FlowDirection.LeftToRight;
            this.AddGestureListener(this);
        }

        #endregion

        #region Internal methods
        internal event EventHandler<EventArgs>? ContentRendered;

        /// <summary>
        /// Initializes the page background and the busy indicator.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackgroundColor = Colors.White;
            this.BusyIndicator = new BusyIndicator();
            this.Children.Add(this.BusyIndicator);
        }

        internal void AssignRedactionManager(RedactionManager redactionManager)
        {
            this.m_redactionManager = redactionManager;
            if (m_redactionManager.RedactionMode == RedactionMode.Rect)
            {
                this.InitializeAreaSelection();
            }
        }

        internal void OnRedactionModeChanged(object sender)
        {
            if (sender is RedactionManager redactionManager)
            {
                if (redactionManager.RedactionMode == RedactionMode.Rect)
                {
                    this.InitializeAreaSelection();
                }
                else
                {
                    this.EndAreaSelection();
                }
            }
        }

        internal void EndAreaSelection()
        {
            this.annotationContainer?.EndDrawingAnnotation();
        }

        internal void StartShowBusy()
        {
            if (this.BusyIndicator != null)
            {
                this.BusyIndicator.ZIndex = this.Children.Count;
                this.BusyIndicator.CanShowBusy(true);
            }
        }

        private void RemoveImage(PdfPageContentView? image)
        {
            if (image != null && this.Children.Contains(image))
            {
                this.Children.Remove(image);
                image.DisposeSource();
                image.Handler = null;
            }
        }

        private PdfPageContentView? GetContentView(Rect bounds, double zoomFactor, bool isViewport = false)
        {
            var pageStream = this.GetContent(bounds, zoomFactor, isViewport);
            if (pageStream == null)
            {
                return null;
            }

            return this.CreateContentView(pageStream, bounds);
        }

        private async Task<PdfPageContentView?> GetContentViewAsync(Rect bounds, double zoomFactor)
        {
            var pageStream = await this.GetContentAsync(bounds, zoomFactor);
            if (pageStream == null)
            {
                return null;
            }

            return this.CreateContentView(pageStream, bounds);
        }

        private PdfPageContentView CreateContentView(Stream pageStream, Rect bounds)
        {
            var image = new PdfPageContentView();
            AutomationProperties.SetIsInAccessibleTree(image, false);
            AbsoluteLayout.SetLayoutBounds(image, bounds);
            image.Aspect = Aspect.Fill;
            DispatcherUtils.Dispatch(this, () =>
            {
                image.SetSource(pageStream);
            });
            return image;
        }

        private async Task<PdfPageContentView?> GetContentWithRegionAsync(Rect bounds, double zoomFactor, bool isViewport = false)
        {
            var pageStream = await this.GetContentRegionAsync(bounds, zoomFactor, isViewport);
            if (pageStream == null)
            {
                return null;
            }

            return this.CreateContentView(pageStream, bounds);
        }

        internal Task<Stream?> GetContentRegionAsync(Rect bounds, double zoomFactor, bool isViewport = false)
        {
            if (m_pageContentManager == null)
            {
                return Task.FromResult<Stream?>(null);
            }
            this.RestorePageRenderingCancellation();

            if (isViewport)
            {
                Rect viewportBounds = bounds;

                if (m_documentManager != null)
                {
                    viewportBounds.X /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Y /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Width /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Height /= m_documentManager.PageSizeMultiplier;

                    double requiredZoomFactor = zoomFactor;

                    if (zoomFactor != 1)
                    {
                        requiredZoomFactor = zoomFactor * m_documentManager.PageSizeMultiplier;
                    }

                    if (viewportBounds.Width >= 1 && viewportBounds.Height >= 1)
                    {
                        if (m_pageRenderingCancellation != null)
                        {
                            return this.m_pageContentManager.GetPageRegionAsync(this.PageNumber - 1, viewportBounds, requiredZoomFactor, this.m_pageRenderingCancellation.Token);
                        }
                        else
                        {
                            return this.m_pageContentManager.GetPageRegionAsync(this.PageNumber - 1, viewportBounds, requiredZoomFactor);
                        }
                    }
                    else
                    {
                        return Task.FromResult<Stream?>(null);
                    }
                }
                else
                {
                    return Task.FromResult<Stream?>(null);
                }
            }
            else
            {
                if (bounds.Width >= 1 && bounds.Height >= 1)
                {
                    if (m_pageRenderingCancellation != null)
                    {
                        return this.m_pageContentManager.GetPageAsync(this.PageNumber - 1, bounds.Size, zoomFactor, this.m_pageRenderingCancellation.Token);
                    }
                    else
                    {
                        return this.m_pageContentManager.GetPageAsync(this.PageNumber - 1, bounds.Size, zoomFactor);
                    }
                }
                else
                {
                    return Task.FromResult<Stream?>(null);
                }
            }
        }

        private Task<Stream?> GetContentAsync(Rect bounds, double zoomFactor)
        {
            if (m_pageContentManager == null)
            {
                return Task.FromResult<Stream?>(null);
            }
            this.RestorePageRenderingCancellation();
            if (m_pageRenderingCancellation != null)
            {
                return this.m_pageContentManager.GetPageAsync(this.PageNumber - 1, bounds.Size, zoomFactor, this.m_pageRenderingCancellation.Token);
            }
            else
            {
                return this.m_pageContentManager.GetPageAsync(this.PageNumber - 1, bounds.Size, zoomFactor);
            }
        }

        private void RestorePageRenderingCancellation()
        {
            if (this.m_pageRenderingCancellation == null || this.m_pageRenderingCancellation.IsCancellationRequested)
            {
                this.m_pageRenderingCancellation?.Dispose();
                this.m_pageRenderingCancellation = new CancellationTokenSource();
            }
        }

        private Stream? GetContent(Rect bounds, double zoomFactor, bool isViewport = false)
        {
            if (m_pageContentManager == null)
            {
                return null;
            }

            Stream pageStream;
            if (isViewport)
            {
                Rect viewportBounds = bounds;

                if (m_documentManager != null)
                {
                    viewportBounds.X /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Y /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Width /= m_documentManager.PageSizeMultiplier;
                    viewportBounds.Height /= m_documentManager.PageSizeMultiplier;
                }

                pageStream = this.m_pageContentManager.GetPageRegion(this.PageNumber - 1, viewportBounds, zoomFactor);
            }
            else
            {
                pageStream = this.m_pageContentManager.GetPage(this.PageNumber - 1, bounds.Size, zoomFactor);
            }

            return pageStream;
        }

        internal bool TryAttachCachedContent(PdfPageCacheManager? cache, double zoomFactor)
        {
            if (cache == null || this.m_viewportManager == null)
            {
                return false;
            }

            if (this.m_numberOfParts > 0 && this.Children.Count > this.m_numberOfParts && this.Children[this.m_numberOfParts] is PdfPageContentView)
            {
                return true;
            }

            if (!cache.TryGetCachedPage(this.PageNumber - 1, out var stream) || stream == null)
            {
                this.RenderContent();
                return false;
            }
            var bounds = AbsoluteLayout.GetLayoutBounds(this);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return false;
            }

            var needsViewportRendering = this.m_viewportManager.IsViewportRenderingRequired(this.PageNumber - 1);

            var image = new PdfPageContentView();
            AutomationProperties.SetIsInAccessibleTree(image, false);
            AbsoluteLayout.SetLayoutBounds(image, new Rect(Point.Zero, bounds.Size));
            image.Aspect = Aspect.Fill;
            DispatcherUtils.Dispatch(this, () =>
            {
                image.SetSource(stream);
                this.m_currentRenderedZoomfactor = Math.Max(1, zoomFactor);
                this.m_numberOfParts = Math.Max(this.m_numberOfParts, 1);
                if (this.Children.Count >= this.m_numberOfParts)
                {
                    this.Children.Insert(this.m_numberOfParts, image);
                }
                else
                {
                    this.Children.Add(image);
                }
                this.BusyIndicator?.CanShowBusy(false);
                if (needsViewportRendering)
                {
                    this.IsViewportRenderingRequired = true;
                    this.RenderViewportRegion();
                }
                IsContentRendered = true;
            });

            // Ensure annotation loading only runs when the content has been attached.
            if (this.IsContentRendered)
            {
                this.annotationsLoader?.RenderLinkAnnotations(this);
                this.InitializeAnnotationContainer();
                this.ContentRendered?.Invoke(this, EventArgs.Empty);
            }
            
            return true;
        }

        internal void AssignPdfPageCacheManager(PdfPageCacheManager? pdfPageCacheManager)
        {
            if (pdfPageCacheManager != null)
            {
                this.m_pdfPageCacheManager = pdfPageCacheManager;
            }
        }

        internal void AssignViewportManager(ViewportManager? viewportManager)
        {
            this.m_viewportManager = viewportManager;
        }

        internal void AddOrQueueFormWidget(Widget fieldWidget)
        {
            if (this.annotationContainer != null)
            {
                this.annotationContainer?.AddFormWidget(fieldWidget);
            }
            else
            {
                this.pendingFieldWidgets?.Add(fieldWidget);
            }
        }

        /// <summary>
        /// Adds a redaction mark to the specified PDF page.
        /// </summary>
        /// <param name="redactionMark">The redaction mark to add.</param>
        internal void AddRedactionMark(RedactionMark? redactionMark)
        {
            if (this.annotationContainer != null)
            {
                var view = this.annotationContainer.GetRedactionMarkView(redactionMark);
                if (view == null)
                {
                    this.annotationContainer.AddRedactionMark(redactionMark);
                }
            }
            else
            {
                this.pendingRedactionMarks.Add(redactionMark);
            }
        }

        private void AddPendingRedactionMarks()
        {
            if (this.pendingRedactionMarks?.Count > 0)
            {
                foreach (var redactionTextMark in this.pendingRedactionMarks)
                {
                    this.annotationContainer?.AddRedactionMark(redactionTextMark);
                }

                this.pendingRedactionMarks.Clear();
            }
        }

        internal void AddOrQueueAnnotation(Annotation? annotation)
        {
            if (this.annotationContainer != null)
            {
                this.annotationContainer?.AddAnnotation(annotation);
            }
            else
            {
                this.pendingAnnotations?.Add(annotation);
            }

            if (annotation is HighlightAnnotation or StrikeOutAnnotation or UnderlineAnnotation or SquigglyAnnotation)
            {
                this.ClearTextSelectionTraces();
            }
        }

        internal void UpdateInkEraserThickness()
        {
            if (this.annotationContainer != null)
            {
                this.annotationContainer?.InkEraserThicknessChanged();
            }
        }

        internal void EraseInkPoints(Annotation annotation, PointF touchPoint, float eraserThickness)
        {
            if (this.annotationContainer != null)
            {
                this.annotationContainer?.EraseInk(annotation, touchPoint, eraserThickness);
            }
        }

        internal void CheckPolylineOrPolygonTappedOnSamePage(int pageNumber)
        {
            if (annotationsLoader is not null)
            {
                if (annotationsLoader.IsPolylineOrPolygonStarted == false)
                {
                    annotationsLoader.IsPolylineOrPolygonStarted = true;
                    annotationsLoader.PreviouslyTappedPageNumber = pageNumber;
                    annotationsLoader.TappedOnSamePage = true;
                }
                else
                {
                    annotationsLoader.TappedOnSamePage = annotationsLoader.PreviouslyTappedPageNumber == pageNumber;
                }
            }
        }

        internal void ResetPolylineAndPolygonStatus()
        {
            if (annotationsLoader is not null)
            {
                annotationsLoader.IsPolylineOrPolygonStarted = false;
                annotationsLoader.TappedOnSamePage = false;
                annotationsLoader.PreviouslyTappedPageNumber = 0;
            }
        }

        internal bool GetPolylineOrPolygonTappedStatus()
        {
            return annotationsLoader is null ? false : annotationsLoader.TappedOnSamePage;
        }

        internal void RemoveRedactionMark(RedactionMark redactionMark)
        {
            this.annotationContainer?.RemoveRedactionMark(redactionMark);
        }

        internal void RemoveAnnotation(Annotation? annotation)
        {
            this.annotationContainer?.RemoveAnnotation(annotation);

            pendingAnnotations?.Remove(annotation);
        }

        internal void RemoveFormWidget(Widget? formWidget)
        {
            this.annotationContainer?.RemoveFormWidget(formWidget);
        }

        internal void SetAllowEditFormFields(bool value)
        {
            this.annotationContainer?.SetAllowEditFormFields(value);
        }

        internal void SelectAnnotation(Annotation? annotation)
        {
            this.annotationContainer?.SelectAnnotation(annotation);
            if (this.annotationContainer == null)
            {
                var eventArgs = new AnnotationEventArgs(annotation);
                this.annotationsLoader?.OnAnnotationSelected(eventArgs);
            }
        }

        internal void DeselectAnnotation(Annotation? annotation)
        {
            this.annotationContainer?.DeselectAnnotation(annotation);
        }

        internal void SelectFormField(SignatureFormField? field)
        {
            if (field == null || field.IsHidden == true || field.Widgets == null || field.Widgets.Count == 0)
            {
                return;
            }

            if (this.annotationContainer != null)
            {
                this.annotationContainer.SelectFormField(field);
            }
            else
            {
                this.pendingSignatureFormField = field;
            }
        }

        internal void DeselectFormField(SignatureFormField? field)
        {
            if (this.pendingSignatureFormField == field)
            {
                this.pendingSignatureFormField = null;
            }

            this.annotationContainer?.DeselectFormField(field);
        }

        internal void DeselectRedactionMark(RedactionMark? redactionMark)
        {
            this.annotationContainer?.DeselectRedactionMark(redactionMark);
        }

        internal void CloseAllComboBoxListView()
        {
            this.annotationContainer?.CloseAllComboBoxListView();
        }

        internal void UnfocusFormFields()
        {
            this.annotationContainer?.UnfocusFormFields();
        }

        internal void AssignAnnotationsLoader(AnnotationsLoader? annotationsLoader)
        {
            if (annotationsLoader != null)
            {
                this.annotationsLoader = annotationsLoader;
                this.annotationsLoader.PropertyChanged += this.AnnotationsLoader_PropertyChanged;
            }
        }

        private void AnnotationsLoader_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (this.annotationsLoader is not null
                && this.annotationContainer is not null)
            {
                switch (e.PropertyName)
                {
                    case nameof(this.annotationsLoader.AnnotationMode):
                        this.annotationContainer.SetAnnotationMode(this.annotationsLoader.AnnotationMode);
                        break;
                    case nameof(this.annotationsLoader.PageLayoutMode):
                        this.annotationContainer.PageLayoutMode = this.annotationsLoader.PageLayoutMode;
                        break;
                }
            }
        }

        internal bool IsSearchInProgress()
        {
            return this.m_documentManager != null && this.m_documentManager.annotationsLoader != null && this.m_documentManager.annotationsLoader.IsSearchStarted == true;
        }

        internal void RestrictSearchProcess(bool stopSearchProgress)
        {
            if (this.m_documentManager != null && this.m_documentManager.annotationsLoader != null)
            {
                this.m_documentManager.annotationsLoader.IsSearchStarted = stopSearchProgress;
            }
        }

        internal void AssignTextInfoManager(TextInfoManager? textInfoManager)
        {
            this.m_textInfoManager = textInfoManager;
        }

        internal void AssignDocumentManager(PdfDocumentManager? documentManager)
        {
            if (documentManager != null)
            {
                this.m_documentManager = documentManager;
                this.m_pageContentManager = documentManager.PageContentManager;
            }
        }

        internal async void RenderContent()
        {
            if (this.m_viewportManager == null)
            {
                return;
            }

            var bounds = AbsoluteLayout.GetLayoutBounds(this);
            double requiredZoomFactor;
            if (this.m_viewportManager.IsViewportRenderingRequired(this.PageNumber - 1))
            {
                this.IsViewportRenderingRequired = true;
                this.RenderViewportRegion();
                this.BusyIndicator?.CanShowBusy(false);
                requiredZoomFactor = 1.0;
                var image = this.GetContentView(new Rect(Point.Zero, bounds.Size), requiredZoomFactor);
                if (image != null)
                {
                    this.m_currentRenderedZoomfactor = requiredZoomFactor;
                    this.m_numberOfParts++;
                    this.Children.Insert(this.m_numberOfParts, image);
                }
            }
            else
            {
                // Viewport manager can be null if document is unloaded during rendering.
                if (this.m_viewportManager == null)
                {
                    return;
                }
                requiredZoomFactor = this.m_viewportManager.ZoomFactor;
                requiredZoomFactor = Math.Max(1, requiredZoomFactor);
                var image = await this.GetContentViewAsync(new Rect(Point.Zero, bounds.Size), requiredZoomFactor);

                if (image != null)
                {
                    this.m_currentRenderedZoomfactor = requiredZoomFactor;
                    this.m_numberOfParts++;
                    if (this.Children.Count >= this.m_numberOfParts)
                    {
                        this.Children.Insert(this.m_numberOfParts, image);
                    }
                    else
                    {
                        image.DisposeSource();
                    }
                }

                this.BusyIndicator?.CanShowBusy(false);
            }

            this.IsContentRendered = true;
            this.annotationsLoader?.RenderLinkAnnotations(this);

            this.InitializeAnnotationContainer();
            this.ContentRendered?.Invoke(this, EventArgs.Empty);
            this.SetTextInfoManager();
        }

        private void InitializeAnnotationContainer()
        {
            if (this.annotationContainer is null && this.annotationsLoader is not null && this.annotationsLoader.Settings is not null && this.m_redactionManager is not null)
            {
                this.annotationContainer = new AnnotationContainerExt(this.PageNumber, this.annotationsLoader.Settings);
                this.annotationContainer.RedactionSettings = this.m_redactionManager.RedactionSettings;
                if (this.m_viewportManager != null)
                {
                    this.annotationContainer.AssignViewportManager(this.m_viewportManager);
                    this.m_viewportManager.ZoomStarted += this.OnZoomStarted;
                    this.m_viewportManager.ZoomEnded += this.OnZoomEnded;
                    this.m_viewportManager.ZoomChanged += this.OnZoomChanged;
                }

                this.annotationContainer.RedactionMarkAdded += this.AnnotationContainer_RedactionMarkAdded;
                this.annotationContainer.RedactionMarkRemoved += this.AnnotationContainer_RedactionMarkRemoved;
                this.annotationContainer.AnnotationViewAdded += this.AnnotationContainer_AnnotationAdded;
                this.annotationContainer.AnnotationViewSelected += this.AnnotationContainer_AnnotationSelected;
                this.annotationContainer.AnnotationViewDeselected += this.AnnotationContainer_AnnotationDeselected;
                this.annotationContainer.AnnotationViewEdited += this.AnnotationContainer_AnnotationEdited;
                this.annotationContainer.InkErased += this.AnnotationContainer_InkErased;
                this.annotationContainer.AnnotationDragBegan += this.AnnotationContainer_AnnotationDragBegan;
                this.annotationContainer.AnnotationDragEnded += this.AnnotationContainer_AnnotationDragEnded;
                this.annotationContainer.Tapped += this.AnnotationContainer_Tapped;
                this.annotationContainer.Touched += this.AnnotationContainer_Touched;
                this.annotationContainer.OnTapToAddSignature += this.AnnotationContainer_OnTapToAddSignature;
                this.annotationContainer.TextFormFieldTapped += this.AnnotationContainer_TextFormFieldTapped;
                this.annotationContainer.SignedSignatureFieldTapped += this.AnnotationContainer_SignedSignatureFieldTapped;
                this.annotationContainer.SetAllowEditFormFields(this.annotationsLoader.AllowEditFormFields);

                this.Children.Add(this.annotationContainer);

                if (this.annotationsLoader.AnnotationMode != AnnotationMode.Ink)
                {
                    this.annotationContainer.SetAnnotationMode(this.annotationsLoader.AnnotationMode);
                }
                else
                {
                    var unconfirmedInk = this.annotationsLoader.UnconfirmedInks?.Where(ink => ink.PageNumber == this.PageNumber).FirstOrDefault();
                    this.annotationContainer.SetAnnotationMode(this.annotationsLoader.AnnotationMode, unconfirmedInk);
                }

                this.AddPendingFormWidgets();

                if (this.pendingSignatureFormField != null)
                {
                    this.annotationContainer.SelectFormField(this.pendingSignatureFormField);
                    this.pendingSignatureFormField = null;
                }

                this.AddPendingAnnotations();
                this.AddPendingRedactionMarks();

                if (this.m_redactionManager != null && this.m_redactionManager.RedactionMode == RedactionMode.Rect)
                {
                    this.annotationContainer?.StartDrawingRedaction();
                }

                if (this.m_redactionManager != null && this.m_redactionManager.RedactionMarks != null)
                {
                    foreach (var redactionMark in this.m_redactionManager.RedactionMarks)
                    {
                        if (redactionMark.PageNumber == this.PageNumber)
                        {
                            this.AddRedactionMark(redactionMark);
                        }
                    }
                }
            }
        }

        private void AnnotationContainer_SignedSignatureFieldTapped(object? sender, SignatureFormField signatureField)
        {
            this.annotationsLoader?.OnSignedSignatureFieldTapped(this, signatureField);
        }

        private void AnnotationContainer_RedactionMarkRemoved(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null || this.m_redactionManager == null)
            {
                return;
            }

            this.m_redactionManager.OnRedactionMarkRemoved(e);
        }

        private void AnnotationContainer_RedactionMarkAdded(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null || this.m_redactionManager == null)
            {
                return;
            }

            this.m_redactionManager?.OnRedactionMarkAdded(e);
        }

        private void AnnotationContainer_TextFormFieldTapped(object? sender, TapEventArgs e)
        {
            this.annotationsLoader?.OnTextFormFieldTapped(this, e);
        }

        private void AddPendingFormWidgets()
        {
            if (this.pendingFieldWidgets?.Count > 0)
            {
                foreach (var fieldWidget in this.pendingFieldWidgets)
                {
                    this.annotationContainer?.AddFormWidget(fieldWidget);
                }

                this.pendingFieldWidgets.Clear();
            }
        }

        private void AddPendingAnnotations()
        {
            if (this.pendingAnnotations?.Count > 0)
            {
                foreach (var annotation in this.pendingAnnotations)
                {
                    this.annotationContainer?.AddAnnotation(annotation);
                }

                this.pendingAnnotations.Clear();
            }
        }

        private void AnnotationContainer_OnTapToAddSignature(object? sender, TapEventArgs e)
        {
            var tapPoint = e.TapPoint;

            var factor = this.m_documentManager is not null ? this.m_documentManager.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier;
            var zoomFactor = this.m_viewportManager is not null ? this.m_viewportManager.ZoomFactor : AnnotationConstants.ZoomFactor;

            var x = (float)(tapPoint.X / (zoomFactor * factor));
            var y = (float)(tapPoint.Y / (zoomFactor * factor));
            var point = new Syncfusion.Drawing.PointF(x, y);

            this.annotationsLoader?.OnTapToAddSignature(this.PageNumber, point, zoomFactor);
        }

        internal void InvokeContentRendered()
        {
            this.ContentRendered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets text information manager to enable text select and search functionalities.
        /// </summary>
        internal void SetTextInfoManager()
        {
            if (this.m_textInfoManager is null || !this.m_textInfoManager.EnableTextSelection)
            {
                return;
            }

            this.m_textInfoManager.StoreTextAsync(this.PageNumber);
            this.m_textInfoManager.SelectionInfoChanged += OnTextSelectionInfoChanged;
        }

        /// <summary>
        /// Handle the touch action and update the value when the pointer is pressed or pointer moved action occurs
        /// </summary>
        /// <param name="e">Contains the event data</param>
        private void AnnotationContainer_Touched(object? sender, PointerEventArgs e)
        {
            this.OnTouch(e);
        }

        ///<summary>
        /// Handle the tapped event on Control and update the value
        /// </summary>
        /// <param name="e">Contains the event data</param>
        private void AnnotationContainer_Tapped(object? sender, TapEventArgs e)
        {
            this.OnTap(e);
        }

        /// <summary>
        /// Determines whether a tap event should be interpreted as a link tap.
        /// </summary>
        /// <param name="e">The tap event arguments.</param>
        /// <returns>True if a link should be invoked; otherwise, false.</returns>
        internal bool OnTapped(TapEventArgs e)
        {
            this.annotationsLoader?.OnPageTapped(this);
            if (this.annotationsLoader?.AnnotationMode == AnnotationMode.None && this.m_redactionManager is not null && this.m_redactionManager.RedactionMode == RedactionMode.None)
            {
                var scaledPoint = e.TapPoint;
                var touchedLinkViews = this.Children.Where(child =>
                {
                    if (child is LinkView linkView && linkView.Bounds.Contains(scaledPoint))
                    {
                        return true;
                    }

                    return false;
                });

                var filteredViews = new List<LinkView>();
                foreach (var view in touchedLinkViews)
                {
                    if (view is LinkView linkView)
                    {
                        filteredViews.Add(linkView);
                    }
                }

                if (filteredViews != null && filteredViews.Count() > 0)
                {
                    var lastLink = filteredViews.LastOrDefault();
                    if (lastLink != null)
                    {
                        this.annotationsLoader.OnLinkTapped(lastLink);
                        return true;
                    }
                }
            }

            return false;
        }

        internal void AreaRedactionCompleted()
        {
            this.m_viewportManager?.RequestToResumeScroll();
        }

        internal void OnFormFieldTapped(Widget fieldItem)
        {
            this.annotationsLoader?.OnFormFieldTapped(fieldItem);
        }

        private void AnnotationContainer_AnnotationDeselected(object? sender, AnnotationViewEventArgs? e)
        {
            if (e is not null && e.AnnotationView is IAnnotationView annotationView && annotationView.Annotation.Hidden != true)
            {
                annotationView.Annotation.IsSelected = false;
                if (annotationView.Annotation is StickyNoteAnnotation stickyNoteAnnotation)
                {
                    stickyNoteAnnotation.Unfocus();
                }
                var args = new AnnotationEventArgs(annotationView.Annotation);
                this.annotationsLoader?.OnAnnotationDeselected(args);
            }
            else
            {
                if (e is not null && e.AnnotationView is RedactionMarkView redactionMarkView)
                {
                    var redactionMarkArgs = new RedactionEventArgs(redactionMarkView.RedactionMark);
                    this.m_redactionManager?.OnRedactionMarkDeselected(redactionMarkArgs);
                }
            }
        }

        private void AnnotationContainer_InkErased(object? sender, InkErasedEventArgs e)
        {
            int i = 0;
            foreach (InkDrawableView inkDrawableView in e.ErasedInkViews)
            {
                if ((inkDrawableView as IAnnotationView)?.Annotation is InkAnnotation annotation)
                {
                    annotation.PointsCollection = e.NewValue[i];
                }
                i++;
            }
            this.annotationsLoader?.OnInkErased(e);
        }

        private void AnnotationContainer_AnnotationEdited(object? sender, AnnotationViewEditedEventArgs? e)
        {
            if (this.m_documentManager == null)
            {
                return;
            }
            var factor = (float)this.m_documentManager.PageSizeMultiplier;
            var zoomFactor = this.m_viewportManager is not null ? this.m_viewportManager.ZoomFactor : AnnotationConstants.ZoomFactor;
            if (e.AnnotationView is IAnnotationView annotationView)
            {
                var oldValue = (Rect)e.OldValue;
                var newValue = (Rect)e.NewValue;
                var margin = CalculateTotalMargin(annotationView, factor);
                var x = (oldValue.X - margin) / factor;
                var y = (oldValue.Y - margin) / factor;
                var width = (oldValue.Width + margin * 2) / factor;
                var height = (oldValue.Height + margin * 2) / factor;
                oldValue = new Rect(x, y, width, height);
                x = (newValue.X - margin) / factor;
                y = (newValue.Y - margin) / factor;
                if (zoomFactor >= 1 && annotationView.Annotation is not StampAnnotation && annotationView.Annotation is not StickyNoteAnnotation)
                {
                    width = (((newValue.Width) / zoomFactor) + margin * 2) / factor;
                    height = ((newValue.Height / zoomFactor) + margin * 2) / factor;
                }
                else
                {
                    width = (newValue.Width + margin * 2) / factor;
                    height = (newValue.Height + margin * 2) / factor;
                }
                newValue = new Rect(x, y, width, height);
                this.UpdateAnnotationBounds(annotationView, oldValue, newValue, factor);
            }
        }

        internal void InitializeAreaSelection()
        {
            this.annotationContainer?.StartDrawingRedaction();
        }

        private double CalculateTotalMargin(IAnnotationView annotationView, float factor)
        {
            int margin = AnnotationConstants.SelectionBorderMargin;
            double borderWidth = 0;
            if (annotationView.Annotation is ShapeAnnotation shapeAnnotation)
            {
                borderWidth = shapeAnnotation.BorderWidth;
            }
            else if (annotationView.Annotation is InkAnnotation inkAnnotation)
            {
                borderWidth = inkAnnotation.BorderWidth;
            }

            return ((borderWidth) / 2) * factor - margin;
        }


        private void UpdateAnnotationBounds(IAnnotationView annotationView, Rect oldBounds, Rect newBounds, float factor)
        {
            if (annotationView.Annotation is LineAnnotation lineAnnotation && annotationView is ShapeDrawableView shapeDrawableView
                && (oldBounds.Width != newBounds.Width || oldBounds.Height != newBounds.Height))
            {
                float[] linePoint = new[] { shapeDrawableView.LinePoints[0] / factor, shapeDrawableView.LinePoints[1] / factor, shapeDrawableView.LinePoints[2] / factor, shapeDrawableView.LinePoints[3] / factor };
                lineAnnotation.Points = linePoint;
            }
            else if (annotationView is ShapeDrawableView polyShapeView && (annotationView.Annotation is PolylineAnnotation || annotationView.Annotation is PolygonAnnotation))
            {
                this.UpdatePolylineOrPolygonAnnotationBounds(annotationView, polyShapeView, factor);
            }
            else
            {
                this.UpdateOtherAnnotationBounds(annotationView, newBounds);
            }
        }

        private void UpdatePolylineOrPolygonAnnotationBounds(IAnnotationView annotationView, ShapeDrawableView shapeDrawableView, float factor)
        {
            var points = new List<PointF>();
            if (shapeDrawableView.PolylinePoints != null)
            {
                for (int i = 0; i < shapeDrawableView.PolylinePoints.Count; i++)
                {
                    points.Add(new PointF(shapeDrawableView.PolylinePoints[i].X / factor, shapeDrawableView.PolylinePoints[i].Y / factor));
                }
            }

            if (annotationView.Annotation is PolylineAnnotation polylineAnnotation)
            {
                polylineAnnotation.Points = points;
            }
            else if (annotationView.Annotation is PolygonAnnotation polygonAnnotation)
            {
                polygonAnnotation.Points = points;
            }
        }

        private void UpdateOtherAnnotationBounds(IAnnotationView annotationView, Rect newBounds)
        {
            if (annotationView.Annotation is InkAnnotation inkAnnotation)
            {
                inkAnnotation.Bounds = newBounds;
            }
            else if (annotationView.Annotation is ShapeAnnotation shapeAnnotation)
            {
                shapeAnnotation.Bounds = newBounds;
            }
            else if (annotationView.Annotation is StampAnnotation stampAnnotation)
            {
                stampAnnotation.Bounds = newBounds;
            }
            else if (annotationView.Annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                stickyNoteAnnotation.Bounds = newBounds;
            }
            else if (annotationView.Annotation is FreeTextAnnotation freeTextAnnotation)
            {
                freeTextAnnotation.Bounds = newBounds;
            }
        }

        private void AnnotationContainer_AnnotationSelected(object? sender, AnnotationViewEventArgs? e)
        {
            if (e.AnnotationView is IAnnotationView annotationView && annotationView.Annotation != null && annotationView.Annotation.Hidden != true)
            {
                var args = new AnnotationEventArgs(annotationView.Annotation);
                annotationView.Annotation.IsSelected = true;
                this.annotationsLoader?.OnAnnotationSelected(args);
            }
            else if (e.AnnotationView is RedactionMarkView redactionMarkView && redactionMarkView.RedactionMark != null)
            {
                var redactionMarkArgs = new RedactionEventArgs(redactionMarkView.RedactionMark);
                this.m_redactionManager?.OnRedactionMarkSelected(redactionMarkArgs);
            }
        }

        private void AnnotationContainer_AnnotationDragEnded(object? sender, PointerEventArgs e)
        {
            this.annotationsLoader?.RequestPanModeChange(true, e.PointerDeviceType);

            if (this.annotationContainer != null)
            {
                this.annotationContainer.IsDrawingInProgress = false;
            }
        }

        private void AnnotationContainer_AnnotationDragBegan(object? sender, PointerEventArgs e)
        {
            if (this.annotationsLoader != null)
            {
                if (this.annotationsLoader.AnnotationMode == AnnotationMode.Ink)
                {
                    this.annotationsLoader.EndInkSession(this.PageNumber);
                }
                this.annotationsLoader.RequestPanModeChange(false, e.PointerDeviceType);
            }

            if (this.annotationContainer != null)
            {
                this.annotationContainer.IsDrawingInProgress = true;
            }
        }

        internal void UpdateAnnotationView(Annotation? annotation, string propertyToUpdate)
        {
            this.annotationContainer?.UpdateAnnotationView(annotation, propertyToUpdate);

            if (this.annotationContainer is null)
            {
                annotation?.SetMarkAnnotationViewDirty(false);
            }
        }

        internal void ResetInkCanvas()
        {
            this.annotationContainer?.ResetInkCanvas();
        }

        internal void ClearUnConfirmedInk()
        {
            this.annotationContainer?.ClearUnConfirmedInk();
        }

        private void AnnotationContainer_AnnotationAdded(object? sender, AnnotationViewEventArgs? e)
        {
            if (e.AnnotationView is IAnnotationView annotationView)
            {
                annotationView.Annotation.PageNumber = this.PageNumber;
                this.annotationsLoader?.OnAnnotationAdded(annotationView.Annotation);
            }
        }

        internal void RefreshContent()
        {
            if (this.m_viewportManager == null)
            {
                return;
            }

            if (this.m_viewportManager.IsViewportRenderingRequired(this.PageNumber - 1))
            {
                this.RefreshViewportContent();
            }
            else
            {
                this.RefreshFullPageContent();
            }
        }

        internal void ReloadText(int pageNumber)
        {
            if (this.m_textInfoManager == null)
            {
                return;
            }

            this.m_textInfoManager.ClearTextCache(pageNumber);
            this.m_textInfoManager.StoreTextAsync(pageNumber);
        }

        internal void RefreshLinkViews()
        {
            if (this.annotationsLoader != null)
            {
                this.RemoveLinkAnnotations();
                this.annotationsLoader.RenderLinkAnnotations(this);
            }
        }

        private void RefreshViewportContent()
        {
            if (m_currentViewportBounds.IsEmpty == false)
            {
                m_currentViewportBounds = Rect.Zero;
            }

            IsViewportRenderingRequired = true;
        }

        private void RefreshFullPageContent()
        {
            if (this.m_pageContentManager == null || this.m_viewportManager == null)
            {
                return;
            }

            IsViewportRenderingRequired = false;
            DispatcherUtils.Dispatch(this, () =>
            {
                this.RemoveImage(this.CurrentViewportContent);
            });

            double requiredZoomFactor = Math.Max(1, this.m_viewportManager.ZoomFactor);

            if (this.IsRenderingRequiredAfterApplyingRedaction == true || requiredZoomFactor != m_currentRenderedZoomfactor)
            {
                var bounds = AbsoluteLayout.GetLayoutBounds(this);
                var pageStream = this.m_pageContentManager.GetPage(this.PageNumber - 1, bounds.Size, requiredZoomFactor);

                if (pageStream != null && this.Children.Count > this.m_numberOfParts && this.Children[this.m_numberOfParts] is PdfPageContentView image)
                {
                    this.m_currentRenderedZoomfactor = requiredZoomFactor;
                    AbsoluteLayout.SetLayoutBounds(image, new Rect(Point.Zero, bounds.Size));

                    DispatcherUtils.Dispatch(this, () =>
                    {
                        image.SetSource(pageStream);
                    });
                }
            }
        }

        internal async void RenderViewportRegion()
        {
            if (this.m_viewportManager == null)
            {
                return;
            }

            if (this.m_viewportManager.CurrentViewportInfo == null)
            {
                return;
            }

            if (!this.m_viewportManager.CurrentViewportInfo.ContainsKey(this.PageNumber - 1))
            {
                return;
            }

            Rect bounds = this.m_viewportManager.CurrentViewportInfo[this.PageNumber - 1];

            // Condition is added to avoid rendering the viewport region if the bounds are same
            if (this.m_currentViewportBounds != bounds)
            {
                this.m_currentViewportBounds = bounds;
            }
            else
            {
                return;
            }

            // This side gap is to align page with respect to horizontal mode in LTR and RTL.
            double sideGap = 0;
            if (this.m_documentManager != null && this.m_viewportManager.PagesBoundsInfo != null && this.m_viewportManager.PagesBoundsInfo.ContainsKey(this.PageNumber - 1))
            {
                sideGap = (this.m_documentManager.MaxPageWidth - this.m_viewportManager.PagesBoundsInfo[this.PageNumber - 1].Width) / 2;
            }
            bounds.X -= sideGap;
            var image = await this.GetContentWithRegionAsync(bounds, this.m_viewportManager.ZoomFactor, true);
            DispatcherUtils.Dispatch(this, () =>
            {
                this.RemoveImage(this.CurrentViewportContent);
                if (image != null && m_numberOfParts + 1 >= 0 && m_numberOfParts + 1 <= this.Children.Count)
                {
                    this.Children.Insert(this.m_numberOfParts + 1, image);
                }

                this.CurrentViewportContent = image;
            });
        }

        internal void ClearAnnotationContainerInstance()
        {
            if (this.annotationContainer != null)
            {
                this.annotationContainer = null;
            }
        }

        internal void ClearAnnotationContainer()
        {
            if (this.annotationContainer != null && this.Children.Contains(this.annotationContainer))
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (this.annotationContainer.Children.Count > 0)
                    {
                        for (int i = 0; i < this.annotationContainer.Children.Count; i++)
                        {
                            var annotationContainerChildren = this.annotationContainer.Children[i];
                            if (annotationContainerChildren is StampAnnotationView stampAnnotationView)
                            {
                                stampAnnotationView.RemoveChildren();
                            }
                            else if (annotationContainerChildren is TextBoxWidgetView textBoxWidgetView)
                            {
                                textBoxWidgetView.Dispose();
                            }
                        }
                        this.annotationContainer.Children.Clear();
                    }
                });
            }
        }

        internal void RemoveContent()
        {
            this.IsViewportRenderingRequired = false;
            this.m_currentViewportBounds = Rect.Zero;
            if (this.Children.Count > this.m_numberOfParts)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    for (int i = this.m_numberOfParts; i >= 1; i--)
                    {
                        if (this.Children[i] is PdfPageContentView image)
                        {
                            this.RemoveImage(image);
                        }
                    }

                    this.m_currentRenderedZoomfactor = -1;
                });

                this.m_numberOfParts = 0;
            }

            this.m_pageRenderingCancellation?.Cancel();

            DispatcherUtils.Dispatch(this, () =>
            {
                this.RemoveImage(this.CurrentViewportContent);
                if (this.annotationContainer != null && this.Children.Contains(this.annotationContainer))
                {
                    this.ClearAnnotationContainer();
                    this.Children.Remove(this.annotationContainer);
                }
            });

            this.RemoveLinkAnnotations();
            this.RemoveSelectionEnds();
        }

        private void RemoveLinkAnnotations()
        {
            if (this.Children.Count > 0)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    for (int i = this.Children.Count - 1; i >= 1; i--)
                    {
                        if (this.Children[i] is LinkView view)
                        {
                            this.Children.Remove(view);
                        }
                    }
                });
            }
        }

        internal void Unload()
        {
            this.RemoveContent();
            this.m_pageRenderingCancellation?.Dispose();
            this.m_pageRenderingCancellation = null;
            this.RemoveBusyIndicator();
            this.ClearAllTraces();
            this.ClearPendingItems();
            this.Children.Clear();
            this.UnsubscribeAnnotationContainerEvents();
            this.UnsubscribeViewportManagerEvents();
            this.UnsubscribeTextInfoManagerEvents();
            this.m_viewportManager = null;
            this.m_documentManager = null;
            this.m_pdfPageCacheManager = null;
            this.UnsubscribeAnnotationsLoaderEvents();
        }

        private void UnsubscribeAnnotationsLoaderEvents()
        {
            if (this.annotationsLoader != null)
            {
                this.annotationsLoader.PropertyChanged -= this.AnnotationsLoader_PropertyChanged;
                this.annotationsLoader = null;
            }
        }

        private void RemoveBusyIndicator()
        {
            if (this.BusyIndicator != null)
            {
                this.Children.Remove(this.BusyIndicator);
                this.BusyIndicator.Handler = null;
                this.BusyIndicator = null;
            }
        }

        private void ClearAllTraces()
        {
            this.ClearSearchRectangles();
            this.ClearTextSelectionTraces();
            this.ClearContextMenu();
            this.IsContentRendered = false;
        }

        private void ClearPendingItems()
        {
            this.pendingAnnotations?.Clear();
            this.pendingFieldWidgets?.Clear();
            this.pendingSignatureFormField = null;
        }

        private void UnsubscribeTextInfoManagerEvents()
        {
            if (this.m_textInfoManager != null)
            {
                this.m_textInfoManager.SelectionInfoChanged -= this.OnTextSelectionInfoChanged;
                this.m_textInfoManager = null;
            }
        }

        private void UnsubscribeViewportManagerEvents()
        {
            if (this.m_viewportManager != null)
            {
                this.m_viewportManager.ZoomStarted -= this.OnZoomStarted;
                this.m_viewportManager.ZoomEnded -= this.OnZoomEnded;
                this.m_viewportManager.ZoomChanged -= this.OnZoomChanged;
            }
        }

        private void UnsubscribeAnnotationContainerEvents()
        {
            if (this.annotationContainer != null)
            {
                for (int i = 0; i < this.annotationContainer.Children.Count; i++)
                {
                    if (this.annotationContainer.Children[i] != null && this.annotationContainer.Children[i] is TextBoxWidgetView textBoxWidgetView)
                    {
                        textBoxWidgetView.Dispose();
                    }
                    else if (this.annotationContainer.Children[i] is ComboBoxWidgetView comboBoxWidgetView)
                    {
                        comboBoxWidgetView.Dispose();
                    }
                    else if (this.annotationContainer.Children[i] is CheckboxWidgetView checkboxWidgetView)
                    {
                        checkboxWidgetView.Dispose();
                    }
                    else if (this.annotationContainer.Children[i] is RadioButtonWidgetView radioButtonWidgetView)
                    {
                        radioButtonWidgetView.Dispose();
                    }
                    else if (this.annotationContainer.Children[i] is ButtonItemView buttonItemView)
                    {
                        buttonItemView.Dispose();
                    }
                }

                this.annotationContainer.Children.Clear();
                this.annotationContainer.RedactionMarkAdded -= this.AnnotationContainer_RedactionMarkAdded;
                this.annotationContainer.RedactionMarkRemoved -= this.AnnotationContainer_RedactionMarkRemoved;
                this.annotationContainer.AnnotationViewAdded -= this.AnnotationContainer_AnnotationAdded;
                this.annotationContainer.AnnotationViewSelected -= this.AnnotationContainer_AnnotationSelected;
                this.annotationContainer.AnnotationViewDeselected -= this.AnnotationContainer_AnnotationDeselected;
                this.annotationContainer.AnnotationViewEdited -= this.AnnotationContainer_AnnotationEdited;
                this.annotationContainer.InkErased -= this.AnnotationContainer_InkErased;
                this.annotationContainer.AnnotationDragBegan -= this.AnnotationContainer_AnnotationDragBegan;
                this.annotationContainer.AnnotationDragEnded -= this.AnnotationContainer_AnnotationDragEnded;
                this.annotationContainer.Tapped -= this.AnnotationContainer_Tapped;
                this.annotationContainer.Touched -= this.AnnotationContainer_Touched;
                this.annotationContainer.OnTapToAddSignature -= this.AnnotationContainer_OnTapToAddSignature;
                this.annotationContainer.TextFormFieldTapped -= this.AnnotationContainer_TextFormFieldTapped;
                this.annotationContainer.SignedSignatureFieldTapped -= this.AnnotationContainer_SignedSignatureFieldTapped;

                this.annotationContainer.Handler = null;
                this.annotationContainer = null;
            }
        }

        internal void UnloadForCurrentPage()
        {
            this.RemoveContent();

            // Clears the busy indicator animation.
            if (this.BusyIndicator != null)
            {
                this.Children.Remove(this.BusyIndicator);
                this.BusyIndicator.Handler = null;
                this.BusyIndicator = null;
            }

            if (this.m_viewportManager != null)
            {
                this.m_viewportManager.ZoomStarted -= this.OnZoomStarted;
                this.m_viewportManager.ZoomEnded -= this.OnZoomEnded;
                this.m_viewportManager.ZoomChanged -= this.OnZoomChanged;
                this.m_viewportManager = null;
            }

            if (this.m_redactionManager != null)
            {
                this.m_redactionManager = null;
            }

            if (this.m_textInfoManager != null)
            {
                this.m_textInfoManager.SelectionInfoChanged -= OnTextSelectionInfoChanged;
                this.m_textInfoManager = null;
            }

            if (this.annotationsLoader != null)
            {
                this.annotationsLoader.PropertyChanged -= this.AnnotationsLoader_PropertyChanged;
                this.annotationsLoader = null;
            }
        }

        /// <summary>
        /// Add search highlight over the page.
        /// </summary>
        /// <param name="matches">List of matched rectangle.</param>
        internal void AddSearchHighlights(List<Rect> matches, Color highlightColor)
        {
            if (matches == null || matches.Count == 0)
            {
                return;
            }

            if (this.m_searchRectangles != null && this.m_searchRectangles.Count > 0)
            {
                return;
            }

            this.m_searchRectangles = new List<Microsoft.Maui.Controls.Shapes.Rectangle>();

            for (int i = 0; i < matches.Count; i++)
            {
                Microsoft.Maui.Controls.Shapes.Rectangle searchRect = new Microsoft.Maui.Controls.Shapes.Rectangle()
                {
                    BackgroundColor = highlightColor
                };

                AbsoluteLayout.SetLayoutBounds(searchRect, matches[i]);
                this.Children.Add(searchRect);
                this.m_searchRectangles.Add(searchRect);
            }
        }

        /// <summary>
        /// Clear search highlights over the page.
        /// </summary>
        internal void ClearSearchRectangles()
        {
            if (this.m_searchRectangles == null)
            {
                return;
            }

            for (int i = 0; i < this.m_searchRectangles.Count; i++)
            {
                this.Children.Remove(this.m_searchRectangles[i]);
            }

            this.m_searchRectangles?.Clear();
            this.m_searchRectangles = null;
        }

        /// <summary>
        /// Add selection highlights over the text in the page.
        /// </summary>
        /// <param name="selectionRectangles">List of selection rectangle</param>
        internal void AddSelectionHighlights(List<Rect> selectionRectangles)
        {
            if (selectionRectangles == null || selectionRectangles.Count == 0)
            {
                return;
            }

            if (this.m_selectionRectangles != null && this.m_selectionRectangles.Count > 0)
            {
                return;
            }

            this.m_selectionRectangles = new List<Microsoft.Maui.Controls.Shapes.Rectangle>();

            for (int i = 0; i < selectionRectangles.Count; i++)
            {
                if (selectionRectangles[i].IsEmpty)
                {
                    return;
                }

                Microsoft.Maui.Controls.Shapes.Rectangle selectionRect = new Microsoft.Maui.Controls.Shapes.Rectangle()
                {
                    BackgroundColor = this.m_textInfoManager?.Settings?.HighlightColor,
                };

                AbsoluteLayout.SetLayoutBounds(selectionRect, selectionRectangles[i]);
                this.Children.Add(selectionRect);
                this.m_selectionRectangles.Add(selectionRect);
            }
        }

        /// <summary>
        /// Clear selection highlights on the text in the page.
        /// </summary>
        internal void ClearSelectionRectangles()
        {
            if (this.m_selectionRectangles == null)
            {
                return;
            }

            foreach (var selection in this.m_selectionRectangles)
            {
                this.Children.Remove(selection);
            }

            this.m_selectionRectangles.Clear();
            this.m_selectionRectangles = null;
        }

        /// <summary>
        /// Highlight the specified text match with passed color.
        /// </summary>
        /// <param name="matchIndex">This match index of the match rectangle.</param>
        /// <param name="highlightColor">New highlight color.</param>
        internal void ChangeMatchColor(int matchIndex, Color highlightColor)
        {
            if (this.m_searchRectangles != null && this.m_searchRectangles.Count > matchIndex)
            {
                this.m_searchRectangles[matchIndex].Fill = highlightColor;
            }
        }

        /// <summary>
        /// Method called when press the pdf page.
        /// </summary>
        ///  <param name="e">Contains the event data</param>
        public void OnLongPress(LongPressEventArgs e)
        {
            this.HandleAnnotationContainerLongPress(e);
            this.HandleTextSelectionLongPress(e);
        }

        private void HandleAnnotationContainerLongPress(LongPressEventArgs e)
        {
            if (this.annotationContainer != null)
            {
                var touchPoint = e.TouchPoint;
                if (this.annotationsLoader != null &&
                ((annotationContainer.SelectedAnnotationView is IAnnotationView annotationView
                 && annotationView is VisualElement visualElement
                 && !visualElement.Bounds.Contains(touchPoint))
                || annotationContainer.SelectedAnnotationView is null))
                {
                    this.annotationsLoader?.OnPageTapped(this);
                }
            }
        }

        private void HandleTextSelectionLongPress(LongPressEventArgs e)
        {
            if (this.m_documentManager != null
                && this.m_textInfoManager != null
                && (!this.m_textInfoManager.EnableTextSelection
                    || (this.annotationsLoader != null && annotationsLoader.AnnotationMode != AnnotationMode.None)
                    || (this.m_redactionManager != null && this.m_redactionManager.RedactionMode != RedactionMode.None)))
            {
                return;
            }

            this.longPressedPoint = e.TouchPoint;
            if (this.m_textInfoManager == null)
            {
                return;
            }

            this.ClearTextSelectionTraces();
            this.InitiateSelectText(this.longPressedPoint, true);
        }

        /// <summary>
        /// Method called when annotation container is tapped.
        /// </summary>
        /// <param name="eventArgs">Contains the event args.</param>
        public void OnTap(TapEventArgs eventArgs)
        {
            var tapPoint = eventArgs.TapPoint;
            var touchedViews = this.Children.Where(child =>
            {
                if (child is LinkView view)
                {
                    if (view.Bounds.Contains(tapPoint) && (view.Uri != null || view.DestinationPageNumber > 0))
                    {
                        return true;
                    }
                }

                return false;
            });
            if (touchedViews != null && touchedViews.Count() > 0 && this.annotationsLoader?.AnnotationMode == AnnotationMode.None)
            {
                var touchedView = touchedViews.LastOrDefault();
                if (touchedView != null)
                {
                    if (touchedView is LinkView linkView)
                    {
                        this.annotationsLoader?.OnLinkTapped(linkView);
                    }
                }
            }

            if (this.ShouldResumeScroll())
            {
                this.m_viewportManager?.RequestToResumeScroll();
            }

            if ((this.TextSelectionContextMenu?.Content as Grid)?.Bounds.Contains(tapPoint) == true
                || this.IsZoomStarted == true)
            {
                return;
            }

            this.ClearTextSelectionTraces();
            this.ClearContextMenu();
            this.ClearSelectionRectangles();
        }

        /// <summary>
        /// Method called when annotation container is touched.
        /// </summary>
        /// <param name="e">Contains the event args.</param>
        public void OnTouch(PointerEventArgs e)
        {
            if (this.m_textInfoManager?.EnableTextSelection == false)
            {
                return;
            }

            if (this.annotationContainer != null && this.annotationContainer.PageLayoutMode == PageLayoutMode.Single && this.isDoubleTapInProgress)
            {
                this.PointerPressedPosition = null;
                return;
            }

            var touchPoint = e.TouchPoint;

            if (this.contextMenuBounds.Contains(touchPoint) || this.IsZoomStarted == true)
            {
                return;
            }

            if (this.m_textInfoManager == null)
            {
                return;
            }

            if ((this.annotationsLoader != null && (this.annotationsLoader.IsTextMarkupAnnotationMode || this.annotationsLoader.AnnotationMode == AnnotationMode.None)) || (this.m_redactionManager != null && this.m_redactionManager.RedactionMode == RedactionMode.Text))
            {
                // Handling the released and pressedmoved actions in pdfpageview itself.

                TelemetryManager.LogTelemetry("Text Selection");
                this.HandleReleasedAction(e);
                this.HandlePressAndMoveAction(e, touchPoint);
            }
        }

        /// <summary>
        /// Handles the release action.
        /// </summary>
        /// <param name="e">Pointer released arguments.</param>
        private void HandleReleasedAction(PointerEventArgs e)
        {
            if (e.Action == PointerActions.Released)
            {
                this.PointerPressedPosition = null;
                this.IsSelectionStartBubblePressed = false;
                this.IsSelectionEndBubblePressed = false;

                // To clear the traces in multi selection while release our finger in single mode.
                if (this.m_textInfoManager != null && this.m_textInfoManager.CurrentSelectionPageNumber == this.PageNumber)
                {
                    this.m_textInfoManager.InformSelectionChanged();
                }

                this.m_viewportManager?.RequestToResumeScroll();
            }
        }

        /// <summary>
        /// Handles the press and move action.
        /// </summary>
        /// <param name="e">Pointer arguments.</param>
        /// <param name="touchPoint">Point of touch.</param>
        private void HandlePressAndMoveAction(PointerEventArgs e, Point touchPoint)
        {
            if (e.PointerDeviceType == PointerDeviceType.Mouse && e.Action == PointerActions.Pressed)
            {
                this.CheckBubblesPressed(touchPoint);
            }

            if (e.PointerDeviceType == PointerDeviceType.Touch || (this.annotationsLoader is not null && this.annotationsLoader.IsTextMarkupAnnotationMode) || (this.m_redactionManager is not null && this.m_redactionManager.RedactionMode == RedactionMode.Text))
            {
                this.HandleTextSelection(e.Action, touchPoint);
            }
            else if (this.SelectionEndHelper != null && this.SelectionEndHelper.IsSelectionBubblesAdded)
            {
                if (this.IsSelectionStartBubblePressed || this.IsSelectionEndBubblePressed)
                {
                    if (e.PointerDeviceType == PointerDeviceType.Mouse)
                    {
                        this.HandleTextSelection(e.Action, touchPoint);
                    }
                }
            }
        }

        /// <summary>
        /// To check whether is pressed on selection start/end bubbles.
        /// </summary>
        /// <param name="point">Point of selection.</param>
        private void CheckBubblesPressed(Point point)
        {
            if (this.SelectionEndHelper != null)
            {
                this.IsSelectionStartBubblePressed = this.SelectionEndHelper.IsPathSelected(point, false);
                this.IsSelectionEndBubblePressed = this.SelectionEndHelper.IsPathSelected(point, true);
            }
        }

        /// <summary>
        /// Handles text select.
        /// </summary>
        private void HandleTextSelection(PointerActions action, Point position)
        {
            if (action == PointerActions.Pressed)
            {
                this.HandlePointerPressedAction(position);
            }

            if (action == PointerActions.Moved && (!this.IsSinglePageSwipeStarted))
            {
                this.HandlePointerMovedAction(position);
            }
        }

        /// <summary>
        /// Handles the pointer pressed action.
        /// </summary>
        /// <param name="position">The position where the pointer is pressed.</param>
        private void HandlePointerPressedAction(Point position)
        {
            if (this.m_textInfoManager == null)
            {
                return;
            }

            if (this.annotationContainer != null)
            {
                var visualViews = this.annotationContainer.Children.Where(view => view is IAnnotationView && view is not TextMarkupView);

                if (visualViews != null)
                {
                    var touchedAnnotationViews = visualViews.Where(annotView =>
                    {
                        if (annotView is View views)
                        {
                            if (views.Bounds.Contains(position) && this.annotationContainer.CanSelectAnnotationOnTap(views, position))
                            {
                                return true;
                            }
                        }
                        return false;
                    });

                    if (touchedAnnotationViews != null && touchedAnnotationViews.Count() > 0)
                    {
                        return;
                    }
                }

                if (this.annotationsLoader is not null)
                {
                    if ((this.annotationContainer.SelectedAnnotationView is IAnnotationView annotationView && annotationView is VisualElement visualElement
                                && !this.annotationContainer.GetAnnotationBounds((InteractiveGraphicsView)visualElement).Contains(position)) || this.annotationContainer.SelectedAnnotationView is null)
                    {
                        this.annotationsLoader?.OnPageTapped(this);
                    }
                }
            }

            this.CheckBubblesPressed(position);

            if (this.IsSelectionStartBubblePressed || this.IsSelectionEndBubblePressed)
            {
                this.m_viewportManager?.RequestToPauseScroll();
            }
            else
            {
                this.ClearTextSelectionTraces();
            }

            this.m_textInfoManager.AsssignPageColumnsInfo(position, this.PageNumber);
            this.PointerPressedPosition = position;
        }

        /// <summary>
        /// Handles the pointer moved action.
        /// </summary>
        /// <param name="position">The position of selection</param>
        private void HandlePointerMovedAction(Point position)
        {
            if (this.PointerPressedPosition.HasValue)
            {
                bool isSelectionPerformed = this.PointerPressedPosition.Value.Distance(position) != 0;
                
                // For single page layout, we need to perform text selection even at small distances because users may select text through short drags.
                if(this.annotationContainer != null && this.annotationContainer.PageLayoutMode == PageLayoutMode.Single)    
                {
                    isSelectionPerformed = this.PointerPressedPosition.Value.Distance(position) >= 0;
                }
                
                if (isSelectionPerformed)
                {
                    if (this.m_textInfoManager != null)
                    {
                        if (this.m_textInfoManager.StartCharacterBounds.HasValue)
                        {
                            this.PerformTextSelection(position);
                        }
                        else
                        {
                            this.InitiateSelectText(position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs text selection based on the provided position.
        /// </summary>
        /// <param name="position">The position for text selection.</param>
        private void PerformTextSelection(Point position)
        {
            if (this.SelectionEndHelper != null && this.SelectionEndHelper.IsSelectionBubblesAdded)
            {
                this.HandleTextSelectionWithBubbles(position);
            }
            else
            {
                this.HandleTextSelectionWithoutBubbles(position);
            }
        }

        /// <summary>
        /// Handles text selection when selection bubbles are enabled.
        /// </summary>
        /// <param name="position">The position for text selection.</param>
        private void HandleTextSelectionWithBubbles(Point position)
        {
            if (this.SelectionEndHelper == null)
            {
                return;
            }

            var startPosition = position;
            double value = 0.5;

            if (this.SelectionEndHelper.Rotation == 0)
            {
                startPosition.Y -= (this.SelectionEndHelper.PathSize * value);
            }
            else if (this.SelectionEndHelper.Rotation == 90)
            {
                startPosition.X += (this.SelectionEndHelper.PathSize * value);
            }
            else if (this.SelectionEndHelper.Rotation == 180)
            {
                startPosition.Y += (this.SelectionEndHelper.PathSize * value);
            }
            else if (this.SelectionEndHelper.Rotation == 270)
            {
                startPosition.X -= (this.SelectionEndHelper.PathSize * value);
            }

            if (this.IsSelectionStartBubblePressed)
            {
                this.m_textInfoManager?.SelectText(this.PageNumber, startPosition, SelectionEnd.Start);
            }
            else if (this.IsSelectionEndBubblePressed)
            {
                this.m_textInfoManager?.SelectText(this.PageNumber, startPosition, SelectionEnd.End);
            }
        }

        /// <summary>
        /// Handles text selection when selection bubbles are disabled.
        /// </summary>
        /// <param name="position">The position for text selection.</param>
        private void HandleTextSelectionWithoutBubbles(Point position)
        {
            if (this.m_textInfoManager is null)
            {
                return;
            }

            if (this.m_textInfoManager.StartCharacterBounds is null)
            {
                return;
            }

            if (this.IsGreater(position, this.m_textInfoManager.StartCharacterBounds.Value))
            {
                this.m_textInfoManager?.SwapSelectionInfo(SelectionEnd.End);
                this.m_textInfoManager?.SelectText(this.PageNumber, position, SelectionEnd.End);
            }
            else
            {
                this.m_textInfoManager?.SwapSelectionInfo(SelectionEnd.Start);
                this.m_textInfoManager?.SelectText(this.PageNumber, position, SelectionEnd.Start);
            }
        }

        private void OnTextSelectionInfoChanged(object? sender, EventArgs e)
        {
            if (this.m_textInfoManager == null)
            {
                return;
            }

            if (this.m_textInfoManager.CurrentSelectionPageNumber == this.PageNumber)
            {
                this.ClearSelectionRectangles();
                this.ClearContextMenu();
                this.SelectionEndHelper?.SetSelectionEndPosition(this.m_textInfoManager.SelectedTextLineBoundsInPixels);
                var selection = this.m_textInfoManager.SelectedTextLineBoundsInPixels;
                this.AddSelectionHighlights(selection);
            }
        }

        internal void AddSelectionEnds(SelectionEndHelper selectionEndHelper)
        {
            if (this.m_textInfoManager?.SelectedTextLineBoundsInPixels.Count == 0 || this.m_documentManager == null || this.m_textInfoManager == null)
            {
                return;
            }

            this.SelectionEndHelper = selectionEndHelper;
            if (!this.Children.Contains(selectionEndHelper.StartSelectionBubble))
            {
                this.Children.Add(this.SelectionEndHelper.StartSelectionBubble);
            }

            if (!this.Children.Contains(selectionEndHelper.EndSelectionBubble))
            {
                this.Children.Add(this.SelectionEndHelper.EndSelectionBubble);
            }

            this.SelectionEndHelper.IsSelectionBubblesAdded = true;

            if (this.m_viewportManager != null)
            {
                this.SelectionEndHelper?.SetRotateAndScale(this.PdfPageRotateAngle, this.m_viewportManager.ZoomFactor);
            }

            this.SelectionEndHelper?.SetSelectionEndPosition(this.m_textInfoManager.SelectedTextLineBoundsInPixels);
        }

        internal void RemoveSelectionEnds()
        {
            if (this.SelectionEndHelper == null)
            {
                return;
            }

            if (m_textInfoManager != null && this.m_textInfoManager.IsSelectionBubbleBased)
            {
                this.Children.Remove(this.SelectionEndHelper.StartSelectionBubble);
                this.Children.Remove(this.SelectionEndHelper.EndSelectionBubble);
                this.SelectionEndHelper.IsSelectionBubblesAdded = false;
                this.SelectionEndHelper = null;
            }
        }

        internal void ShowContextMenu()
        {
            if (this.m_documentManager == null || this.m_textInfoManager == null || this.m_viewportManager == null)
            {
                return;
            }

            this.CreateContextMenuButton();
            this.SetContextMenuSize();
            if (this.TextSelectionContextMenu != null)
            {
                if (this.TextSelectionContextMenu.Parent is PdfPageView view)
                {
                    view.Children.Remove(this.TextSelectionContextMenu);
                }

                this.Children.Add(this.TextSelectionContextMenu);

                this.TextSelectionContextMenu.Measure(double.PositiveInfinity, double.PositiveInfinity);
                var contextMenuSize = this.TextSelectionContextMenu.DesiredSize;
                this.contextMenuWidth = contextMenuSize.Width / this.m_viewportManager.ZoomFactor;
                this.contextMenuHeight = contextMenuSize.Height / this.m_viewportManager.ZoomFactor;

                this.UpdateContextMenuPosition();
                if (!this.isBoundingBoxIntersectsViewport && this.Children.Contains(this.TextSelectionContextMenu))
                {
                    this.Children.Remove(this.TextSelectionContextMenu);
                }
            }
        }

        private void CreateContextMenuButton()
        {
            if (this.m_viewportManager == null)
            {
                return;
            }

            if (this.TextSelectionContextMenu == null)
            {
                this.contextMenuItems = new List<string>()
                {
                    SfPdfViewerResources.GetLocalizedString("Copy"),
                    SfPdfViewerResources.GetLocalizedString("Highlight"),
                    SfPdfViewerResources.GetLocalizedString("Underline"),
                    SfPdfViewerResources.GetLocalizedString("Strikeout"),
                    SfPdfViewerResources.GetLocalizedString("Squiggly")
                };

                this.TextSelectionContextMenu = new TextSelectionContextMenu();
                if (this.m_textInfoManager?.Direction == FlowDirection.RightToLeft)
                {
                    this.TextSelectionContextMenu.FlowDirection = FlowDirection.RightToLeft;
                }
                this.TextSelectionContextMenu.BackgroundColor = Colors.Transparent;
                this.TextSelectionContextMenu.AnchorX = 0;
                this.TextSelectionContextMenu.AnchorY = 0;
                this.TextSelectionContextMenu.ItemTapped += this.TextSelectionContextMenu_ItemTapped;
                this.TextSelectionContextMenu.AddItems(this.contextMenuItems);
            }
        }

        private void TextSelectionContextMenu_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            if (this.m_textInfoManager == null)
            {
                return;
            }

            switch (e.Item)
            {
                case string str when str == SfPdfViewerResources.GetLocalizedString("Copy"):
                    this.CopySelectedText();
                    break;
                case string item:
                    this.m_textInfoManager?.RequestTextMarkup(item);
                    break;
            }
        }

        private void SetContextMenuSize()
        {
            if (this.m_viewportManager != null && this.TextSelectionContextMenu != null)
            {
#if MACCATALYST
                this.TextSelectionContextMenu.WidthRequest = 140;
#else
                this.TextSelectionContextMenu.WidthRequest = 130;
#endif
                if (this.TextSelectionContextMenu.FlowDirection == FlowDirection.RightToLeft)
                {
#if MACCATALYST
                    this.TextSelectionContextMenu.WidthRequest = 122;
#else
                    this.TextSelectionContextMenu.WidthRequest = 112;
#endif
                }

                this.TextSelectionContextMenu.HeightRequest = 202;

                this.contextMenuWidth = this.TextSelectionContextMenu.WidthRequest / this.m_viewportManager.ZoomFactor;
                this.contextMenuHeight = this.TextSelectionContextMenu.HeightRequest / this.m_viewportManager.ZoomFactor;

                this.TextSelectionContextMenu.Scale = 1 / this.m_viewportManager.ZoomFactor;
            }

            if (this.m_documentManager != null && this.m_textInfoManager != null)
            {
                this.boundingBox = this.m_textInfoManager.GetBoundingBox();
            }
        }

        private void UpdateContextMenuPosition()
        {
            int nearestBound = this.FindDistanceFromSelection();
            if (this.m_documentManager != null && this.m_viewportManager != null && this.m_textInfoManager != null)
            {
                double topmargin = this.minGapForSelectionContextMenu;
                double rightMargin = this.minGapForSelectionContextMenu;
                double bottomMargin = this.minGapForSelectionContextMenu;
                double leftMargin = this.minGapForSelectionContextMenu;
                // If selection bubbles are added, then we should take care of the position of contextmenu to avoid overlapping of selection bubbles.
                if (m_textInfoManager.IsSelectionBubbleBased == true && this.SelectionEndHelper != null)
                {
                    var rotation = this.SelectionEndHelper.Rotation;
                    if (rotation == 0)
                    {
                        bottomMargin += this.SelectionEndHelper.PathSize;
                        topmargin += this.SelectionEndHelper.PathSize;
                        rightMargin += this.SelectionEndHelper.PathSize;
                    }
                    else if (rotation == 90)
                    {
                        topmargin += this.SelectionEndHelper.PathSize;
                        leftMargin += this.SelectionEndHelper.PathSize;
                        bottomMargin += this.SelectionEndHelper.PathSize;
                    }
                    else if (rotation == 180)
                    {
                        rightMargin += this.SelectionEndHelper.PathSize;
                        leftMargin += this.SelectionEndHelper.PathSize;
                        topmargin += this.SelectionEndHelper.PathSize;
                    }
                    else if (rotation == 270)
                    {
                        rightMargin += this.SelectionEndHelper.PathSize;
                        leftMargin += this.SelectionEndHelper.PathSize;
                        bottomMargin += this.SelectionEndHelper.PathSize;
                    }
                }

                switch (nearestBound)
                {
                    case (int)BoundPosition.Left:
                        this.contextMenuBounds = new Rect(this.boundingBox.X - this.contextMenuWidth - topmargin / this.m_viewportManager.ZoomFactor, this.boundingBox.Y + ((this.boundingBox.Bottom - this.boundingBox.Y) - this.contextMenuHeight) / 2, this.contextMenuWidth, this.contextMenuHeight);
                        break;
                    case (int)BoundPosition.Right:
                        this.contextMenuBounds = new Rect(this.boundingBox.Right + rightMargin / this.m_viewportManager.ZoomFactor, this.boundingBox.Y + ((this.boundingBox.Bottom - this.boundingBox.Y) - this.contextMenuHeight) / 2, this.contextMenuWidth, this.contextMenuHeight);
                        break;
                    case (int)BoundPosition.Top:
                        this.contextMenuBounds = new Rect(this.boundingBox.X + ((this.boundingBox.Right - this.boundingBox.X) - this.contextMenuWidth) / 2, this.boundingBox.Y - this.contextMenuHeight - leftMargin / this.m_viewportManager.ZoomFactor, this.contextMenuWidth, this.contextMenuHeight);
                        break;
                    case (int)BoundPosition.Bottom:
                        this.contextMenuBounds = new Rect(this.boundingBox.X + ((this.boundingBox.Right - this.boundingBox.X) - this.contextMenuWidth) / 2, this.boundingBox.Bottom + bottomMargin / this.m_viewportManager.ZoomFactor, this.contextMenuWidth, this.contextMenuHeight);
                        break;
                    case -1:
                        this.contextMenuBounds = new Rect(this.viewPortRect.X + (this.viewPortRect.Width / 2), this.viewPortRect.Y + (this.viewPortRect.Height / 2), this.contextMenuWidth, this.contextMenuHeight);
                        break;
                    default:
                        break;
                }

                if (this.viewPortRect.Contains(this.contextMenuBounds))
                {
                    AbsoluteLayout.SetLayoutBounds(this.TextSelectionContextMenu, new Rect(this.contextMenuBounds.X, this.contextMenuBounds.Y, this.contextMenuWidth * this.m_viewportManager.ZoomFactor, this.contextMenuHeight * this.m_viewportManager.ZoomFactor));
                }
                else
                {
                    var maxX = this.viewPortRect.Right - this.contextMenuWidth;
                    var maxY = this.viewPortRect.Bottom - this.contextMenuHeight;
                    var contextMenuXPosition = Math.Max(this.viewPortRect.Left, Math.Min(this.contextMenuBounds.X, maxX));
                    var contextMenuYPosition = Math.Max(this.viewPortRect.Top, Math.Min(this.contextMenuBounds.Y, maxY));
                    this.contextMenuBounds = new Rect(contextMenuXPosition, contextMenuYPosition, this.contextMenuWidth * this.m_viewportManager.ZoomFactor, this.contextMenuHeight * this.m_viewportManager.ZoomFactor);
                    AbsoluteLayout.SetLayoutBounds(this.TextSelectionContextMenu, this.contextMenuBounds);
                    this.contextMenuBounds = new Rect(this.contextMenuBounds.X, this.contextMenuBounds.Y, this.contextMenuWidth, this.contextMenuHeight);
                }
            }
        }

        private void OnSelectionContextMenuPressed(object? sender, EventArgs e)
        {
            this.CopySelectedText();
        }

        internal async void CopySelectedText()
        {
            if (this.m_textInfoManager is null)
            {
                return;
            }

            string? text = this.m_textInfoManager.SelectedText.ToString();
            if (text != null)
            {
                await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.SetTextAsync(text);
                this.ClearTextSelectionTraces();
            }
        }

        internal void ClearContextMenu()
        {
            if (this.TextSelectionContextMenu?.Parent is PdfPageView view)
            {
                this.contextMenuBounds = Rect.Zero;
                this.TextSelectionContextMenu.Clear();
                view.Children.Remove(this.TextSelectionContextMenu);
            }
        }

        internal AnnotationMode GetAnnotationMode()
        {
            return this.annotationsLoader != null ? this.annotationsLoader.AnnotationMode : AnnotationMode.None;
        }

        internal int FindDistanceFromSelection()
        {
            if (this.m_viewportManager != null)
            {
                var viewPortInfo = this.m_viewportManager.GetViewPortInfo();
                if (viewPortInfo.ContainsKey(this.PageNumber - 1))
                {
                    this.viewPortRect = viewPortInfo[this.PageNumber - 1];
                    this.isBoundingBoxIntersectsViewport = this.boundingBox.IntersectsWith(this.viewPortRect);
                }
            }

            var topDistance = this.boundingBox.Top - this.viewPortRect.Top;
            var bottomDistance = this.viewPortRect.Bottom - this.boundingBox.Bottom;
            var leftDistance = this.boundingBox.Left - this.viewPortRect.Left;
            var rightDistance = this.viewPortRect.Right - this.boundingBox.Right;
            var maxDistance = Math.Max(Math.Max(topDistance, leftDistance), Math.Max(bottomDistance, rightDistance));

            double append = this.minGapForSelectionContextMenu;
            if (this.m_documentManager != null && this.m_textInfoManager != null && this.m_textInfoManager.IsSelectionBubbleBased && this.SelectionEndHelper != null)
            {
                append += this.SelectionEndHelper.PathSize;
            }

            if (maxDistance == topDistance && (this.contextMenuHeight + append <= topDistance))
            {
                return (int)BoundPosition.Top;
            }
            else if (maxDistance == leftDistance && (this.contextMenuWidth + append <= leftDistance))
            {
                return (int)BoundPosition.Left;
            }
            else if (maxDistance == bottomDistance && (this.contextMenuHeight + append <= bottomDistance))
            {
                return (int)BoundPosition.Bottom;
            }
            else if (maxDistance == rightDistance && (this.contextMenuWidth + append <= rightDistance))
            {
                return (int)BoundPosition.Right;
            }

            return -1;
        }

        // Checks used here are based on the page rotation angle and the bounds of the text.
        private bool IsGreater(Point point, Rect bounds)
        {
            if (this.PdfPageRotateAngle == PdfPageRotateAngle.RotateAngle180)
            {
                if (bounds.Contains(point))
                {
                    return true;
                }
                else if (point.Y > bounds.Bottom)
                {
                    return false;
                }
                else if (point.Y < bounds.Top)
                {
                    return true;
                }
                else if (point.X < bounds.Left)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.PdfPageRotateAngle == PdfPageRotateAngle.RotateAngle270)
            {
                if (bounds.Contains(point))
                {
                    return true;
                }
                else if (point.X < bounds.Left)
                {
                    return false;
                }
                else if (point.X > bounds.Right)
                {
                    return true;
                }
                else if (point.Y > bounds.Bottom)
                {
                    return false;
                }
                else if (point.Y < bounds.Top)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.PdfPageRotateAngle == PdfPageRotateAngle.RotateAngle90)
            {
                if (bounds.Contains(point))
                {
                    return true;
                }
                else if (point.X > bounds.Right)
                {
                    return false;
                }
                else if (point.X < bounds.Left)
                {
                    return true;
                }
                else if (point.Y > bounds.Bottom)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (bounds.Contains(point))
                {
                    return true;
                }
                else if (point.Y > bounds.Bottom)
                {
                    return true;
                }
                else if (point.Y < bounds.Top)
                {
                    return false;
                }
                else if (point.X < bounds.Left)
                {
                    return false;
                }
                else if (point.X > bounds.Right)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void InitiateSelectText(Point pointerPosition, bool isLongPressed = false)
        {
            var isSelectionStartes = false;
            if (this.m_textInfoManager == null)
            {
                return;
            }

            if (this.m_textInfoManager.CurrentSelectionPageNumber == 0)
            {
                isSelectionStartes = true;
            }

            if (isLongPressed)
            {
                this.m_textInfoManager.SelectWord(this.PageNumber, pointerPosition);
            }
            else
            {
                this.m_textInfoManager.SelectText(this.PageNumber, pointerPosition, SelectionEnd.Both);
            }

            if (isSelectionStartes && this.m_textInfoManager.CurrentSelectionPageNumber != 0)
            {
                if (this.ShouldResumeScroll())
                {
                    this.m_viewportManager?.RequestToPauseScroll();
                }

                int count = this.m_textInfoManager.SelectedTextLineBoundsInPixels.Count;
                if (count > 0)
                {
                    this.m_textInfoManager.StartCharacterBounds = this.m_textInfoManager.SelectedTextLineBoundsInPixels[count - 1];
                }
            }
        }

        private void ClearTextSelectionTraces()
        {
            this.m_textInfoManager?.ClearSelectionInfo();
            if (this.SelectionEndHelper != null)
            {
                this.SelectionEndHelper.Reset();
            }

            if (this.ShouldResumeScroll())
            {
                this.m_viewportManager?.RequestToResumeScroll();
            }
        }

        internal bool ShouldResumeScroll()
        {
            if (this.annotationsLoader?.AnnotationMode == AnnotationMode.Ink)
            {
                if (this.annotationContainer?.Settings?.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus)
                {
                    return !(this.annotationContainer.Settings.Ink.IsStylusModeWithStylusTouch == true);
                }
            }

            return true;
        }

        private void PreserveSquigglyQualityOnZoom()
        {
            if (this.annotationContainer == null)
            {
                return;
            }

            if (this.annotationContainer.Children.Count > 0)
            {
                for (int i = 0; i < this.annotationContainer.Children.Count; i++)
                {
                    if (this.annotationContainer.Children[i] is TextMarkupAnnotationView textMarkup)
                    {
                        textMarkup.PreserveSquigglyQualityOnZoom();
                    }
                }
            }
        }

        internal void OnAnnotationContainerTapped()
        {
            this.annotationsLoader?.OnAnnotationContainerTapped();
        }

        internal void OnStickyNoteDoubleTapped(Annotation? annotation)
        {
            if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                this.annotationsLoader?.OnStickyNoteDoubleTapped(stickyNoteAnnotation);
            }
        }

        internal void OnStickyNotePointerEntered(Annotation? annotation)
        {
            if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                this.annotationsLoader?.OnStickyNotePointerEntered(stickyNoteAnnotation);
            }
        }

        internal void OnStickyNoteSelected(Annotation? annotation)
        {
            if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
            {
                this.annotationsLoader?.OnStickyNoteSelected(stickyNoteAnnotation);
            }
        }

        internal void OnStickyNotePointerExited()
        {
            this.annotationsLoader?.OnStickyNotePointerExited();
        }

        internal void OnFreeTextDoubleTapped(Annotation? annotation)
        {
            if (annotation is FreeTextAnnotation freeTextAnnotation)
            {
                this.annotationsLoader?.OnFreeTextDoubleTapped(freeTextAnnotation);
            }
        }

        private void OnZoomStarted(object? sender, EventArgs e)
        {
            if (this.annotationsLoader != null && this.annotationContainer != null && this.annotationsLoader.Annotations != null)
            {
                var annotations = this.annotationsLoader.Annotations.ToList();
                foreach (var annotation in annotations)
                {
                    if (annotation is StickyNoteAnnotation stickyNoteAnnotation)
                    {
                        var annotationView = this.annotationContainer.GetAnnotationView(stickyNoteAnnotation) as StickyNoteAnnotationView;
                        if (annotationView is not null)
                        {
                            annotationView.IsVisible = false;
                        }
                    }
                }

                annotations.Clear();
            }
        }

        private void OnZoomEnded(object? sender, EventArgs e)
        {
            // Update the annotation view and list on PDFViewer Zoom level change.
            if (this.annotationContainer != null && this.annotationsLoader != null && this.m_viewportManager != null && this.annotationsLoader.Annotations != null)
            {
                var annotations = this.annotationsLoader.Annotations.ToList();
                var scale = 1 / this.m_viewportManager.ZoomFactor;
                foreach (var annotation in annotations)
                {
                    if (annotation is StickyNoteAnnotation stickyNoteAnnotation && stickyNoteAnnotation.Hidden == false && annotation.PageNumber == this.PageNumber)
                    {
                        var annotationView = this.annotationContainer.GetAnnotationView(stickyNoteAnnotation) as StickyNoteAnnotationView;
                        if (annotationView is not null)
                        {
                            annotationView.IsVisible = true;
                            annotationView.Scale = scale;
                        }
                    }
                }

                annotations.Clear();
            }
            
            if (this.annotationContainer != null && this.m_redactionManager != null && this.m_redactionManager.RedactionMarks != null && this.m_viewportManager != null)
            {
                foreach (var redactionMark in this.m_redactionManager.RedactionMarks)
                {
                    if (redactionMark.PageNumber == this.PageNumber)
                    {
                        this.annotationContainer.UpdateRedactionBounds(redactionMark);
                    }
                }
            }
        }

        private void OnZoomChanged(object? sender, EventArgs e)
        {
            if (this.annotationContainer != null && this.annotationsLoader != null && this.m_viewportManager != null && this.annotationsLoader.Annotations != null)
            {
                if (this.annotationsLoader.IsTextMarkupAnnotationMode && this.annotationsLoader.PageLayoutMode == PageLayoutMode.Continuous)
                {
                    this.ClearSelectionRectangles();
                    this.ClearTextSelectionTraces();
                }

                foreach (var annotation in this.annotationsLoader.Annotations)
                {
                    if (annotation is FreeTextAnnotation freeTextAnnotation && annotation.PageNumber == this.PageNumber)
                    {
                        if (this.annotationContainer.GetAnnotationView(freeTextAnnotation) is InteractiveGraphicsView annotationView)
                        {
                            annotationView.InvalidateDrawable();
                        }
                    }
                }
            }
            
            if (this.annotationContainer != null && this.m_redactionManager != null && this.m_redactionManager.RedactionMarks != null && this.m_viewportManager != null)
            {
                foreach (var redactionMark in this.m_redactionManager.RedactionMarks)
                {
                    if (redactionMark.PageNumber == this.PageNumber)
                    {
                        this.annotationContainer.UpdateRedactionBounds(redactionMark);
                    }
                }
            }
        }

        internal bool CanInvokeHyperlinkEvent()
        {
            return this.annotationContainer != null && !this.annotationContainer.IsHyperlinkClickHandled;
        }

        internal void Dispose()
        {
            this.annotationContainer?.Unload();
        }

        #endregion
    }
}
