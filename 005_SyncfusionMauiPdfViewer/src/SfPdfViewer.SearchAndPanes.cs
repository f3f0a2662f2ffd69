using System;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Maui.Core.Dialogs;
using static Syncfusion.Maui.PdfViewer.SfPdfViewerExtensions;
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a control to render, view, and edit the PDF document
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {                        
        /// <summary>
        /// Creates search dialog.
        /// </summary>
        internal void CreateSearchDialog()
        {
            SearchDialog = new SearchDialog();
            Children.Add(SearchDialog);
            if (SearchDialog.SearchCount != null && SearchDialog.SearchView != null)
            {
                SearchDialog.SearchView.FlowDirection = FlowDirection.LeftToRight;
                SearchDialog.SearchCount.FlowDirection = FlowDirection.LeftToRight;
            }
            SearchDialog.IsVisible = false;
            SearchDialog.NoMatchesFound += SearchDialog_NoMatchesFound;
            SearchDialog.SearchHelper = this;
        }

        /// <summary>
        /// Displays search dialog.
        /// </summary>
        internal void ShowSearchDialog()
        {
            if(SearchDialog != null)
            {
                SearchDialog.IsVisible = true;
            }
        }

        /// <summary>
        /// Closes search dialog.
        /// </summary>
        internal void CloseSearchDialog(bool isPdfViewerTapped = false)
        {
            if (isPdfViewerTapped)
            {
                if (annotationsLoader != null)
                {
                    if (!annotationsLoader.IsSearchStarted)
                    {
                        SearchDialog?.Close();
                    }
                }
            }
            else
            {
                SearchDialog?.Close();
            }
        }

        /// <summary>
        /// Method to show a page count label view.
        /// </summary>
        internal void ShowPageCountLabelView()
        {
            if (PageCountLabelView != null)
            {
                PageCountLabelView.IsVisible = true;
            }
        }

        /// <summary>
        /// Method to hide a page count label view.
        /// </summary>
        internal void HidePageCountLabelView()
        {
            if (PageCountLabelView != null)
            {
                PageCountLabelView.IsVisible = false;
            }          
            preserveZoom = ZoomFactor;
        }

        /// <summary>
        /// Preserves the ZoomFactor when continuous single page head changes .
        /// </summary>
        internal void PreserveZoomwhenPageChangeScrollhead()
        {
            ZoomFactor = preserveZoom;
        }

        /// <summary>
        /// Closes the stamp dialogues
        /// </summary>
        internal void CloseStampDialogs()
        {
            if(CustomStampViewDialog != null)
            {
                CustomStampViewDialog.IsVisible = false;
            }
            if (StampContextMenu != null)
            {
                StampContextMenu.IsVisible = false;
            }
            if (StandardStampListView != null)
            {
                StandardStampListView.IsVisible = false;
            }
            if (this.CustomStampListView != null)
            {
                this.CustomStampListView.IsVisible = false;
            }
            if (StampMoreOptionLayoutViewDesktop != null)
            {
                StampMoreOptionLayoutViewDesktop.IsVisible = false;
            }
        }

        void SearchDialog_NoMatchesFound(object? sender, EventArgs e)
        {
            SearchDialog?.NotifyNoMatchesFound();
        }

        void OnPasswordRequested(object? sender, PasswordRequestedEventArgs e)
        {
            // Unloads the existing document and hides any scroll view children.
            Unload();
            LoadingIndicator?.CanShowBusy(false);
            this.PasswordRequested?.Invoke(this, e);
            m_passwordRequestedEventArgs = e;
            if (e != null)
            {
                if (m_documentManager != null)
                {
                    m_documentManager.IsLoadingInProgress = false;
                }
                if (e.Handled == true)
                {
                    if (!string.IsNullOrEmpty(e.Password))
                    {
                        LoadDocument(e.DocumentSource, e.Password, flattenOptions);
                    }
                }
                else
                {
                    DispatcherUtils.Dispatch(this,() =>
                    {
                         ShowPasswordDialog();
                    });
                }
            }
        }

        void OnDocumentLoadingCompleted(object? sender, DocumentLoadedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (m_viewportManager != null && m_documentManager != null)
            {
                this.m_viewportManager.PageCount = e.TotalPagesParsed;
                if (m_viewportManager.PagesBoundsInfo == null)
                {
                    m_viewportManager.PagesBoundsInfo = m_documentManager.PagesBoundsInfo;
                }
                DispatcherUtils.Dispatch(this, () =>
                {
                    DocumentView?.SizeTo(e.DocumentWidth, e.DocumentHeight);
                    ScrollView?.UpdateContentSize(e.DocumentWidth, e.DocumentHeight);
                    this.UpdateExtentDimensions();
                    m_isDocumentLoaded = true;
                    this.ExecutePreloadRequests();
                    annotationsLoader?.GetLoadedCustomBookmarks();
                    this.OnDocumentLoaded(e);
                    if (this.m_documentManager.LoadedDocument != null && this.OutlineView != null)
                    {
                        this.OutlineView.PopulateInitialBookmarks(this.m_documentManager.LoadedDocument.Bookmarks);
                        this.OutlineView.PopulateCustomBookmarks();
                    }
                    ClearBackupLoadInputs();
                });
                if (m_overscanCountRequest.HasValue && m_overscanCountRequest.Value > 1)
                {
                    if (m_documentManager != null)
                    {
                        m_documentManager.InitializePdfPageCacheManager();
                    }
                    if (pageBufferPerSideModifiedInternal)
                    {
                       OverscanCount = m_overscanCountRequest.Value;
                       pageBufferPerSideModifiedInternal = false;
                    }
                    else
                    {
                        if (DocumentView != null && m_viewportManager != null)
                        {
                            DocumentView.OverscanCount = m_overscanCountRequest.Value;
                            m_viewportManager.InvokePagesRequest();
                        }
                    }
                    if (PageLayoutMode == Syncfusion.Maui.PdfViewer.PageLayoutMode.Single)
                    {
                        m_documentManager?.PdfPageCacheManager?.CancelQueueProcess();
                    }
                    m_overscanCountRequest = null;
                }              
            }
            //// Adjust zoom according to zoom mode if viewing second doc with different page size and zoom mode is page width or zoom mode is fit page and content size and viewport size aspect ratio are different 
            this.AdjustZoomForZoomMode(ZoomMode);
            this.m_newDocumentLoad = false;
        }

        /// <summary>
        /// Fuction to focus the control if it's not currently focused 
        /// </summary>
        internal void FocusPDFViewer()
        {
#if WINDOWS
            if (TopToolbarDesktop != null && TopToolbarDesktop.PageEntry != null)
            {
                if (!TopToolbarDesktop.PageEntry.IsFocused)
                {
                    TopToolbarDesktop.PageEntry.IsEnabled = false;
                    this.Focus();
                    TopToolbarDesktop.PageEntry.IsEnabled = true;
                }
            }
#endif
        }

        /// <summary>
        /// Called when Control theme is changed.
        /// </summary>
        /// <param name="oldTheme"></param>
        /// <param name="newTheme"></param>
        void IThemeElement.OnControlThemeChanged(string oldTheme, string newTheme)
        {
            this.SetDynamicResource(ControlBackgroundColorProperty, "SfPdfViewerControlBackgroundColor");
            this.SetDynamicResource(ToolbarDesktopBackgroundColorProperty, "SfPdfViewerToolbarBackgroundColor");
            this.SetDynamicResource(ToolbarDesktopTextColorProperty, "SfPdfViewerToolbarTextColor");
            this.SetDynamicResource(PrimaryToolbarViewDesktopEntryViewBackgroundColorProperty, "SfPdfViewerPageNumberEntryViewBackgroundColor");
            this.SetDynamicResource(PrimaryToolbarViewDesktopEntryViewTextColorProperty, "SfPdfViewerPageNumberEntryViewTextColor");
            this.SetDynamicResource(PrimaryToolbarViewDesktopEntryViewFocusedColorProperty, "SfPdfViewerPageNumberEntryViewFocusedStrokeColor");
            this.SetDynamicResource(PrimaryToolbarViewDesktopEntryViewUnFocusedColorProperty, "SfPdfViewerPageNumberEntryViewUnFocusedStrokeColor");
            this.SetDynamicResource(PrimaryToolbarViewDesktopSeparatorColorProperty, "SfPdfViewerSeparatorColor");
            this.SetDynamicResource(StampContextMenuSeparatorColorProperty, "SfPdfViewerSeparatorColor");
            this.SetDynamicResource(PrimaryToolbarViewEntryViewStrokeColorProperty, "SfPdfViewerPageNumberEntryViewUnFocusedStrokeColor");
            this.SetDynamicResource(DesktopToolbarStrokeSliderActiveFillColorProperty, "SfPdfViewerSliderTrackStyleActiveFillColor");
            this.SetDynamicResource(DesktopToolbarStrokeSliderInActiveFillColorProperty, "SfPdfViewerSliderTrackStyleInActiveFillColor");
            this.SetDynamicResource(DesktopToolbarStrokeSliderThumbStyleColorProperty, "SfPdfViewerSliderThumbStyleColor");
            this.SetDynamicResource(DesktopToolbarStrokeSliderThumbOverlayStyleColorProperty, "SfPdfViewerSliderThumbOverlayStyleColor");
            this.SetDynamicResource(DesktopToolbarIconIsPressedColorProperty, "SfPdfViewerToolbarIconIsPressedColor");            
            this.SetDynamicResource(DesktopToolbarIconIsHoveredColorProperty, "SfPdfViewerToolbarIconIsHoveredColor");
            this.SetDynamicResource(StampContextMenuBackgroundColorProperty, "SfPdfViewerStampContextMenuBackgroundColor");
            this.SetDynamicResource(StampContextMenuIsPressedColorProperty, "SfPdfViewerStampContextMenuItemIsPressedColor");
            this.SetDynamicResource(StampContextMenuIsHoveredColorProperty, "SfPdfViewerStampContextMenuItemIsHoveredColor");
            this.SetDynamicResource(MobileToolbarIconIsPressedColorProperty, "SfPdfViewerToolbarIconIsPressedColor");
            this.SetDynamicResource(MobileToolbarIconIsHoveredColorProperty, "SfPdfViewerToolbarIconIsHoveredColor");
            this.SetDynamicResource(MobileToolbarBackgroundColorProperty, "SfPdfViewerToolbarBackgroundColor");
            this.SetDynamicResource(MobileToolbarTextColorProperty, "SfPdfViewerToolbarTextColor");
            this.SetDynamicResource(MobileToolbarSliderActiveFillColorProperty, "SfPdfViewerSliderTrackStyleActiveFillColor");
            this.SetDynamicResource(MobileToolbarSliderInActiveFillColorProperty, "SfPdfViewerSliderTrackStyleInActiveFillColor");
            this.SetDynamicResource(MobileToolbarSliderThumbStyleColorProperty, "SfPdfViewerSliderThumbStyleColor");
            this.SetDynamicResource(PageLayoutModeSelectionColorProperty, "SfPdfViewerPageLayoutModeSelectionColor");
            this.SetDynamicResource(MobileSearchBusyIndicatorColorProperty, "SfPdfViewerSearchDialogSearchBusyIndicatorColor");
            this.SetDynamicResource(MobileSeparatorColorProperty, "SfPdfViewerSeparatorColor");
            this.SetDynamicResource(ToastBackgroundColorProperty, "SfPdfViewerToastBackgroundColor");
            this.SetDynamicResource(ToastTextColorProperty, "SfPdfViewerToastTextColor");
            this.SetDynamicResource(ScrollableIndicatorColorProperty, "SfPdfViewerScrollableIndicatorColor");
            this.SetDynamicResource(ToolbarBorderColorProperty, "SfPdfViewerSeparatorColor");
            this.SetDynamicResource(ShapeAnnotationListViewBackgroundColorProperty, "SfPdfViewerShapeListViewBackgroundColor");
            this.SetDynamicResource(ShapeAnnotationListViewTextColorProperty, "SfPdfViewerShapeListViewTextColor");
            this.SetDynamicResource(ShapeAnnotationListViewHoverColorProperty, "SfPdfViewerShapeListViewItemMouseHoverColor");
            this.SetDynamicResource(ShapeAnnotationListViewPressedColorProperty, "SfPdfViewerShapeListViewItemPressedColor");
            this.SetDynamicResource(TextMarkupAnnotationListViewBackgroundColorProperty, "SfPdfViewerTextMarkupListViewBackgroundColor");
            this.SetDynamicResource(TextMarkupAnnotationListViewTextColorProperty, "SfPdfViewerTextMarkupListViewTextColor");
            this.SetDynamicResource(TextMarkupAnnotationListViewHoverColorProperty, "SfPdfViewerTextMarkupListViewItemMouseHoverColor");
            this.SetDynamicResource(TextMarkupAnnotationListViewPressedColorProperty, "SfPdfViewerTextMarkupListViewItemPressedColor");
            this.SetDynamicResource(ViewModeOptionBackgroundColorProperty, "SfPdfViewerViewModeOptionsListViewBackgroundColor");
            this.SetDynamicResource(ViewModeOptionTextColorProperty, "SfPdfViewerViewModeOptionsListViewTextColor");
            this.SetDynamicResource(ViewModeOptionHoverColorProperty, "SfPdfViewerViewModeOptionsListViewItemMouseHoverColor");
            this.SetDynamicResource(ViewModeOptionPressedColorProperty, "SfPdfViewerViewModeOptionsListViewItemPressedColor");
            this.SetDynamicResource(StickyNoteIconListViewBackgroundColorProperty, "SfPdfViewerStickyNoteIconListViewBackgroundColor");
            this.SetDynamicResource(StickyNoteIconListViewTextColorProperty, "SfPdfViewerStickyNoteIconListViewTextColor");
            this.SetDynamicResource(StickyNoteIconListViewHoverColorProperty, "SfPdfViewerStickyNoteIconListViewHoverColor");
            this.SetDynamicResource(StickyNoteIconListViewPressedColorProperty, "SfPdfViewerStickyNoteIconListViewPressedColor");
            this.SetDynamicResource(PageSizeListViewBackgroundColorProperty, "SfPdfViewerShapeListViewBackgroundColor");
            this.SetDynamicResource(PageSizeListViewTextColorProperty, "SfPdfViewerShapeListViewTextColor");
            this.SetDynamicResource(PageSizeListViewHoverColorProperty, "SfPdfViewerShapeListViewItemMouseHoverColor");
            this.SetDynamicResource(PageSizeListViewPressedColorProperty, "SfPdfViewerShapeListViewItemPressedColor");
        }

        /// <summary>
        /// Gets called when Common theme is changed.
        /// </summary>
        /// <param name="oldTheme"></param>
        /// <param name="newTheme"></param>
        void IThemeElement.OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        #region Redaction

        private void UpdateRedactionToolbarIconsOnRemoved()
        {
            if (!ShowToolbars || IsSmartRedaction)
            {
                return;
            }
            if (TopToolbarDesktop?.Items?.GetByName("Redaction") == null)
            {
                return;
            }
            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.ApplyButton != null)
            {
                if (RedactionMarks != null)
                {
                    if (RedactionMarks.Count > 0)
                    {
                        this.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = true;
                    }
                    else
                    {
                        this.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = false;
                    }
                }
            }
            if (this.RedactionToolbarViewDesktop != null && SecondaryToolbarGridViewDesktop != null && this.RedactionToolbarViewDesktop.ScrollableToolbar != null)
            {
                this.AnnotationMode = AnnotationMode.None;
                if (RedactionMarks != null)
                {
                    if (RedactionMarks.Count > 0)
                    {
                        SecondaryToolbarGridViewDesktop.IsVisible = true;
                        this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                        if (this.ToolbarGridView?.RowDefinitions[1].Height.Value == 0)
                        {
                            this.ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                        }
                        if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.ScrollableToolbar != null && this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
                        {
                            this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                        }
                    }       
                }
            }
        }

        private void UpdateRedactionToolbarIconsOnAdded()
        {
            if (!ShowToolbars || IsSmartRedaction)
            {
                return;
            }
            if (TopToolbarDesktop?.Items?.GetByName("Redaction") == null)
            {
                return;
            }
            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.ApplyButton != null)
            {
                if (RedactionMarks != null && RedactionMarks.Count > 0)
                {
                    this.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = true;
                }
                else
                {
                    this.RedactionToolbarViewDesktop.ApplyButton.IsEnabled = false;
                }
            }
            if (this.RedactionToolbarViewDesktop != null && SecondaryToolbarGridViewDesktop != null && this.RedactionToolbarViewDesktop.ScrollableToolbar != null)
            {
                this.AnnotationMode = AnnotationMode.None;
                if (RedactionMarks != null)
                {
                    if (RedactionMarks.Count > 0)
                    {
                        SecondaryToolbarGridViewDesktop.IsVisible = true;
                        this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                        if (ToolbarGridView != null && ToolbarGridView.RowDefinitions != null)
                        {
                            if (ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                            {
                                ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                            }
                        }                      
                        if (this.AnnotationsToolbarViewDesktop != null && this.AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                        {
                            if (this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
                            {
                                this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                            }
                        }
                    }
                }
            }
        }

        void OnRedactionMarkAdded(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null)
            {
                return;
            }

            // Initializes the change tracker if needed and registers the change with it.
            CheckChangeTrackerReady();
            IChangeCommand change = new RedactionAddRemoveCommand(e.RedactionMark, RemoveRedactionMark, AddRedactionWithoutNotification);
            changeTracker?.RegisterChange(change);
            modificationMade = true;
            UpdateUndoRedoButtons();
            UpdateRedactionToolbarIconsOnAdded();
        }

        void OnRedactionMarkRemoved(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null || RedactionManager == null || RedactionManager.RedactionMarks == null)
            {
                return;
            }
            UpdateRedactionToolbarIconsOnRemoved();
        }

        void OnRedactionMarkSelected(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null || SelectedRedactionMark == e.RedactionMark)
            {
                return;
            }

            if (SelectedRedactionMark != null && SelectedRedactionMark != e.RedactionMark)
            {
                DeselectRedactionMark(SelectedRedactionMark);
            }

            SelectedRedactionMark = e.RedactionMark;
            this.RedactionMode = RedactionMode.None;

            DisableOrEnableSinglePagePanMode(false);

            if (this.ScrollView != null && this.ScrollView.m_panZoomListener != null)
            {
                this.ScrollView.m_panZoomListener.AllowDoubleTapZoom = false;
                for (int i = 0; i < this.SinglePageViewContainer?.Pages.Length; i++)
                {
                    SinglePageScrollView scrollView = this.SinglePageViewContainer.Pages[i];
                    if (scrollView != null && scrollView.m_panZoomListener != null)
                    {
                        scrollView.m_panZoomListener.AllowDoubleTapZoom = false;
                    }
                }
            }

            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.DeleteButton != null)
            {
                if (SelectedRedactionMark != null)
                {
                    this.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = true;
                }
                else
                {
                    this.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = false;
                }
            }
            if (this.RedactionMode == RedactionMode.None)
            {
                if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.AreaMarkButton != null)
                {
                    this.RedactionToolbarViewDesktop.AreaMarkButton.Background = Colors.Transparent;
                }
                if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.TextMarkButton != null)
                {
                    this.RedactionToolbarViewDesktop.TextMarkButton.Background = Colors.Transparent;
                }
            }
        }

        internal void DeselectRedactionMark(RedactionMark redactionMark)
        {
            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                DocumentView?.DeselectRedactionMark(redactionMark);
            }
            else
            {
                this.SinglePageViewContainer?.DeselectRedactionMark(redactionMark);
            }
            if (redactionMark == SelectedRedactionMark)
            {
                SelectedRedactionMark = null;
            }
        }

        void OnRedactionMarkDeselected(object? sender, RedactionEventArgs e)
        {
            if (e.RedactionMark == null)
            {
                return;
            }

            SelectedRedactionMark = null;

            if (this.ScrollView != null && this.ScrollView.m_panZoomListener != null && !this.ScrollView.m_panZoomListener.AllowDoubleTapZoom)
            {
                this.ScrollView.m_panZoomListener.AllowDoubleTapZoom = true;
            }
            // The single pages get the viewer's setting back, now or once they are made.
            m_allowDoubleTapZoomRequest = this.AllowDoubleTapZoom;
            this.ApplyDoubleTapZoomToSinglePages();

            DisableOrEnableSinglePagePanMode(true);

            if (this.RedactionToolbarViewDesktop != null && this.RedactionToolbarViewDesktop.DeleteButton != null)
            {
                if (SelectedRedactionMark != null)
                {
                    this.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = true;
                }
                else
                {
                    this.RedactionToolbarViewDesktop.DeleteButton.IsEnabled = false;
                }
            }
        }
        #endregion

        void UpdateExtentDimensions()
        {
            if (this.ScrollView != null)
            {
                if (this.ScrollView.ExtentSize.HasValue)
                {
                    this.ExtentWidth = Math.Floor(this.ScrollView.ExtentSize.Value.Width);
                    this.ExtentHeight = Math.Floor(this.ScrollView.ExtentSize.Value.Height);
                }
            }
        }

        void InvokeDocumentLoadFailed(DocumentLoadFailedEventArgs e)
        {
            this.DocumentLoadFailed?.Invoke(this, e);
            if (e != null && !e.Handled)
            {
                DispatcherUtils.Dispatch(this, () =>
                {
                    if (e.Message == "Invalid cross reference table." || e.Message == "The value of the key 'Parent' is incorrect or missing.")
                    {
                        ShowMessageDialog(SfPdfViewerResources.GetLocalizedString("Error"), SfPdfViewerResources.GetLocalizedString("DocumentLoadFailed"));
                    }
                    else
                    {
                        var actualError = e.Message;
                        if (e.Message == "This PDF cannot be loaded because it contains an XFA form.")
                        {
                            ShowMessageDialog(SfPdfViewerResources.GetLocalizedString("Error"), SfPdfViewerResources.GetLocalizedString("XFAFormNotSupportedMessage"));
                        }
                        else  if (e.Message == "Can't open an encrypted document. The password is invalid.")
                        {
                            ShowMessageDialog(SfPdfViewerResources.GetLocalizedString("Error"), SfPdfViewerResources.GetLocalizedString("InvalidPasswordError"));
                        }
                        else
                        {
                            ShowMessageDialog(SfPdfViewerResources.GetLocalizedString("Error"), actualError);
                        }

                    }
                });
            }
        }

        internal void PopulateDocumentOutline(PdfBookmarkBase bookmarkBase)
        {
            this.documentOutline = new ObservableCollection<OutlineElement>();
            for (int i = 0; i < bookmarkBase.Count; i++)
            {
                OutlineElement outlineElement = new OutlineElement(bookmarkBase[i]);
                this.documentOutline?.Add(outlineElement);
            }   
        }

        void OnDialogVisibilityChange(bool isOpening)
        {
            DialogBase.IsAnyDialogOpen = isOpening;
            if(DocumentView != null)
            {
                AutomationProperties.SetIsInAccessibleTree(this.DocumentView, isOpening? false : true);
            }
        }

        internal void ShowDialog(DialogBase? dialog)
        {
            if (dialog is not null && !dialog.IsOpen)
            {
                OnDialogVisibilityChange(true);
                this.ScrollViewGridDesktop?.Children.Add(dialog);
            }
        }

        void ShowDialog(CertificateInformationDialogMobile dialog)
        {
            if (dialog != null && !this.Children.Contains(dialog))
            {
                OnDialogVisibilityChange(true);
                this.Children.Add(dialog);
            }
        }

        void CloseDialog(CertificateInformationDialogMobile dialog)
        {
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog != null && this.Children.Contains(dialog))
                {
                    this.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        void ShowDialog(ComboBoxFormFieldListDialog dialog)
        {
            if (dialog is not null)
            {
                OnDialogVisibilityChange(true);
                this.ScrollViewGridDesktop?.Children.Add(dialog);
            }
        }

        void ShowDialog(ListBoxFormFieldListDialog dialog)
        {
            if (dialog is not null)
            {
                OnDialogVisibilityChange(true);
                this.ScrollViewGridDesktop?.Children.Add(dialog);
            }
        }

        void ShowDialog(SignaturePadDialog dialog)
        {
            if (dialog is not null)
            {
                OnDialogVisibilityChange(true);
                this.ScrollViewGridDesktop?.Children.Add(dialog);
            }
        }
        void ShowDialog(StickyNoteDialog dialog)
        {
            if (dialog is not null && !dialog.IsOpen)
            {
                OnDialogVisibilityChange(true);
                this.ScrollViewGridDesktop?.Children.Add(dialog);
            }
        }

        internal void CloseDialog(DialogBase? dialog)
        {
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog is not null && dialog.IsOpen)
                {
                    this.ScrollViewGridDesktop?.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        void CloseDialog(ComboBoxFormFieldListDialog dialog)
        {
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog is not null)
                {
                    this.ScrollViewGridDesktop?.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        void CloseDialog(ListBoxFormFieldListDialog dialog)
        {
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog is not null)
                {
                    this.ScrollViewGridDesktop?.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        void CloseDialog(SignaturePadDialog dialog)
        {
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog is not null)
                {
                    this.ScrollViewGridDesktop?.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        internal void CloseOpenFormFieldDialogs()
        {
            this.CloseDialog(this.comboBoxFormFieldListDialog);
            this.CloseDialog(this.listBoxFormFieldListDialog);
            DocumentView?.CloseComboBoxListView();
            if (this.SinglePageViewContainer != null)
            {
                for (int i = 0; i < this.SinglePageViewContainer.Pages.Length; i++)
                {
                    SinglePageScrollView scrollView = this.SinglePageViewContainer.Pages[i];
                    if (scrollView != null && scrollView.Content is PdfPageView pageView)
                    {
                        pageView.CloseAllComboBoxListView();
                    }
                }
            }
        }

        void CloseDialog(StickyNoteDialog dialog,bool keepAnnotationSelected = false)
        {
            this.focusedStickyNote?.Unfocus();
            this.focusedStickyNote = null;
            if (!keepAnnotationSelected && this.SelectedAnnotation != null)
            {
                this.DeselectAnnotation(this.SelectedAnnotation);
            }
            // Dispatched to the UI thread: closing a dialog from another thread throws an invalid-thread-access exception.
            DispatcherUtils.Dispatch(this, () =>
            {
                if (dialog is not null && dialog.IsOpen)
                {
                    if(dialog.StickyNoteEditor != null)
                    {
                        dialog.StickyNoteEditor.IsEnabled = false;
                    }
                    
                    if(dialog.CloseButton != null)
                    {
                        dialog.CloseButton.IsVisible = false;
                    }

                    if(dialog.SaveButton != null)
                    {
                        dialog.SaveButton.IsVisible = false;
                    }

                    if(dialog.EditButton != null)
                    {
                        dialog.EditButton.IsVisible = false;
                    }
                    this.ScrollViewGridDesktop?.Children.Remove(dialog);
                    this.Children.Remove(dialog);
                    OnDialogVisibilityChange(false);
                }
            });
        }

        void CloseOutlineView()
        {
            if (this.IsOutlineViewVisible)
            {
                this.IsOutlineViewVisible = false;
            }
        }

        internal void CloseCommentsPanel()
        {
            if (this.IsCommentsPanelVisible)
            {
                this.IsCommentsPanelVisible = false;
            }
        }

        internal void CloseThumbnailPane()
        {
            if (this.IsThumbnailViewVisible)
            {
                this.IsThumbnailViewVisible = false;
            }
        }
    }
}
