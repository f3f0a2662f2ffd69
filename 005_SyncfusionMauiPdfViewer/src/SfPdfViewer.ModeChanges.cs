using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
#if IOS || MACCATALYST
using Microsoft.Maui.Graphics.Skia;
#endif
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Engine;
using Syncfusion.Maui.Core.Graphics;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Core.Utility;
using Syncfusion.Maui.PdfToImageConverter;
using Syncfusion.Maui.PdfViewer.Internal;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.TabView;
#if WINDOWS
using Syncfusion.Maui.PdfViewer.Platform.Windows;
#endif
#if ANDROID || IOS || MACCATALYST
using Syncfusion.Maui.Core.Internals.HandlersAndPlatform;
#endif
using Syncfusion.Maui.Themes;
#if IOS || MACCATALYST
using Syncfusion.Pdf.Parsing;
#endif
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using Rect = Microsoft.Maui.Graphics.Rect;
using Point = Microsoft.Maui.Graphics.Point;
using Size = Microsoft.Maui.Graphics.Size;
#if WINDOWS
using WashOperation = Syncfusion.Pdf.Redaction.Operations.WashOperation;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the SfPdfViewer control.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        /// <summary>
        /// Changes when anotation mode is changed.
        /// </summary>
        /// <param name="annotationMode">anotationmode.</param>
        internal void OnAnnotationModeChanged(AnnotationMode annotationMode)
        {
            CloseOverlayToolbar(false);
            // Shape tool group visibility
            if (annotationMode == AnnotationMode.None)
            {
                if (SecondaryToolbarGridViewDesktop != null && AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    SecondaryToolbarGridViewDesktop.IsVisible = true;
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                }

                if (this.CustomStampListView != null)
                    this.CustomStampListView.CustomStamp = false;

                //while annotation mode is none, it can also highlight the shape tools
                //So clear that background, when mode is 'None'
                CloseOverlayToolbar(false);
                if (AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.Items != null)
                {
                    for (int i = 0; i < AnnotationsToolbarViewDesktop.Items.Count; i++)
                    {
                        ToolbarItem itemView = AnnotationsToolbarViewDesktop.Items[i];
                        if (itemView != null && itemView.View != null)
                            itemView.View.Background = Colors.Transparent;
                    }
                }
            }
            // Shape Annotation - Square
            if (annotationMode == AnnotationMode.Square)
            {
                RenderToolbarView(RectangleSecondaryAnnotationToolbarViewDesktop, true);
                // Make RectangleSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.RectangleSecondaryAnnotationToolbarViewDesktop != null && this.RectangleSecondaryAnnotationToolbarViewDesktop.RectangleButton != null && this.RectangleSecondaryAnnotationToolbarViewDesktop.RectangleButton.IsEnabled)
                {
                    this.RectangleSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.RectangleSecondaryAnnotationToolbarViewDesktop.RectangleButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Shape Annotation - Circle
            if (annotationMode == AnnotationMode.Circle)
            {
                RenderToolbarView(CircleSecondaryAnnotationToolbarViewDesktop, true);
                // Make CircleSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.CircleSecondaryAnnotationToolbarViewDesktop != null && this.CircleSecondaryAnnotationToolbarViewDesktop.CircleButton != null && this.CircleSecondaryAnnotationToolbarViewDesktop.CircleButton.IsEnabled)
                {
                    this.CircleSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.CircleSecondaryAnnotationToolbarViewDesktop.CircleButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Shape Annotation - Line
            if (annotationMode == AnnotationMode.Line)
            {
                RenderToolbarView(LineSecondaryAnnotationToolbarViewDesktop, true);
                // Make LineSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.LineSecondaryAnnotationToolbarViewDesktop != null && this.LineSecondaryAnnotationToolbarViewDesktop.LineButton != null && this.LineSecondaryAnnotationToolbarViewDesktop.LineButton.IsEnabled)
                {
                    this.LineSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.LineSecondaryAnnotationToolbarViewDesktop.LineButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Shape Annotation - Arrow
            if (annotationMode == AnnotationMode.Arrow)
            {
                RenderToolbarView(ArrowSecondaryAnnotationToolbarViewDesktop, true);
                // Make ArrowSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.ArrowSecondaryAnnotationToolbarViewDesktop != null && this.ArrowSecondaryAnnotationToolbarViewDesktop.ArrowButton != null && this.ArrowSecondaryAnnotationToolbarViewDesktop.ArrowButton.IsEnabled)
                {
                    this.ArrowSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.ArrowSecondaryAnnotationToolbarViewDesktop.ArrowButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Ink Annotation
            if (annotationMode == AnnotationMode.Ink)
            {
                RenderToolbarView(InkSecondaryAnnotationToolbarViewDesktop, true);
                // Make InkSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.InkSecondaryAnnotationToolbarViewDesktop != null && this.InkSecondaryAnnotationToolbarViewDesktop.InkButton != null && this.InkSecondaryAnnotationToolbarViewDesktop.InkButton.IsEnabled)
                {
                    this.InkSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.InkSecondaryAnnotationToolbarViewDesktop.InkButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Ink Eraser
            if (annotationMode == AnnotationMode.InkEraser)
            {
                RenderToolbarView(EraserSecondaryAnnotationToolbarViewDesktop, true);
                // Make EraserSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.EraserSecondaryAnnotationToolbarViewDesktop != null && this.EraserSecondaryAnnotationToolbarViewDesktop.EraserButton != null && this.EraserSecondaryAnnotationToolbarViewDesktop.EraserButton.IsEnabled)
                {
                    this.EraserSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.EraserSecondaryAnnotationToolbarViewDesktop.EraserButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Highlight Annotation
            if (annotationMode == AnnotationMode.Highlight)
            {
                RenderToolbarView(HighlightAnnotationToolbarViewDesktop, true);
                // Make HighlightAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.HighlightAnnotationToolbarViewDesktop != null && this.HighlightAnnotationToolbarViewDesktop.HighlightButton != null && this.HighlightAnnotationToolbarViewDesktop.HighlightButton.IsEnabled)
                {
                    this.HighlightAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.HighlightAnnotationToolbarViewDesktop.HighlightButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Underline Annotation
            if (annotationMode == AnnotationMode.Underline)
            {
                RenderToolbarView(UnderlineAnnotationToolbarViewDesktop, true);
                // Make UnderlineAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.UnderlineAnnotationToolbarViewDesktop != null && this.UnderlineAnnotationToolbarViewDesktop.UnderlineButton != null && this.UnderlineAnnotationToolbarViewDesktop.UnderlineButton.IsEnabled)
                {
                    this.UnderlineAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.UnderlineAnnotationToolbarViewDesktop.UnderlineButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // StrikeOut Annotation
            if (annotationMode == AnnotationMode.StrikeOut)
            {
                RenderToolbarView(StrikeOutAnnotationToolbarViewDesktop, true);
                // Make StrikeOutAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.StrikeOutAnnotationToolbarViewDesktop != null && this.StrikeOutAnnotationToolbarViewDesktop.StrikeoutButton != null && this.StrikeOutAnnotationToolbarViewDesktop.StrikeoutButton.IsEnabled)
                {
                    this.StrikeOutAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.StrikeOutAnnotationToolbarViewDesktop.StrikeoutButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            // Squiggly Annotation
            if (annotationMode == AnnotationMode.Squiggly)
            {
                RenderToolbarView(SquigglyAnnotationToolbarViewDesktop, true);
                // Make SquigglyAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.SquigglyAnnotationToolbarViewDesktop != null && this.SquigglyAnnotationToolbarViewDesktop.SquigglyButton != null && this.SquigglyAnnotationToolbarViewDesktop.SquigglyButton.IsEnabled)
                {
                    this.SquigglyAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.SquigglyAnnotationToolbarViewDesktop.SquigglyButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }

            // Shape ToolbarGroup - Polyline
            if (annotationMode == AnnotationMode.Polyline)
            {
                RenderToolbarView(PolylineSecondaryAnnotationToolbarViewDesktop, true);
                if (this.PolylineSecondaryAnnotationToolbarViewDesktop != null && this.PolylineSecondaryAnnotationToolbarViewDesktop.PolylineButton != null && this.PolylineSecondaryAnnotationToolbarViewDesktop.PolylineButton.IsEnabled)
                {
                    this.PolylineSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.PolylineSecondaryAnnotationToolbarViewDesktop.PolylineButton.Background = DesktopToolbarIconIsPressedColor;
                }

            }
            // Shape ToolbarGroup - Polygon
            if (annotationMode == AnnotationMode.Polygon)
            {
                RenderToolbarView(PolygonSecondaryAnnotationToolbarViewDesktop, true);
                //To show polygon shape in Flyout Toolbaritem view while click polygon tool
                if (this.PolygonSecondaryAnnotationToolbarViewDesktop != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsEnabled && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton != null && this.AnnotationSettings.Polygon.BorderStyle == BorderStyle.Solid)
                {
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsVisible = true;
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsVisible = false;
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.Background = DesktopToolbarIconIsPressedColor;
                }

                //To show cloud shape in Flyout Toolbaritem view while click cloud tool
                if (this.PolygonSecondaryAnnotationToolbarViewDesktop != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton != null && this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsEnabled && this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton != null && this.AnnotationSettings.Polygon.BorderStyle == BorderStyle.Cloudy)
                {
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.IsVisible = true;
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.PolygonButton.IsVisible = false;
                    this.PolygonSecondaryAnnotationToolbarViewDesktop.CloudButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            #region Free text annotation
            if (annotationMode == AnnotationMode.FreeText)//Check freetext mode is enabled
            {
                RenderToolbarView(FreeTextSecondaryAnnotationToolbarViewDesktop, true);
                if (this.FreeTextSecondaryAnnotationToolbarViewDesktop != null && this.FreeTextSecondaryAnnotationToolbarViewDesktop.FreeTextButton != null && this.FreeTextSecondaryAnnotationToolbarViewDesktop.FreeTextButton.IsEnabled)
                {
                    this.FreeTextSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.FreeTextSecondaryAnnotationToolbarViewDesktop.FreeTextButton.Background = DesktopToolbarIconIsPressedColor;
                }

                ShowToast(SfPdfViewerResources.GetLocalizedString("AddFreeTextToastMessage"), LayoutOptions.Center);
            }
            #endregion
            #region Sticky Note annotation
            if (annotationMode == AnnotationMode.StickyNote)//Check Sticky note mode is enabled
            {
                RenderToolbarView(StickyNoteSecondaryAnnotationToolbarViewDesktop, true);
                // Make StickyNoteSecondaryAnnotationToolbarViewDesktop properties on color pallete (Flyout) view selected. 
                if (this.StickyNoteSecondaryAnnotationToolbarViewDesktop != null && this.StickyNoteSecondaryAnnotationToolbarViewDesktop.StickyNoteButton != null && this.StickyNoteSecondaryAnnotationToolbarViewDesktop.StickyNoteButton.IsEnabled)
                {
                    this.StickyNoteSecondaryAnnotationToolbarViewDesktop.ClearButtonHighlights();
                    this.StickyNoteSecondaryAnnotationToolbarViewDesktop.StickyNoteButton.Background = DesktopToolbarIconIsPressedColor;
                }
            }
            #endregion
            #region Stamp annotation
            if (annotationMode == AnnotationMode.Stamp && (StampAnnotationToolbarViewDesktop == null))//Check stamp mode is enabled
            {
                StampAnnotationToolbarViewDesktop = new StampAnnotationToolbarViewDesktop(this);
                Toolbars?.Add(StampAnnotationToolbarViewDesktop);
            }
            #endregion
            #region Signature annotation & Ink Signature
            if (annotationMode == AnnotationMode.Signature && ShowToolbars)
            {
                if (SecondaryToolbarGridViewDesktop != null)
                {
                    SecondaryToolbarGridViewDesktop.IsVisible = true;
                }
                if (AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    AnnotationsToolbarViewDesktop.IsVisible = true;
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                }
                if(ToolbarGridView != null && ToolbarGridView.RowDefinitions[1] != null && ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                {
                    ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                }
            }
            if (annotationMode == AnnotationMode.Signature)
            {
                if (AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                }
                if (AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.SignatureButton != null && AnnotationsToolbarViewDesktop.SignatureButton.IsEnabled)
                {
                    AnnotationsToolbarViewDesktop.SignatureButton.Background = DesktopToolbarIconIsPressedColor;
                }
                ShowSignatureDialog();
            }
            else
            {
                CloseSignatureDialog();

                if (annotationMode != AnnotationMode.None)
                {
                    SignatureHelper.CurrentSignatureItem = null;
                }
            }
            #endregion

            //Close dialogs for other annotation modes.
            if (StickyNoteDialog != null && StickyNoteDialog.IsOpen)
            {
                CloseDialog(StickyNoteDialog, false);
            }

            CloseComboBoxListView();

            //Un-focus focused form fields.
            UnfocusFormFields();

            if (annotationMode == AnnotationMode.InkEraser)
            {
                eraserPressed = false;
                eraserPointer = new Core.Annotations.InkEraserView(AnnotationSettings.InkEraser.Thickness);
                eraserPointer.InputTransparent = true;
                eraserPointer.IsVisible = false;
                ScrollViewGridDesktop?.Add(eraserPointer);

                EnableTextSelection = false;
                DisableOrEnableSinglePagePanMode(false);
            }
            else if (annotationMode != AnnotationMode.InkEraser)
            {
                if (annotationsLoader?.AnnotationMode == AnnotationMode.InkEraser)
                {
                    if (eraserPointer != null)
                    {
                        ScrollViewGridDesktop?.Remove(eraserPointer);
                    }
                    eraserPointer = null;
                    EnableTextSelection = true;
                    DisableOrEnableSinglePagePanMode(true);
                }
            }

            //Deselect the current selected annotation.
            DeselectAnnotation(SelectedAnnotation);
            if (annotationsLoader != null)
            {
                this.Dispatch(() =>
                 {
                     annotationsLoader.AnnotationMode = annotationMode;
                     //Prevent the zoom when the ink annotation mode is enabled
                     if (annotationsLoader.AnnotationMode != AnnotationMode.None && !annotationsLoader.IsTextMarkupAnnotationMode && annotationsLoader.AnnotationMode != AnnotationMode.InkEraser && annotationsLoader.AnnotationMode != AnnotationMode.FreeText && !annotationsLoader.IsInkModeWithStylus && annotationsLoader.AnnotationMode != AnnotationMode.Stamp && annotationsLoader.AnnotationMode != AnnotationMode.StickyNote)
                     {
                         RestrictOrAllowZoom(false);
                     }
                     else
                     {
                         RestrictOrAllowZoom(true);
                         if (this.AnnotationSettings.Ink.IsStylusModeWithStylusTouch)
                         {
                             this.AnnotationSettings.Ink.IsStylusModeWithStylusTouch = false;
                         }
                     }
                 });
            }
        }

        internal void OnRedactionModeChanged(RedactionMode redactionMode)
        {
            CheckRedactionManagerReady();
            if (RedactionManager != null)
            {
                RedactionManager.RedactionMode = redactionMode;
            }
        }

        /// <summary>
        /// Toggles the visibility of the signature view overlay.
        /// </summary>
        internal void ToggleSignatureViewVisibility()
        {
            if (signatureViewOverlay == null || signatureViewOverlay.Parent == null)
            {
                ShowSignatureListDialog();
            }
            else
            {
                CloseSignatureDialog();
            }
        }

        /// <summary>
        /// Changes the page view mode.
        /// </summary>
        /// <param name="pageViewMode">pagelayoutmode</param>
        internal void OnPageLayoutModeChanged(PageLayoutMode pageViewMode)
        {
            var beforeChangedZoomValue = ZoomFactor;

            if (pageViewMode == PageLayoutMode.Single)
            {
                SwitchToSinglePageViewMode();
                var currentPage = GetCurrentSinglePageView(PageNumber);
                if (currentPage != null && !PersistZoomOnPageChange)
                {
                    // Special Handling of Zoom to value updation during page layout change for zoommode = Fit page and fit width
                    ZoomFactor = currentPage.ZoomFactor;
                }
                else
                {
                    currentPage?.ZoomTo(beforeChangedZoomValue, new Point?(new Point(currentPage.ScrollX, currentPage.ScrollY)));
                }
            }
            else if (pageViewMode == PageLayoutMode.Continuous)
            {
                SwitchToContinousPageViewMode();
            }

            AdjustZoomForZoomMode(ZoomMode);

            if (PersistZoomOnPageChange)
                ZoomFactor = beforeChangedZoomValue;

            if (annotationsLoader != null)
            {
                annotationsLoader.PageLayoutMode = pageViewMode;
            }
        }

      
        internal void AdjustZoomForZoomMode(ZoomMode zoomMode)
        {
            bool shouldAdjustZoom = zoomMode != ZoomMode.Default 
                && this.PageLayoutMode == PageLayoutMode.Continuous
                && DocumentView != null
                && DocumentView.Width > 0;
            
            bool isSinglePageMode = this.PageLayoutMode == PageLayoutMode.Single;
            
            if (!shouldAdjustZoom && !isSinglePageMode)
                return;
            
            IsZoomModeChanging = true;
            
            // Cache page bounds for consistent calculations throughout zoom mode adjustment
            var pageBounds = GetCurrentPageBounds(PageNumber);
            if (pageBounds.Width <= 0 || pageBounds.Height <= 0)
            {
                IsZoomModeChanging = false;
                return;
            }
            
            double pageAspectRatio = pageBounds.Width / pageBounds.Height;
            
            if (this.ZoomMode != ZoomMode.Default)
            {
                PersistZoomOnPageChange = false;
            }

            // Handle continuous mode
            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                if (ScrollView != null && DocumentView != null)
                {
                    // Calculate the intersection of ScrollView viewport and its actual bounds
                    double scrollViewWidth = ScrollView.ViewportWidth;
                    double scrollViewHeight = ScrollView.ViewportHeight;
                    
                    // If ScrollView has actual bounds (width/height), use the smaller value
                    if (ScrollView.Width > 0)
                    {
                        scrollViewWidth = scrollViewWidth > 0 
                            ? Math.Min(scrollViewWidth, ScrollView.Width) 
                            : ScrollView.Width;
                    }
                    
                    if (ScrollView.Height > 0)
                    {
                        scrollViewHeight = scrollViewHeight > 0 
                            ? Math.Min(scrollViewHeight, ScrollView.Height) 
                            : ScrollView.Height;
                    }
                    
                    // Additional validation: ensure values are not 0
                    if (scrollViewWidth <= 0 || scrollViewHeight <= 0 || DocumentView.Width <= 0)
                    {
                        IsZoomModeChanging = false;
                        return;
                    }
                    
                    double viewWidthHeightRatio = (DocumentView.Width / pageBounds.Height);
                    double sizeRatio = scrollViewWidth / scrollViewHeight;
                    
                    if (zoomMode == ZoomMode.FitToPage)
                    {
                        if (DocumentView.Width >= pageBounds.Height && (viewWidthHeightRatio > sizeRatio))
                        {
                            ZoomFactor = scrollViewWidth / DocumentView.Width;
                        }
                        else if (pageAspectRatio > sizeRatio)
                        {
                            ZoomFactor = scrollViewWidth / pageBounds.Width;
                        }
                        else
                        {
                            ZoomFactor = scrollViewHeight / pageBounds.Height;
                        }
                        GoToPage(PageNumber);
                    }
                    else if (zoomMode == ZoomMode.FitToWidth)
                    {
                        ZoomFactor = scrollViewWidth / DocumentView.Width;
                    }
                }
            }
            else
            {
                // Handle single page mode
                var currentPage = GetCurrentSinglePageView(PageNumber);
                if (currentPage != null)
                {
                    // Calculate the intersection of the page view's viewport and its actual bounds
                    double viewportWidth = currentPage.ViewportWidth;
                    double viewportHeight = currentPage.ViewportHeight;
                    
                    // If the page view has actual bounds (width/height), use the smaller value
                    if (currentPage.Width > 0)
                    {
                        viewportWidth = viewportWidth > 0 
                            ? Math.Min(viewportWidth, currentPage.Width) 
                            : currentPage.Width;
                    }
                    
                    if (currentPage.Height > 0)
                    {
                        viewportHeight = viewportHeight > 0 
                            ? Math.Min(viewportHeight, currentPage.Height) 
                            : currentPage.Height;
                    }
                    
                    if (viewportWidth > 0 && viewportHeight > 0)
                    {
                        double viewAspectRatio = viewportWidth / viewportHeight;
                        
                        if (zoomMode == ZoomMode.FitToPage)
                        {
                            if (pageAspectRatio > viewAspectRatio)
                            {
                                ZoomFactor = viewportWidth / pageBounds.Width;
                            }
                            else
                            {
                                ZoomFactor = viewportHeight / pageBounds.Height;
                            }
                        }
                        else if (zoomMode == ZoomMode.FitToWidth)
                        {
                            ZoomFactor = viewportWidth / pageBounds.Width;
                        }
                    }
                }
            }
            
            // Reset the flag at the end of zoom mode adjustment
            IsZoomModeChanging = false;
        }
        /// <summary>
        /// Changes the zoom mode.
        /// </summary>
        /// <param name="zoomMode">zoommode.</param>
        internal void OnZoomModeChanged(ZoomMode zoomMode)
        {
            AdjustZoomForZoomMode(zoomMode);
        }
       
        private void RestrictOrAllowZoom(bool allow)
        {
            //We restrict the zoom in the dialogues, so we need to unrestrict the zoom once the modal is closed.
            if (ScrollView != null)
            {
                if (PageLayoutMode == PageLayoutMode.Continuous)
                {
                    ScrollView.AllowZoom = allow == true ? true : false;
                }
                else
                {
                    for (var i = 0; i < this.SinglePageViewContainer?.Pages.Length; i++)
                    {
                        var pageView = this.SinglePageViewContainer.Pages[i];
                        if (pageView != null)
                        {
                            pageView.AllowZoom = allow == true ? true : false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="TextInfoManager"/> to <see cref="PageInfoProvider"/> to load textinfo of page.
        /// </summary>
        internal void SetTextInfoManager()
        {
            if (DocumentView != null)
            {
                DocumentView?.SetTextInfoManager();
            }
        }

        /// <summary>
        /// Re-evaluates the CanExecute condition of page navigation commands by calling `ChangeCanExecute` on each command with a dispatcher.
        /// </summary>
        internal void RefreshPageCommandCanExecutes()
        {
            this.Dispatch(() =>
            {
                RefreshCommand(GoToPreviousPageCommand);
                RefreshCommand(GoToNextPageCommand);
                RefreshCommand(GoToFirstPageCommand);
                RefreshCommand(GoToLastPageCommand);
            });
        }

        private void RefreshCommand(ICommand inputCommand)
        {
            if(inputCommand is Command command)
            {
                command.ChangeCanExecute();
            }
        }
        #region document password dialog handling
        private void CreatePasswordDialog()
        {
            passwordDialog = new PasswordDialog();
            passwordDialog.PasswordDialogSettings = new PasswordDialogThemeSettings();
            passwordDialog.ApplyStyleForButtons();
            passwordDialog.PasswordSubmitted += PasswordDialog_OnSubmitted;
            passwordDialog.CloseRequested += PasswordDialog_CloseRequested;
            if (m_documentManager != null)
            {
                m_documentManager.PasswordVerified += OnPasswordVerified;
            }
        }
        #endregion

        #region StickyNote

        private void CreateStickyNoteDialog()
        {
            StickyNoteDialog = new StickyNoteDialog(AnnotationSettings);
            StickyNoteDialog.StickNoteTextSubmitted += StickyNoteDialog_StickNoteTextSubmitted;
            StickyNoteDialog.CloseRequested += StickyNoteDialog_CloseRequested;
        }
        private void CreateFreeTextDialog(FreeTextAnnotation freeText)
        {
            freeTextDialog = new FreeTextDialog(freeText);
            freeTextDialog.CancelClicked += FreeTextDialog_CancelClicked;
            freeTextDialog.OkClicked += FreeTextDialog_OkClicked;
        }

        private void FreeTextDialog_OkClicked(object sender, string e)
        {
            if (freeText != null && DocumentView != null)
            {
                freeText.SetText(e);
                freeText.IsNewlyAdded = false;
            }

            OnFreeTextModalViewDisappearing(EventArgs.Empty);
            CloseDialog(freeTextDialog);
            if(this.AnnotationMode == AnnotationMode.FreeText)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            if (previousToolbar != null && this.AnnotationMode == AnnotationMode.None)
            {
                previousToolbar.IsVisible = false;
            }
        }

        private void FreeTextDialog_CancelClicked(object sender, EventArgs e)
        {
            if (freeText != null)
            {
                freeText.IsNewlyAdded = false;
            }

            OnFreeTextModalViewDisappearing(EventArgs.Empty);
            CloseDialog(freeTextDialog);
            if(this.AnnotationMode == AnnotationMode.FreeText)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
        }

        private void StickyNoteDialog_StickNoteTextSubmitted(object sender, EventArgs e)
        {
            StickyNoteDialog?.Reset();
            CloseDialog(StickyNoteDialog, false);
            if(this.AnnotationMode == AnnotationMode.StickyNote)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
            if(previousToolbar != null && this.AnnotationMode == AnnotationMode.None)
            {
                previousToolbar.IsVisible = false;
            }
        }

        private void StickyNoteDialog_CloseRequested(object sender, EventArgs e)
        {
            CloseDialog(StickyNoteDialog, false);
            DeselectAnnotation(SelectedAnnotation);
            if (this.AnnotationMode == AnnotationMode.StickyNote)
            {
                this.AnnotationMode = AnnotationMode.None;
            }
        }
        #endregion
        #region Hyperlink Dialog Handling

        private void CreateHyperlinkDialog()
        {
            hyperlinkDialog = new HyperlinkDialog();
            hyperlinkDialog.HyperlinkSettings = new HyperlinkThemeSettings();
            hyperlinkDialog.ApplyStyleForButtons();
            hyperlinkDialog.CloseRequested += HyperlinkDialog_CloseRequested;
        }
        #endregion
    }
}
