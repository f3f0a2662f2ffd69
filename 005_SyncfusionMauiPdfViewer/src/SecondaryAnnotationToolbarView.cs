using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using System.Collections.ObjectModel;

namespace Syncfusion.Maui.PdfViewer
{
    internal class SecondaryAnnotationToolbarView : Toolbar
    {
        /// <summary>
        /// The pdf viewer reference.
        /// </summary>
        private SfPdfViewer pdfViewer;

        private Microsoft.Maui.Controls.View? iconView;
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondaryAnnotationToolbarView"/> class.
        /// </summary>
        /// <param name="pdfviewer">Pdfviewer object.</param>
        /// <param name="toolbarName">Name of the ToolbarName.<see cref="string"/>.</param>
        public SecondaryAnnotationToolbarView(SfPdfViewer pdfviewer, string toolbarName) : base()
        {
            this.pdfViewer = pdfviewer;
            this.Name = toolbarName;
            this.Items = new ToolbarItemCollection(this);
            var leadingItems = new Dictionary<string, (string, Color)>();
            leadingItems.Add("SecondaryAnnotationBackIcon", (ToolbarMaterialFontName.BackIcon, null!));
            leadingItems.Add("BackIconSeparator", ("Separator", null!));
            string? annotationIcon = GetAnnotationIcon();
            string? borderStyleIcon = GetBorderStyleIcon();

            if (annotationIcon != null)
            {
                leadingItems.Add("AnnotationType", (annotationIcon, null!));
            }

            leadingItems.Add("Signature", (ToolbarMaterialFontName.Signature, null!));

            if (borderStyleIcon != null)
            {
                leadingItems.Add("BorderStyle", (borderStyleIcon, null!));
            }

            leadingItems.Add("TextColor", (ToolbarMaterialFontName.TextColor, null!));
            leadingItems.Add("TextSize", (ToolbarMaterialFontName.TextSize, null!));
            leadingItems.Add("TextPropertySeparator", ("Separator", null!));
            AddItems(leadingItems, true);
            var toolbarIcons = new Dictionary<string, (string, Color)>();
            toolbarIcons.Add("Edit", (ToolbarMaterialFontName.Edit, null!));
             toolbarIcons.Add("TextFillColor", (ToolbarMaterialFontName.TextFillColor, null!));
            toolbarIcons.Add("Thickness", (ToolbarMaterialFontName.Thickness, null!));
            toolbarIcons.Add("StokeColor", (ToolbarMaterialFontName.StokeColor, new Color()));
            toolbarIcons.Add("Notes", (ToolbarMaterialFontName.Notes, null!));
            toolbarIcons.Add("FillColor", ("", new Color()));
            toolbarIcons.Add("Opacity", (ToolbarMaterialFontName.Opacity, null!));
            toolbarIcons.Add("DeleteSeparator", ("Separator", null!));
            toolbarIcons.Add("Delete", (ToolbarMaterialFontName.Delete, null!));
            AddItems(toolbarIcons, false);
           
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.AutomationId = this.Name;
                this.ScrollableToolbar.Background = this.pdfViewer.MobileToolbarBackgroundColor;
                this.ScrollableToolbar.Tapped += SecondaryAnnotationToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction += SecondaryAnnotationToolbar_Touch;
              
                if (this.pdfViewer.TooltipSettings != null)
                {
                    this.ScrollableToolbar.ToolTipSettings = this.pdfViewer.TooltipSettings;
                    this.ScrollableToolbar.ToolTipSettings.ToolTipPosition = ToolbarRelativePosition.Top;
                }
            }
        }
        internal void UpdateToolbarBackIcon()
        {
            SfToolbarItem? toolbarItem = ScrollableToolbar?.Items?.OfType<SfToolbarItem>()
                            .FirstOrDefault(i => i.Name == "SecondaryAnnotationBackIcon");
            if (toolbarItem?.View != null)
            {
                toolbarItem.View.Rotation = pdfViewer.FlowDirection == FlowDirection.RightToLeft ? 180 : 0;
            }
        }
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= SecondaryAnnotationToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction -= SecondaryAnnotationToolbar_Touch;
            }

            if (ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            ScrollableToolbar?.Items?.Clear();
            ScrollableToolbar?.Children.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar?.Handler?.DisconnectHandler();
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Handler = null;
            }
            ScrollableToolbar?.Dispose();
            ScrollableToolbar = null;

            if (FixedToolbar?.Items != null)
            {
                for (int i = 0; i < FixedToolbar.Items.Count; i++)
                {
                    if (FixedToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            FixedToolbar?.Handler?.DisconnectHandler();
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            FixedToolbar = null;

            if (OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < OverlayToolbar.Items.Count; i++)
                {
                    if (OverlayToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            OverlayToolbar?.Handler?.DisconnectHandler();
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar = null;

            FixedToolbarView?.Handler?.DisconnectHandler();
            FixedToolbarView = null;
            iconView = null;
        }

        /// <summary>
        /// Add buttons to toolbar items.
        /// </summary>
        /// <param name="ToolbarIconsItems">Toolbar items list.</param>
        /// <param name="isLeadingItems">Whether the items are aligned to the leading side.</param>
        internal void AddItems(Dictionary<string, (string, Color)> ToolbarIconsItems, bool isLeadingItems)
        {
            foreach (var items in ToolbarIconsItems)
            {
                View view;
                if (items.Value.Item1.Equals("Separator"))
                {
                    view = new SeparatorView(true);
                    view.Background = this.pdfViewer.MobileSeparatorColor;
                    view.Margin = new Thickness(0, 20.5, 0, 20.5);
                }
                else
                {
                    if (items.Key.Equals("FillColor") ||
                    items.Key.Equals("StokeColor"))
                    {
                        view = new ToolbarButtonIcon(items.Value.Item1, items.Value.Item2, this.pdfViewer.SecondaryAnnotationToolbarViewModel);
                    }
                    else
                    {
                        view = new ToolbarButtonIcon(items.Value.Item1, items.Value.Item2);
                    }
                    view.Margin = new Thickness(4, 12, 4, 12);
                }

                if (isLeadingItems)
                {
                    SfToolbarItem scrollableToolbarItem = new SfToolbarItem
                    {
                        View = view,
                        Alignment = ToolbarItemAlignment.Leading,
                        Name = items.Key,
                    };
                    if (!items.Key.Equals("AnnotationType"))
                    {
                        string tooltipText = this.GetTooltipText(items.Key);
                        scrollableToolbarItem.ToolTipText = tooltipText;
                    }
                    this.ScrollableToolbar?.Items?.Add(scrollableToolbarItem);
                    if (items.Key.Equals("TextColor") || items.Key.Equals("TextSize") || items.Key.Equals("TextPropertySeparator") || items.Key.Equals("AnnotationType") || items.Key.Equals("BorderStyle") || items.Key.Equals("Signature"))
                    {
                        view.IsVisible = false;
                    }
                }
                else
                {
                    var tooltipText = this.GetTooltipText(items.Key);

                    this.ScrollableToolbar?.Items?.Add(new SfToolbarItem
                    {
                        View = view,
                        Alignment = ToolbarItemAlignment.Trailing,
                        Name = items.Key,
                        ToolTipText = tooltipText,
                    });

                    if (items.Key.Equals("FillColor") ||
                       items.Key.Equals("Edit") ||
                       items.Key.Equals("Notes") ||
                       items.Key.Equals("DeleteSeparator") ||
                       items.Key.Equals("Delete") ||
                       items.Key.Equals("TextFillColor") ||
                       items.Key.Equals("Opacity")) 
                    {
                        view.IsVisible = false;
                    }
                }

                var toolbarIconName = this.Name + items.Key;
                view.AutomationId = toolbarIconName;
                SemanticProperties.SetDescription(view, toolbarIconName);                
                var toolbarItem = new ToolbarItem(view, items.Key);
                this.Items?.AddExistingItem(toolbarItem);                
            }
        }

        /// <summary>
        /// Get tooltip text accordingly to the item name.
        /// </summary>
        /// <param name="name"> Item name.</param>
        /// <returns> Tooltip text.</returns>
        private string GetTooltipText(string name)
        {
            if (name == "SecondaryAnnotationBackIcon")
            {
                name = "Back";
            }
            else if (name == "Notes")
            {
                name = "Note";
            }              
            else if (name == "TextSize")
            {
                name = "FontSize";
            }
            else if (name == "FillColor")
            {
                name = "Fill";
            }
            else if (name == "StokeColor")
            {
                name = "Stroke";
            }

            string tooltipText = SfPdfViewerResources.GetLocalizedString(name)!;

            if (string.IsNullOrEmpty(tooltipText))
                tooltipText = name;

            return tooltipText;
        }

        private string? GetBorderStyleIcon()
        {
            string? icon = null;
            if (this is PolygonSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Cloud;
            }            
            return icon;
        }
        private string? GetAnnotationIcon()
        {
            string? icon = null;
            if (this is RectangleSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Rectangle;
            }
            else if (this is CircleSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Circle;
            }
            else if (this is LineSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Line;
            }
            else if (this is ArrowSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Arrow;
            }
            else if (this is PolylineSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Polyline;
            }
            else if (this is PolygonSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Polygon;
            }
            else if (this is HighlightAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Highlight;
            }
            else if (this is StrikeOutAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.StrikeThrough;
            }
            else if (this is UnderlineAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Underline;
            }
            else if (this is SquigglyAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Squiggly;
            }
            else if (this is InkSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Ink;
            }
            else if (this is StickyNoteSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.StickyNoteIcons;
            }
            else if (this is EraserSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Eraser;
            }
            else if (this is StampSecondaryAnnotationToolbarView)
            {
                icon = ToolbarMaterialFontName.Stamp;
            }
            return icon;
        }

        private object? AnnotationBindingContext()
        {
            object? icon = null;
            if (this is RectangleSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Square;
            }

            if (this is CircleSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Circle;
            }

            if (this is LineSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Line;
            }

            if (this is ArrowSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Arrow;
            }

            if (this is PolygonSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Polygon;
            }
            
            if (this is PolylineSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Polyline;
            }

            if (this is HighlightAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Highlight;
            }

            if (this is StrikeOutAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.StrikeOut;
            }

            if (this is UnderlineAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Underline;
            }

            if (this is SquigglyAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Squiggly;
            }

            if (this is InkSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.Ink;
            }

            if (this is FreeTextSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.FreeText;
            }

            if (this is StickyNoteSecondaryAnnotationToolbarView)
            {
                icon = this.pdfViewer.AnnotationSettings.StickyNote;
            }
            return icon;
        }

        /// <summary>
        /// Annotation toolbar touch event.
        /// </summary>
        private void SecondaryAnnotationToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {

            if (iconView != null)
            {
                var baseIconView = iconView;
                if (baseIconView?.Style == null)
                {
                    iconView.BackgroundColor = Colors.Transparent;
                }
            }

            this.iconView = e?.ToolbarItem?.View;

            if (this.iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed && this.iconView.IsEnabled)
            {
                var newIconView = this.iconView;
                if (newIconView?.Style == null)
                {
                    this.iconView.BackgroundColor = this.pdfViewer?.MobileToolbarIconIsPressedColor;
                }
            }
            else
            {
                if (iconView != null)
                {
                    var oldIconView = iconView;
                    if (oldIconView?.Style == null)
                    {
                        iconView.BackgroundColor = Colors.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// Annotation toolbar tapped event.
        /// </summary>
        private void SecondaryAnnotationToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            String? name = e.NewToolbarItem?.Name;
            if (name == null)
            {
                return;
            }
            if (e?.NewToolbarItem?.View != null)
            {
                e.NewToolbarItem.View.SetAccessibility(name, "", SemanticHeadingLevel.None);
            }
            if (name.Equals("SecondaryAnnotationBackIcon") && pdfViewer != null)
            {
                this.pdfViewer.AnnotationMode = AnnotationMode.None;
                this.pdfViewer.DeselectAnnotation(this.pdfViewer.SelectedAnnotation);
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                if (this.pdfViewer?.SliderToolbarViewMobile?.FixedToolbarView != null)
                {
                    this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                    this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                }
                if (this.pdfViewer?.ColorToolbarViewMobile?.FixedToolbarView != null)
                {
                    this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                    this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                }
                if (this.ScrollableToolbar != null && this.ScrollableToolbar.IsVisible)
                {
                    this.ScrollableToolbar.IsVisible = false;
                    for (var i = 0; i < this.pdfViewer.Toolbars?.Count; i++)
                    {
                        var toolbar = this.pdfViewer.Toolbars[i] as TopToolbarView;

                        if (toolbar != null)
                        {
                            if (toolbar?.UndoView?.View != null)
                            {
                                toolbar.UndoView.View.IsVisible = false;
                            }

                            if (toolbar?.RedoView?.View != null)
                            {
                                toolbar.RedoView.View.IsVisible = false;
                            }
                        }
                    }
                }
                if(this.Name != null)
                { 
                    if (this.Name.Equals("RectangleAnnotationEditToolbar") || this.Name.Equals("CircleAnnotationEditToolbar") 
                        || this.Name.Equals("LineAnnotationEditToolbar") || this.Name.Equals("ArrowAnnotationEditToolbar") 
                        || this.Name.Equals("PolygonAnnotationEditToolbar") || this.Name.Equals("PolylineAnnotationEditToolbar"))
                    {
                        pdfViewer?.RenderToolbarView(this.pdfViewer.ShapeAnnotationsToolbarViewMobile, true);

                        if (this.pdfViewer != null && this.pdfViewer.ShapeAnnotationsToolbarViewMobile != null &&
                            this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorEnd != null &&
                            this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorStart != null)
                        {
                            if (pdfViewer.FlowDirection == FlowDirection.RightToLeft)
                            {
                                this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorEnd.IsVisible = false;
                                this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorStart.IsVisible = true;
                            }
                            else
                            {
                                this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorEnd.IsVisible = true;
                                this.pdfViewer.ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorStart.IsVisible = false;
                            }
                        }
                    
                    }
                }
                if (this.Name != null)
                {
                    if (this.Name.Equals("HighlightAnnotationEditToolbar") || this.Name.Equals("StrikeOutAnnotationEditToolbar")
                        || this.Name.Equals("UnderlineAnnotationEditToolbar") || this.Name.Equals("SquigglyAnnotationEditToolbar"))
                    {
                        pdfViewer?.RenderToolbarView(this.pdfViewer.TextMarkupToolbarViewMobile, true);
                    }
                }
              
                if (this.pdfViewer?.StickyNoteIconsViewMobile != null && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                {
                    this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                }
            }
            else
            {
                if (pdfViewer != null)
                {
                    if (name.Equals("Thickness") || name.Equals("TextSize"))
                    {
                        if (this.pdfViewer.SliderToolbarViewMobile == null)
                        {
                            this.pdfViewer.SliderToolbarViewMobile = new SliderToolbarView(this.pdfViewer);
                        }
                        if (this.pdfViewer?.ColorToolbarViewMobile?.FixedToolbarView != null)
                        {
                            this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                        }
                        if (this.pdfViewer?.SliderToolbarViewMobile?.FixedToolbarView != null)
                        {
                            this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                            this.pdfViewer.SliderToolbarViewMobile.IsStrokeOpacityToolbarVisible = false;
                            this.pdfViewer.SliderToolbarViewMobile.IsFreeTextFontColorPalatteVisible = false;
                            this.pdfViewer.SliderToolbarViewMobile.IsFreetextFillColorChanging = false;
                            if (name.Equals("Thickness"))
                            {
                                this.pdfViewer.SliderToolbarViewMobile.IsTextSizeToolbarVisible = false;
                                this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = true;
                            }
                            else if (name.Equals("TextSize"))
                            {
                                if (this.pdfViewer.ColorToolbarViewMobile != null)
                                {
                                    this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging = false;
                                }
                                this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                                this.pdfViewer.SliderToolbarViewMobile.IsTextSizeToolbarVisible = true;
                            }
                            if (!this.pdfViewer.SliderToolbarViewMobile.IsAddedInView)
                            {
                                this.pdfViewer.SliderToolbarViewMobile.IsAddedInView = true;
                                this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.VerticalOptions = LayoutOptions.End;
                                this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.HeightRequest = 64;
                                Grid.SetRowSpan(this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView, 4);
                                this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView);
                                this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = true;
                                this.pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                            }
                            else
                            {
                                this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = !this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible;
                                if (this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible)
                                {
                                    this.pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                                }
                            }
                            if (this.pdfViewer.ColorToolbarViewMobile != null)
                            {
                                this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                                this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                            }
                            this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.Margin = new Thickness(0, 0, 0, 64);
                        }
                        if (this.pdfViewer?.StickyNoteIconsViewMobile != null && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                        {
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                        }
                    }
                }
                if (pdfViewer != null)
                {
                    if (name.Equals("StokeColor") || name.Equals("FillColor") || name.Equals("TextFillColor") || name.Equals("TextColor"))
                    {
                        if (this.pdfViewer.ColorToolbarViewMobile == null)
                        {
                            this.pdfViewer.ColorToolbarViewMobile = new ColorToolbarView(this.pdfViewer);
                        }
                        if (this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView != null)
                        {
                            if (!this.pdfViewer.ColorToolbarViewMobile.IsAddedInView)
                            {
                                this.pdfViewer.ColorToolbarViewMobile.IsAddedInView = true;
                                this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.VerticalOptions = LayoutOptions.End;
                                this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.HeightRequest = 64;
                                Grid.SetRowSpan(this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView, 4);
                                this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.Margin = new Thickness(0, 0, 0, 64);
                                this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView);
                                this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = true;
                            }
                            else
                            {
                                if (this.pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null && this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible)
                                {
                                    this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                                    if (this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible)
                                    {
                                        this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                                    }
                                }
                                else if (name.Equals("StokeColor") && (this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging 
                                    || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging) ||
                                    ((name.Equals("FillColor") && (this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging) ||
                                    (name.Equals("TextColor") && (this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging)) ||
                                    (name.Equals("TextFillColor") && (this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible || this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging)))))
                                {
                                    this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = !this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible;
                                }
                                this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = !this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible;
                            }
                        }
                        if (name.Equals("StokeColor"))
                        {
                            this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = !this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible;
                            this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging = false;
                        }
                        if (name.Equals("FillColor"))
                        {
                            this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = !this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible;
                            this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging = false;
                        }
                        if (name.Equals("TextColor"))
                        {
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging = !this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging;
                            this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging = false;
                            if (this.pdfViewer.SliderToolbarViewMobile != null)
                            {
                                this.pdfViewer.SliderToolbarViewMobile.IsTextSizeToolbarVisible = false;
                            }
                        }
                        if(name.Equals("TextFillColor")) 
                        {
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging = !this.pdfViewer.ColorToolbarViewMobile.IsFreetextFillColorChanging;
                            this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFreetextFontColorChanging = false;
                        }
                        if (this.pdfViewer?.StickyNoteIconsViewMobile != null && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                        {
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                        }
                    }
                }
                if (pdfViewer != null && name.Equals("Notes"))
                {
                    if (this.pdfViewer.StickyNoteIconsViewMobile == null)
                    {
                        this.pdfViewer.StickyNoteIconsViewMobile = new StickyNoteIconsToolbarView(this.pdfViewer);
                        this.pdfViewer.Toolbars?.Add(this.pdfViewer.StickyNoteIconsViewMobile);
                    }

                    if (this.pdfViewer.StickyNoteIconsViewMobile.IsVisible && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                    {
                        if (!this.pdfViewer.StickyNoteIconsViewMobile.IsAddedInView)
                        {
                            this.pdfViewer.StickyNoteIconsViewMobile.IsAddedInView = true;
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.VerticalOptions = LayoutOptions.End;
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.HeightRequest = 64;
                            Grid.SetRowSpan(this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar, 4);
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.Margin = new Thickness(0, 0, 0, 64);
                            this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar);
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = true;
                        }
                        else if (this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                        {
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = !this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible;
                        }
                    }

                    if (this.pdfViewer.ColorToolbarViewMobile?.FixedToolbarView != null)
                    {
                        this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                        this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                        this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                    }

                    if (this.pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null)
                    {
                        this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                        this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                        this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                    }
                }
                else if (name.Equals("Delete") && pdfViewer != null && this.pdfViewer.SelectedAnnotation != null)
                {
                    if (this.pdfViewer.ColorToolbarViewMobile?.FixedToolbarView != null)
                    {
                        this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                        this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                        this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                    }

                    if (this.pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null)
                    {
                        this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                        this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                        this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                    }

                    if (this.pdfViewer.StickyNoteIconsViewMobile != null && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                    {
                        this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                    }
                    this.pdfViewer.RemoveAnnotation(this.pdfViewer.SelectedAnnotation);
                    RenderCurrentAnnotationToolbar();
                }
                else if (name.Equals("Edit"))
                {
                    if (pdfViewer?.SelectedAnnotation != null)
                    {
                        this.pdfViewer.StickyNoteEditLayout();

                        if (this.pdfViewer.StickyNoteIconsViewMobile != null && this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar != null)
                        {
                            this.pdfViewer.StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                        }

                        if (this.pdfViewer.ColorToolbarViewMobile?.FixedToolbarView != null)
                        {
                            this.pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                            this.pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                        }

                        if (this.pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null)
                        {
                            this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                            this.pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                            this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                        }
                    }
                }
            }
            if (pdfViewer != null && (name.Equals("Opacity")))
            {
                if (this.pdfViewer.SliderToolbarViewMobile == null)
                {
                    this.pdfViewer.SliderToolbarViewMobile = new SliderToolbarView(this.pdfViewer);
                }
                if (this.pdfViewer?.SliderToolbarViewMobile?.FixedToolbarView != null)
                {
                    this.pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = true;

                    if (!this.pdfViewer.SliderToolbarViewMobile.IsAddedInView)
                    {
                        this.pdfViewer.SliderToolbarViewMobile.IsAddedInView = true;
                        this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.VerticalOptions = LayoutOptions.End;
                        this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.HeightRequest = 64;
                        Grid.SetRowSpan(this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView, 4);
                        this.pdfViewer.ToolbarGridView?.Children.Add(this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView);
                        this.pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                    }
                    else
                    {
                        this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = !this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible;
                        if (this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible)
                        {
                            this.pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                        }
                    }
                    this.pdfViewer.SliderToolbarViewMobile.FixedToolbarView.Margin = new Thickness(0, 0, 0, 64);
                }
            }
        }
        /// <summary>
        /// Renders the edit toolbar of the current annotation mode.
        /// </summary>
        private void RenderCurrentAnnotationToolbar()
        {

            if (this.pdfViewer != null)
            {
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Highlight && this.pdfViewer.HighlightEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.HighlightEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Underline && this.pdfViewer.UnderlineEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.UnderlineEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.StrikeOut && this.pdfViewer.StrikeOutEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.StrikeOutEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Squiggly && this.pdfViewer.SquigglyEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.SquigglyEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Square && this.pdfViewer.RectangleEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.RectangleEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Arrow && this.pdfViewer.ArrowEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.ArrowEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Circle && this.pdfViewer.CircleEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.CircleEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Line && this.pdfViewer.LineEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.LineEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Polygon && this.pdfViewer.PolygonEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.PolygonEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Polyline && this.pdfViewer.PolylineEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.PolylineEditToolbarViewMobile, true);
                }
                if (this.pdfViewer.AnnotationMode == AnnotationMode.Ink && this.pdfViewer.InkEditToolbarViewMobile != null)
                {
                    this.pdfViewer.RenderToolbarView(this.pdfViewer.InkEditToolbarViewMobile, true);
                }

            }
        }
        /// <summary>
        /// Changes the visibility of the toolbar.
        /// </summary>
        /// <param name="isVisible">Toolbar is visible or not.</param>
        internal override void ChangeVisibility(bool isVisible)
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.IsVisible = isVisible;
            }

            if (pdfViewer?.ToolbarGridView != null && !isVisible)
            {
                pdfViewer.ToolbarGridView.Children.Remove(ScrollableToolbar);
            }
        }        
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (ScrollableToolbar?.Items == null) {return;}
            var items = ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int leftCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Leading);
            int centerCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            SfToolbarItem scrollableToolbarItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name,
            };
            if (i >= 0)
            {
                if (i < leftCount)
                {

                    scrollableToolbarItem.Alignment = ToolbarItemAlignment.Leading;
                    items.Insert(i, scrollableToolbarItem);
                }
                else if (i < centerCount)
                {
                    scrollableToolbarItem.Alignment = ToolbarItemAlignment.Center;
                    items.Insert(i, scrollableToolbarItem);
                }
                else
                {

                    scrollableToolbarItem.Alignment = ToolbarItemAlignment.Trailing;
                    items.Insert(i, scrollableToolbarItem);
                }
            }
            else
            {
                scrollableToolbarItem.Alignment = ToolbarItemAlignment.Center;
                items.Add(scrollableToolbarItem);
            }

            ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }       
        
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
#if IOS
            var styles = this.GlassButtonStyles();
            foreach (ToolbarItem item in this.Items)
            {
                if (item.Name.Equals("SecondaryAnnotationBackIcon") && item.View is ToolbarButtonIcon toolbarMainIcon
                    && styles != null && styles.ContainsKey(toolbarMainIcon.Style!.TargetType))
                {
                    toolbarMainIcon.Style = styles[toolbarMainIcon.Style.TargetType];
                }
            }
#endif
        }
    }
}
