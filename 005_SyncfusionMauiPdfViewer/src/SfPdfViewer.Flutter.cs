using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Pdf.Graphics;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Forms = Microsoft.Maui.Controls;
using MauiThickness = Microsoft.Maui.Thickness;
using Shapes = Microsoft.Maui.Controls.Shapes;
using Size = Microsoft.Maui.Graphics.Size;
#pragma warning disable CS1591
#if NET9_0_OR_GREATER
using MauiColor = Microsoft.Maui.Graphics.Color;
#elif NET8_0
using MauiColor = Syncfusion.Maui.Graphics.Internals.Color;
#endif
using PdfColor = Syncfusion.Pdf.Graphics.PdfColor;
namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer
    {
        #region Methods

        void InitializeDesktopToolbarLayout()
        {
            this.PrimaryToolbarGridViewDesktop = new Microsoft.Maui.Controls.Grid();
            InitializeTooltip();
            this.TopToolbarDesktop = new PrimaryToolbarViewDesktop(this);
            Toolbars?.Add(TopToolbarDesktop);
            Microsoft.Maui.Controls.Grid.SetRow(PrimaryToolbarGridViewDesktop, 0);
            this.TopToolbarDesktop.IsAddedInView = true;
            var topToolbarBorder = new Microsoft.Maui.Controls.BoxView
            {
                HeightRequest = 1,
                BackgroundColor = ToolbarBorderColor,
                VerticalOptions = LayoutOptions.End,
                ZIndex = 1
            };
            this.PrimaryToolbarGridViewDesktop.Children.Add(TopToolbarDesktop.ScrollableToolbar);
            this.PrimaryToolbarGridViewDesktop.Children.Add(topToolbarBorder);
            ToolbarGridView?.Children.Add(PrimaryToolbarGridViewDesktop);
            this.DesktopContentGrid = new Microsoft.Maui.Controls.Grid { ColumnSpacing = 0 };
            this.DesktopContentGrid.HorizontalOptions = LayoutOptions.Fill;
            this.DesktopContentGrid.VerticalOptions = LayoutOptions.Fill;
            this.DesktopContentGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.DesktopContentGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
            this.ScrollViewGridDesktop = new ScrollableViewContainer()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            SignatureStatusIndicator = new SignatureStatusIndicatorView()
            {
                IsVisible = false
            };
            Microsoft.Maui.Controls.Grid.SetRow(SignatureStatusIndicator, 2);
            SignatureStatusIndicator.ZIndex = 1;
            ToolbarGridView?.Children.Add(SignatureStatusIndicator);
            if (this.ScrollView != null)
            {
                ScrollViewGridDesktop.Children.Add(ScrollView);
            }
            this.DesktopContentGrid.Children.Add(ScrollViewGridDesktop);
            Microsoft.Maui.Controls.Grid.SetColumn(ScrollViewGridDesktop, 0);
            Microsoft.Maui.Controls.Grid.SetRow(DesktopContentGrid, 3);
            ToolbarGridView?.Children.Add(DesktopContentGrid);
            if (ToolbarGridView != null)
                this.Children.Add(ToolbarGridView);
        }

        internal void InitializeTooltip()
        {
            TooltipSettings = new ToolbarToolTipSettings()
            {
                Background = TooltipBackground,
                TextStyle = new ToolbarTextStyle()
                {
                    TextColor = TooltipTextColor,
                    FontSize = TooltipTextSize
                },
            };
        }

        internal void RenderToolbarView(Toolbar pdfViewerToolbar, bool IsVisible = true)
        {
            if (pdfViewerToolbar != null && !pdfViewerToolbar.IsVisible || !ShowToolbars)
            {
                return;
            }

            if (previousToolbar != null)
            {
                previousToolbar.IsVisible = false;
            }

            if (pdfViewerToolbar != null && SecondaryToolbarGridViewDesktop != null && this.AnnotationsToolbarViewDesktop != null && this.RedactionToolbarViewDesktop != null && !pdfViewerToolbar.IsAddedInView)
            {
                pdfViewerToolbar.IsAddedInView = true;
                // Defensive: ensure toolbar grid is visible when adding content for desktop
                EnsureSecondaryToolbarVisible();
                SecondaryToolbarGridViewDesktop?.Children?.Add(pdfViewerToolbar.ScrollableToolbar);
            }
            else if (pdfViewerToolbar != null && SecondaryToolbarGridViewDesktop != null && this.AnnotationsToolbarViewDesktop != null && this.RedactionToolbarViewDesktop != null)
            {
                // Ensure secondary toolbar UI is shown when toggling between tools
                EnsureSecondaryToolbarVisible();
                if (pdfViewerToolbar.ScrollableToolbar != null)
                {
                    pdfViewerToolbar.ScrollableToolbar.IsVisible = IsVisible;
                }
            }

            if (SelectedAnnotation != null)
            {
                if (SelectedAnnotation is StampAnnotation)
                {
                    if (pdfViewerToolbar?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "ColorPickerSeparator")?.View is View view)
                    {
                        view.IsVisible = true;
                    }

                    if (this.AnnotationsToolbarViewDesktop != null)
                        if (pdfViewerToolbar?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == this.AnnotationsToolbarViewDesktop.ColorPickerText)?.View is View textView)
                        {
                            textView.IsVisible = true;
                        }
                }

                if (this.AnnotationsToolbarViewDesktop != null)
                    if (pdfViewerToolbar?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == this.AnnotationsToolbarViewDesktop.DeleteText)?.View is View deleteView)
                    {
                        deleteView.IsVisible = true;
                    }
            }
            else if (this.AnnotationsToolbarViewDesktop != null)
            {
                if (pdfViewerToolbar?.ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == this.AnnotationsToolbarViewDesktop.DeleteText)?.View is View deleteView)
                {
                    deleteView.IsVisible = false;
                }
            }

            if (pdfViewerToolbar?.OverlayToolbar == null)
            {
                if (pdfViewerToolbar?.ScrollableToolbar != null)
                {
                    previousToolbar = pdfViewerToolbar?.ScrollableToolbar;
                }
            }
        }

        private void PdfViewerToolbarIsVisible(Toolbar pdfViewerToolbar, bool isVisible)
        {
            if (pdfViewerToolbar != null && pdfViewerToolbar.OverlayToolbar != null && pdfViewerToolbar.OverlayToolbar.BackIcon != null)
            {
                pdfViewerToolbar.OverlayToolbar.IsVisible = isVisible;
                pdfViewerToolbar.OverlayToolbar.BackIcon.IsVisible = isVisible;
            }
        }

        // Ensure the secondary toolbar grid and the annotations / redaction toolbars are visible
        // before adding or toggling per-tool toolbar content.
        void EnsureSecondaryToolbarVisible()
        {
            if (SecondaryToolbarGridViewDesktop != null && !SecondaryToolbarGridViewDesktop.IsVisible)
            {
                SecondaryToolbarGridViewDesktop.IsVisible = true;
            }

            if (this.AnnotationsToolbarViewDesktop?.ScrollableToolbar != null && !this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
            {
                this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
            }

            if (this.RedactionToolbarViewDesktop?.ScrollableToolbar != null && !this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible)
            {
                if (this.AnnotationsToolbarViewDesktop?.ScrollableToolbar != null && !this.AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible)
                {
                    this.RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = true;
                }
            }

            if (ToolbarGridView?.RowDefinitions?.Count > 1)
            {
                if (ToolbarGridView.RowDefinitions[1].Height.Value == 0)
                {
                    ToolbarGridView.RowDefinitions[1].Height = new GridLength(56);
                }
            }
        }

        internal void HideShapeOverLayToolbar()
        {

        }

        internal void HideTextMarkupOverlayToolbar()
        {

        }

        private void VisibleOrInVisibleBorderStyleIcon(SecondaryAnnotationToolbarView pdfViewerToolbar)
        {
            View? annotationType = pdfViewerToolbar.ScrollableToolbar?.Items?
               .OfType<SfToolbarItem>()
               .FirstOrDefault(i => i.Name == "AnnotationType")?.View;
            Forms.View? borderStyle = pdfViewerToolbar.ScrollableToolbar?.Items?
                .OfType<SfToolbarItem>()
                .FirstOrDefault(i => i.Name == "BorderStyle")?.View;
            if (SelectedAnnotation != null && SelectedAnnotation is PolygonAnnotation polygon && polygon.BorderStyle == BorderStyle.Cloudy
                || this.AnnotationSettings.Polygon.BorderStyle == BorderStyle.Cloudy)
            {
                if (annotationType != null)
                {
                    annotationType.IsVisible = false;
                }

                if (borderStyle != null)
                {
                    borderStyle.IsVisible = true;
                }
            }
            else
            {
                if (annotationType != null)
                {
                    annotationType.IsVisible = true;
                }

                if (borderStyle != null)
                {
                    borderStyle.IsVisible = false;
                }
            }
        }

        internal RedactionManager RedactionManager { get; set; }

        void InkEraserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.eraserPointer != null)
            {
                float offsetX = (float)this.eraserPointer.Bounds.X;
                float offsetY = (float)this.eraserPointer.Bounds.Y;
                float offsetWidth = this.AnnotationSettings.InkEraser.Thickness;
                float offsetHeight = this.AnnotationSettings.InkEraser.Thickness;
                AbsoluteLayout.SetLayoutBounds(this.eraserPointer, new RectF(offsetX, offsetY, offsetWidth, offsetHeight));
                this.eraserPointer.Thickness = AnnotationSettings.InkEraser.Thickness;
                this.eraserPointer.InvalidateDrawable();
            }
        }

        void InkSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Updates the zoom behaviour and the properties of unconfirmed ink annotations.
            if (this.AnnotationMode == AnnotationMode.Ink)
            {
                if (e.PropertyName == "IsStylusModeWithStylusTouch" || e.PropertyName == "TouchScreenInputMode")
                {
                    bool isEnableZoom = !AnnotationSettings.Ink.IsStylusModeWithStylusTouch && AnnotationSettings.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus;
                    if (this.PageLayoutMode == PageLayoutMode.Single)
                    {
                        if (this.SinglePageViewContainer?.Pages != null)
                        {
                            foreach (var singlePage in this.SinglePageViewContainer.Pages)
                            {
                                if (singlePage != null)
                                {
                                    singlePage.AllowZoom = isEnableZoom;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.ScrollView != null)
                        {
                            this.ScrollView.AllowZoom = isEnableZoom;
                        }
                    }
                    base.Focus();
                    return;
                }

                if (this.annotationsLoader != null && this.annotationsLoader.UnconfirmedInks != null)
                {
                    foreach (var unconfirmedInk in this.annotationsLoader.UnconfirmedInks)
                    {
                        switch (e.PropertyName)
                        {
                            case "Color":
                                unconfirmedInk.Color = this.AnnotationSettings.Ink.Color;
                                break;
                            case "BorderWidth":
                                unconfirmedInk.BorderWidth = this.AnnotationSettings.Ink.BorderWidth;
                                break;
                            case "Opacity":
                                unconfirmedInk.Opacity = this.AnnotationSettings.Ink.Opacity;
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Bindable Properties

        internal MauiColor ToolbarBorderColor
        {
            get { return (MauiColor)GetValue(ToolbarBorderColorProperty); }
            set { SetValue(ToolbarBorderColorProperty, value); }
        }

        internal MauiColor ControlBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(ControlBackgroundColorProperty);
            }
            set
            {
                SetValue(ControlBackgroundColorProperty, value);
            }
        }

        internal MauiColor ToolbarDesktopBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(ToolbarDesktopBackgroundColorProperty);
            }
            set
            {
                SetValue(ToolbarDesktopBackgroundColorProperty, value);
            }
        }

        internal MauiColor ToolbarDesktopTextColor
        {
            get
            {
                return (MauiColor)GetValue(ToolbarDesktopTextColorProperty);
            }
            set
            {
                SetValue(ToolbarDesktopTextColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewDesktopEntryViewBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewDesktopEntryViewBackgroundColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewDesktopEntryViewBackgroundColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewDesktopEntryViewTextColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewDesktopEntryViewTextColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewDesktopEntryViewTextColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewDesktopEntryViewFocusedColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewDesktopEntryViewFocusedColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewDesktopEntryViewFocusedColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewDesktopEntryViewUnFocusedColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewDesktopEntryViewUnFocusedColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewDesktopEntryViewUnFocusedColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewEntryViewStrokeColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewEntryViewStrokeColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewEntryViewStrokeColorProperty, value);
            }
        }

        internal MauiColor PrimaryToolbarViewDesktopSeparatorColor
        {
            get
            {
                return (MauiColor)GetValue(PrimaryToolbarViewDesktopSeparatorColorProperty);
            }
            set
            {
                SetValue(PrimaryToolbarViewDesktopSeparatorColorProperty, value);
            }
        }

        internal MauiColor StampContextMenuSeparatorColor
        {
            get
            {
                return (MauiColor)GetValue(StampContextMenuSeparatorColorProperty);
            }
            set
            {
                SetValue(StampContextMenuSeparatorColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarStrokeSliderActiveFillColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarStrokeSliderActiveFillColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarStrokeSliderActiveFillColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarStrokeSliderInActiveFillColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarStrokeSliderInActiveFillColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarStrokeSliderInActiveFillColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarStrokeSliderThumbStyleColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarStrokeSliderThumbStyleColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarStrokeSliderThumbStyleColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarStrokeSliderThumbOverlayStyleColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarStrokeSliderThumbOverlayStyleColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarStrokeSliderThumbOverlayStyleColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarIconIsPressedColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarIconIsPressedColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarIconIsPressedColorProperty, value);
            }
        }

        internal MauiColor DesktopToolbarIconIsHoveredColor
        {
            get
            {
                return (MauiColor)GetValue(DesktopToolbarIconIsHoveredColorProperty);
            }
            set
            {
                SetValue(DesktopToolbarIconIsHoveredColorProperty, value);
            }
        }

        internal MauiColor StampContextMenuBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(StampContextMenuBackgroundColorProperty);
            }
            set
            {
                SetValue(StampContextMenuBackgroundColorProperty, value);
            }
        }

        internal MauiColor StampContextMenuIsPressedColor
        {
            get
            {
                return (MauiColor)GetValue(StampContextMenuIsPressedColorProperty);
            }
            set
            {
                SetValue(StampContextMenuIsPressedColorProperty, value);
            }
        }

        internal MauiColor StampContextMenuIsHoveredColor
        {
            get
            {
                return (MauiColor)GetValue(StampContextMenuIsHoveredColorProperty);
            }
            set
            {
                SetValue(StampContextMenuIsHoveredColorProperty, value);
            }
        }

        internal MauiColor PageSizeListViewBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(PageSizeListViewBackgroundColorProperty);
            }
            set
            {
                SetValue(PageSizeListViewBackgroundColorProperty, value);
            }
        }

        internal MauiColor PageSizeListViewTextColor
        {
            get
            {
                return (MauiColor)GetValue(PageSizeListViewTextColorProperty);
            }
            set
            {
                SetValue(PageSizeListViewTextColorProperty, value);
            }
        }

        internal MauiColor PageSizeListViewHoverColor
        {
            get
            {
                return (MauiColor)GetValue(PageSizeListViewHoverColorProperty);
            }
            set
            {
                SetValue(PageSizeListViewHoverColorProperty, value);
            }
        }

        internal MauiColor PageSizeListViewPressedColor
        {
            get
            {
                return (MauiColor)GetValue(PageSizeListViewPressedColorProperty);
            }
            set
            {
                SetValue(PageSizeListViewPressedColorProperty, value);
            }
        }

        internal MauiColor StickyNoteIconListViewBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(StickyNoteIconListViewBackgroundColorProperty);
            }
            set
            {
                SetValue(StickyNoteIconListViewBackgroundColorProperty, value);
            }
        }

        internal MauiColor StickyNoteIconListViewTextColor
        {
            get
            {
                return (MauiColor)GetValue(StickyNoteIconListViewTextColorProperty);
            }
            set
            {
                SetValue(StickyNoteIconListViewTextColorProperty, value);
            }
        }

        internal MauiColor StickyNoteIconListViewHoverColor
        {
            get
            {
                return (MauiColor)GetValue(StickyNoteIconListViewHoverColorProperty);
            }
            set
            {
                SetValue(StickyNoteIconListViewHoverColorProperty, value);
            }
        }

        internal MauiColor StickyNoteIconListViewPressedColor
        {
            get
            {
                return (MauiColor)GetValue(StickyNoteIconListViewPressedColorProperty);
            }
            set
            {
                SetValue(StickyNoteIconListViewPressedColorProperty, value);
            }
        }

        internal MauiColor ViewModeOptionBackgroundColor
        {
            get
            {
                return (MauiColor)GetValue(ViewModeOptionBackgroundColorProperty);
            }
            set
            {
                SetValue(ViewModeOptionBackgroundColorProperty, value);
            }
        }

        internal MauiColor ViewModeOptionTextColor
        {
            get
            {
                return (MauiColor)GetValue(ViewModeOptionTextColorProperty);
            }
            set
            {
                SetValue(ViewModeOptionTextColorProperty, value);
            }
        }

        internal MauiColor ViewModeOptionHoverColor
        {
            get
            {
                return (MauiColor)GetValue(ViewModeOptionHoverColorProperty);
            }
            set
            {
                SetValue(ViewModeOptionHoverColorProperty, value);
            }
        }

        internal MauiColor ViewModeOptionPressedColor
        {
            get
            {
                return (MauiColor)GetValue(ViewModeOptionPressedColorProperty);
            }
            set
            {
                SetValue(ViewModeOptionPressedColorProperty, value);
            }
        }

        #endregion
    }
}
