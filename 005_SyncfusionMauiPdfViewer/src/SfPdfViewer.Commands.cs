using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Core.Primitives;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Annotations;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Xmp;
using IContentView = Microsoft.Maui.IContentView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
#if ANIMATION && !__IOS__ && !__ANDROID__
using Microsoft.Maui.Controls.Shapes;
#endif
#if __ANDROID__
using AView=Android.Views.View;
#endif
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.VisualBasic;
using RectangleF = Microsoft.Maui.Graphics.Rect;

namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        #region Event handlers

        // Handles taps on the scroll view; dismisses comment reply inputs, computes the tapped page point and raises the Tapped event,
        // then creates a FreeText annotation (FreeText mode), creates a StickyNote annotation or adds a stamp annotation
        // depending on the current AnnotationMode, and finally hides the open stamp views and toolbars.
        private void OnScrollViewTapped(object sender, TapEventArgs e)
        {
            this.CommentsPanel?.CloseActiveReplyInputs();
            var point = (Point)e.TapPoint;
            GestureEventArgs gestureEventArgs = new GestureEventArgs();
            {
                if (HorizontalOffset != null && VerticalOffset != null)
                {
                    double currentXCoordinate = (double)HorizontalOffset;
                    double currentYCoordinate = (double)VerticalOffset;
                    Size contentSize = default;
                    if (PageLayoutMode == PageLayoutMode.Single)
                    {
                        // Get the current single page view from the page number.
                        var currentPageView = this.GetCurrentSinglePageView(this.PageNumber);
                        if (currentPageView != null)
                        {
                            // Update the current contentsize based on the page view.
                            if (currentPageView.ExtentSize != null && currentPageView.ViewportManager != null && m_documentManager != null)
                            {
                                contentSize = (currentPageView.ExtentSize).Value;
                                currentXCoordinate = currentPageView.ViewportManager.HorizontalOffset;
                                currentYCoordinate = currentPageView.ViewportManager.VerticalOffset;
                            }
                        }
                        // ViewportManager VerticalOffset is reset to 0 while navigating to a page. However, the SfPdfViewer offset shows the previous page offset. Here, the OffsetY will not be greater than the contentsize height during navigation.
                        if (currentYCoordinate > contentSize.Height)
                        {
                            currentYCoordinate = 0;
                        }
                    }
                    Point scrollPoint = new Point(point.X - currentXCoordinate, point.Y - currentYCoordinate);
                    gestureEventArgs.Position = scrollPoint;
                }
            }
            Point localCoordinates;
            int pageIndex = GetPageIndexFromScrollPoint(point, out localCoordinates);
            if (pageIndex != -1 && m_documentManager != null)
            {
                Syncfusion.Drawing.PointF pagePoint = new Syncfusion.Drawing.PointF(
                (float)(localCoordinates.X / m_documentManager.PageSizeMultiplier),
                (float)(localCoordinates.Y / m_documentManager.PageSizeMultiplier));
                gestureEventArgs.PagePosition = pagePoint;
                // Increment one to PageNumber while raising the event since the pageIndex is zero-based.
                gestureEventArgs.PageNumber = pageIndex + 1;
            }
            Tapped?.Invoke(this, gestureEventArgs);
            float pagePointX = gestureEventArgs.PagePosition.X;
            if (FlowDirection == FlowDirection.RightToLeft && m_viewportManager != null && m_viewportManager.PagesBoundsInfo != null && m_viewportManager.PagesBoundsInfo.ContainsKey(pageIndex) && m_documentManager != null)
            {
                pagePointX = (float)(m_viewportManager.PagesBoundsInfo[pageIndex].Width / m_documentManager.PageSizeMultiplier) - pagePointX;
            }

            if (this.AnnotationMode == AnnotationMode.FreeText)
            {
                FreeTextAnnotation annotation = new FreeTextAnnotation("", gestureEventArgs.PageNumber, new RectF(pagePointX, (float)gestureEventArgs.PagePosition.Y, 100, 28))
                {
                    IsConfirmed = false,
                    IsNewlyAdded = true
                };
                AddAnnotation(annotation);
            }
            if (this.AnnotationMode == AnnotationMode.StickyNote)
            {
                var annotation = new StickyNoteAnnotation(this.AnnotationSettings.StickyNote.Icon, "", (gestureEventArgs.PageNumber), new Microsoft.Maui.Graphics.PointF(pagePointX, gestureEventArgs.PagePosition.Y))
                {
                    IsConfirmed = false,
                    Author = this.AnnotationSettings.Author
                };
                AddAnnotation(annotation);
                // Closed already open toolbar when the toolbar is loaded by tapping stickynote.
                if (this.ColorToolbarViewMobile?.FixedToolbarView != null && this.ColorToolbarViewMobile?.FixedToolbarView != null)
                {
                    this.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    this.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                    this.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                }
                if (this.SliderToolbarViewMobile?.FixedToolbarView != null && this.SliderToolbarViewMobile?.FixedToolbarView != null)
                {
                    this.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    this.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                    this.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                }
                if (this.StickyNoteIconsViewMobile?.ScrollableToolbar != null)
                {
                    this.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                }
            }
            // display stamp annotations after tap in the clicked location.
            if (this.AnnotationMode == AnnotationMode.Stamp)
            {
                var pagePoint = new Microsoft.Maui.Graphics.PointF(pagePointX, gestureEventArgs.PagePosition.Y);
                if (this.StandardStampListView?.StampType != null && this.CustomStampListView != null && !this.CustomStampListView.CustomStamp)
                {
                    var annotation = new StampAnnotation(this.StandardStampListView.StampType, gestureEventArgs.PageNumber, pagePoint);
                    if (!string.IsNullOrEmpty(this.AnnotationSettings.Author))
                    {
                        annotation.Author = this.AnnotationSettings.Author;
                    }
                    Microsoft.Maui.Graphics.RectF stampRect = new Microsoft.Maui.Graphics.RectF(
                        annotation.Bounds.X - annotation.Bounds.Width / 2,
                        annotation.Bounds.Y - annotation.Bounds.Height / 2,
                        annotation.Bounds.Width, annotation.Bounds.Height);
                    annotation.Bounds = stampRect;
                    AddAnnotation(annotation);
                }
                else
                {
                    if (this.CustomStampListView != null && (this.CustomStampListView.CustomStampData?.StampImageStream != null || this.CreatedCustomStamp != null))
                    {
                        if (this.CustomStampListView.CustomStamp)
                        {
                            if (this.CustomStampListView.CustomStampData != null)
                            {
                                this.CreatedCustomStamp = this.CustomStampListView.CustomStampData;
                                this.CustomStampListView.CustomStampData = null;
                            }
                            if (this.CreatedCustomStamp != null)
                            {
                                if (this.CreatedCustomStamp.StampImageStream != null && this.CreatedCustomStamp.BorderHeight != null && this.CreatedCustomStamp.BorderWidth != null)
                                {
                                    var annotation = new StampAnnotation(this.CreatedCustomStamp.StampImageStream, gestureEventArgs.PageNumber, 
                                    new Microsoft.Maui.Graphics.RectF((float)(pagePoint.X - (double)(this.CreatedCustomStamp.BorderWidth / 2)),
                                    (float)(pagePoint.Y - (this.CreatedCustomStamp.BorderHeight + 18) / 2), (float)this.CreatedCustomStamp.BorderWidth, (float)this.CreatedCustomStamp.BorderHeight + 18));
                                    AddAnnotation(annotation);
                                }
                            }
                            this.CustomStampListView.CustomStamp = false;
                            this.CreatedCustomStamp = null;
                        }
                    }
                }
                this.AnnotationMode = AnnotationMode.None;
            }
            if (this.StampMoreOptionLayoutViewDesktop != null && this.StampMoreOptionLayoutViewDesktop.IsVisible)
            {
                this.StampMoreOptionLayoutViewDesktop.IsVisible = false;
            }
            if (this.StandardStampListView != null && this.StandardStampListView.IsVisible)
            {
                this.StandardStampListView.IsVisible = false;
            }
            if (this.CustomStampListView != null && this.CustomStampListView.IsVisible)
            {
                this.CustomStampListView.IsVisible = false;
            }
            this.CloseOverlayToolbar();
        }

        // Iterates SinglePageViewContainer.Pages to find the SinglePageScrollView whose Content
        // is a PdfPageView with a matching PageNumber; returns null when not found or not in Single layout.
        internal SinglePageScrollView? GetCurrentSinglePageView(int pageNumber)
        {
            SinglePageScrollView? singlePageScrollView = null;
            if (this.PageLayoutMode == PageLayoutMode.Single)
            {
                for (var i = 0; i < this.SinglePageViewContainer?.Pages.Length; i++)
                {
                    var singlePageView = this.SinglePageViewContainer.Pages[i];
                    if (singlePageView != null)
                    {
                        if (singlePageView.Content is PdfPageView pageView)
                        {
                            if (pageView.PageNumber == pageNumber)
                            {
                                return singlePageView;
                            }
                        }
                    }
                }
            }
            return singlePageScrollView;
        }

        // Converts a scroll-space point into a 0-based page index and client-space page point
        // by iterating PagesBoundsInfo; returns -1 if the point falls outside all page bounds.
        int GetPageIndexFromScrollPoint(Microsoft.Maui.Graphics.Point scrollPoint, out Microsoft.Maui.Graphics.Point clientPagePoint)
        {
            clientPagePoint = new Microsoft.Maui.Graphics.Point(-1, -1);
            if (m_viewportManager != null)
            {
                Microsoft.Maui.Graphics.Point point = scrollPoint;
                if (m_viewportManager.PagesBoundsInfo != null && m_viewportManager.CurrentViewportInfo != null && m_viewportManager.CurrentViewportInfo.Count > 0)
                {
                    if (PageLayoutMode == PageLayoutMode.Single)
                    {
                        clientPagePoint = GetTappedPointForCurrentSinglePageView(scrollPoint, clientPagePoint);
                        return PageNumber - 1;
                    }
                    else
                    {
                        if (m_viewportManager.StartingPageNumber > 0)
                        {
                            var pageIndex = m_viewportManager.StartingPageNumber - 1;
                            for (var i = pageIndex; i < pageIndex + m_viewportManager.CurrentViewportInfo.Count; i++)
                            {
                                Microsoft.Maui.Graphics.Rect pageBounds = m_viewportManager.PagesBoundsInfo[i];
                                var contentSize = ScrollView?.ContentSize;
                                if (contentSize != null)
                                {
                                    pageBounds.Width *= ZoomFactor;
                                    pageBounds.Height *= ZoomFactor;
                                    pageBounds.X = ((double)contentSize?.Width - pageBounds.Width) / 2;
                                    if (DocumentView != null && ScrollView != null && DocumentView.Height * ZoomFactor < ScrollView.Height)
                                    {
                                        double offSet = (ScrollView.Height - DocumentView.Height * ZoomFactor) / 2;
                                        pageBounds.Y = pageBounds.Y * ZoomFactor + offSet;
                                    }
                                    else
                                    {
                                        pageBounds.Y *= ZoomFactor;
                                    }
                                    if (pageBounds.Contains(point))
                                    {
                                        clientPagePoint.Y = (scrollPoint.Y - pageBounds.Y) / ZoomFactor;
                                        clientPagePoint.X = (scrollPoint.X - pageBounds.X) / ZoomFactor;
                                        return i;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// This methods convert the logical point belongs to currently shown <see cref="SinglePageScrollView"/> into document coordinates.
        /// </summary>
        /// <param name="scrollPoint">A <see cref="Microsoft.Maui.Graphics.Point"/> in logical system.</param>
        /// <param name="clientPagePoint">A <see cref="Microsoft.Maui.Graphics.Point"/> in document page coordinates.</param>
        /// <returns>The <see cref="Microsoft.Maui.Graphics.Point"/> in document page coordinates to <see cref="SinglePageScrollView"/></returns>
        Microsoft.Maui.Graphics.Point GetTappedPointForCurrentSinglePageView(Microsoft.Maui.Graphics.Point scrollPoint, Microsoft.Maui.Graphics.Point clientPagePoint)
        {
            if (m_viewportManager?.PagesBoundsInfo != null && m_viewportManager.CurrentViewportInfo != null && m_viewportManager.CurrentViewportInfo.Count > 0)
            {
                var point = scrollPoint;
                Microsoft.Maui.Graphics.Rect pageBounds = m_viewportManager.PagesBoundsInfo[PageNumber - 1];
                var singlePageScrollView = GetCurrentSinglePageView(PageNumber);
                var contentSize = singlePageScrollView?.ContentSize;
                pageBounds.Y = 0;
                if (contentSize != null)
                {
                    pageBounds.Width *= ZoomFactor;
                    pageBounds.Height *= ZoomFactor;
                    pageBounds.X = ((double)contentSize?.Width - pageBounds.Width) / 2;
                    if (singlePageScrollView != null && pageBounds.Height < singlePageScrollView.Height)
                    {
                        pageBounds.Y = (singlePageScrollView.Height - pageBounds.Height) / 2;
                    }
                    if (pageBounds.Contains(point))
                    {
                        clientPagePoint.Y = (scrollPoint.Y - pageBounds.Y) / ZoomFactor;
                        clientPagePoint.X = (scrollPoint.X - pageBounds.X) / ZoomFactor;
                        return clientPagePoint;
                    }
                }
            }
            return new Microsoft.Maui.Graphics.Point(-1, -1);
        }
        #endregion

        [RequiresUnreferencedCode("The InitializeCommands method is not trim compatible")]
        private void InitializeCommands()
        {
            //Initialize the goToPage command for pdfviewer.
            GoToPageCommand = new Command(OnGoToPageCommand);
            //Initialize the goToPreviousPage command for pdfviewer.
            GoToPreviousPageCommand = new Command(GoToPreviousPage, () => { return m_isDocumentLoaded && PageNumber > 1; });
            //Initialize the goToNextPage command for pdfviewer.
            GoToNextPageCommand = new Command(GoToNextPage, () => { return m_isDocumentLoaded && PageNumber < PageCount; });
            //Initialize the goToFirstPage command for pdfviewer.
            GoToFirstPageCommand = new Command(GoToFirstPage, () => { return m_isDocumentLoaded && PageNumber > 1; });
            //Initialize the goToLastPage command for pdfviewer.
            GoToLastPageCommand = new Command(GoToLastPage, () => { return m_isDocumentLoaded && PageNumber < PageCount; });
            //Initialize the printDocument command for pdfviewer.
            PrintDocumentCommand = new Command(PrintDocument);
            //Initialize the scrollToOffset command for pdfviewer.
            ScrollToOffsetCommand = new Command(OnScrollToOffsetCommand);
            //Initialize the LoadDocument command for PdfViewer.
            LoadDocumentCommand = new Command(OnLoadDocumentCommand);
            //Initialize the SaveDocument command for pdfViewer.
            SaveDocumentCommand = new Command(OnSaveDocumentCommand);
            //Initialize the searchText command for PdfViewer.
            SearchTextCommand = new Command(OnSearchTextCommand);
            // Initialize the Undo command for PdfViewer.
            UndoCommand = new Command(Undo, () => { return changeTracker != null && changeTracker.CanUndo; });
            // Initialize the Redo command for PdfViewer.
            RedoCommand = new Command(Redo, () => { return changeTracker != null && changeTracker.CanRedo; });
            // Initialize the RemoveAllAnnotations command for PdfViewer.
            RemoveAllAnnotationsCommand = new Command(RemoveAllAnnotations, () => { return Annotations.Count > 0; });
        }

        void UnloadPasswordEventArgs()
        {
            if (m_passwordRequestedEventArgs != null)
            {
                m_passwordRequestedEventArgs.Unload();
                m_passwordRequestedEventArgs = null;
            }
        }

        void NotifyDocumentLoadingFailed(Exception exception, string message)
        {
            DocumentLoadFailedEventArgs args = new DocumentLoadFailedEventArgs();
            args.SetData(exception, message, null, null);
            DocumentLoadFailed?.Invoke(this, args);
        }

        #region Command Handler

        private void OnGoToPageCommand(object destinationPage)
        {
            if (int.TryParse(destinationPage.ToString(), out int pageNumber))
            {
                GoToPage(pageNumber);
            }
        }

        private void OnScrollToOffsetCommand(object parameter)
        {
            if (parameter is double[] offset && offset.Length == 2)
            {
                double offsetX = offset[0];
                double offsetY = offset[1];
               
                ScrollToOffset(offsetX, offsetY);
            }
        }

        private void OnSaveDocumentCommand(object parameter)
        {
            //Triggers DocumentSaveStarted event when the command is executed, passing the parameter. 
            if (parameter != null)
            {
                if (parameter is Stream stream)
                {
                    SaveDocument(stream);
                }
            }
        }

        private void OnLoadDocumentCommand(object parameter)
        {
            Stream inputStream = null;
            String password = null;
            FlattenOptions? flags = new FlattenOptions?();
            if (parameter != null && parameter is object[])
            {
                foreach (object obj in (object[])parameter)
                {
                    // Loads the pdf document stream.
                    if (obj is Stream stream)
                    {
                        inputStream = stream;
                    }
                    else if (obj is String pass)
                    {
                        // Loads the pdf document password
                        password = pass;
                    }
                    else if (obj is FlattenOptions item)
                    {
                        // Sets the pdf document flatten options.
                        flags = item;
                    }
                }
            }
            else if (parameter is Stream stream)
            {
                inputStream = stream;
            }
            if (inputStream != null && password == null && flags == null)
            {
                this.LoadDocument(inputStream);
            }
            else if (inputStream != null && password != null && flags != null)
            {
                this.LoadDocument(inputStream, password, flags);
            }
            else if (inputStream != null && password != null && flags == null)
            {
                this.LoadDocument(inputStream, password);
            }
            else if (inputStream != null && password == null && flags != null)
            {
                this.LoadDocument(inputStream, flattenOptions: flags);
            }

        }

        private async void OnSearchTextCommand(object text)
        {
            if (text is string searchText && !string.IsNullOrEmpty(searchText))
            {
                await SearchTextAsync(searchText);
            }
        }

        #endregion

        private void UnloadDocumentResources()
        {
                m_viewportManager?.Unload();
                this.annotationsLoader?.Unload();
                this.m_documentManager?.UnloadCurrentDocument();
                this.ResetRedactionManager();
        }

        #region Viewport manager

        void CheckViewportManagerReady()
        {
            if (m_viewportManager == null)
            {
                m_viewportManager = new ViewportManager();
                m_viewportManager.PropertyChanged += OnViewportPropertyChanged;
                m_viewportManager.ScrollChanged += M_viewportManager_ScrollChanged;
                ScrollView?.AssignViewportManager(m_viewportManager);
            }
        }
        #endregion

        // Repositions the AbsoluteLayout dialog overlay whenever the PDF is scrolled.
        // If the focused sticky note's page coordinates map to a position outside the visible
        // viewport margins the note is deselected and the dialog is closed instead.
        private void M_viewportManager_ScrollChanged(object sender, EventArgs e)
        {
            bool isPopupOpen = this.StickyNoteDialog != null && this.StickyNoteDialog.IsOpen;
            if (isPopupOpen && focusedStickyNote == null)
            {
                focusedStickyNote = this.StickyNoteDialog?.StickyAnnotation;
            }
            if (focusedStickyNote != null && isPopupOpen && ScrollView != null && DocumentView != null && m_viewportManager != null && m_documentManager != null)
            {
                GetCurrentContentSize();
                Microsoft.Maui.Graphics.Point location = new Microsoft.Maui.Graphics.Point(focusedStickyNote.Bounds.X, focusedStickyNote.Bounds.Y);
                if (FlowDirection == FlowDirection.RightToLeft && m_viewportManager != null && m_viewportManager.PagesBoundsInfo != null && m_viewportManager.PagesBoundsInfo.ContainsKey(PageNumber - 1) && m_documentManager != null)
                {
                    float pagePointX = (float)location.X;
                    pagePointX = (float)(m_viewportManager.PagesBoundsInfo[PageNumber - 1].Width / m_documentManager.PageSizeMultiplier) - pagePointX;
                    pagePointX -= focusedStickyNote.Bounds.Width;
                    location = new Point(pagePointX, location.Y);
                }
                SfInteractiveScrollViewExt? scrollView = null;
                if (ScrollView != null)
                {
                    scrollView = this.ScrollView;
                }
                if (PageLayoutMode == PageLayoutMode.Single && this.SinglePageViewContainer != null)
                {
                    scrollView = GetCurrentSinglePageView(PageNumber);
                }
                if (scrollView != null && m_viewportManager != null && m_documentManager != null)
                {

                    var clientLocation = ConversionUtil.ConvertPagePointToClientPoint(location, focusedStickyNote.PageNumber, scrollView, DocumentView.Height, m_viewportManager, m_documentManager.PageSizeMultiplier);

                    double currentDialogHeight = 180;
                    double currentDialogWidth = 254;
                    double multiplier = m_documentManager.PageSizeMultiplier;
                    double x = focusedStickyNote.Bounds.X * multiplier;
                    double y = focusedStickyNote.Bounds.Y * multiplier;
                    double width = focusedStickyNote.Bounds.Width * multiplier;
                    double height = focusedStickyNote.Bounds.Height * multiplier;
                    Rect actualBounds = new Rect(x, y, width, height);
                    double leftMargin = (actualBounds.Width * ZoomFactor - actualBounds.Width) / 2 - AnnotationConstants.SelectionBorderMargin / 2;
                    double topMargin = (actualBounds.Height * ZoomFactor - actualBounds.Height) / 2
                        + AnnotationConstants.SelectionBorderThickness;

                    double currentX = clientLocation.X + leftMargin;
                    double currentY = clientLocation.Y + actualBounds.Height + topMargin;
                    if (currentX < 0 || currentY < 0 || currentX > Width || currentY > Height)
                    {
                        this.focusedStickyNote.Unfocus();
                        this.DeselectAnnotation(focusedStickyNote);
                        // Close dialog with transition.
                        this.CloseDialog(this.StickyNoteDialog, false);
                        return;
                    }
                    clientLocation = new Point(currentX, currentY);

                    // Update the some coordinates when scrolling.
                    AbsoluteLayout.SetLayoutBounds(this.StickyNoteDialog, new Rect(clientLocation, new Size(currentDialogWidth, currentDialogHeight)));

                }
            }
            else if (this.StickyNoteDialog != null && this.StickyNoteDialog.IsOpen)
            {
                // Close dialog with transition.
                this.CloseDialog(this.StickyNoteDialog);
            }
        }

        #region Document Manager

        /// <summary>
        /// Checks the document manager is ready for use.
        /// </summary>
        internal void CheckDocumentManagerReady()
        {
            if (m_documentManager == null)
            {
                m_documentManager = new PdfDocumentManager();
                m_documentManager.PropertyChanged += OnDocumentPropertyChanged;
                m_documentManager.DocumentLoadingCompleted += OnDocumentLoadingCompleted;
                m_documentManager.DocumentLoadingFailed += OnDocumentLoadingFailed;
                m_documentManager.PasswordRequested += OnPasswordRequested;
                m_documentManager.AnnotationsLoadingCompleted += OnAnnotationsLoadingCompleted;
                m_documentManager.PdfPageCacheMangerAssigned += M_documentManager_PdfPageCacheMangerAssigned;
            }
        }

        internal PdfLoadedDocument? GetLoadedDocument()
        {
            if (m_documentManager == null || m_documentManager.LoadedDocument == null)
            {
                return null;
            }
            return m_documentManager.LoadedDocument;
        }

        // Called when the page-cache manager becomes available; forwards it to the DocumentView so pages can use the shared image cache.
        private void M_documentManager_PdfPageCacheMangerAssigned(object? sender, string e)
        {
            if (DocumentView != null && m_documentManager != null)
            {
                DocumentView.AssignPdfPageCacheManager(m_documentManager.PdfPageCacheManager);
            }
        }
        #endregion

        #region Redaction Manager
        /// <summary>
        /// Checks the redaction manager is ready for use.
        /// </summary>
        internal void CheckRedactionManagerReady()
        {
            if (RedactionManager == null)
            {
                RedactionManager = new RedactionManager();
                RedactionManager.RedactionMarkAdded += OnRedactionMarkAdded;
                RedactionManager.RedactionMarkRemoved += OnRedactionMarkRemoved;
                RedactionManager.RedactionMarkSelected += OnRedactionMarkSelected;
                RedactionManager.RedactionMarkDeselected += OnRedactionMarkDeselected;
                RedactionManager.RedactionApplied += OnRedactionApplied;
                if (RedactionSettings != null)
                {
                    RedactionManager.RedactionSettings = RedactionSettings;
                }
            }
            if (RedactionManager != null && m_documentManager != null)
            {
                RedactionManager.AttachDocumentManager(m_documentManager);
            }
        }
        #endregion

        #region Loading Annotations

        /// <summary>
        /// Checks the annotations loader is ready for use.
        /// </summary>
        internal void CheckAnnotationsLoaderReady()
        {
            if (!isAnnotationLoaderInitialized && annotationsLoader != null)
            {
                annotationsLoader.EnableDocumentLinkNavigation = EnableDocumentLinkNavigation;
                annotationsLoader.EnableHyperlinkNavigation = EnableHyperlinkNavigation;
                annotationsLoader.PanModeChangeRequested += AnnotationsLoader_PanModeChangeRequested;
                annotationsLoader.AnnotationSelected += AnnotationsLoader_AnnotationSelected;
                annotationsLoader.AnnotationAdded += AnnotationsLoader_AnnotationAdded;
                annotationsLoader.AnnotationPropertyChanged += AnnotationsLoader_AnnotationPropertyChanged;
                annotationsLoader.FormFieldPropertyChanged += AnnotationsLoader_FormFieldPropertyChanged;
                annotationsLoader.FormWidgetPropertyChanged += AnnotationsLoader_FormFieldPropertyChanged;
                annotationsLoader.InkErased += AnnotationsLoader_InkErased;
                annotationsLoader.AnnotationPropertyChanging += AnnotationsLoader_AnnotationPropertyChanging;
                annotationsLoader.FormFieldFocusChanged += AnnotationsLoader_FormFieldFocusChanged;
                annotationsLoader.TextFormFieldTapped += AnnotationsLoader_TextFormFieldTapped;
                annotationsLoader.AnnotationDeselected += AnnotationsLoader_AnnotationDeselected;
                annotationsLoader.PageTapped += AnnotationsLoader_PageTapped;
                annotationsLoader.PageTappedToAddSignature += AnnotationsLoader_PageTappedToAddSignature;
                annotationsLoader.InkSessionEnded += AnnotationsLoader_InkSessionEnded;
                annotationsLoader.Settings = this.AnnotationSettings;
                CheckDocumentManagerReady();
                annotationsLoader.SetDocumentManager(m_documentManager);
                annotationsLoader.LinkTapped += AnnotationsLoader_LinkTapped;
                annotationsLoader.FormFieldTapped += AnnotationsLoader_FormFieldTapped;
                annotationsLoader.StickyNoteDoubleTapped += AnnotationsLoader_StickyNoteDoubleTapped;
                annotationsLoader.StickyNoteSelected += AnnotationsLoader_StickyNoteSelected;
                annotationsLoader.FreeTextDoubleTapped += AnnotationsLoader_FreeTextAnnotationDoubleTapped;
                annotationsLoader.StickyNotePointerEntered += AnnotationsLoader_StickyNotePointerEntered;
                annotationsLoader.StickyNotePointerExited += AnnotationsLoader_StickyNotePointerExited;
                annotationsLoader.AnnotationContainerTapped += AnnotationsLoader_AnnotationContainerTapped;
                annotationsLoader.SignedSignatureFieldTapped += AnnotationsLoader_SignedSignatureFieldTapped;
                annotationsLoader.BackupAnnotation = this.BackupAnnotations;
                isAnnotationLoaderInitialized = true;
            }
        }
        #endregion
    }
}
