#pragma warning disable 1591

namespace Syncfusion.Maui.PdfViewer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
#if NET10_0_OR_GREATER
#if IOS || MACCATALYST
    using UIKit;
#endif
#endif


    using Syncfusion.Maui.PdfViewer.Resources;
    using Syncfusion.Pdf;
    using Syncfusion.Pdf.Interactive;
    using global::Syncfusion.Pdf.Graphics;    
    using global::Syncfusion.Pdf.Parsing;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Storage;
    using Syncfusion.Maui.Buttons;
    using Syncfusion.Maui.Core;
    using Syncfusion.Maui.Core.Internals;
    using Syncfusion.Maui.Toolbar;
    using Syncfusion.Maui.Themes;
    using Syncfusion.Maui.PdfViewer.Annotations;

    using DialogBase = Syncfusion.Maui.Core.Dialogs.DialogBase;
    using PointerDeviceType = Syncfusion.Maui.Core.Internals.PointerDeviceType;

    /// <summary>
    /// The <see cref="SfPdfViewer"/> is a lightweight, high-performance control designed to display and navigate PDF documents within .NET MAUI applications. It offers essential viewing capabilities along with built-in annotation support.
    /// </summary>
    public partial class SfPdfViewer: SfView, ITouchListener, IThemeElement
    {
        void InitializeAnnotationToolbarViewDesktop()
        {
            if (SecondaryToolbarGridViewDesktop == null && this.AnnotationsToolbarViewDesktop == null)
            {
                SecondaryToolbarGridViewDesktop = new Microsoft.Maui.Controls.Grid
                {
                    ZIndex = 1
                }; 
                AnnotationsToolbarViewDesktop = new AnnotationsToolbarViewDesktop(this, "AnnotationsToolbar");
                Toolbars?.Add(AnnotationsToolbarViewDesktop);
                AnnotationsToolbarViewDesktop.IsAddedInView = true;

                if (AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                }

                BoxView renderer = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = ToolbarBorderColor,
                    VerticalOptions = LayoutOptions.End,
                    ZIndex = 1,
                };
                SecondaryToolbarGridViewDesktop.Children.Add(this.AnnotationsToolbarViewDesktop.ScrollableToolbar);
                SecondaryToolbarGridViewDesktop.Children.Add(renderer);
                Microsoft.Maui.Controls.Grid.SetRow(SecondaryToolbarGridViewDesktop, 1);
                (ToolbarGridView as Microsoft.Maui.Controls.Grid)?.Children.Add(SecondaryToolbarGridViewDesktop);
                SecondaryToolbarGridViewDesktop.IsVisible = false;

                if (AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                }
            }

            // Initialize the redaction toolbar.
            if (RedactionToolbarViewDesktop == null)
            {
                this.RedactionToolbarViewDesktop = new RedactionToolbarViewDesktop(this);
                Toolbars?.Add(this.RedactionToolbarViewDesktop);
                this.RedactionToolbarViewDesktop.IsAddedInView = true;
                var renderer = new BoxView
                {
                    HeightRequest = 1,
                    Color = ToolbarBorderColor,
                    VerticalOptions = LayoutOptions.End,
                    ZIndex = 1,
                };
                if (this.RedactionToolbarViewDesktop.ScrollableToolbar != null && SecondaryToolbarGridViewDesktop != null)
                {
                    this.RedactionToolbarViewDesktop.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                    SecondaryToolbarGridViewDesktop.Children.Add(this.RedactionToolbarViewDesktop.ScrollableToolbar);
                    SecondaryToolbarGridViewDesktop.Children.Add(renderer);
                    this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                }
            }

            if (RedactionDialog == null)
            {
                this.RedactionDialog = new RedactionDialog(this);
                RedactionDialog.CloseRequested += this.HideRedactionDialog;
                RedactionDialog.CreateRequested += this.HandleRedactionCreate;
            }

            if (LineSecondaryAnnotationToolbarViewDesktop == null)
            {
                LineSecondaryAnnotationToolbarViewDesktop = new LineSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(LineSecondaryAnnotationToolbarViewDesktop);
            }

            if (ArrowSecondaryAnnotationToolbarViewDesktop == null)
            {
                ArrowSecondaryAnnotationToolbarViewDesktop = new ArrowSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(ArrowSecondaryAnnotationToolbarViewDesktop);
            }

            if (RectangleSecondaryAnnotationToolbarViewDesktop == null)
            {
                RectangleSecondaryAnnotationToolbarViewDesktop = new RectangleSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(RectangleSecondaryAnnotationToolbarViewDesktop);
            }

            if (CircleSecondaryAnnotationToolbarViewDesktop == null)
            {
                CircleSecondaryAnnotationToolbarViewDesktop = new CircleSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(CircleSecondaryAnnotationToolbarViewDesktop);
            }

            if (PolygonSecondaryAnnotationToolbarViewDesktop == null)
            {
                PolygonSecondaryAnnotationToolbarViewDesktop = new PolygonSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(PolygonSecondaryAnnotationToolbarViewDesktop);
            }

            if (PolylineSecondaryAnnotationToolbarViewDesktop == null)
            {
                PolylineSecondaryAnnotationToolbarViewDesktop = new PolylineSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(PolylineSecondaryAnnotationToolbarViewDesktop);
            }

            if (FreeTextSecondaryAnnotationToolbarViewDesktop == null)
            {
                FreeTextSecondaryAnnotationToolbarViewDesktop = new FreeTextSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(FreeTextSecondaryAnnotationToolbarViewDesktop);
            }

            if (InkSecondaryAnnotationToolbarViewDesktop == null)
            {
                InkSecondaryAnnotationToolbarViewDesktop = new InkSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(InkSecondaryAnnotationToolbarViewDesktop);
            }

            if (EraserSecondaryAnnotationToolbarViewDesktop == null)
            {
                EraserSecondaryAnnotationToolbarViewDesktop = new EraserSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(EraserSecondaryAnnotationToolbarViewDesktop);
            }

            if (this.StickyNoteSecondaryAnnotationToolbarViewDesktop == null) {
                this.StickyNoteSecondaryAnnotationToolbarViewDesktop = new StickyNoteSecondaryAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(this.StickyNoteSecondaryAnnotationToolbarViewDesktop);
            }

            if (StampAnnotationToolbarViewDesktop == null) {
                StampAnnotationToolbarViewDesktop = new StampAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(StampAnnotationToolbarViewDesktop);
            }

            if (this.HighlightAnnotationToolbarViewDesktop == null) {
                this.HighlightAnnotationToolbarViewDesktop = new HighlightAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(this.HighlightAnnotationToolbarViewDesktop);
            }

            if (this.UnderlineAnnotationToolbarViewDesktop == null)  {
                this.UnderlineAnnotationToolbarViewDesktop = new UnderlineAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(this.UnderlineAnnotationToolbarViewDesktop);
            }

            if (this.StrikeOutAnnotationToolbarViewDesktop == null)  {
                this.StrikeOutAnnotationToolbarViewDesktop = new StrikeOutAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(this.StrikeOutAnnotationToolbarViewDesktop);
            }

            if (this.SquigglyAnnotationToolbarViewDesktop == null) {
                this.SquigglyAnnotationToolbarViewDesktop = new SquigglyAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(this.SquigglyAnnotationToolbarViewDesktop);
            }
        }

        internal void DisableAnnotationsEditToolbarDesktop()
        {
            if (this.SelectedAnnotation is InkAnnotation)
            {
                if (this.InkSecondaryAnnotationToolbarViewDesktop != null && this.InkSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.InkSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.InkSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is FreeTextAnnotation)
            {
                if (this.FreeTextSecondaryAnnotationToolbarViewDesktop != null && this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.FreeTextSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is CircleAnnotation)
            {
                if (this.CircleSecondaryAnnotationToolbarViewDesktop != null && this.CircleSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.CircleSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.CircleSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is SquareAnnotation)
            {
                if (this.RectangleSecondaryAnnotationToolbarViewDesktop != null && this.RectangleSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.RectangleSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.RectangleSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is LineAnnotation)
            {
                if (this.LineSecondaryAnnotationToolbarViewDesktop != null && this.LineSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.LineSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.LineSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }

                if (this.ArrowSecondaryAnnotationToolbarViewDesktop != null && this.ArrowSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.ArrowSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.ArrowSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            // For Polygon annotation
            else if (this.SelectedAnnotation is PolygonAnnotation)
            {
                if (this.PolygonSecondaryAnnotationToolbarViewDesktop != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (var i = 0; i < this.PolygonSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.PolygonSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is StickyNoteAnnotation)
            {
                if (this.StickyNoteSecondaryAnnotationToolbarViewDesktop != null && this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.StickyNoteSecondaryAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is StampAnnotation)
            {
                if (this.StampAnnotationToolbarViewDesktop != null && this.StampAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.StampAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.StampAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is HighlightAnnotation)
            {
                if (this.HighlightAnnotationToolbarViewDesktop != null && this.HighlightAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.HighlightAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.HighlightAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is UnderlineAnnotation)
            {
                if (this.UnderlineAnnotationToolbarViewDesktop != null && this.UnderlineAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.UnderlineAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.UnderlineAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is StrikeOutAnnotation)
            {
                if (this.StrikeOutAnnotationToolbarViewDesktop != null && this.StrikeOutAnnotationToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.StrikeOutAnnotationToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.StrikeOutAnnotationToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }
            }
            else if (this.SelectedAnnotation is SquigglyAnnotation && this.SquigglyAnnotationToolbarViewDesktop != null && this.SquigglyAnnotationToolbarViewDesktop.Items != null) {
                for (int i = 0; i < this.SquigglyAnnotationToolbarViewDesktop.Items.Count; i++) {
                    var item = this.SquigglyAnnotationToolbarViewDesktop.Items[i];
                    if (item != null && item.View != null) {
                        item.View.IsEnabled = false;
                    }
                }
            }
            if (this.SelectedAnnotation is InkAnnotation ink && ink.IsSignature || this.SelectedAnnotation is StampAnnotation stamp && stamp.IsSignature)
            {
                if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < this.AnnotationsToolbarViewDesktop.Items.Count; i++)
                    {
                        var item = this.AnnotationsToolbarViewDesktop.Items[i];
                        if (item != null && item.View != null)
                        {
                            item.View.IsEnabled = false;
                        }
                    }
                }

                if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.SignatureButton != null && this.AnnotationsToolbarViewDesktop.SignatureButton.IsEnabled)
                {
                    this.AnnotationsToolbarViewDesktop.SignatureButton.Background = this.DesktopToolbarIconIsPressedColor;
#pragma warning disable CA1829
                    var seperator = this.AnnotationsToolbarViewDesktop.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View;
#pragma warning restore CA1829
                    if (seperator != null)
                    {
                        seperator.IsVisible = true;
                        seperator.IsEnabled = false;
                    }
                    if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.DeleteButton != null)
                    {
                        this.AnnotationsToolbarViewDesktop.DeleteButton.IsVisible = true;
                        this.AnnotationsToolbarViewDesktop.DeleteButton.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the pan mode change requested by the annotations loader.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void AnnotationsLoader_PanModeChangeRequested(object sender, PanModeChangeRequestedEventArgs e)
        {
            if(this.ScrollView != null)
            {
                if (e.EnablePan)
                {
                    ExecutePanChangeRequest(e);
                }
                else
                {
                    ExecutePanChangeRequest(e);
                }
            }
            if (this.m_textInfoManager != null)
            {
                this.m_textInfoManager.EnableTextSelection = e.EnablePan;
            }
        }

        private void CheckReadyToLoad(string? password = null)
        {
            if (password == null)
            {
                this.ClosePasswordDialog();
            }
            if (this.m_isDocumentLoaded == true)
            {
                // Clear the existing content when a document is already loaded.
                this.Unload();
            }

            this.CheckViewportManagerReady();
            this.CheckDocumentManagerReady();
            this.CheckAnnotationsLoaderReady();
            this.CheckRedactionManagerReady();
            if (this.m_textInfoManager == null)
            {
                this.m_textInfoManager = new TextInfoManager();
                this.m_textInfoManager.AssignDocumentManager(this.m_documentManager);
                this.m_textInfoManager.Settings = this.TextSelectionSettings;
                this.m_textInfoManager.EnableTextSelection = this.EnableTextSelection;
                m_textInfoManager.SelectionChanged += OnSelectionChanged;
                m_textInfoManager.TextMarkupRequested += OnTextMarkupRequested;
                this.m_textInfoManager.SelectionChanged += OnTextSelectionRedactRequested;
            }
            if (this.m_documentManager != null)
            {
                this.m_documentManager.annotationsLoader = this.annotationsLoader;

                DispatcherUtils.Dispatch(this, this.CheckViewsAreReady);
                if (m_density != null)
                {
                    this.m_documentManager.PageSizeMultiplier = m_density.Value;
                    this.m_documentManager.DeviceDensity = m_density.Value;
                }
                this.m_documentManager.CancellationTokenSource = m_cancellationTokenSource;
            }
        }

        private void ExecutePanChangeRequest(PanModeChangeRequestedEventArgs e)
        {
            if (e.PointerType != PointerDeviceType.Touch)
            {
                // In this layout mode the scroll view handles panning; otherwise the single page view enables or disables panning.
                if (this.PageLayoutMode == PageLayoutMode.Paging)
                {
                    if (this.ScrollView != null && this.ScrollView.m_panZoomListener != null)
                    {
                        this.ScrollView.m_panZoomListener.PanMode = e.EnablePan ? PanMode.DefaultPan : PanMode.None;
                        return;
                    }
                }
                this.DisableOrEnableSinglePagePanMode(e.EnablePan);
                return;
            }
            this.DisableOrEnableScrollOrientation(e.EnablePan);
        }

        private void OnTextMarkupRequested(object? sender, TextMarkupRequestedEventArgs e)
        {
            if (e.TextMarkupAnnotationType == SfPdfViewerResources.GetLocalizedString("Highlight"))
            {
                AddTextMarkupAnnotation(TextMarkupAnnotationType.Highlight);
            }
            else if (e.TextMarkupAnnotationType == SfPdfViewerResources.GetLocalizedString("Underline"))
            {
                AddTextMarkupAnnotation(TextMarkupAnnotationType.Underline);
            }
            else if (e.TextMarkupAnnotationType == SfPdfViewerResources.GetLocalizedString("Strikeout"))
            {
                AddTextMarkupAnnotation(TextMarkupAnnotationType.StrikeOut);
            }
            else if (e.TextMarkupAnnotationType == SfPdfViewerResources.GetLocalizedString("Squiggly"))
            {
                AddTextMarkupAnnotation(TextMarkupAnnotationType.Squiggly);
            }
        }

        private void OnTextSelectionRedactRequested(object? sender, EventArgs e)
        {
            if (m_textInfoManager == null || this.RedactionManager == null)
                return;

            if (this.RedactionManager.RedactionMode != RedactionMode.None)//any mode - text/area
            {
                if (m_textInfoManager != null && m_textInfoManager.SelectionBounds.Count > 0)
                {
                    var textBounds = m_textInfoManager.SelectionBounds.ToList();
                    if (textBounds.Count > 0)
                    {
                        RedactionMark redactionMark = new RedactionMark(textBounds, m_textInfoManager.CurrentSelectionPageNumber);

                        this.DocumentView?.RemoveTextSelection();
                        this.SinglePageViewContainer?.RemoveTextSelection();

                        this.AddRedactionMark(redactionMark);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a text markup annotation to the PDF document.
        /// </summary>
        private void AddTextMarkupAnnotation(TextMarkupAnnotationType textMarkupType)
        {
            // Get necessary data from text selection manager
            if (m_textInfoManager == null)
                return;
            switch (textMarkupType)
            {
                case TextMarkupAnnotationType.Highlight:
                    AddTextMarkupAnnotation(m_textInfoManager.SelectedTextLineBoundsInPixels, m_textInfoManager.GetBoundingBox(), m_textInfoManager.CurrentSelectionPageNumber, textMarkupType, AnnotationSettings.Highlight.Color, AnnotationSettings.Highlight.Opacity);
                    break;
                case TextMarkupAnnotationType.Underline:
                    AddTextMarkupAnnotation(m_textInfoManager.SelectedTextLineBoundsInPixels, m_textInfoManager.GetBoundingBox(), m_textInfoManager.CurrentSelectionPageNumber, textMarkupType, AnnotationSettings.Underline.Color, AnnotationSettings.Underline.Opacity);
                    break;
                case TextMarkupAnnotationType.Squiggly:
                    AddTextMarkupAnnotation(m_textInfoManager.SelectedTextLineBoundsInPixels, m_textInfoManager.GetBoundingBox(), m_textInfoManager.CurrentSelectionPageNumber, textMarkupType, AnnotationSettings.Squiggly.Color, AnnotationSettings.Squiggly.Opacity);
                    break;
                case TextMarkupAnnotationType.StrikeOut:
                    AddTextMarkupAnnotation(m_textInfoManager.SelectedTextLineBoundsInPixels, m_textInfoManager.GetBoundingBox(), m_textInfoManager.CurrentSelectionPageNumber, textMarkupType, AnnotationSettings.StrikeOut.Color, AnnotationSettings.StrikeOut.Opacity);
                    break;
            }
        }

        /// <summary>
        /// Checks the views are ready to load the PdfDocument.
        /// </summary>
        private void CheckViewsAreReady()
        {
            this.ScrollView?.Activate();
            if (ScrollView != null)
            {
                ScrollView.ZoomEnded += OnZoomEnded;
            }
            CloseDialog((DialogBase)messageDialog);
            this.CheckDocumentViewIsReady();
        }

        private void OnZoomEnded(object? sender, ZoomEventArgs e)
        {
            this.UpdateExtentDimensions();
            this.annotationsLoader?.RefreshAnnotations();
        }
        
        /// <summary>
        /// Checks whether the document view is ready. Load document view if not already loaded. 
        /// </summary>
        private void CheckDocumentViewIsReady()
        {
            if (this.DocumentView == null)
            {
                this.DocumentView = new PdfDocumentView();
                if(ScrollView != null)
                    this.ScrollView.Content = this.DocumentView;
                DocumentView.SizeChanged += OnDocumentViewSizeChanged;
                this.DocumentView.AssignViewportManager(this.m_viewportManager);
                this.DocumentView.AssignDocumentManager(this.m_documentManager);
                this.DocumentView.AssignRedactionManager(this.RedactionManager);
                DocumentView?.AssignAnnotationsLoader(this.annotationsLoader);
                DocumentView?.AssignTextInfoManager(this.m_textInfoManager);
            }
        }

        private void OnDocumentViewSizeChanged(object? sender, EventArgs e)
        {
            if (!m_isDocumentLoaded)
            {
                return;
            }

            // Return if ZoomMode is None. Because it does not require viewport adjustment on dimensions change.
            if (ZoomMode == ZoomMode.None)
            {
                return;
            }

            // If destination zoom mode is NOT changing then only we should update. It updates the view when AdjustZoomForZoomMode after SizeChanged(). 
            if (this.IsZoomModeChanging)
            {
                return;
            }

            this.AdjustZoomForZoomMode(this.ZoomMode);                       
        }

        /// <summary>
        /// Checks whether the signature view overlay is ready.
        /// </summary>
        private void CheckSignatureViewOverlayReady()
        {
            if (signatureViewOverlay == null)
            {
                signatureViewOverlay = new SignatureViewOverlay(ShowToolbars);
                signatureViewOverlay.CloseRequested += SignatureViewOverlay_CloseRequested;
                signatureViewOverlay.SignatureCreated += SignatureViewOverlay_SignatureCreated;
                signatureViewOverlay.IntegratedSignatureViewAppearning += SignatureViewOverlay_SignatureDialogModalViewAppearning;
            }
        }

        /// <summary>
        /// Executes the zoom and page navigation requests after load if they were requested before its load. 
        /// </summary>
        private void ExecutePreloadRequests()
        {
            if (this.m_zoomToRequest != null)
            {
                ZoomTo((double)this.m_zoomToRequest);
                this.m_zoomToRequest = null;
            }
            if(this.m_goToPageRequest != null)
            {
                this.GoToPage((int)this.m_goToPageRequest);
            }
            else if (this.m_scrollToRequest != null)
            {
                ScrollToOffset(m_scrollToRequest?.X ?? 0, m_scrollToRequest?.Y ?? 0);
            }
        }       

        /// <summary>
        /// Initially backups the load inputs after request to the view for loading.
        /// </summary>
        /// <param name="documentSource">The document source.</param>
        /// <param name="password">The password.</param>
        /// <param name="cancellationTokenSource">Stores load cancel command.</param>
        private void BackupLoadInputs(object documentSource, string? password = null, FlattenOptions? flattenOptions = FlattenOptions.None, CancellationTokenSource? cancellationTokenSource = null, bool isAsynchronousRequest = false)
        {
            this.DocumentSource = documentSource;
            m_password = password;
            this.flattenOptions = flattenOptions;
            this.m_cancellationTokenSource = cancellationTokenSource;
            this.m_isAsynchronousLoadRequest = isAsynchronousRequest;
        }

        private void BackupAnnotation(Annotation annotation)
        {
            BackupAnnotations.Add(annotation);
        }

        /// <summary>
        /// Clears the backup load inputs.
        /// </summary>
        private void ClearBackupLoadInputs()
        {            
            this.m_password = null;
            this.m_cancellationTokenSource = null;
            this.m_isAsynchronousLoadRequest = false;
        }

        /// <summary>
        /// Reads and loads the PdfDocument from the document source.
        /// </summary>
        /// <param name="documentSource">The document source.</param>
        /// <param name="password">The password.</param>
        private async void LoadDocument(object? documentSource, string? password = null, FlattenOptions? flattenOptions = FlattenOptions.None)
        {
            if (documentSource == null)
            {
                Unload();
            }
            else if(m_isAsynchronousLoadRequest == null || m_isAsynchronousLoadRequest == true)
            {
                if (documentSource is Stream loadedStream)
                {
                    await LoadDocumentAsync(loadedStream, password, flattenOptions, null);
                }
                else if (documentSource is byte[] bytes)
                {
                    await LoadDocumentAsync(bytes, password, flattenOptions, null);
                }
            }
            else
            {
                if (documentSource is Stream loadedStream)
                {
                    this.LoadDocument(loadedStream, password, flattenOptions);
                }
                else if (documentSource is byte[] bytes)
                {
                    this.LoadDocument(bytes, password, flattenOptions);
                }
            }
        }

        private void OnAnnotationsLoadingCompleted(object? sender, EventArgs e)
        {
            this.InvokeAnnotationsLoadedEvent();
        }

        private void InvokeAnnotationsLoadedEvent()
        {
            DispatcherUtils.Dispatch(this, () => {
                if (this.Annotations.Count > 0)
                {
                    this.AnnotationsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });     
        }
    }
}
#pragma warning restore 1591
