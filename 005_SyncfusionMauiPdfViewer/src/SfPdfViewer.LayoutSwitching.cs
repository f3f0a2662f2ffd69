using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.Core.Internals;
using PdfLoadedDocument = Syncfusion.Pdf.Parsing.PdfLoadedDocument;
using KeyboardEventArgs = Syncfusion.Maui.Core.Internals.KeyEventArgs;
using Syncfusion.Maui.Presentation;
#if IOS
using UIKit;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer : SfView
    {
        #region Methods

        #region Internal Methods

        /// <summary>
        /// Method to create message dialog.
        /// </summary>
        private void CreateMessageDialog()
        {
            this.messageDialog = new MessageDialog();
            this.messageDialog.MessageDialogSettings = new MessageDialogThemeSettings();
            this.messageDialog.ApplyStyleForButtons();
            this.messageDialog.CloseRequested += this.MessageDialog_CloseRequested;
        }

        /// <summary>
        /// Method to create page navigation error dialog.
        /// </summary>
        private void CreatePageNavigationErrorDialog()
        {
            if (this.pageNavigationErrorMessage == null)
            {
                this.pageNavigationErrorMessage = new PageNavigationErrorDialog();
                this.pageNavigationErrorMessage.MessageDialogSettings = new MessageDialogThemeSettings();
                this.pageNavigationErrorMessage.ApplyStyleForButtons();
                this.pageNavigationErrorMessage.CloseRequested += this.PageNavigationErrorMessageDialog_CloseRequested;
            }
        }

        /// <summary>
        /// Method to create list box formfield dialog.
        /// </summary>
        private void CreateListBoxDialog(ListBoxFormField listBoxField)
        {
            if (this.ToolbarGridView != null)
            {
                this.listBoxFormFieldListDialog = new ListBoxFormFieldListDialog(listBoxField, this.Height, this.ToolbarGridView.RowDefinitions[0].Height.Value, this.ToolbarGridView.RowDefinitions[3].Height.Value);
                this.listBoxFormFieldListDialog.CloseRequested += this.ListBoxItemMobile_CloseRequested;
            }
        }

        /// <summary>
        /// Method to create combobox formfield list dialog.
        /// </summary>
        private void CreateComboBoxListDialog(ComboBoxFormField comboBoxField)
        {
            if (this.ToolbarGridView != null)
            {
                this.comboBoxFormFieldListDialog = new ComboBoxFormFieldListDialog(comboBoxField, this.Height, this.ToolbarGridView.RowDefinitions[0].Height.Value, this.ToolbarGridView.RowDefinitions[3].Height.Value);
                this.comboBoxFormFieldListDialog.CloseRequested += this.ComboBoxItemMobile_CloseRequested;
            }
        }

        /// <summary>
        /// Method to create the redaction apply warning dialog.
        /// </summary>
        internal void CreateRedactionApplyWarningDialog()
        {
            if (this.RedactionApplyWarningDialog == null)
            {
                this.RedactionApplyWarningDialog = new RedactionApplyWarningDialog();
                this.RedactionApplyWarningDialog.WarningSettings = new RedactionApplyWarningThemeSettings();
                this.RedactionApplyWarningDialog.RedactRequested += this.RedactionApplyWarningDialog_RedactRequested;
                this.RedactionApplyWarningDialog.CloseRequested += this.RedactionApplyWarningDialog_CloseRequested;
                this.RedactionApplyWarningDialog.ApplyStyleForButtons();
                this.RedactionApplyWarningDialog.SetContent();
            }
        }

        /// <summary>
        /// Method to closing redaction apply warning dialog.
        /// </summary>
        private void RedactionApplyWarningDialog_CloseRequested(object? sender, EventArgs e)
        {
            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.ApplyButton != null)
            {
                this.RedactionToolbarViewDesktop.ApplyButton.Background = Colors.Transparent;
            }
            this.CloseDialog(this.RedactionApplyWarningDialog);
        }

        /// <summary>
        /// Method to invoke when redaction on warning dialog is clicked.
        /// </summary>
        private async void RedactionApplyWarningDialog_RedactRequested(object? sender, EventArgs e)
        {
            await this.RedactAsync(CancellationToken.None);
            if (this.RedactionMode == RedactionMode.Area)
            {
                if (this.RedactionToolbarViewDesktop != null)
                {
                    if (this.RedactionToolbarViewDesktop.AreaMarkButton != null)
                    {
                        this.RedactionToolbarViewDesktop.AreaMarkButton.Background = Colors.Transparent;
                    }
                    if (this.RedactionToolbarViewDesktop.TextMarkButton != null)
                    {
                        this.RedactionToolbarViewDesktop.TextMarkButton.Background = Colors.Transparent;
                    }
                }

                if (this.RedactionIconsViewMobile != null)
                {
                    if (this.RedactionIconsViewMobile.AreaMarkButton != null)
                    {
                        this.RedactionIconsViewMobile.AreaMarkButton.Background = Colors.Transparent;
                    }
                    if (this.RedactionIconsViewMobile.TextMarkButton != null)
                    {
                        this.RedactionIconsViewMobile.TextMarkButton.Background = Colors.Transparent;
                    }
                }

            }
        }

        /// <summary>
        /// Method to switch single page view to continuous layout.
        /// </summary>
        internal void SwitchToContinousPageViewMode()
        {
            if (this.m_viewportManager != null && this.DocumentView != null)
            {
                this.m_viewportManager.IsSinglePageView = false;
                var zoomMode = ZoomMode.Default;

                if (this.ZoomMode != ZoomMode.Default)
                {
                    zoomMode = this.ZoomMode;
                }

                this.m_viewportManager.UpdateZoomData(1.0);
                this.ZoomFactor = this.m_viewportManager.ZoomFactor;
                this.m_viewportManager.CurrentPageNumber = this.PageNumber;

                if (this.ScrollView != null && this.ScrollView.ZoomFactor != this.ZoomFactor)
                {
                    this.ZoomTo(this.ZoomFactor);
                }

                this.m_textInfoManager?.ClearSelectionInfo();
                this.DocumentView.RemoveTextSelection();
                this.AddExistingScrollView();
                this.RenderCurrentPage();

                if (this.OverscanCount > 1)
                {
                    if (this.DocumentView!.OverscanCount == 1)
                    {
                        this.DocumentView.OverscanCount = this.OverscanCount;
                        this.m_viewportManager!.InvokePagesRequest();
                    }

                    this.DocumentView.OnPageLayoutModeChanged();
                }

                if (zoomMode != ZoomMode.Default)
                {
                    this.ZoomMode = zoomMode;
                }

                this.DocumentView?.WireSelectionEvents();
                this.SinglePageViewContainer?.UnwireSelectionAndTextSearchEvents();
                this.PreserveSearchedTextInContinousLayout();
            }
        }

        /// <summary>
        /// Method to adding existing scrollviews.
        /// </summary>
        private void AddExistingScrollView()
        {
            if (this.SinglePageViewContainer != null && this.ScrollView != null && this.DocumentView != null)
            {
                this.ScrollViewGridDesktop?.Remove(this.SinglePageViewContainer);
                this.ScrollViewGridDesktop?.Children.Add(this.ScrollView);
                this.UnLoadAndReloadScrollView();
            }
        }

        /// <summary>
        /// Method to cleanup and reload the scrollview by updating the scrollview with updated document size.
        /// </summary>
        private void UnLoadAndReloadScrollView()
        {
            this.DocumentView?.Unload();
            var documentSize = new Size();
            if (this.m_documentManager != null)
            {
                documentSize = this.m_documentManager.GetDocumentSize();
            }

            DispatcherUtils.Dispatch(this, () =>
            {
                this.DocumentView?.SizeTo(documentSize.Width, documentSize.Height);
                this.ScrollView?.UpdateContentSize(documentSize.Width, documentSize.Height);
                this.UpdateExtentDimensions();
            });
        }

        /// <summary>
        /// Method to navigate to the current page
        /// and wire the scroll changed event
        /// of the scrollview
        /// </summary>
        private void RenderCurrentPage()
        {
            if (this.m_viewportManager != null)
            {
                if (this.PageNumber == 0)
                {
                    this.GoToPage(this.PageNumber + 1);
                }
                else
                {
                    this.GoToPage(this.PageNumber);
                }

                if (this.ScrollView != null)
                {
                    this.ScrollView.ScrollChanged += this.ScrollView.OnScrollChanged;
                }
            }
        }

        /// <summary>
        /// Method to preserve the searched text.
        /// </summary>
        private void PreserveSearchedTextInContinousLayout()
        {
            if (this.m_textSearchManager != null)
            {
                this.DocumentView?.AssignTextSearchManager(this.m_textSearchManager);
                if (this.m_textSearchManager.SearchResults != null)
                {
                    this.DocumentView?.InvokeMatchingTextChanged();
                    for (int i = 0; i < this.DocumentView?.Children.Count; i++)
                    {
                        if (this.DocumentView.Children[i] is PdfPageView pdfView)
                        {
                            pdfView.InvokeContentRendered();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to wire the tapped events of the single pages.
        /// </summary>
        private void TriggerEvents()
        {
            if (this.SinglePageViewContainer != null)
            {
                for (int i = 0; i < this.SinglePageViewContainer.Pages.Length; i++)
                {
                    var page = this.SinglePageViewContainer.Pages[i];
                    if (page != null && page.PresentedContent != null)
                    {
                        page.PresentedContent.Tapped += this.OnScrollViewTapped;
                    }
                }
            }
        }

        /// <summary>
        /// Method to switch to single page view mode.
        /// </summary>
        private void SwitchToSinglePageViewMode()
        {
            if (this.OverscanCount > 1)
            {
                this.m_documentManager?.PdfPageCacheManager?.CancelQueueProcess();
            }

            if (this.m_isControlLoaded && this.ScrollView != null && this.DocumentView != null && this.SinglePageViewContainer == null)
            {
                this.m_textInfoManager?.ClearSelectionInfo();
                this.DocumentView.RemoveTextSelection();
                this.AddSinglePageViewContainer();
                this.TriggerEvents();
                this.InitiateSinglePage();
                this.RequestPagesAndRenderContent();
                
                if (this.m_viewportManager != null)
                {
                    this.m_viewportManager.UpdateZoomData(1);
                }
            }
            else if (this.SinglePageViewContainer != null && this.m_viewportManager != null)
            {
                this.m_viewportManager.IsSinglePageView = true;
                this.AddSinglePageViewContainer();
                this.RequestPagesAndRenderContent();
                
                this.m_viewportManager.UpdateZoomData(1);
            }
            else
            {
                this.m_pageLayoutModeRequest = PageLayoutMode.Single;
            }

            this.DocumentView?.UnwireSelectionAndTextSearchEvents();
            this.SinglePageViewContainer?.WireSelectionEvents();
            this.PreserveSearchedTextInSinglePageLayout();
        }

        /// <summary>
        /// Method to preload current pages and initialize rendering.
        /// </summary>
        private void RequestPagesAndRenderContent()
        {
            if (this.m_viewportManager != null)
            {
                if (this.ScrollView != null)
                {
                    this.m_viewportManager.UpdateScrollData(0, 0, this.ScrollView.ViewportWidth, this.ScrollView.ViewportHeight, false, false);
                }
                else
                {
                    this.m_viewportManager.SetScrollDataForSinglePageView(0, 0);
                }

                this.SinglePageViewContainer?.Intialize(this.m_viewportManager.CurrentPageNumber, false);
            }
        }

        /// <summary>
        /// Method to preserve the matched text of PdfViewer.
        /// </summary>
        private void PreserveSearchedTextInSinglePageLayout()
        {
            if (this.m_textSearchManager != null)
            {
                this.SinglePageViewContainer?.AssignTextSearchManager(this.m_textSearchManager);
                if (this.m_textSearchManager.SearchResults != null)
                {
                    this.SinglePageViewContainer?.InvokeMatchingTextChanged();
                    for (int i = 0; i < this.SinglePageViewContainer?.Pages.Length; i++)
                    {
                        var page = this.SinglePageViewContainer.Pages[i];
                        if (page?.Content is PdfPageView pdfView)
                        {
                            pdfView.InvokeContentRendered();
                        }
                    }
                }
            }
        }

        private void AddScrollHeadForSinglePageLayout()
        {
        }

        /// <summary>
        /// Method to AddSinglepageContainer.
        /// </summary>
        private void AddSinglePageViewContainer()
        {
            if (this.ScrollView != null)
            {
                this.ScrollView.ScrollChanged -= this.ScrollView.OnScrollChanged;
                this.ScrollViewGridDesktop?.Children?.Remove(this.ScrollView);
                if (this.SinglePageViewContainer == null)
                {
                    this.SinglePageViewContainer = new SinglePageViewContainer(this.ScrollView.Width, this.ScrollView.Height, this.MinZoomFactor, this.MaxZoomFactor, this);
                    this.ScrollViewGridDesktop?.Children?.Add(this.SinglePageViewContainer);
                }
                else
                {
                    this.ScrollViewGridDesktop?.Children?.Add(this.SinglePageViewContainer);
                }

                this.WirePanZoomListernerOnTouch();
                this.ApplyDoubleTapZoomToSinglePages();
            }
        }

        /// <summary>
        /// Method to apply double tap zoom setting to all single page views.
        /// </summary>
        private void ApplyDoubleTapZoomToSinglePages()
        {
            if (m_allowDoubleTapZoomRequest.HasValue)
            {
                if (this.SinglePageViewContainer?.Pages != null)
                {
                    for (int i = 0; i < this.SinglePageViewContainer.Pages.Length; i++)
                    {
                        var page = this.SinglePageViewContainer.Pages[i];
                        if (page != null && page.m_panZoomListener != null)
                        {
                            page.m_panZoomListener.AllowDoubleTapZoom = m_allowDoubleTapZoomRequest.Value;
                        }
                    }
                    m_allowDoubleTapZoomRequest = null;
                }
            }
        }

        /// <summary>
        /// Method to wire OnTouch event on pan zoom listner.
        /// </summary>
        private void WirePanZoomListernerOnTouch()
        {
            if (this.SinglePageViewContainer != null)
            {
                foreach (var page in this.SinglePageViewContainer.Pages)
                {
                    if (page.m_panZoomListener != null)
                    {
                        page.m_panZoomListener.OnTouch += this.M_panZoomListener_OnTouch;
                    }
                }
            }
        }

        /// <summary>
        /// Method to assign the managers to the single page view container and activate it.
        /// </summary>
        private void InitiateSinglePage()
        {
            if (this.SinglePageViewContainer != null && this.DocumentView != null)
            {
                this.SinglePageViewContainer.AssignViewportManager(this.m_viewportManager);
                this.SinglePageViewContainer.AssignDocumentManager(this.m_documentManager);
                this.SinglePageViewContainer.AssignRedactionManager(this.RedactionManager);
                this.SinglePageViewContainer?.AssignTextInfoManager(this.m_textInfoManager);
                this.SinglePageViewContainer?.Activate();
            }
        }

        #endregion

        #region Private Methods
        private void ComboBoxItemMobile_CloseRequested(object? sender, EventArgs e)
        {
            this.CloseDialog(this.comboBoxFormFieldListDialog);
        }

        private void MessageDialog_CloseRequested(object? sender, EventArgs e)
        {
            this.CloseDialog(this.messageDialog);
        }

        private void PageNavigationErrorMessageDialog_CloseRequested(object? sender, EventArgs e)
        {
            this.CloseDialog(this.pageNavigationErrorMessage);
        }

        private void ListBoxItemMobile_CloseRequested(object? sender, EventArgs e)
        {
            this.CloseDialog(this.listBoxFormFieldListDialog);
        }

        private SfInteractiveScrollViewExt CreateScrollView()
        {
            var scrollView = new SfInteractiveScrollViewExt() { MinZoomFactor = this.MinZoomFactor, MaxZoomFactor = this.MaxZoomFactor };
            var bindingvertical = BindingHelper.CreateBinding(
                "ScrollY",
                (SfInteractiveScrollViewExt scrollView) => scrollView.ScrollY,
                null!,
                source: scrollView
                );
            this.SetBinding(SfPdfViewer.VerticalOffsetProperty, bindingvertical);
            var bindinghorizontal = BindingHelper.CreateBinding(
                "ScrollX",
                (SfInteractiveScrollViewExt scrollView) => scrollView.ScrollX,
                null!,
                source: scrollView
                );
            this.SetBinding(SfPdfViewer.HorizontalOffsetProperty, bindinghorizontal);
            var bindingBackground = BindingHelper.CreateBinding(
               "BackgroundColor",
               (SfPdfViewer viewer) => viewer.BackgroundColor,
               null!,
               source: this
               );
            scrollView.SetBinding(SfPdfViewer.BackgroundColorProperty, bindingBackground);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rect(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            return scrollView;
        }
        #endregion
        #endregion
    }
}
