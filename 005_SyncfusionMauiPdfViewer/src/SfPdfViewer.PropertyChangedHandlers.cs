using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    ///  Represents a PDF viewer control for displaying PDF documents.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        #region Bindable properties
        /// <summary>
        /// Callback method that is called when AllowEditFormFields is changed
        /// </summary>
        private static void OnAllowEditFormFieldsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfViewer = bindable as SfPdfViewer;
            if (pdfViewer != null && newValue is bool allowEditForms)
            {
                pdfViewer.annotationsLoader?.SetAllowEditFormFields(allowEditForms);
                pdfViewer.DocumentView?.SetAllowEditFormFields(allowEditForms);

                // Update all single page views when in SinglePageView mode
                if (pdfViewer.SinglePageViewContainer != null)
                {
                    // Each single page view holds its own form field setting, so every page is
                    // updated, not just the current one.
                    for (int i = 0; i < pdfViewer.SinglePageViewContainer.Pages.Length; i++)
                    {
                        SinglePageScrollView scrollView = pdfViewer.SinglePageViewContainer.Pages[i];
                        if (scrollView != null)
                        {
                            var pageView = scrollView.Content as PdfPageView;
                            pageView?.SetAllowEditFormFields(allowEditForms);
                        }
                    }
                }

                // When form editing is disabled, close any open dialogs
                if (!allowEditForms)
                {
                    // Turning editing off also closes dialogs already open, so no edit continues
                    // in read-only mode.
                    pdfViewer.CloseOpenFormFieldDialogs();
                }
            }
        }

        /// <summary>
        /// Callback method that is called when DocumentSource is changed
        /// </summary>
        private static void OnDocumentSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfViewer = bindable as SfPdfViewer;
            if (pdfViewer != null)
            {
                if (newValue != null)
                {
                    // Before the control has loaded, the new source is only stored.
                    // OnScrollViewLoaded or OnScrollViewSizeChanged loads DocumentSource later.
                    // The thumbnail pane is reset before LoadDocument so it does not show the
                    // previous document.
                    if (pdfViewer.m_isControlLoaded)
                    {
                        pdfViewer.m_isAsynchronousLoadRequest = true;

                        // Reset thumbnail pane state for new document
                        pdfViewer.ResetThumbnailPaneForDocumentChange();

                        pdfViewer.LoadDocument(newValue, pdfViewer.m_password, pdfViewer.flattenOptions);
                    }
                }
                else
                {
                    // Setting DocumentSource to null unloads the current document.
                    pdfViewer.Unload();
                }
            }
        }



        /// <summary>
        /// ShowScrollHead DependencyProperty Changed callback
        /// </summary>
        private static void OnShowScrollHeadPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Callback method that is called when EnableDocumentLinkNavigation is changed
        /// </summary>
        private static void OnEnableDocumentLinkAnnotationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfviewer = bindable as SfPdfViewer;
            if (pdfviewer != null && pdfviewer.annotationsLoader != null)
            {
                // Before annotationsLoader exists the change is not forwarded here.
                pdfviewer.annotationsLoader.EnableDocumentLinkNavigation = (bool)newValue;
            }
        }

        /// <summary>
        /// Callback method that is called when EnableHyperlinkNavigation is changed
        /// </summary>
        private static void OnEnableHyperlinkNavigationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfviewer = bindable as SfPdfViewer;
            if (pdfviewer != null && pdfviewer.annotationsLoader != null)
            {
                pdfviewer.annotationsLoader.EnableHyperlinkNavigation = (bool)newValue;
            }
        }

        /// <summary>
        /// Callback method that is called when EnableTextSelection is changed
        /// </summary>
        private static void OnEnableTextSelectionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfViewer = bindable as SfPdfViewer;
            if (pdfViewer != null && pdfViewer.m_textInfoManager != null)
            {
                // This only applies once the text info manager exists. SetTextInfoManager then
                // reapplies it.
                pdfViewer.m_textInfoManager.EnableTextSelection = (bool)newValue;
                pdfViewer.SetTextInfoManager();
            }
        }

        /// <summary>
        /// Callback method that is called when AllowDoubleTapZoom is changed
        /// </summary>
        private static void OnAllowDoubleTapZoomChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfviewer = bindable as SfPdfViewer;
            if (pdfviewer != null && newValue is bool allowDoubleTapZoom)
            {
                // Desktop mode: update ScrollView's pan zoom listener
                if (pdfviewer.ScrollView != null && pdfviewer.ScrollView.m_panZoomListener != null)
                {
                    pdfviewer.ScrollView.m_panZoomListener.AllowDoubleTapZoom = allowDoubleTapZoom;
                }

                // SinglePageView mode: update SinglePageScrollView's pan zoom listeners
                if (pdfviewer.SinglePageViewContainer != null && pdfviewer.SinglePageViewContainer.Pages != null)
                {
                    for (int i = 0; i < pdfviewer.SinglePageViewContainer.Pages.Length; i++)
                    {
                        SinglePageScrollView scrollView = pdfviewer.SinglePageViewContainer.Pages[i];
                        if (scrollView != null && scrollView.m_panZoomListener != null)
                        {
                            scrollView.m_panZoomListener.AllowDoubleTapZoom = allowDoubleTapZoom;
                        }
                    }
                }
                else
                {
                    // Defer setting until SinglePageView is initialized
                    pdfviewer.m_allowDoubleTapZoomRequest = allowDoubleTapZoom;
                }
            }
        }

        /// <summary>
        /// PageNumber DependencyProperty Changed callback
        /// </summary>
        private static void OnPageNumberChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                var pdfViewer = bindable as SfPdfViewer;

                if (pdfViewer != null)
                {
                    if (pdfViewer.TopToolbarDesktop != null)
                    {
                        pdfViewer.TopToolbarDesktop.UpdatePageEntry();
                    }

                    if (pdfViewer.SinglePageViewContainer != null && pdfViewer.PageLayoutMode == PageLayoutMode.Single)
                    {
                        // Each page in single mode has its own zoom. Re-applying ZoomFactor
                        // carries the zoom to the new page only for fit modes or when
                        // PersistZoomOnPageChange is set; otherwise the new page keeps its own
                        // zoom.
                        if (pdfViewer.ZoomMode != ZoomMode.Default || pdfViewer.PersistZoomOnPageChange)
                        {
                            pdfViewer.ZoomTo(pdfViewer.ZoomFactor);
                        }
                    }

                    if (newValue is int newPageNumber)
                    {
                        // PageNumber is one-based and thumbnails are zero-based, so page 3 selects
                        // thumbnail index 2. Zero or negative values, as with no document, leave
                        // thumbnails untouched.
                        if (newPageNumber > 0)
                        {
                            int zeroBasedPageIndex = newPageNumber - 1;
                            if (pdfViewer.m_thumbnailPaneView != null)
                                pdfViewer.m_thumbnailPaneView.UpdateCurrentPage(zeroBasedPageIndex);
                            if (pdfViewer.m_thumbnailMobileView != null)
                                pdfViewer.m_thumbnailMobileView.UpdateCurrentPage(zeroBasedPageIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback method that is called when Zoom changed
        /// </summary>
        private static void OnZoomChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sender = bindable as SfPdfViewer;
            if (sender != null)
            {
                var newZoom = (double)newValue;
                if (sender.PageLayoutMode == PageLayoutMode.Continuous)
                {
                    if (sender.ScrollView != null)
                    {
                        // This only re-zooms when the view differs. When the change came from the
                        // scroll view itself (see OnScrollViewPropertyChanged), the values are
                        // equal and no second ZoomTo runs.
                        if (sender.ScrollView.ZoomFactor != newZoom)
                        {
                            sender.ZoomTo(newZoom);
                        }
                    }
                    else
                    {
                        sender.ZoomTo(newZoom);
                    }
                }
                else
                {
                    if (sender.SinglePageViewContainer != null)
                    {
                        // In single page mode each page has its own scroll view, so the comparison
                        // is against the current page's view.
                        SinglePageScrollView pageContainer = sender.GetCurrentSinglePageView(sender.PageNumber);
                        if (pageContainer != null && pageContainer.ZoomFactor != newZoom)
                        {
                            sender.ZoomTo(newZoom);
                        }
                    }
                    else
                    {
                        sender.ZoomTo(newZoom);
                    }
                }
                // The annotation zoom is set before RefreshAnnotations so annotations redraw at
                // the new scale.
                AnnotationConstants.ZoomFactor = newZoom;
                sender?.annotationsLoader?.RefreshAnnotations();
                sender?.PositionStickyNoteOnZoom();

                if (sender != null)
                {
                    // Any zoom change that is not part of a zoom mode switch, single page
                    // initialisation or a fresh document load drops ZoomMode to Default. For
                    // example, a pinch cancels FitToWidth.
                    if (!sender.IsZoomModeChanging && !sender.IsSinglePageScrollViewInitializing && !sender.m_newDocumentLoad)
                    {
                        sender.ZoomMode = ZoomMode.Default;
                    }

                    // Show ZoomLevelView in TopToolbarMobile when zoom changes via pinch gesture or API
                    if (sender.TopToolbarMobile != null)
                    {
                        // This reads ZoomMode after the reset above. A pinch or API zoom shows the
                        // zoom level view only if its toolbar item is visible.
                        if (sender.TopToolbarMobile.ZoomView?.View != null && sender.TopToolbarMobile.ZoomView.IsVisible && sender.ZoomMode == ZoomMode.Default)
                            sender.TopToolbarMobile.ZoomView.View.IsVisible = true;
                    }

                    // Hide ZoomLevelView when zoom changes via FitToWidth/FitToPage buttons
                    if (sender.TopToolbarMobile != null)
                    {
                        if (sender.TopToolbarMobile.ZoomView?.View != null && sender.ZoomMode != ZoomMode.Default)
                            sender.TopToolbarMobile.ZoomView.View.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Method that is called when ScrollView properties change
        /// </summary>
        private void OnScrollViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ViewportHeight":
                    // Viewport changes before a document is loaded are ignored, since there is no
                    // page data to update.
                    if (!m_isDocumentLoaded) return;
                    if(ScrollView  != null)
                        m_viewportManager?.UpdateScrollData(this.ScrollView.ScrollX, this.ScrollView.ScrollY, this.ScrollView.ViewportWidth, this.ScrollView.ViewportHeight, false, false);
                    // A viewport height change recomputes fit modes, so FitToPage follows resizes.
                    AdjustZoomForZoomMode(this.ZoomMode);
                    break;
                case "ZoomFactor":
                    if (ScrollView != null)
                        ZoomFactor = ScrollView.ZoomFactor;
                    break;
            }

            // Enable or disable buttons based on current page number
            if (TopToolbarDesktop != null && TopToolbarDesktop.PreviousPage != null && PageNumber == 1)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    TopToolbarDesktop.PreviousPage.IsEnabled = false;
                    if (TopToolbarDesktop.NextPage != null && PageCount > 1)
                    {
                        TopToolbarDesktop.NextPage.IsEnabled = true;
                    }
                });
            }
            if (TopToolbarDesktop != null && TopToolbarDesktop.NextPage != null && PageNumber == PageCount)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    TopToolbarDesktop.NextPage.IsEnabled = false;
                    if (TopToolbarDesktop.PreviousPage != null && PageCount > 1)
                    {
                        TopToolbarDesktop.PreviousPage.IsEnabled = true;
                    }
                });
            }
            if (TopToolbarDesktop != null && TopToolbarDesktop.PreviousPage != null && TopToolbarDesktop.NextPage != null && PageCount == 1)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    TopToolbarDesktop.PreviousPage.IsEnabled = false;
                    TopToolbarDesktop.NextPage.IsEnabled = false;
                });
            }
        }

        /// <summary>
        /// Method that is called when Viewportmanager properties change
        /// </summary>
        private void OnViewportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPageNumber")
            {
                // PageNumber is updated first, because the outline and the command CanExecute
                // refresh read it.
                if (m_viewportManager != null)
                    this.PageNumber = m_viewportManager.CurrentPageNumber;
                if (this.OutlineView != null)
                    this.OutlineView.UpdateOutlineViewPageNumber(this.PageNumber);
                this.RefreshPageCommandCanExecutes();

                // Enable or disable buttons based on current page number
                if (TopToolbarDesktop != null && TopToolbarDesktop.PreviousPage != null && TopToolbarDesktop.NextPage != null)
                {
                    // For a one-page document the first branch applies. Next stays as it was
                    // because PageCount > 1 is false.
                    if (PageNumber == 1)
                    {
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            TopToolbarDesktop.PreviousPage.IsEnabled = false;
                            if (TopToolbarDesktop.NextPage != null && PageCount > 1)
                            {
                                TopToolbarDesktop.NextPage.IsEnabled = true;
                            }
                        });
                    }
                    else if (PageNumber == PageCount)
                    {
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            TopToolbarDesktop.NextPage.IsEnabled = false;
                            if (TopToolbarDesktop.PreviousPage != null && PageCount > 1)
                            {
                                TopToolbarDesktop.PreviousPage.IsEnabled = true;
                            }
                        });
                    }
                    else if (PageNumber > 1 && PageNumber < PageCount)
                    {
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            TopToolbarDesktop.PreviousPage.IsEnabled = true;
                            TopToolbarDesktop.NextPage.IsEnabled = true;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Method that is called when Documentmanager properties change
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PageCount")
            {
                if (m_documentManager != null)
                    this.PageCount = m_documentManager.PageCount;
            }
            else if (e.PropertyName == "PageSizeMultiplier")
            {
                if(m_documentManager != null && m_viewportManager != null)
                { 
                    // The multiplier is copied to both the viewport and the annotation settings so
                    // page layout and annotation drawing use the same scale.
                    this.m_viewportManager.PageSizeMultiplier = m_documentManager.PageSizeMultiplier;
                    this.AnnotationSettings.PageSizeMultiplier = m_documentManager.PageSizeMultiplier;
                }
            }
        }

        /// <summary>
        /// Callback method that is called when PageLayoutMode is changed.
        /// </summary>
        private static void OnPageLayoutModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfViewer = bindable as SfPdfViewer;
            if (pdfViewer != null)
            {
                pdfViewer.OnPageLayoutModeChanged((PageLayoutMode)newValue);
            }
        }

        /// <summary>
        /// Callback method that is called when the Zoom value is changed.
        /// </summary>
        private static void OnZoomModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pdfViewer = bindable as SfPdfViewer;
            if(pdfViewer != null)
            {
                pdfViewer.OnZoomModeChanged((ZoomMode)newValue);
            }
        }
        #endregion

        #region ContextMenu events Raising

        /// <summary>
        /// Method that is called when FormFieldTapped event is raised.
        /// </summary>
        private void AnnotationsLoader_FormFieldTapped(object? sender, FormFieldEventArgs e)
        {
            // Do not handle events if in ReadOnly mode
            if(annotationsLoader != null && annotationsLoader.AllowEditFormFields == false)
                return;

            // Handle ButtonField navigation
            var buttonField = e.FormField as ButtonFormField;
            if (buttonField != null && buttonField.Destination != null)
            {
                // Navigate to destination for ButtonField when tapped
                var pageIndex = buttonField.Destination.PageIndex;
                var location = new PointF(buttonField.Destination.Location.X, buttonField.Destination.Location.Y);
                ScrollToLocation(pageIndex, location);
            }

            // Handle SignatureField - show signature dialog
            var signatureField = e.FormField as SignatureFormField;
            if (signatureField != null)
            {
                // If no signature exists, show create dialog
                if (signatureField.Signature == null)
                {
                    signatureField.OnFocusChanged(true);
                    // Check SignatureFieldTapAction setting
                    if (DigitalSignatureSettings.SignatureFieldTapAction == SignatureFieldTapAction.Sign
                        && DigitalSignatureSettings.EnableSigning)
                    {
                        // Show digital signature source selection dialog
                        ShowDigitalSignatureDialog(signatureField);
                    }
                    else
                    {
                        // Simple signature mode
                        ShowSignatureDialog(signatureField);
                    }
                }
            }
        }

        /// <summary>
        /// Creates default SigningOptions with values from DigitalSignatureSettings.
        /// </summary>
        private SigningOptions CreateDefaultSigningOptions(SignatureFormField signatureField)
        {
            // Only the field is set. Signer name, reason, location and contact start as null.
            return new SigningOptions
            {
                SignatureField = signatureField,
                SignerName = null,
                Reason = null,
                LocationInfo = null,
                ContactInfo = null
            };
        }

        /// <summary>
        /// Method that is called when LinkTapped event is raised.
        /// </summary>
        private async void AnnotationsLoader_LinkTapped(object? sender, LinkTappedEventArgs e)
        {
            // Check if sticky note dialog is open
            bool isStickyDialogOpen = StickyNoteDialog != null && StickyNoteDialog.Parent != null;

            // Links are ignored while the sticky note dialog is attached, so a tap meant for the
            // dialog does not navigate.
            if (e.LinkView != null && !isStickyDialogOpen)
            {
                var linkView = e.LinkView;
                // An empty Uri marks an internal link. When document link navigation is off, such
                // a link does nothing, because the next branch needs a non-empty Uri.
                if (string.IsNullOrEmpty(linkView.Uri) && EnableDocumentLinkNavigation)
                {
                    if (linkView.Destination.HasValue && m_documentManager != null && m_documentManager.PagesBoundsInfo != null)
                    {
                        // Apply selection effect
                        linkView.BackgroundColor = Color.FromArgb("#D0BCFF");
                        // The short delay lets the highlight render before navigation moves the
                        // view.
                        await Task.Delay(50);

                        // Destination points are scaled by zoom times the document's page size
                        // multiplier, while page bounds are scaled by zoom alone. Example:
                        // destination (100, 200), zoom 2, multiplier 0.5 gives (100, 200). With
                        // page Top 1000, Left 0, it scrolls to (100, 2200).
                        var pageSizeMultiplier = ZoomFactor * m_documentManager.PageSizeMultiplier;
                        var pageBounds = Microsoft.Maui.Graphics.Rect.Zero;
                        // PagesBoundsInfo is keyed by zero-based page index. A missing page leaves
                        // bounds at Rect.Zero, so the offset is taken from the document origin.
                        if (m_documentManager.PagesBoundsInfo.ContainsKey(linkView.DestinationPageNumber - 1))
                        {
                            pageBounds = m_documentManager.PagesBoundsInfo[linkView.DestinationPageNumber - 1];
                        }
                        var pageOffsetY = pageBounds.Top * ZoomFactor;
                        var pageOffsetX = pageBounds.Left * ZoomFactor;
                        var x = linkView.Destination.Value.X * pageSizeMultiplier;
                        var y = linkView.Destination.Value.Y * pageSizeMultiplier;
                        // Negative destination coordinates are clamped to 0 so the offset never
                        // falls before the page origin.
                        x = x < 0 ? 0 : x;
                        y = y < 0 ? 0 : y;


                        // Navigate to destination
                        if (this.PageLayoutMode == PageLayoutMode.Continuous)
                        {
                            ScrollToOffset(x + pageOffsetX, y + pageOffsetY);
                        }
                        else if (SinglePageViewContainer != null)
                        {
                            // Single page mode only switches page. The destination point inside
                            // the page is not applied.
                            GoToPage(linkView.DestinationPageNumber);
                        }

                        // Remove selection effect
                        linkView.BackgroundColor = Colors.Transparent;
                    }
                }
                else if (EnableHyperlinkNavigation && !string.IsNullOrEmpty(linkView.Uri))
                {
                    if (CanInvokeHyperlinkClickedEvent())
                    {
                        var hyperlinkClickedEventArgs = new HyperlinkClickedEventArgs(linkView.Uri);
                        HyperlinkClicked?.Invoke(this, hyperlinkClickedEventArgs);
                        // A handler can set Handled to suppress the confirmation dialog. The
                        // dialog opens the Uri taken from the event args.
                        if (!hyperlinkClickedEventArgs.Handled)
                            ShowHyperlinkDialog(SfPdfViewerResources.GetLocalizedString("OpenWebPage"), hyperlinkClickedEventArgs.Uri);
                    }
                }
            }
        }
        #endregion Touch Event Methods

        #region Panel Size
        /// <summary>
        /// Method that is called when ScrollView size is changed.
        /// </summary>
        private void OnScrollViewSizeChanged(object? sender, EventArgs e)
        {
            // If the display density is not yet available and the control is not loaded, load the document here
            if (Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density == 0 && !m_isControlLoaded)
            {
                // This is the fallback when density is still 0 at size change. It loads here and
                // marks the control loaded so this branch does not run again. m_density is
                // captured on the dispatcher only if not already set.
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (!m_density.HasValue)
                    {
                        m_density = DeviceDisplay.MainDisplayInfo.Density;
                    }
                });
                m_isControlLoaded = true;

                if (DocumentSource != null)
                {
                    LoadDocument(DocumentSource, m_password, flattenOptions);
                }
            }

            if (m_isDocumentLoaded)
            {
                var interactiveScrollView = sender as SfInteractiveScrollViewExt;
                // Zero sizes are skipped, since fitting to a zero width would give an unusable
                // zoom.
                if (interactiveScrollView != null && interactiveScrollView.Width > 0 && interactiveScrollView.Height > 0)
                {
                    // When FitToWidth is enabled, adjust zoom when the viewport size changes
                    if (this.ZoomMode == ZoomMode.FitToWidth)
                    {
                        AdjustZoomForZoomMode(ZoomMode.FitToWidth);
                    }
                }
            }
        }
        #endregion

        #region Intialize Event

        /// <summary>
        /// Gets invoked when scrollview is loaded.
        /// </summary>
        /// <param name="sender">The scroll view.</param>
        /// <param name="e">The loaded event arguments.</param>
        private void OnScrollViewLoaded(object? sender, EventArgs e)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                m_density = DeviceDisplay.MainDisplayInfo.Density;
            });
            m_isControlLoaded = true;
            if (DocumentSource != null)
            {
                LoadDocument(DocumentSource, m_password, flattenOptions);
            }
            // The handler removes itself so the load on first Loaded happens once.
            if (ScrollView != null)
                ScrollView.Loaded -= OnScrollViewLoaded;
        }
        #endregion

        #region Liquid Glass Effect



        private static void OnIsLiquidGlassEffectEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var isEnableEffect = (bool)newValue;
        }

        /// <summary>
        /// Sets the liquid glass effect for the toolbars in the SfPdfViewer.
        /// </summary>
        /// <param name="isEnableEffect">Indicates whether to enable or disable the liquid glass effect.</param>
        private void SetLiquidGlassEffectForToolbar(bool isEnableEffect)
        {
        }

        /// <summary>
        /// Sets the liquid glass effect for the shape overlay toolbars in the PDF viewer.
        /// </summary>
        /// <param name="enableLiquidGlassEffect">Indicates whether to enable or disable the liquid glass effect.</param>
        internal void SetLiquidGlassEffectForShapeOverlayToolbar(bool enableLiquidGlassEffect)
        {
        }

        /// <summary>
        /// Sets the liquid glass effect for the text markup overlay toolbar in the PDF viewer.
        /// </summary>
        /// <param name="enableLiquidGlassEffect">Indicates whether to enable or disable the liquid glass effect.</param>
        internal void SetLiquidGlassEffectForTextMarkUpOverlayToolbar(bool enableLiquidGlassEffect)
        {
        }

        /// <summary>
        /// Sets the liquid glass effect for the ColorPalette control.
        /// </summary>
        /// <param name="isEnableEffect">Indicates whether to enable the effect for ColorPalette.</param>
        private void SetLiquidGlassEffectForColorPalette(bool isEnableEffect)
        {
            // Apply LiquidGlass effects to all annotation color pickers
            this.ColorPalette?.SetLiquidGlassEffect(isEnableEffect);
            // Palettes not created yet are skipped.
            this.StrokeAndFillColorPalette?.SetLiquidGlassEffect(isEnableEffect);
            this.FreeTextColorPalette?.SetLiquidGlassEffect(isEnableEffect);
            this.ThicknessPalette?.SetLiquidGlassEffect(isEnableEffect);
            this.OpacityPalette?.SetLiquidGlassEffect(isEnableEffect);
        }

        /// <summary>
        /// Sets the liquid glass effect for the dropdown controls.
        /// </summary>
        /// <param name="isEnableEffect">Indicates whether to enable or disable the liquid glass effect.</param>
        private void SetLiquidGlassEffectForDropDown(bool isEnableEffect)
        {

        }

        /// <summary>
        /// Sets the liquid glass effect for the dialogs in the SfPdfViewer.
        /// </summary>
        /// <param name="isEnableEffect">Indicates whether to enable or disable the liquid glass effect.</param>
        private void SetLiquidGlassEffectForDialogs(bool isEnableEffect)
        {
            this.SearchDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.passwordDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.OutlineView?.SetLiquidGlassEffect(isEnableEffect);
            this.signatureViewOverlay?.SetLiquidGlassEffect(isEnableEffect);
            this.CustomStampViewDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.StampViewDialogMobile?.SetLiquidGlassEffect(isEnableEffect);
            this.messageDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.hyperlinkDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.RedactionDialog?.SetLiquidGlassEffect(isEnableEffect);
            this.RedactionPageDialog?.ApplyLiquidGlassEffect(isEnableEffect);
            this.RedactionApplyWarningDialog?.SetLiquidGlassEffect(this.EnableLiquidGlassEffect);
        }
        #endregion

        #region Document loading events

        /// <summary>
        /// Method that is called when zooming is completed.
        /// </summary>
        private void OnZoomChangingCompleted(object? sender, EventArgs e)
        {
            // Pages are refreshed once zooming completes rather than on each intermediate step.
            DocumentView?.RefreshPages();
        }

        /// <summary>
        /// Method that is called when the document fails to load.
        /// </summary>
        private void OnDocumentLoadingFailed(object? sender, DocumentLoadFailedEventArgs e)
        {
            Unload();
            LoadingIndicator?.CanShowBusy(false);

            // Keep the password dialog open and report the wrong password
            if (e != null && e.Message == "Can't open an encrypted document. The password is invalid."
                && passwordDialog != null && passwordDialog.IsOpen)
            {
                passwordDialog.NotifyInvalidPassword();
                return;
            }

            UnloadPasswordEventArgs();
            ClearBackupLoadInputs();

            // A cancellation goes through NotifyDocumentLoadingFailed instead of
            // InvokeDocumentLoadFailed. The string must match the one passed by
            // PasswordDialog_CloseRequested and OnDocumentLoaded.
            if (e != null && e.Message == "Document loading has been cancelled")
            {
                NotifyDocumentLoadingFailed(null, e.Message);
            }
            else
            {
                InvokeDocumentLoadFailed(e);
            }
        }

        /// <summary>
        /// Method that is called when the entered password is verified.
        /// </summary>
        private void OnPasswordVerified(object? sender, EventArgs e)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                // The dialog is reset before it closes, and both steps run on the dispatcher.
                passwordDialog?.Reset();
                ClosePasswordDialog();
            });
        }

        /// <summary>
        /// Method that is called when the password dialog is closed without a password.
        /// </summary>
        private void PasswordDialog_CloseRequested(object? sender, EventArgs e)
        {
            ClosePasswordDialog();
            // Closing the dialog counts as a cancelled load. The message text is the one
            // OnDocumentLoadingFailed and OnDocumentLoaded test for.
            NotifyDocumentLoadingFailed(null, "Document loading has been cancelled");
        }

        /// <summary>
        /// Method that is called when a password is submitted in the password dialog.
        /// </summary>
        private void PasswordDialog_OnSubmitted(object? sender, EventArgs e)
        {
            if (m_passwordRequestedEventArgs != null && passwordDialog != null)
            {
                // This relies on m_passwordRequestedEventArgs still holding the source of the
                // failed load. OnDocumentLoadingFailed keeps it for an invalid password, and
                // OnDocumentLoaded clears it once loading succeeds.
                LoadDocument(m_passwordRequestedEventArgs.DocumentSource, passwordDialog.Password, flattenOptions);
            }
        }

        /// <summary>
        /// Updates the page number shown in the page count label.
        /// </summary>
        internal void UpdatePageNumberLabel()
        {
            this.PageCountLabelView?.SetPageNumberLabelText(PageNumber);
        }

        /// <summary>
        /// Method that is called when the document has been loaded.
        /// </summary>
        internal void OnDocumentLoaded(DocumentLoadedEventArgs e)
        {
            UnloadPasswordEventArgs();

            if (TopToolbarDesktop != null)
            {
                TopToolbarDesktop.EnablePrimaryToolbarIcons();
            }

            // Undo and redo stay hidden until a modification is made
            if (TopToolbarDesktop?.UndoView?.View != null)
            {
                // Undo and redo stay hidden after a load until UpdateUndoRedoButtons runs after a
                // modification.
                TopToolbarDesktop.UndoView.View.IsVisible = false;
            }
            if (TopToolbarDesktop?.RedoView?.View != null)
            {
                TopToolbarDesktop.RedoView.View.IsVisible = false;
            }

            if (m_viewportManager != null && ScrollView != null)
            {
                if (this.PageLayoutMode == PageLayoutMode.Single)
                {
                    // A Single request made before loading is applied once, then reset to
                    // Continuous, which here stands for "no pending request". Without a request
                    // the existing container is reinitialised at the current page.
                    if (m_pageLayoutModeRequest == PageLayoutMode.Single)
                    {
                        SwitchToSinglePageViewMode();
                        m_pageLayoutModeRequest = PageLayoutMode.Continuous;
                    }
                    else
                    {
                        this.SinglePageViewContainer?.Intialize(m_viewportManager.CurrentPageNumber, false);
                    }
                }

                // A pending GoToPage or ScrollTo request keeps its position instead of resetting
                // to the top. Both requests are consumed here so they apply to one load only.
                if (!m_goToPageRequest.HasValue && !m_scrollToRequest.HasValue)
                {
                    m_viewportManager.UpdateScrollData(0, 0, ScrollView.ViewportWidth, ScrollView.ViewportHeight, false, false);
                }
                else
                {
                    m_goToPageRequest = null;
                    m_scrollToRequest = null;
                }
            }

            LoadingIndicator?.CanShowBusy(false);

            // A load that finishes after cancellation was requested is unloaded and reported as
            // cancelled, and DocumentLoaded is not raised. A null token source means no
            // cancellation was possible.
            if (m_cancellationTokenSource == null || !m_cancellationTokenSource.IsCancellationRequested)
            {
                if (this.DigitalSignatureSettings.EnableValidation)
                {
                    ValidateSignaturesOnDocumentLoadAsync();
                    InitializeSignatureStatusAfterDocumentLoad();
                }
                UpdateDigitalSignatureToolbarItemVisibility();

                if (this.DigitalSignatureSettings != null && this.DigitalSignatureSettings.IsSignaturePanelVisible)
                {
                    IsSignaturePanelVisible = true;
                }

                DocumentLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Unload();
                NotifyDocumentLoadingFailed(null, "Document loading has been cancelled");
            }

            // This runs on both branches and after the layout and scroll setup above, so fit modes
            // are computed against the final viewport.
            AdjustZoomForZoomMode(this.ZoomMode);
        }

        /// <summary>
        /// Shows and enables the undo button after a modification.
        /// </summary>
        private void UpdateUndoRedoButtons()
        {
            if (modificationMade && TopToolbarDesktop?.UndoView?.View != null
                && TopToolbarDesktop.RedoView?.View != null && TopToolbarDesktop.Name != null)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    var undoItem = Toolbars.GetByName(TopToolbarDesktop.Name)?.Items?.GetByName("Undo");
                    if (undoItem != null)
                    {
                        // The view is shown only if its toolbar item is visible, but it is enabled
                        // either way.
                        if (undoItem.IsVisible)
                        {
                            TopToolbarDesktop.UndoView.View.IsVisible = true;
                        }
                        TopToolbarDesktop.UndoView.View.IsEnabled = true;
                    }

                    var redoItem = Toolbars.GetByName(TopToolbarDesktop.Name)?.Items?.GetByName("Redo");
                    if (redoItem != null)
                    {
                        if (redoItem.IsVisible)
                        {
                            TopToolbarDesktop.RedoView.View.IsVisible = true;
                        }
                        // Redo is disabled after a fresh modification, since there is nothing yet
                        // to redo.
                        TopToolbarDesktop.RedoView.View.IsEnabled = false;
                    }
                });
            }
        }
        #endregion

        #region Dropdowns and palettes

        /// <summary>
        /// Hides the view mode options on desktop.
        /// </summary>
        internal void CloseViewModeListViewDesktop()
        {
            if (ViewModeOptionsLayout != null)
            {
                ViewModeOptionsLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the page size list.
        /// </summary>
        internal void ClosePageSizeToolbarView()
        {
            if (PageSizeListViewLayout != null)
            {
                PageSizeListViewLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Creates the file operation list and adds it hidden.
        /// </summary>
        internal void CreateFileOperationListView()
        {
            // Lists and palettes are added as children once, then toggled with IsVisible instead
            // of being removed.
            this.FileOperationListView = new FileOperationListView(this);
            this.Children.Add(this.FileOperationListView);
            this.FileOperationListView.IsVisible = false;
        }

        /// <summary>
        /// Hides the file operation list.
        /// </summary>
        internal void CloseFileOperationListView()
        {
            if (this.FileOperationListView != null)
            {
                this.FileOperationListView.IsVisible = false;
            }
        }

        /// <summary>
        /// Creates the color palette and adds it hidden.
        /// </summary>
        internal void CreateColorPalette()
        {
            this.ColorPalette = new ColorPalette(this);
            this.Children.Add(this.ColorPalette);
            this.ColorPalette.IsVisible = false;
        }

        /// <summary>
        /// Hides the font size list.
        /// </summary>
        internal void CloseFontSizeListView()
        {
            if (FontSizeListViewLayout != null)
            {
                FontSizeListViewLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Creates the opacity palette and adds it hidden.
        /// </summary>
        internal void CreateOpacityPalette()
        {
            this.OpacityPalette = new OpacityPalette(this);
            this.Children.Add(this.OpacityPalette);
            this.OpacityPalette.IsVisible = false;
        }

        /// <summary>
        /// Creates the free text color palette and adds it hidden.
        /// </summary>
        internal void CreateFreeTextColorPalette()
        {
            this.FreeTextColorPalette = new FreeTextColorPalette(this);
            this.Children.Add(this.FreeTextColorPalette);
            this.FreeTextColorPalette.IsVisible = false;
        }

        /// <summary>
        /// Creates the thickness palette and adds it hidden.
        /// </summary>
        internal void CreateThicknessPalette()
        {
            this.ThicknessPalette = new ThicknessPalette(this);
            this.Children.Add(this.ThicknessPalette);
            this.ThicknessPalette.IsVisible = false;
        }

        /// <summary>
        /// Creates the custom stamp dialog once.
        /// </summary>
        internal void CreateCustomStampDialog()
        {
            // The guard keeps the CustomStampCreated handler from being subscribed more than once.
            if (CustomStampViewDialog == null)
            {
                CustomStampViewDialog = new CustomStampDialog(this);
                CustomStampViewDialog.CustomStampCreated += OnCustomStampCreated;
            }
        }

        /// <summary>
        /// Hides the sticky note icon list on desktop.
        /// </summary>
        internal void CloseStickyNoteIconsListViewDesktop()
        {
            if (StickyNoteIconListViewLayout != null)
            {
                StickyNoteIconListViewLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows the color palette.
        /// </summary>
        internal void ShowColorPalette()
        {
            if (this.ColorPalette != null)
            {
                this.ColorPalette.IsVisible = true;
            }
        }

        /// <summary>
        /// Hides the color palette.
        /// </summary>
        internal void CloseColorPalette()
        {
            if (this.ColorPalette != null)
            {
                this.ColorPalette.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the page size dropdown.
        /// </summary>
        internal void ClosePageSizeDrowdown()
        {
            if (PageSizeListViewLayout != null)
            {
                PageSizeListViewLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the opacity palette.
        /// </summary>
        internal void CloseOpacityPalette()
        {
            if (this.OpacityPalette != null)
            {
                this.OpacityPalette.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the free text color palette.
        /// </summary>
        internal void CloseFreeTextColorPalette()
        {
            if (this.FreeTextColorPalette != null)
            {
                this.FreeTextColorPalette.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the thickness palette.
        /// </summary>
        internal void CloseThicknessPalette()
        {
            if (this.ThicknessPalette != null)
            {
                this.ThicknessPalette.IsVisible = false;
            }
        }

        /// <summary>
        /// Creates the stroke and fill color palette and adds it hidden.
        /// </summary>
        internal void CreateStrokeAndFillColorPalette()
        {
            this.StrokeAndFillColorPalette = new StrokeAndFillColorPalette(this);
            this.Children.Add(this.StrokeAndFillColorPalette);
            this.StrokeAndFillColorPalette.IsVisible = false;
        }

        /// <summary>
        /// Shows the stroke and fill color palette.
        /// </summary>
        internal void ShowStrokeAndFillColorPalette()
        {
            if (this.StrokeAndFillColorPalette != null)
            {
                this.StrokeAndFillColorPalette.IsVisible = true;
            }
        }

        /// <summary>
        /// Hides the stroke and fill color palette.
        /// </summary>
        internal void CloseStrokeAndFillColorPalette()
        {
            if (this.StrokeAndFillColorPalette != null)
            {
                this.StrokeAndFillColorPalette.IsVisible = false;
            }
        }

        /// <summary>
        /// Hides the text markup annotation list.
        /// </summary>
        internal void HideTextMarkupAnnotationDialog()
        {
            if (TextMarkupListViewLayout != null)
            {
                TextMarkupListViewLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows the shape annotation list.
        /// </summary>
        internal void ShowShapeAnnotationDialog()
        {
            if (ShapeAnnotationListViewLayout != null)
            {
                ShapeAnnotationListViewLayout.IsVisible = true;
            }
            // Opening the list clears any highlight left from an earlier selection.
            this.ShapeAnnotationListView?.DisappearHighlight();
        }

        /// <summary>
        /// Hides the shape annotation list.
        /// </summary>
        internal void HideShapeAnnotationDialog()
        {
            if (ShapeAnnotationListViewLayout != null)
            {
                ShapeAnnotationListViewLayout.IsVisible = false;
            }
        }
        #endregion
    }
}
