/*
 * Releases and detaches the PDF viewer's resources, and sets up the viewer's starting layout. Each
 * cleanup helper handles one group: the annotation loader's events, the managers, the scroll view,
 * the mobile and desktop toolbars and their grids, the list views and palettes, the signature and
 * redaction dialogs, and the desktop side panel. For each object it removes handlers, disposes or
 * unloads it, takes it out of its parent's children and clears the reference. Some helpers read
 * references that other helpers clear, so the order they run in matters. InitializeComponent
 * builds the theme, scroll view, toolbar grid and settings subscriptions, and the size handler
 * keeps stamp lists and redaction overlays fitted to the bounds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.Core.Converters;
using Syncfusion.Maui.Core.Helpers;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.PdfViewer.Automation.Constants;
using Syncfusion.Maui.PdfViewer.Automation.AutomationPeers;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.Themes;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.ListView.CollectionViewLayouts;
using Syncfusion.Maui.Picker;
using Syncfusion.Pdf.Collections;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.PdfViewer.Base;
using Syncfusion.PdfViewer.Base.Searching;
using Syncfusion.Maui.PdfViewer.Localization;
using Syncfusion.Maui.PdfViewer.Internal;
using Syncfusion.Maui.PdfViewer.Automation;
using static Syncfusion.Maui.PdfViewer.SfPdfViewer;
using static Syncfusion.Maui.PdfViewer.Automation.Constants.PdfViewerAutomationIds;
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <include file="../../../../Syncfusion.Maui.Docs/docfx/doc/PDF/SfPdfViewer.xml" path='docs/members[@name="PDFViewer"]/SfPDFViewer/*'/>    
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        #region Cleanup Methods

        /// <summary>
        /// Cleans up annotation loader events and subscriptions.
        /// Helps to avoid memory leaks after disposal.
        /// </summary>
        private void UnsubscribeAnnotationsLoaderEvents()
        {
            // Nothing is detached when no loader was created. Each removal below must name the
            // same method that was added, or the loader keeps a delegate that points back to this
            // viewer.
            if (annotationsLoader != null)
            {
                annotationsLoader.PanModeChangeRequested -= AnnotationsLoader_PanModeChangeRequested;
                annotationsLoader.AnnotationSelected -= AnnotationsLoader_AnnotationSelected;
                annotationsLoader.AnnotationAdded -= AnnotationsLoader_AnnotationAdded;
                annotationsLoader.AnnotationPropertyChanged -= AnnotationsLoader_AnnotationPropertyChanged;
                annotationsLoader.FormFieldPropertyChanged -= AnnotationsLoader_FormFieldPropertyChanged;
                annotationsLoader.InkErased -= AnnotationsLoader_InkErased;
                annotationsLoader.AnnotationPropertyChanging -= AnnotationsLoader_AnnotationPropertyChanging;
                annotationsLoader.FormFieldFocusChanged -= AnnotationsLoader_FormFieldFocusChanged;
                annotationsLoader.TextFormFieldTapped -= AnnotationsLoader_TextFormFieldTapped;
                annotationsLoader.AnnotationDeselected -= AnnotationsLoader_AnnotationDeselected;
                annotationsLoader.PageTapped -= AnnotationsLoader_PageTapped;
                annotationsLoader.PageTappedToAddSignature -= AnnotationsLoader_PageTappedToAddSignature;
                annotationsLoader.InkSessionEnded -= AnnotationsLoader_InkSessionEnded;

                // These eight handlers are detached only while m_documentManager is still set.
                // CleanupManagers and CleanupChildrenAndVariables both null it, so this method
                // must run before either of them, or these subscriptions stay attached.
                if (m_documentManager != null)
                {
                    annotationsLoader.LinkTapped -= AnnotationsLoader_LinkTapped;
                    annotationsLoader.FormFieldTapped -= AnnotationsLoader_FormFieldTapped;
                    annotationsLoader.StickyNoteDoubleTapped -= AnnotationsLoader_StickyNoteDoubleTapped;
                    annotationsLoader.StickyNoteSelected -= AnnotationsLoader_StickyNoteSelected;
                    annotationsLoader.FreeTextDoubleTapped -= AnnotationsLoader_FreeTextAnnotationDoubleTapped;
                    annotationsLoader.StickyNotePointerEntered -= AnnotationsLoader_StickyNotePointerEntered;
                    annotationsLoader.StickyNotePointerExited -= AnnotationsLoader_StickyNotePointerExited;
                    annotationsLoader.AnnotationContainerTapped -= AnnotationsLoader_AnnotationContainerTapped;
                }
            }
        }

        /// <summary>
        /// Cleans up loaded-document manager and related resources.
        /// </summary>
        private void CleanupManagers()
        {
            // The viewport manager is only released, not disposed. The document manager is
            // disposed first and has its cache-assigned handler removed afterwards. Both steps are
            // guarded, so a viewer with no loaded document passes through without error.
            m_viewportManager = null;
            m_documentManager?.Dispose();
            if (m_documentManager != null)
            {
                m_documentManager.PdfPageCacheMangerAssigned -= M_documentManager_PdfPageCacheMangerAssigned;
            }
            m_documentManager = null;

            // The text info manager is unloaded rather than disposed, then released.
            m_textInfoManager?.Unload();
            m_textInfoManager = null;

            // The five redaction handlers are removed and the reference cleared only when a
            // redaction manager exists; no redaction marks are touched here.
            if (RedactionManager != null)
            {
                RedactionManager.RedactionMarkAdded -= OnRedactionMarkAdded;
                RedactionManager.RedactionMarkRemoved -= OnRedactionMarkRemoved;
                RedactionManager.RedactionMarkSelected -= OnRedactionMarkSelected;
                RedactionManager.RedactionMarkDeselected -= OnRedactionMarkDeselected;
                RedactionManager.RedactionApplied -= OnRedactionApplied;
                RedactionManager = null;
            }

            // This manager is created with this viewer in InitializeComponent, so dropping it here
            // means keyboard gestures need a new instance before they work again.
            m_keyboardGestureManager = null;
        }

        /// <summary>
        /// Cleans up view containers and document views.
        /// </summary>
        private void CleanupViews()
        {
            // Each view is disposed through ?. and then set to null, so a view that was never
            // created is skipped without error.
            DocumentView?.Dispose();
            DocumentView = null;

            SinglePageViewContainer?.Dispose();
            SinglePageViewContainer = null;

            // Unlike the document view and the single-page container, the loading indicator is
            // taken out of the viewer's Children before its reference is released, and it is not
            // disposed.
            if (LoadingIndicator != null)
            {
                Children.Remove(LoadingIndicator);
                LoadingIndicator = null;
            }
        }

        /// <summary>
        /// Cleans up scroll view and related event subscriptions for any platform.
        /// </summary>
        private void CleanupScrollView()
        {
            // Returns early when there is no scroll view, so every member access below may assume
            // it exists.
            if (ScrollView == null) return;

            ScrollView.Loaded -= OnScrollViewLoaded;
            ScrollView.SizeChanged -= OnScrollViewSizeChanged;

            // PresentedContent can be null, so its Tapped handler is removed only when content is
            // present.
            if (ScrollView.PresentedContent != null)
            {
                ScrollView.PresentedContent.Tapped -= OnScrollViewTapped;
            }

            ScrollView.ZoomChangingCompleted -= OnZoomChangingCompleted;
            ScrollView.PropertyChanged -= OnScrollViewPropertyChanged;

            // The pan-zoom listener is checked separately because it can be null even when the
            // scroll view exists.
            if (ScrollView.m_panZoomListener != null)
            {
                ScrollView.m_panZoomListener.OnTouch -= M_panZoomListener_OnTouch;
            }

            // Unload runs before Dispose; the ScrollView reference itself stays set after this
            // method.
            ScrollView.Unload();
            ScrollView.Dispose();
        }

        /// <summary>
        /// Cleans up mobile-specific components on all platforms.
        /// </summary>
        private void CleanupMobileSpecificComponents()
        {
        }

        /// <summary>
        /// Cleans up toolbars and related UI controls on all platforms.
        /// </summary>
        private void CleanupToolbars()
        {
            // Toolbar items are disposed before ResetMobileToolbarVariables clears their
            // references. If the reset ran first, every ?.DisposeItem call would find null and
            // skip its work.
            DisposeMobileToolbars();
            DisposeDesktopToolbars();
            CleanupToolbarGrids();
            ResetMobileToolbarVariables();

            // Release toolbar object references on all platforms.
            if (Toolbars != null)
            {
                // Slots are set to null in place rather than removed, so the list keeps its count;
                // a slot that is already null is skipped.
                for (int i = 0; i < Toolbars.Count; i++)
                {
                    Toolbar? toolbar = Toolbars[i];
                    if (toolbar != null)
                    {
                        // Only the scrollable toolbar's handlers are disconnected; the Toolbar
                        // object itself is just released from its slot.
                        SfToolbar? scrollableToolbar = toolbar.ScrollableToolbar;
                        scrollableToolbar?.DisconnectHandlers();
                    }
                    Toolbars[i] = null;
                }
            }

            // The previous toolbar is disposed first and its handlers are disconnected after, then
            // the reference is cleared.
            if (previousToolbar != null)
            {
                previousToolbar.Dispose();
                previousToolbar.DisconnectHandlers();
                previousToolbar = null;
            }
        }

        /// <summary>
        /// Disposes of mobile toolbars and related resources.
        /// </summary>
        private void DisposeMobileToolbars()
        {
            // Dispose mobile toolbars and all their sub-controls and event handlers
            TopToolbarMobile?.DisposeItem();
            BottomToolbarViewMobile?.DisposeItem();
            HighlightEditToolbarViewMobile?.DisposeItem();
            UnderlineEditToolbarViewMobile?.DisposeItem();
            StrikeOutEditToolbarViewMobile?.DisposeItem();
            SquigglyEditToolbarViewMobile?.DisposeItem();
            ShapeAnnotationsToolbarViewMobile?.DisposeItem();
            StickyNoteIconsViewMobile?.DisposeItem();
            RedactionIconsViewMobile?.DisposeItem();
            TextMarkupToolbarViewMobile?.DisposeItem();
            LineEditToolbarViewMobile?.DisposeItem();
            ArrowEditToolbarViewMobile?.DisposeItem();
            RectangleEditToolbarViewMobile?.DisposeItem();
            CircleEditToolbarViewMobile?.DisposeItem();
            PolygonEditToolbarViewMobile?.DisposeItem();
            PolylineEditToolbarViewMobile?.DisposeItem();
            FreeTextEditToolbarViewMobile?.DisposeItem();
            InkEditToolbarViewMobile?.DisposeItem();
            EraserEditToolbarViewMobile?.DisposeItem();
            StickyNoteEditToolbarViewMobile?.DisposeItem();
            StampViewDialogMobile?.DisposeItem();
            StampEditToolbarViewMobile?.DisposeItem();

            // Dispose mobile redaction layout and dialog if present
            DisposeRedactionMobileLayout();
            // DisposeRedactionMobileLayout has already disposed RedactionDialogMobile and set it
            // to null when it existed, so this call then does nothing.
            RedactionDialogMobile?.Dispose();
        }

        /// <summary>
        /// Disposes of desktop toolbars and related resources.
        /// </summary>
        private void DisposeDesktopToolbars()
        {
            // Dispose desktop toolbars and all their sub-controls and event handlers
            TopToolbarDesktop?.DisposeItem();
            AnnotationsToolbarViewDesktop?.DisposeItem();
            RedactionToolbarViewDesktop?.DisposeItem();
            ShapeAnnotationsToolbarViewDesktop?.DisposeItem();
            FreeTextSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            InkSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            EraserSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            LineSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            ArrowSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            RectangleSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            CircleSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            PolygonSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            PolylineSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            HighlightAnnotationToolbarViewDesktop?.DisposeItem();
            StrikeOutAnnotationToolbarViewDesktop?.DisposeItem();
            UnderlineAnnotationToolbarViewDesktop?.DisposeItem();
            SquigglyAnnotationToolbarViewDesktop?.DisposeItem();
            StickyNoteSecondaryAnnotationToolbarViewDesktop?.DisposeItem();
            StampAnnotationToolbarViewDesktop?.DisposeItem();
            TextMarkupToolbarViewDesktop?.DisposeItem();
        }

        /// <summary>
        /// Disposes of the redaction mobile layout and dialog, and removes children from the grid if needed.
        /// </summary>
        private void DisposeRedactionMobileLayout()
        {
            // The layout is detached from whatever Layout holds it, and separately from
            // ToolbarGridView if that grid still lists it. Its Content is then cleared, so the
            // layout no longer references the view it hosted.
            if (RedactionDialogMobileLayout != null)
            {
                if (RedactionDialogMobileLayout.Parent is Layout mobileLayoutParent)
                {
                    mobileLayoutParent.Children.Remove(RedactionDialogMobileLayout);
                }
                if (ToolbarGridView != null && ToolbarGridView.Children.Contains(RedactionDialogMobileLayout))
                {
                    ToolbarGridView.Children.Remove(RedactionDialogMobileLayout);
                }
                RedactionDialogMobileLayout.Content = null;
            }
            // The dialog's close and create handlers are removed before it is disposed, so no
            // event can reach this viewer during or after disposal.
            if (RedactionDialogMobile != null)
            {
                RedactionDialogMobile.CloseRequested -= RedactionDialogMobile_CloseRequested;
                RedactionDialogMobile.CreateRequested -= RedactionDialogMobile_CreateRequested;
                RedactionDialogMobile.Dispose();
                RedactionDialogMobile = null;
            }
        }

        /// <summary>
        /// Cleans up toolbar grids and their children.
        /// </summary>
        private void CleanupToolbarGrids()
        {
            // Disconnect and clean up the top toolbar grid
            if (TopToolbarGridViewMobile != null)
            {
                // The top grid's handlers are disconnected only when ToolbarGridView contains it.
                // A grid that is not in ToolbarGridView still has its children cleared below, but
                // its handler stays connected.
                if (ToolbarGridView != null && ToolbarGridView.Contains(TopToolbarGridViewMobile))
                {
                    ToolbarGridView.Remove(TopToolbarGridViewMobile);
                    TopToolbarGridViewMobile.DisconnectHandlers();
                }
            }
            TopToolbarGridViewMobile?.Children?.Clear();
            TopToolbarGridViewMobile?.Clear();
            ScrollViewGridMobile?.Children?.Clear();
            ScrollViewGridMobile?.Clear();

            // Disconnect and clean up the bottom toolbar grid
            if (BottomToolbarGridViewMobile != null)
            {
                // The bottom grid follows the same rule as the top grid: it is removed and
                // disconnected only when ToolbarGridView holds it, and its children are cleared in
                // either case.
                if (ToolbarGridView != null && ToolbarGridView.Contains(BottomToolbarGridViewMobile))
                {
                    ToolbarGridView.Remove(BottomToolbarGridViewMobile);
                    BottomToolbarGridViewMobile.DisconnectHandlers();
                }
            }
            BottomToolbarGridViewMobile?.Children?.Clear();
            BottomToolbarGridViewMobile?.Clear();

            // The scroll indicators are only emptied; their references are cleared later by
            // CleanupChildrenAndVariables.
            ScrollableIndicatorEnd?.Children?.Clear();
            ScrollableIndicatorEnd?.Clear();
            ScrollableIndicatorStart?.Children?.Clear();
            ScrollableIndicatorStart?.Clear();

            // Remove all children from the main toolbar grid view
            if (ToolbarGridView != null)
            {
                // ToolbarGridView is built as a Grid in InitializeComponent. Children are removed
                // from the last index down, so each RemoveAt leaves the remaining indices valid.
                // The Clear calls after the loop then find an empty list, and they are the only
                // step that runs if the view is some other type.
                var toolbarGrid = ToolbarGridView as Grid;
                if (toolbarGrid != null)
                {
                    for (int i = toolbarGrid.Children.Count - 1; i >= 0; i--)
                    {
                        toolbarGrid.Children.RemoveAt(i);
                    }
                }
                ToolbarGridView.Children?.Clear();
                ToolbarGridView.Clear();
            }
        }

        /// <summary>
        /// Resets mobile toolbar-related variables.
        /// </summary>
        private void ResetMobileToolbarVariables()
        {
            // Only references are cleared here; disposal already happened in
            // DisposeMobileToolbars. TopToolbarMobile and BottomToolbarViewMobile stay set until
            // CleanupChildrenAndVariables runs.
            HighlightEditToolbarViewMobile = null;
            UnderlineEditToolbarViewMobile = null;
            StrikeOutEditToolbarViewMobile = null;
            SquigglyEditToolbarViewMobile = null;
            ShapeAnnotationsToolbarViewMobile = null;
            StickyNoteIconsViewMobile = null;
            RedactionIconsViewMobile = null;
            RedactionDialogMobile = null;
            TextMarkupToolbarViewMobile = null;
            LineEditToolbarViewMobile = null;
            ArrowEditToolbarViewMobile = null;
            RectangleEditToolbarViewMobile = null;
            CircleEditToolbarViewMobile = null;
            PolygonEditToolbarViewMobile = null;
            PolylineEditToolbarViewMobile = null;
            FreeTextEditToolbarViewMobile = null;
            InkEditToolbarViewMobile = null;
            EraserEditToolbarViewMobile = null;
            StickyNoteEditToolbarViewMobile = null;
            StampEditToolbarViewMobile = null;
            StampViewDialogMobile = null;
            RedactionDialogMobileLayout = null;
            RedactionDialogMobile = null;
            RedactionIconsViewMobile = null;
        }

        /// <summary>
        /// Cleans up list views on all platforms.
        /// </summary>
        private void CleanupListViews()
        {
            // The palettes go first. Each list view is then disposed and its reference cleared as
            // a pair, so calling this method again finds only nulls and does nothing.
            DisposeAndNullifyColorPalettes();
            ShapeAnnotationListView?.DisposeItem();
            ShapeAnnotationListView = null;
            FontSizeListView?.DisposeItem();
            FontSizeListView = null;
            PageSizeListView?.DisposeItem();
            PageSizeListView = null;
            TextMarkupAnnotationListView?.DisposeItem();
            TextMarkupAnnotationListView = null;
            ViewModeOptionsDesktop?.DisposeItem();
            ViewModeOptionsDesktop = null;
            StickyNoteIconListView?.DisposeItem();
            StickyNoteIconListView = null;
        }

        /// <summary>
        /// Disposes all color palettes and sets their references to null.
        /// </summary>
        private void DisposeAndNullifyColorPalettes()
        {
            // Each palette is disposed through ?. and then nulled, so a palette that was never
            // shown is skipped.
            ColorPalette?.DisposeItem();
            ColorPalette = null;
            StrokeAndFillColorPalette?.DisposeItem();
            StrokeAndFillColorPalette = null;
            ThicknessPalette?.DisposeItem();
            ThicknessPalette = null;
            OpacityPalette?.DisposeItem();
            OpacityPalette = null;
            FreeTextColorPalette?.DisposeItem();
            FreeTextColorPalette = null;
        }

    
        /// <summary>
        /// Cleans up signature overlay views and event subscriptions on all platforms.
        /// </summary>
        private void CleanupSignatureOverlay()
        {
            // Handle signature overlay
            if (signatureViewOverlay is not null)
            {
                // The three handlers are removed and Handler is set to null before DisposeItem,
                // which disconnects the platform handler from the overlay. The overlay is then
                // removed from the viewer's Children and the reference is cleared.
                signatureViewOverlay.CloseRequested -= SignatureViewOverlay_CloseRequested;
                signatureViewOverlay.SignatureCreated -= SignatureViewOverlay_SignatureCreated;
                signatureViewOverlay.IntegratedSignatureViewAppearning -= SignatureViewOverlay_SignatureDialogModalViewAppearning;
                signatureViewOverlay.Handler = null;
                signatureViewOverlay.DisposeItem();
                Children.Remove(signatureViewOverlay);
                signatureViewOverlay = null;
            }
        }

        /// <summary>
        /// Cleans up the redaction warning dialog and event subscriptions on all platforms.
        /// </summary>
        private void CleanupRedactionWarningDialog()
        {
            // This dialog is neither disposed nor removed from a parent here. Only its two
            // handlers, its WarningSettings and this reference are cleared.
            if (RedactionApplyWarningDialog is not null)
            {
                RedactionApplyWarningDialog.RedactRequested -= RedactionApplyWarningDialog_RedactRequested;
                RedactionApplyWarningDialog.CloseRequested -= RedactionApplyWarningDialog_CloseRequested;

                // Clean up warning settings
                if (RedactionApplyWarningDialog.WarningSettings is not null)
                {
                    RedactionApplyWarningDialog.WarningSettings = null;
                }
                RedactionApplyWarningDialog = null;
            }
        }

        /// <summary>
        /// Cleans up stamp lists, stamp context menu, and outline view on all platforms.
        /// </summary>
        private void CleanupStampAndOutlineComponents()
        {
            // The stamp lists, the stamp context menu and the outline view are each disposed and
            // then released, in the same pattern as the list views.
            StandardStampListView?.DisposeItem();
            StandardStampListView = null;
            CustomStampListView?.DisposeItem();
            CustomStampListView = null;
            StampContextMenu?.DisposeItem();
            StampContextMenu = null;
            OutlineView?.DisposeItem();
            OutlineView = null;
        }

        /// <summary>
        /// Cleans up digital signature dialogs and event subscriptions.
        /// </summary>
        private void CleanupDigitalSignatureDialogs()
        {
            // Clean up the digital signature dialog
            if (digitalSignatureDialog != null)
            {
                // The signature dialog is removed from the viewer's Children only when the viewer
                // holds it. The validation dialog and the desktop certificate dialog are removed
                // from ScrollViewGridDesktop instead, and that removal is skipped when the grid is
                // already null.
                digitalSignatureDialog.SignatureCreated -= DigitalSignatureDialog_SignatureCreated;
                digitalSignatureDialog.CloseRequested -= DigitalSignatureDialog_CloseRequested;
                digitalSignatureDialog.DisposeItem();
                if (Children.Contains(digitalSignatureDialog))
                {
                    Children.Remove(digitalSignatureDialog);
                }
                digitalSignatureDialog = null;
            }

            // Clean up the signature validation dialog
            if (m_signatureValidationDialog != null)
            {
                m_signatureValidationDialog.CloseRequested -= SignatureValidationDialog_CloseRequested;
                m_signatureValidationDialog.CertificateInformationRequested -= SignatureValidationDialog_CertificateInformationRequested;
                m_signatureValidationDialog.DisposeItem();
                ScrollViewGridDesktop?.Children.Remove(m_signatureValidationDialog);
                m_signatureValidationDialog = null;
            }

            // Clean up the certificate information dialogs (desktop and mobile)
            if (certificateInformationDialog != null)
            {
                certificateInformationDialog.CloseRequested -= CertificateInformationDialog_CloseRequested;
                certificateInformationDialog.DisposeItem();
                ScrollViewGridDesktop?.Children.Remove(certificateInformationDialog);
                certificateInformationDialog = null;
            }

            // The mobile certificate dialog lives in the viewer's own Children rather than the
            // desktop scroll grid, so it is removed from there after disposal.
            if (certificateInformationDialogMobile != null)
            {
                certificateInformationDialogMobile.CloseRequested -= CertificateInformationDialogMobile_CloseRequested;
                certificateInformationDialogMobile.DisposeItem();
                if (Children.Contains(certificateInformationDialogMobile))
                {
                    Children.Remove(certificateInformationDialogMobile);
                }
                certificateInformationDialogMobile = null;
            }

            // Clean up the signature status indicator
            if (SignatureStatusIndicator != null)
            {
                // The status indicator is removed from ToolbarGridView before it is disposed. This
                // removal only takes effect while ToolbarGridView is still set, which
                // CleanupChildrenAndVariables later clears.
                ToolbarGridView?.Children.Remove(SignatureStatusIndicator);
                SignatureStatusIndicator.DisposeItem();
                SignatureStatusIndicator = null;
            }

            // Clean up the signature panel view
            if (SignaturePanelView != null)
            {
                // Both panel handlers are removed before DisposeItem, so item selection or
                // property taps cannot reach this viewer afterwards.
                SignaturePanelView.SignaturePanelItemSelected -= SignaturePanelView_SignaturePanelItemSelected;
                SignaturePanelView.SignaturePropertiesTapped -= SignaturePanelView_SignaturePropertiesTapped;
                SignaturePanelView.DisposeItem();
                SignaturePanelView = null;
            }
        }

        /// <summary>
        /// Cleans up desktop content layout and thumbnail pane view on all platforms.
        /// </summary>
        private void CleanupDesktopContentLayout()
        {
            // The thumbnail pane's PropertyChanged handler is removed even when there is no side
            // panel grid to take it out of.
            if (m_thumbnailPaneView is not null)
            {
                m_thumbnailPaneView.PropertyChanged -= ThumbnailPaneView_PropertyChanged;
            }

            if (SidePanelHostGrid is not null)
            {
                // The thumbnail pane is removed explicitly, and Children.Clear then removes
                // anything else the side panel still holds.
                if (m_thumbnailPaneView is not null && SidePanelHostGrid.Children.Contains(m_thumbnailPaneView))
                {
                    SidePanelHostGrid.Children.Remove(m_thumbnailPaneView);
                }
                SidePanelHostGrid.Children.Clear();
            }

            // The side panel leaves the desktop content grid only while both grids still exist,
            // which is why all three references are cleared last.
            if (DesktopContentGrid is not null && SidePanelHostGrid is not null && DesktopContentGrid.Children.Contains(SidePanelHostGrid))
            {
                DesktopContentGrid.Children.Remove(SidePanelHostGrid);
            }

            SidePanelHostGrid = null;
            DesktopContentGrid = null;
            m_thumbnailPaneView = null;
        }

        /// <summary>
        /// Cleans up desktop-specific components, grids, and toolbars.
        /// </summary>
        private void CleanupDesktopComponents()
        {
            // The content layout runs first because it reads SidePanelHostGrid and
            // DesktopContentGrid and clears those references itself. ScrollViewGridDesktop's size
            // handler is then removed before that reference is nulled below.
            CleanupDesktopContentLayout();

            // Handle desktop scroll view grid events
            if (ScrollViewGridDesktop is not null)
            {
                ScrollViewGridDesktop.SizeChanged -= ScrollViewGridDesktop_SizeChanged;
            }

            // Reset all desktop-specific references
            PrimaryToolbarGridViewDesktop = null;
            // These assignments only drop references. The toolbars are disposed in
            // DisposeDesktopToolbars, which must run while they are still set, or its
            // ?.DisposeItem calls would find null.
            TopToolbarDesktop = null;
            SecondaryToolbarGridViewDesktop = null;
            AnnotationsToolbarViewDesktop = null;
            RedactionToolbarViewDesktop = null;
            RedactionDialog = null;
            ScrollViewGridDesktop = null;
            MoreOptionToolbarLayoutViewDesktop = null;
            ShapeAnnotationsToolbarViewDesktop = null;
            FreeTextSecondaryAnnotationToolbarViewDesktop = null;
            InkSecondaryAnnotationToolbarViewDesktop = null;
            EraserSecondaryAnnotationToolbarViewDesktop = null;
            LineSecondaryAnnotationToolbarViewDesktop = null;
            ArrowSecondaryAnnotationToolbarViewDesktop = null;
            RectangleSecondaryAnnotationToolbarViewDesktop = null;
            CircleSecondaryAnnotationToolbarViewDesktop = null;
            PolygonSecondaryAnnotationToolbarViewDesktop = null;
            PolylineSecondaryAnnotationToolbarViewDesktop = null;
            HighlightAnnotationToolbarViewDesktop = null;
            StrikeOutAnnotationToolbarViewDesktop = null;
            UnderlineAnnotationToolbarViewDesktop = null;
            SquigglyAnnotationToolbarViewDesktop = null;
            StickyNoteSecondaryAnnotationToolbarViewDesktop = null;
            StampAnnotationToolbarViewDesktop = null;
            TextMarkupToolbarViewDesktop = null;
        }
     

        /// <summary>
        /// Cleans up mobile-specific children and variables.
        /// </summary>
        private void CleanupChildrenAndVariables()
        {
            // Nullify references to mobile toolbars and grids
            ScrollViewGridMobile = null;
            // Clearing ToolbarGridView here means CleanupToolbarGrids,
            // DisposeRedactionMobileLayout and the status indicator removal must all run before
            // this, or they skip their grid work.
            BottomToolbarGridViewMobile = null;
            TopToolbarGridViewMobile = null;
            ScrollableIndicatorEnd = null;
            ScrollableIndicatorStart = null;
            TopToolbarMobile = null;
            BottomToolbarViewMobile = null;
            ToolbarGridView = null;
            m_documentManager = null;

            // Also clear any remaining children programmatically in case XAML-based views are still attached
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                // Children are removed from the last index down, so each RemoveAt leaves the
                // remaining indices valid. Children.Clear and Clear then run on a list that is
                // already empty.
                Children.RemoveAt(i);
            }
            Children.Clear();
            Clear();
        }
        #endregion

        #region Initialize Component

        /// <summary>
        /// Initializes the component and sets up the necessary properties and layout.
        /// </summary>
        /// <remarks>
        /// This method is called in the constructor to initialize the component. It applies dynamic styles, sets the background color, and adds a  ScrollView to the layout.
        /// </remarks>
        [RequiresUnreferencedCode("The InitializeComponent method is not trim compatible")]
        private void InitializeComponent()
        {
            ApplyDynamicStyles();
            BackgroundColor = ControlBackgroundColor;
            AddScrollView();
            AnnotationConstants.ZoomFactor = ZoomFactor;

            PropertyChanged += OnPdfViewerPropertyChanged;
            SizeChanged += SfPdfViewer_SizeChanged;
            m_keyboardGestureManager = new KeyboardGestureManager(this);

            ToolbarGridView = new Grid();
            ToolbarGridView.RowDefinitions.Add(new RowDefinition { Height = 56 });
            ToolbarGridView.RowDefinitions.Add(new RowDefinition { Height = 0 });
            ToolbarGridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ToolbarGridView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            InitializeDesktopToolbarLayout();
            InitializeAnnotationToolbarViewDesktop();
            AddLoadingIndicator();
            InitializeCommands();
            AnnotationSettings.Ink.PropertyChanged += InkSettings_PropertyChanged;
            AnnotationSettings.InkEraser.PropertyChanged += InkEraserSettings_PropertyChanged;
            DigitalSignatureSettings.SignaturePanelVisibilityChanged = OnDigitalSignaturePanelVisibilityChanged;
            CreateToast();
        }

        /// <summary>
        /// Handles the SizeChanged event of the SfPdfViewer control.
        /// Adjusts stamp lists and redaction overlays based on the new size.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SfPdfViewer_SizeChanged(object? sender, EventArgs e)
        {
            // The custom stamp list is capped at two thirds of the viewer's height. With
            // Bounds.Height 900 the limit is 600. The request is set to 600 when it is below 600,
            // or when the SfListView's visual container is taller than 600. A request above 600
            // with short content is left as it is. If the content is not an SfListView, only the
            // first test applies.
            if (CustomStampListView is not null && CustomStampListView.IsVisible)
            {
                if (CustomStampListView.HeightRequest < Bounds.Height / 1.5 ||
                    CustomStampListView?.Content is SfListView listView && listView.GetVisualContainer().Bounds.Height > Bounds.Height / 1.5)
                {
                    CustomStampListView.HeightRequest = Bounds.Height / 1.5;
                }
            }

            // While visible, the standard stamp list is always set to two thirds of the height;
            // for example, 900 gives 600.
            if (StandardStampListView is not null && StandardStampListView.IsVisible)
            {
                StandardStampListView.HeightRequest = Bounds.Height / 1.5;
            }

            // Each redaction overlay is resized to the viewer's full width and height only when it
            // exists.
            if (RedactionOverlay != null)
            {
                UpdateRedactionOverlay(Bounds.Width, Bounds.Height);
            }

            if (RedactionPageDialogOverlay != null)
            {
                UpdateRedactionPageDialogOverlay(Bounds.Width, Bounds.Height);
            }
        }

        /// <summary>
        /// Applies dynamic styles to the component.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            // Loads the theme resources registered under the key SfPdfViewerTheme for this
            // control; InitializeComponent calls this before it sets the background color.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }
        #endregion
    }
}
