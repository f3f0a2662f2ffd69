/*
 * Manages the viewer's side panels, signature-field navigation, outline and bookmark events,
 * document unloading and point conversion between the client area and PDF pages. Thumbnails take
 * two routes: on desktop and tablet a ThumbnailPaneView is hosted in a side-panel grid in column 1
 * of DesktopContentGrid, and on other idioms a ThumbnailMobileView is added straight to the
 * viewer's Children. Both share one lazily created ThumbnailManager, which is discarded together
 * with the views when a document is unloaded. Unload resets editing state and thumbnails first,
 * then queues view teardown through DispatcherUtils and raises DocumentUnloaded from that same
 * queued action. The conversion methods combine PagesBoundsInfo, PageSizeMultiplier, ZoomFactor
 * and the scroll offsets.
 */
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.PmiObjectModel;
using Syncfusion.Maui.PmiObjectModel.Interactive;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics.Platform;
using System.Security.Cryptography.X509Certificates;
using Syncfusion_Maui_GridCommon;
using Syncfusion.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using Font = Microsoft.Maui.Graphics.Font;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Alignment = Microsoft.Maui.TextAlignment;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Carousel;
using System.Threading.Tasks;
using Syncfusion.Maui.Themes;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.PdfToImageConverter;
using System.Net.Mail;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Color;
using Syncfusion.Pdf.Exporting;
using Syncfusion.Pdf.Exporting.XFdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using Syncfusion.Pdf.Security.Cryptography;
using Syncfusion.Pdf.Security.DataSign;
using Syncfusion.Pdf.Security.DataSign.Pkcs;
using Syncfusion.Maui.PdfViewer.Internals;
using Syncfusion.Pdf.Redaction;
using Syncfusion.Pdf.Parsing.Outlines;
using Syncfusion.Pdf.Structures;
using Syncfusion.Pdf.Graphics.ColorSpace;
using Syncfusion.Maui.SignaturePad;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the Essential<sup style="font-size:70%">TM</sup> PDF Viewer control.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        /// <summary>
        /// Shows thumbnails only while a document is loaded, closing the outline and comments
        /// panels first so that one side panel is open at a time. Views and the manager are built
        /// on first use and reused on later calls, so reopening keeps the thumbnails already
        /// loaded.
        /// </summary>
        private void ShowThumbnailPane()
        {
            if (!m_isDocumentLoaded || m_documentManager == null || m_documentManager.LoadedDocument == null)
            {
                return;
            }

            // Tablets use the desktop side-panel layout; every other idiom gets the mobile overlay
            // view.
            bool isTabletOrDesktop = DeviceInfo.Idiom == DeviceIdiom.Desktop || DeviceInfo.Idiom == DeviceIdiom.Tablet;

            if (isTabletOrDesktop)
            {
                CloseOutlineView();
                CloseCommentsPanel();

                // The pane is built only once per document; ResetThumbnailPaneForDocumentChange
                // clears the field so the next document gets a fresh pane.
                if (m_thumbnailPaneView == null && DocumentView != null)
                {
                    if (m_thumbnailManager == null)
                    {
                        m_thumbnailManager = new ThumbnailManager(m_documentManager);
                    }

                    m_thumbnailPaneView = new ThumbnailPaneView(m_thumbnailManager, this);
                    m_thumbnailPaneView.PropertyChanged += ThumbnailPaneView_PropertyChanged;

                    int pageCount = m_documentManager.LoadedDocument.Pages.Count;
                    m_thumbnailPaneView.LoadThumbnails(pageCount);
                    // Converts the 1-based PageNumber to a 0-based index kept within range, e.g.
                    // PageNumber 0 gives 0, and PageNumber 12 in a 10-page document gives 9. This
                    // needs at least one page, because Math.Clamp throws when its maximum is below
                    // its minimum.
                    int currentPageIndex = Math.Clamp(PageNumber - 1, 0, pageCount - 1);
                    m_thumbnailPaneView.UpdateCurrentPage(currentPageIndex);
                    m_thumbnailPaneView.BringThumbnailIntoView(currentPageIndex);
                }

                if (m_thumbnailPaneView == null)
                {
                    return;
                }

                // Recomputed here because on a repeat call the creation block above is skipped and
                // its index is out of scope.
                int currentPageIndex1 = Math.Clamp(PageNumber - 1, 0, m_documentManager.LoadedDocument.Pages.Count - 1);
                // Layout changes are queued through DispatcherUtils, and the visual fields are
                // checked again inside because they may have changed before the action runs.
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (DesktopContentGrid == null || m_thumbnailPaneView == null)
                    {
                        return;
                    }

                    EnsureSidePanelHostGrid();
                    if (SidePanelHostGrid == null)
                    {
                        return;
                    }

                    // The pane is detached from any other layout before it is added, so it only
                    // ever has the side-panel grid as its parent.
                    if (!SidePanelHostGrid.Children.Contains(m_thumbnailPaneView))
                    {
                        if (m_thumbnailPaneView.Parent is Layout currentParent)
                        {
                            currentParent.Children.Remove(m_thumbnailPaneView);
                        }
                        SidePanelHostGrid.Children.Add(m_thumbnailPaneView);
                        Grid.SetColumn(m_thumbnailPaneView, 0);
                    }

                    SidePanelHostGrid.IsVisible = true;

                    // A pane without an explicit WidthRequest falls back to the width last applied
                    // by SetSidePanelHostWidth. If both are zero or less, the column keeps its
                    // current width.
                    double requestedWidth = m_thumbnailPaneView.WidthRequest > 0 ? m_thumbnailPaneView.WidthRequest : m_lastThumbnailPaneWidth;
                    SetSidePanelHostWidth(requestedWidth);

                    m_thumbnailPaneView.UpdateCurrentPage(currentPageIndex1);
                    m_thumbnailPaneView.BringThumbnailIntoView(currentPageIndex1);
                    // In single-page layout with a fit zoom mode, the narrower page area changes
                    // the fitted zoom. The container is re-measured and the zoom reapplied in a
                    // separately queued step, and only when the grid already has a positive size.
                    if (PageLayoutMode == PageLayoutMode.Single)
                    {
                        if (ZoomMode == ZoomMode.FitToWidth || ZoomMode == ZoomMode.FitToPage)
                        {
                            DispatcherUtils.Dispatch(this, () =>
                            {
                                if (ScrollViewGridDesktop != null && ScrollViewGridDesktop.Width > 0 && ScrollViewGridDesktop.Height > 0)
                                {
                                    SinglePageViewContainer?.PdfViewerSizeAllocated(ScrollViewGridDesktop.Width, ScrollViewGridDesktop.Height);
                                    AdjustZoomForZoomMode(ZoomMode);
                                }
                            });
                        }
                    }
                });
            }
            else
            {
                CloseOutlineView();
                CloseCommentsPanel();

                // The mobile view starts thumbnail generation itself, passing its ThumbnailItems
                // to the shared manager.
                if (m_thumbnailMobileView == null && DocumentView != null)
                {
                    if (m_thumbnailManager == null)
                    {
                        m_thumbnailManager = new ThumbnailManager(m_documentManager);
                    }

                    m_thumbnailMobileView = new ThumbnailMobileView(m_thumbnailManager, this);
                    
                    int pageCount = m_documentManager.LoadedDocument.Pages.Count;
                    m_thumbnailMobileView.LoadThumbnails(pageCount);
                    int currentPageIndex = Math.Clamp(PageNumber - 1, 0, pageCount - 1);
                    m_thumbnailMobileView.UpdateCurrentPage(currentPageIndex);
                    m_thumbnailMobileView.BringThumbnailIntoView(currentPageIndex);

                    m_thumbnailManager.StartGenerationAsync(m_thumbnailMobileView.ThumbnailItems, null);
                }

                // A null Parent means the view was built or removed earlier but is not on screen,
                // so it is added to the viewer's own children and scrolled to the current page.
                if (m_thumbnailMobileView != null && m_thumbnailMobileView.Parent == null)
                {
                    int currentPageIndex = Math.Clamp(PageNumber - 1, 0, m_documentManager.LoadedDocument.Pages.Count - 1);
                    Children.Add(m_thumbnailMobileView);
                    m_thumbnailMobileView.UpdateCurrentPage(currentPageIndex);
                    m_thumbnailMobileView.BringThumbnailIntoView(currentPageIndex);
                }
            }
            
        }

        /// <summary>
        /// Hides the thumbnails without disposing them: the views and manager stay in their fields,
        /// so ShowThumbnailPane can reattach them.
        /// </summary>
        private void HideThumbnailPane()
        {
            bool isTabletOrDesktop = DeviceInfo.Idiom == DeviceIdiom.Desktop || DeviceInfo.Idiom == DeviceIdiom.Tablet;

            if (isTabletOrDesktop)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (SidePanelHostGrid?.Children.Contains(m_thumbnailPaneView) == true)
                    {
                        SidePanelHostGrid.Children.Remove(m_thumbnailPaneView);
                    }

                    if (SidePanelHostGrid != null)
                    {
                        SidePanelHostGrid.IsVisible = false;
                    }

                    // Column 1 was given an absolute width by SetSidePanelHostWidth, so hiding the
                    // grid alone would leave an empty gap. The column is collapsed to zero
                    // instead.
                    if (DesktopContentGrid != null && DesktopContentGrid.ColumnDefinitions.Count > 1)
                    {
                        DesktopContentGrid.ColumnDefinitions[1].Width = new GridLength(0);
                    }

                });
            }
            else
            {
                if (m_thumbnailMobileView != null)
                {
                    DispatcherUtils.Dispatch(this, () =>
                    {
                        if (Children.Contains(m_thumbnailMobileView))
                        {
                            Children.Remove(m_thumbnailMobileView);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Discards every thumbnail object tied to the previous document. The fields are cleared at
        /// once, so a later ShowThumbnailPane builds new objects, while the queued cleanup works
        /// only on the captured old instances.
        /// </summary>
        private void ResetThumbnailPaneForDocumentChange()
        {
            ThumbnailPaneView oldThumbnailPaneView = m_thumbnailPaneView;
            ThumbnailMobileView oldThumbnailMobileView = m_thumbnailMobileView;
            ThumbnailManager oldThumbnailManager = m_thumbnailManager;

            m_thumbnailPaneView = null;
            m_thumbnailMobileView = null;
            m_thumbnailManager = null;

            // The property is written only when it is set, so an already hidden pane raises no
            // change.
            if (IsThumbnailViewVisible)
            {
                SetValue(IsThumbnailViewVisibleProperty, false);
            }

            // The manager is disposed straight away rather than in the queued action, while its
            // views are cleared and detached later on the dispatcher.
            oldThumbnailManager?.Dispose();

            DispatcherUtils.Dispatch(this, () =>
            {
                if (oldThumbnailPaneView != null)
                {
                    // Removing the handler stops the discarded pane from raising property changes
                    // into the viewer after it has been replaced.
                    oldThumbnailPaneView.PropertyChanged -= ThumbnailPaneView_PropertyChanged;
                    oldThumbnailPaneView.ClearThumbnails();
                    if (SidePanelHostGrid?.Children.Contains(oldThumbnailPaneView) == true)
                    {
                        SidePanelHostGrid.Children.Remove(oldThumbnailPaneView);
                    }
                }

                if (SidePanelHostGrid != null)
                {
                    SidePanelHostGrid.IsVisible = false;
                }

                if (DesktopContentGrid != null && DesktopContentGrid.ColumnDefinitions.Count > 1)
                {
                    DesktopContentGrid.ColumnDefinitions[1].Width = new GridLength(0);
                }

                if (oldThumbnailMobileView != null)
                {
                    oldThumbnailMobileView.ClearThumbnails();
                    if (Children.Contains(oldThumbnailMobileView))
                    {
                        Children.Remove(oldThumbnailMobileView);
                    }
                }
            });
        }

        /// <summary>
        /// Makes sure the side-panel grid exists and sits in column 1 of DesktopContentGrid. It
        /// does nothing when DesktopContentGrid is null, so callers must check SidePanelHostGrid
        /// afterwards.
        /// </summary>
        internal void EnsureSidePanelHostGrid()
        {
            if (DesktopContentGrid == null)
            {
                return;
            }

            if (SidePanelHostGrid == null)
            {
                // Created hidden with a single star column, so whichever panel is placed in column
                // 0 fills the host. ShowThumbnailPane makes it visible.
                SidePanelHostGrid = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    IsVisible = false
                };

                SidePanelHostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            // Handles both first-time hosting and a DesktopContentGrid that was rebuilt, by moving
            // the grid out of its old parent before adding it.
            if (!DesktopContentGrid.Children.Contains(SidePanelHostGrid))
            {
                if (SidePanelHostGrid.Parent is Layout currentParent)
                {
                    currentParent.Children.Remove(SidePanelHostGrid);
                }
                DesktopContentGrid.Children.Add(SidePanelHostGrid);

                Grid.SetColumn(SidePanelHostGrid, 1);
            }
        }

        /// <summary>
        /// Sets column 1 of DesktopContentGrid to an absolute width and remembers it for the next
        /// time the pane is shown. A grid with only one column, or a width of zero or less, leaves
        /// everything unchanged, including the remembered width.
        /// </summary>
        private void SetSidePanelHostWidth(double requestedWidth)
        {
            if (DesktopContentGrid == null || DesktopContentGrid.ColumnDefinitions.Count <= 1)
            {
                return;
            }

            if (requestedWidth <= 0)
            {
                return;
            }

            var panelColumn = DesktopContentGrid.ColumnDefinitions[1];
            panelColumn.Width = new GridLength(requestedWidth, GridUnitType.Absolute);

            m_lastThumbnailPaneWidth = requestedWidth;
        }

        #region Desktop Panel

        /// <summary>
        /// Opening closes the outline and thumbnail panels first. The first opening builds the
        /// panel, and later openings re-add the existing one; closing calls the panel's Close
        /// without discarding it, so the panel survives until UnloadCommentPanelView.
        /// </summary>
        private async void ShowHideCommentsPanel(bool isVisible)
        {
            if (isVisible)
            {
                CloseOutlineView();
                CloseThumbnailPane();

                if (CommentsPanel == null)
                {
                    CommentsPanel = new CommentsPanel(this);

                    // Set author on CommentsPanel if AnnotationSettings has a value
                    if (!string.IsNullOrEmpty(AnnotationSettings.Author))
                    {
                        CommentsPanel.Author = AnnotationSettings.Author;
                    }

                    // The annotations loader is linked to the new panel before annotations are
                    // pushed into it.
                    annotationsLoader?.SetCommentPanel(CommentsPanel);

                    DispatcherUtils.Dispatch(this, () => { ScrollViewGridDesktop?.Add(CommentsPanel); });

                    if (annotationsLoader != null)
                    {
                        if (annotationsLoader?.CommentsPanelAnnotations?.Count > 0)
                        {
                            // Annotations already collected by the loader are handed to the new
                            // panel on a background task. Because this method is async void,
                            // callers continue before the update finishes.
                            await Task.Run(async () =>
                            {
                                await CommentsPanel.UpdateAnnotations(
                                    annotationsLoader.CommentsPanelAnnotations);
                            });
                        }
                    }
                }
                else
                {
                    // For a panel that already exists, the currently selected annotation is
                    // highlighted again.
                    ScrollViewGridDesktop?.Add(CommentsPanel);
                    if (SelectedAnnotation != null)
                    {
                        CommentsPanel.SelectAnnotation(SelectedAnnotation);
                    }
                }
            }
            else if (CommentsPanel != null)
            {
                DispatcherUtils.Dispatch(this, () => { CommentsPanel.Close(); });
            }
        }

        /// <summary>
        /// Hiding also removes any pending refresh handler, so a later SignatureValidated event
        /// does not refresh a hidden panel.
        /// </summary>
        private void ShowHideSignaturePanel(bool isVisible)
        {
            if (!isVisible)
            {
                if (SignaturePanelView != null)
                {
                    SignaturePanelView.IsVisible = false;
                }
                if (m_signaturePanelRefreshHandler != null)
                {
                    SignatureValidated -= m_signaturePanelRefreshHandler;
                    m_signaturePanelRefreshHandler = null;
                }

                return;
            }

            CloseOutlineView();
            CloseCommentsPanel();

            if (SignaturePanelView == null)
            {
                // The panel is built once and kept. On later openings the else branch refreshes
                // its signature list instead of rebuilding it.
                SignaturePanelView = new SignaturePanelView(this);
                SignaturePanelView.SignaturePanelItemSelected += SignaturePanelView_SignaturePanelItemSelected;
                SignaturePanelView.SignaturePropertiesTapped += SignaturePanelView_SignaturePropertiesTapped;

                DispatcherUtils.Dispatch(this, () =>
                {
                    if (SignaturePanelView.Parent == null)
                    {
                        DesktopContentGrid?.Add(SignaturePanelView);
                    }
                });
            }
            else
            {
                SignaturePanelView.RefreshSignatures();
            }

            // The handler is one-shot: on the first SignatureValidated it unsubscribes itself,
            // clears the field and refreshes the panel. The null check keeps it from being
            // subscribed twice when the panel is shown repeatedly.
            if (m_signaturePanelRefreshHandler == null)
            {
                m_signaturePanelRefreshHandler = (sender, e) =>
                {
                    SignatureValidated -= m_signaturePanelRefreshHandler;
                    m_signaturePanelRefreshHandler = null;
                    SignaturePanelView?.RefreshSignatures();
                };

                SignatureValidated += m_signaturePanelRefreshHandler;
            }

            SignaturePanelView.IsVisible = true;

            // Not awaited, so the panel becomes visible before any revalidation completes. A
            // revalidation that raises SignatureValidated then triggers the one-shot refresh
            // above.
            RevalidateSignaturesIfTrustedCertificatesChangedAsync();
        }

        /// <summary>
        /// Hides the panel's overlay container before opening the certificate information dialog
        /// for the tapped field. A null field is ignored.
        /// </summary>
        private void SignaturePanelView_SignaturePropertiesTapped(object sender, SignatureFormField e)
        {
            if (e == null)
            {
                return;
            }

            if (SignaturePanelView?.overlayContainer != null)
            {
                SignaturePanelView.overlayContainer.IsVisible = false;
            }
            ShowCertificateInformationDialog(e);
        }

        /// <summary>
        /// Selecting an item in the signature panel moves to its field only when EnableNavigation
        /// is set in the signature panel settings.
        /// </summary>
        private void SignaturePanelView_SignaturePanelItemSelected(object sender, SignaturePanelItemSelectedEventArgs e)
        {
            if (e.Field == null)
            {
                return;
            }

            if (!DigitalSignatureSettings.SignaturePanelSettings.EnableNavigation)
            {
                return;
            }

            SelectSignatureFormField(e.Field);
        }

        /// <summary>
        /// Hidden fields and fields without widgets are ignored. Navigation and scrolling always
        /// use the first widget, even when a field has several.
        /// </summary>
        internal void SelectSignatureFormField(SignatureFormField signatureField)
        {
            if (signatureField == null || signatureField.IsHidden || signatureField.Widgets == null || signatureField.Widgets.Count == 0)
            {
                return;
            }

            // Avoid re-triggering focus when the control is already selected.
            if (m_selectedSignatureFormField == signatureField)
            {
                return;
            }

            // First remove visual focus from the field that was focused earlier.
            DeselectSignatureFormField();
            m_selectedSignatureFormField = signatureField;

            var widget = signatureField.Widgets[0];
            GoToPage(signatureField.PageNumber);

            // Navigating to the selected signature field's page and scrolling the corresponding widget into view.
            ScrollToSignatureFormField(widget);

            // Selection is routed by layout mode, and DeselectSignatureFormField uses the same
            // routing, so the field is cleared in the view that selected it.
            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.SelectFormField(signatureField);
            }
            else
            {
                SinglePageViewContainer?.SelectFormField(signatureField);
            }
        }

        /// <summary>
        /// Does nothing until both the document and viewport managers exist.
        /// </summary>
        private void ScrollToSignatureFormField(Widget widget)
        {
            if (m_documentManager == null || m_viewportManager == null)
            {
                return;
            }

            // Widget bounds are stored in document coordinates, so multiply by the page scale before converting to viewport coordinates.
            double pageSizeMultiplier = m_documentManager.PageSizeMultiplier;
            // With a multiplier of 1.5, widget bounds (100, 200, 50, 20) become (150, 300, 75, 30)
            // before they are passed to GoToPageAndBounds.
            Rect scaledBounds = new Rect(
                widget.Bounds.X * pageSizeMultiplier,
                widget.Bounds.Y * pageSizeMultiplier,
                widget.Bounds.Width * pageSizeMultiplier,
                widget.Bounds.Height * pageSizeMultiplier);

            m_viewportManager.GoToPageAndBounds(widget.PageIndex, scaledBounds, DisplayPosition.Auto);
        }

        /// <summary>
        /// Clears the highlight through the view that matches the current layout mode, then forgets
        /// the field, so selecting the same field again works afterwards.
        /// </summary>
        internal void DeselectSignatureFormField()
        {
            if (m_selectedSignatureFormField == null)
            {
                return;
            }

            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.DeselectFormField(m_selectedSignatureFormField);
            }
            else
            {
                SinglePageViewContainer?.DeselectFormField(m_selectedSignatureFormField);
            }

            m_selectedSignatureFormField = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// The tapped item arrives as the sender, cast to BookmarkPaneBindingContext. Its PageIndex
        /// and destination point are passed to ScrollToLocation, and nothing happens before page
        /// bounds exist.
        /// </summary>
        private void OutlineView_OutlineListViewItemTapped(object sender, EventArgs e)
        {
            if (sender != null)
            {
                if (m_documentManager != null && m_documentManager.PagesBoundsInfo != null)
                {
                    BookmarkPaneBindingContext selectedItem = (BookmarkPaneBindingContext)sender;

                    int pageNumber = selectedItem.PageIndex;

                    PointF pageLocation = new PointF(selectedItem.Destination.X, selectedItem.Destination.Y);

                    ScrollToLocation(pageNumber, pageLocation);
                }
            }
        }

        /// <summary>
        /// Each press adds a new custom bookmark labelled with the current page, for example "Page
        /// 4". Duplicates are not checked for.
        /// </summary>
        private void OutlineView_AddCustomBookmarkPressed(object sender, EventArgs e)
        {
            TelemetryManager.LogTelemetry("Bookmark");
            if (sender != null)
            {
                var bookmarkNumber = $"Page {PageNumber}";
                annotationsLoader?.CustomBookmarks?.Add(new Bookmark(bookmarkNumber, PageNumber));
            }
        }

        /// <summary>
        /// Only custom bookmark items that carry a Bookmark are navigated to; any other sender is
        /// ignored.
        /// </summary>
        private void OutlineView_CustomBookmarkItemTapped(object sender, EventArgs e)
        {
            if (sender != null)
            {
                if (sender is CustomBookmarkBindingContext selectedItem && selectedItem.Bookmark != null)
                {
                    GoToBookmark(selectedItem.Bookmark);
                }
            }
        }

        internal void CopySelectedText()
        {
            DocumentView?.CopySelectedText();
        }

        /// <summary>
        /// True only when the page view showing the current PageNumber reports that it can raise
        /// the hyperlink event. In continuous layout the matching page is looked up among
        /// DocumentView's children; in single layout the current single-page view is used. With no
        /// view available, the result is false.
        /// </summary>
        private bool CanInvokeHyperlinkClickedEvent()
        {
            if (PageLayoutMode == PageLayoutMode.Continuous && DocumentView != null)
            {
                return DocumentView.Children.OfType<PdfPageView>().Any(pageView =>
                    pageView.PageNumber == PageNumber && pageView.CanInvokeHyperlinkEvent());
            }
            else if (SinglePageViewContainer != null)
            {
                if (GetCurrentSinglePageView(PageNumber)?.Content is PdfPageView pageView)
                {
                    return pageView.CanInvokeHyperlinkEvent();
                }
            }
            return false;
        }
        #endregion

        #region Unloads

        /// <summary>
        /// Signals cancellation and drops the source, so the next operation starts with a new one.
        /// </summary>
        private void CancelCurrentProgress()
        {
            if (m_cancellationTokenSource != null)
            {
                m_cancellationTokenSource?.Cancel();
                m_cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Tears down the scroll and page views, recomputing extents after the scroll view is
        /// unloaded. It then closes the listed dialogs and overlays and unloads the outline and
        /// comment panels. Unload runs this on the dispatcher.
        /// </summary>
        internal void UnloadViews()
        {
            ScrollView?.Unload();
            UpdateExtentDimensions();
            DocumentView?.Unload();

            SinglePageViewContainer?.Unload();

            CloseDialog(messageDialog);
            CloseDialog(hyperlinkDialog);
            CloseDialog(comboBoxFormFieldListDialog);
            CloseDialog(listBoxFormFieldListDialog);
            CloseDialog(certificateInformationDialog);
            CloseDialog(certificateInformationDialogMobile);
            CloseDialog(m_signatureValidationDialog);
            // This dialog is hidden rather than passed to CloseDialog.
            if (digitalSignatureDialog != null)
            {
                digitalSignatureDialog.IsVisible = false;
            }
            SignaturePanelView?.Close();
            HideSignatureStatusIndicatorForOverlayDialog();
            CloseDialog(freeTextDialog);
            CloseDialog(StickyNoteDialog, false);
            UnloadOutlineView();
            UnloadCommentPanelView();
        }

        private void CloseComboBoxListView()
        {
            DocumentView?.CloseComboBoxListView();
        }

        /// <summary>
        /// Unlike UnloadViews, this also closes the password dialog and uses CloseSignatureDialog,
        /// but it leaves the hyperlink-independent certificate and free-text dialogs open.
        /// </summary>
        internal void CloseAllDialogs()
        {
            CloseDialog(passwordDialog);
            CloseDialog(messageDialog);
            CloseDialog(hyperlinkDialog);
            CloseDialog(StickyNoteDialog, false);
            CloseDialog(comboBoxFormFieldListDialog);
            CloseDialog(listBoxFormFieldListDialog);
            CloseSignatureDialog();
        }

        internal void CloseRenameEntry() {
            if (OutlineView != null)
            {
                OutlineView.CloseRenameEntry();
            }
        }

        /// <summary>
        /// Closes each transient toolbar palette, list and dialog. isPdfViewerTapped is passed only
        /// to CloseSearchDialog.
        /// </summary>
        internal void CloseOverlayToolbar(bool isPdfViewerTapped = false)
        {
            HideTextMarkupAnnotationDialog();
            HideShapeAnnotationDialog();
            CloseColorPalette();
            CloseOpacityPalette();
            CloseFreeTextColorPalette();
            CloseThicknessPalette();
            CloseStrokeAndFillColorPalette();
            CloseSearchDialog(isPdfViewerTapped);
            ClosePageSizeDrowdown();
            CloseStampDialogs();
            CloseStickyNoteIconsListViewDesktop();
            CloseViewModeListViewDesktop();
            ClosePageSizeToolbarView();
            CloseFontSizeListView();
            SignaturePanelView?.Close();
            CloseAssociatedOverlays();
        }

        /// <summary>
        /// Empty here; derived types in the assembly can override it to close their own overlays as
        /// the last step of CloseOverlayToolbar.
        /// </summary>
        internal virtual void CloseAssociatedOverlays() {}

        /// <summary>
        /// After dropping focus from form fields in both view kinds, focus moves to the scroll view
        /// in continuous layout, or to the single-page container otherwise.
        /// </summary>
        internal void UnfocusFormFields()
        {
            CloseComboBoxListView();
            DocumentView?.UnfocusFormFields();
            SinglePageViewContainer?.UnfocusFormFields();

            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                ScrollView?.Focus();
            }
            else
            {
                SinglePageViewContainer?.Focus();
            }
        }

        private void UnloadOutlineView()
        {
            documentOutline?.Clear();
            if (OutlineView != null)
            {
                OutlineView.Unload();
            }
        }

        /// <summary>
        /// Setting CommentsPanel to null makes the next ShowHideCommentsPanel(true) build a new
        /// panel and reload annotations into it.
        /// </summary>
        private void UnloadCommentPanelView()
        {
            annotationsLoader?.CommentsPanelAnnotations?.Clear();
            if (CommentsPanel != null)
            {
                CommentsPanel.Unload();
            }
            CommentsPanel = null;
        }

        /// <summary>
        /// Unloads the currently loaded PDF document from the viewer.
        /// </summary>
        public void UnloadDocument()
        {
            // The busy indicator is hidden after unloading, and the password dialog is reset on
            // the dispatcher so that no text from the old document remains.
            Unload();
            LoadingIndicator?.CanShowBusy(false);

            DispatcherUtils.Dispatch(this, () => { passwordDialog?.Reset(); });
        }

        /// <summary>
        /// Clears the change tracker's stacks, the selected annotation and the annotation mode,
        /// after closing any open combo box list.
        /// </summary>
        internal void ResetState()
        {
            CloseComboBoxListView();
            changeTracker?.ClearStacks();
            SelectedAnnotation = null;
            AnnotationMode = AnnotationMode.None;
        }

        internal void Unload()
        {
            //Reset
            ResetState();
            IsCommentsPanelVisible = false;

            //Unload
            m_isDocumentLoaded = false;
            m_allowDoubleTapZoomRequest = true;
            SetDocumentModifiedState(false);
            isRedactionApplied = false;
            ResetThumbnailPaneForDocumentChange();
            UnloadDocumentResources();
            m_textSearchManager?.Clear();
            m_textSearchManager = null;
            focusedStickyNote = null;

            // A non-default overscan is remembered in m_overscanCountRequest and forced back to 1,
            // with the internal-change flag set. For example, OverscanCount 3 stores 3 and sets
            // the count to 1, while a count already at 1 clears both the request and the flag.
            if (OverscanCount != 1)
            {
                m_overscanCountRequest = OverscanCount;
                OverscanCount = 1;
                pageBufferPerSideModifiedInternal = true;
            }
            else
            {
                m_overscanCountRequest = null;
                pageBufferPerSideModifiedInternal = false;
            }
            SignatureHelper.CurrentSignatureItem = null;
            // DocumentUnloaded is raised in the same queued action, right after UnloadViews, so
            // handlers run once the views are torn down.
            DispatcherUtils.Dispatch(this, () =>
            {
                UnloadViews();
                DocumentUnloaded?.Invoke(this, System.EventArgs.Empty);
            });
            DispatcherUtils.Dispatch(this, () => { TopToolbarDesktop?.DisablePrimaryToolbarIcons(); });
        }
        #endregion

        #region Get PageBounds

        /// <summary>
        /// Returns the bounds of a 1-based page, with Y forced to 0 in single-page layout because
        /// each page there has its own view. Rect is a struct, so the stored bounds are not
        /// changed. Without bounds, or for page 0, it returns (0, 0, -1, -1).
        /// </summary>
        private Rect GetCurrentPageBounds(int pageNumber)
        {
            if (m_documentManager != null
                && m_documentManager.PagesBoundsInfo != null && pageNumber != 0)
            {
                var rect = m_documentManager.PagesBoundsInfo[pageNumber - 1];
                if (PageLayoutMode == PageLayoutMode.Single)
                {
                    rect.Y = 0;
                }

                return rect;
            }
            else
            {
                return new Rect(0, 0, -1, -1);
            }
        }

        #endregion

        #region Get Size

        /// <summary>
        /// Uses the current single page's scroll view in single layout and the main scroll view
        /// otherwise. It returns (-1, -1) when there is no scroll view.
        /// </summary>
        private Size GetCurrentContentSize()
        {
            if (ScrollView != null)
            {
                var size = ScrollView.ContentSize;
                if (PageLayoutMode == PageLayoutMode.Single)
                {
                    var pageScrollView = GetCurrentSinglePageView(PageNumber);
                    if (pageScrollView != null)
                    {
                        var contentSize = pageScrollView.ContentSize;
                        size = pageScrollView.ContentSize;
                    }
                }

                return size;
            }
            return new Size(-1, -1);
        }

        /// <summary>
        /// ExtentSize is nullable. A single-page extent replaces the main one only when it is
        /// present, and a missing extent gives (-1, -1).
        /// </summary>
        private Size GetCurrentExtentSize()
        {
            if (ScrollView != null)
            {
                Size? size = ScrollView.ExtentSize;
                if (PageLayoutMode == PageLayoutMode.Single)
                {
                    var pageScrollView = GetCurrentSinglePageView(PageNumber);
                    if (pageScrollView != null)
                    {
                        Size? extentSize = pageScrollView.ExtentSize;
                        if (extentSize != null)
                        {
                            size = pageScrollView.ExtentSize;
                        }
                    }
                }
                if (size == null)
                {
                    return new Size(-1, -1);
                }
                return size.Value;
            }
            return new Size(-1, -1);
        }

        /// <summary>
        /// In single layout, the page view's own vertical offset replaces the one passed in. An
        /// offset beyond the page's extent height is reset to 0, so an offset of 1500 on an extent
        /// of 1200 becomes 0.
        /// </summary>
        private double GetScrollYforSinglePageView(double scrollY)
        {
            if (PageLayoutMode == PageLayoutMode.Single)
            {
                var pageScrollView = GetCurrentSinglePageView(PageNumber);
                if (pageScrollView?.ViewportManager != null)
                {
                    scrollY = pageScrollView.ViewportManager.VerticalOffset;
                    if (pageScrollView.ExtentSize != null)
                    {
                        if (scrollY > pageScrollView.ExtentSize.Value.Height)
                        {
                            scrollY = 0;
                        }
                    }
                }
            }
            return scrollY;
        }

        #endregion

        #region ConvertPoints

        /// <summary>
        /// Converts a point from a client (screen coordinates) to coordinates within a specific PDF page.
        /// </summary>
        public Microsoft.Maui.Graphics.Point ConvertClientPointToPagePoint(Microsoft.Maui.Graphics.Point clientPoint, int pageNumber)
        {
            // Divides the offset-adjusted client point by PageSizeMultiplier times ZoomFactor,
            // then subtracts the page's top in page units. With a content width of 1000, a page
            // width of 600, zoom 1, multiplier 1 and no scroll, the horizontal margin is 200, so
            // client X 300 maps to page X 100.
            if (m_documentManager != null && ScrollView != null && DocumentView != null)
            {
                // Non-positive page numbers, or missing page bounds, return Point.Zero.
                if (pageNumber <= 0 || m_documentManager.PagesBoundsInfo == null)
                {
                    return Microsoft.Maui.Graphics.Point.Zero;
                }

                double horizontalOffset = 0;
                double verticalOffset = 0;
                if (HorizontalOffset != null)
                {
                    horizontalOffset = (double)HorizontalOffset;
                }
                if (VerticalOffset != null)
                {
                    verticalOffset = (double)VerticalOffset;
                }

                Rect pageBounds = m_documentManager.PagesBoundsInfo[pageNumber - 1];

                // Page bounds are stored in scaled units, so the page top is divided by the
                // multiplier to get page units. A page whose top is 800 at multiplier 1 maps
                // client Y 900 (no scroll or margin) to page Y 100.
                var pageY = pageBounds.Top / m_documentManager.PageSizeMultiplier;

                // Half of the space left over beside the zoomed page or document. This is the
                // centring margin, and it is negative when the zoomed size exceeds the content
                // size.
                double extraHorizontalOffset = (ScrollView.ContentSize.Width - (pageBounds.Width * ZoomFactor)) / 2;
                double extraVerticalOffset = (ScrollView.ContentSize.Height - (DocumentView.Height * ZoomFactor)) / 2;

                double pagePointX = (clientPoint.X - extraHorizontalOffset + horizontalOffset) / (m_documentManager.PageSizeMultiplier * ZoomFactor);
                double pagePointY = ((clientPoint.Y - extraVerticalOffset + verticalOffset) / (m_documentManager.PageSizeMultiplier * ZoomFactor)) - pageY;

                return new Microsoft.Maui.Graphics.Point(pagePointX, pagePointY);
            }
            return Microsoft.Maui.Graphics.Point.Zero;
        }

        /// <summary>
        /// Converts a point from the coordinates within a specific PDF page to client (screen coordinates).
        /// </summary>
        public Microsoft.Maui.Graphics.Point ConvertPagePointToClientPoint(Microsoft.Maui.Graphics.Point pagePoint, int pageNumber)
        {
            // This does the reverse of the scale step: the page point is multiplied by
            // PageSizeMultiplier and ZoomFactor, the page top is added, and the scroll offset is
            // subtracted. Layout-aware helpers supply the bounds, sizes and vertical offset, so
            // single-page layout uses that page's own view.
            if (m_documentManager != null && ScrollView != null)
            {
                if (ScrollView.ExtentSize != null)
                {
                    if (pageNumber <= 0 || m_documentManager.PagesBoundsInfo == null)
                    {
                        return Microsoft.Maui.Graphics.Point.Zero;
                    }

                    double horizontalOffset = HorizontalOffset != null ? (double)HorizontalOffset : 0;
                    double verticalOffset = VerticalOffset != null ? (double)VerticalOffset : 0;

                    Rect pageBounds = GetCurrentPageBounds(pageNumber);
                    Size contentSize = GetCurrentContentSize();
                    Size extentSize = GetCurrentExtentSize();
                    verticalOffset = GetScrollYforSinglePageView(verticalOffset);

                    // The page top is already in scaled units, so only zoom is applied, and it is
                    // 0 in single layout. For pagePoint X 100, multiplier 1.5 and zoom 2, the X
                    // term is 300 before offsets and margins.
                    double pageYOffset = pageBounds.Top * ZoomFactor;

                    double extraHorizontalOffset = (contentSize.Width - (pageBounds.Width * ZoomFactor)) / 2;
                    // The vertical margin compares the content height with the extent height, not
                    // with the zoomed page height.
                    double extraVerticalOffset = (contentSize.Height - extentSize.Height) / 2;

                    double clientPointX = pagePoint.X * m_documentManager.PageSizeMultiplier * ZoomFactor - horizontalOffset + extraHorizontalOffset;
                    double clientPointY = pagePoint.Y * m_documentManager.PageSizeMultiplier * ZoomFactor + pageYOffset - verticalOffset + extraVerticalOffset;

                    return new Microsoft.Maui.Graphics.Point(clientPointX, clientPointY);
                }
            }

            return Microsoft.Maui.Graphics.Point.Zero;
        }

        /// <summary>
        /// Converts a point from the coordinates within a specific PDF page to their corresponding location within a scroll control(screen coordinates).
        /// </summary>
        public Microsoft.Maui.Graphics.Point ConvertPagePointToScrollPoint(Microsoft.Maui.Graphics.Point pagePoint, int pageNumber)
        {
            // Adds the viewer-level offsets back onto the client point, giving a position in
            // scroll content. In single layout this adds the viewer's VerticalOffset, not the page
            // offset that GetScrollYforSinglePageView used. Page numbers of zero or less give
            // Point.Zero.
            if (pageNumber > 0)
            {
                double horizontalOffset = 0;
                double verticalOffset = 0;
                if (HorizontalOffset != null)
                {
                    horizontalOffset = (double)HorizontalOffset;
                }
                if (VerticalOffset != null)
                {
                    verticalOffset = (double)VerticalOffset;
                }

                Microsoft.Maui.Graphics.Point clientPoint = ConvertPagePointToClientPoint(pagePoint, pageNumber);
                return new Microsoft.Maui.Graphics.Point(clientPoint.X + horizontalOffset, clientPoint.Y + verticalOffset);
            }
            return Microsoft.Maui.Graphics.Point.Zero;
        }

        #endregion
    }
}
