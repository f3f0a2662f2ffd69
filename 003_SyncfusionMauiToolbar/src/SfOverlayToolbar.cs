/*
 * Implements an overlay toolbar that lives inside a parent SfToolbar. It reserves a fixed 56-unit
 * back-button area at the start or end edge: left or right when the parent is horizontal, top or
 * bottom otherwise. It paints a short divider next to that area and lays the remaining children
 * out in the space left over. The back button is either a built-in arrow icon or a view built from
 * BackIconTemplate, and the same instance is stored on both this control and the parent. Pointer
 * events over the button show a tooltip inside a popup, and a press released over the button hands
 * control back to the main toolbar. When the handler detaches, the popup, tooltip, label and the
 * main items' views are torn down.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Graphics.Internals;
using Syncfusion.Maui.Popup;
using Color = Microsoft.Maui.Graphics.Color;
using IElement = Microsoft.Maui.IElement;
using Rect = Microsoft.Maui.Graphics.Rect;
using Shapes = Microsoft.Maui.Controls.Shapes;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Represents an OverlayToolbar, which is displayed within an <see cref="SfToolbar"/>.
    /// </summary>
    /// <remarks>
    /// The <see cref="SfOverlayToolbar"/> is designed to be used inside the <see cref="SfToolbar"/>. It provides several customization options:
    /// <list type="bullet">
    /// <item><description>
    /// <see cref="BackIconAlignment"/> to set the position of the Overlay toolbar.
    /// </description></item>
    /// <item><description>
    /// <see cref="BackIconTemplate"/> to customize the appearance of the back button.
    /// </description></item>
    /// <item><description>
    /// <see cref="BackIconToolTipText"/> to set the tooltip text for the back button.
    /// </description></item>
    /// </list>
    /// </remarks>
    public class SfOverlayToolbar : ToolBarBase
    {
        /// <summary>
        /// Identifies the <see cref="BackIconColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BackIconColorProperty = BindableProperty.Create("BackIconColor", typeof(Color), typeof(SfOverlayToolbar), default(Color), BindingMode.OneWay, propertyChanged: OnBackIconColorChanged, defaultValueCreator: (bindable) => { return Color.FromArgb("#49454F"); });

        /// <summary>
        /// Identifies the <see cref="BackIconAlignment"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BackIconAlignmentProperty = BindableProperty.Create("BackIconAlignment", typeof(OverlayToolbarBackIconPosition), typeof(SfToolbar), OverlayToolbarBackIconPosition.Start, BindingMode.OneWay, propertyChanged: OnOverlayBackButtonPositionChanged);

        /// <summary>
        /// Identifies the <see cref="BackIconTemplate"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BackIconTemplateProperty = BindableProperty.Create("BackIconTemplate", typeof(DataTemplate), typeof(SfOverlayToolbar), default(DataTemplate), BindingMode.OneWay, propertyChanged: OnOverlayBackIconTemplateChanged);

        /// <summary>
        /// Identifies the <see cref="BackIconToolTipText"/> bindable property.
        /// </summary>
        public static readonly BindableProperty BackIconToolTipTextProperty = BindableProperty.Create(nameof(BackIconToolTipText), typeof(string), typeof(SfOverlayToolbar), string.Empty, BindingMode.Default, propertyChanged: null);

        /// <summary>
        /// Set once the tooltip has been shown and cleared whenever it is hidden, so repeated hover
        /// events over the back icon do not show it again each time.
        /// </summary>
        internal bool IsTooltipOpen = false;

        /// <summary>
        /// Item list handed to the template view builder when a back-icon template is used; on
        /// handler detach, its items' views are removed from this control and the list is dropped.
        /// </summary>
        internal IList<BaseToolbarItem>? MainToolbarItems = null;

        /// <summary>
        /// Divider length along the cross axis: the line is inset by half of whatever exceeds this
        /// value on each side, so it stays centred.
        /// </summary>
        private const int SeparatorSize = 28;
        /// <summary>
        /// Extent reserved along the main axis for the back button; it also caps a templated back
        /// icon's requested width and height.
        /// </summary>
        private const int BackButtonAreaSize = 56;
        private SfPopup popup;
        private SfTooltip tooltip;
        private Label tooltipView;

        /// <summary>
        /// Records a press that began inside the back icon's bounds; OnTouchInteraction uses it on
        /// Exited to decide whether the gesture counts as a tap.
        /// </summary>
        private bool isPressed = false;

        /// <summary>
        /// Initializes a new instance of <see cref="SfOverlayToolbar"/> class.
        /// </summary>
        public SfOverlayToolbar()
        {
            // The fresh instances are passed through the helper initialisers in this order because
            // each step uses the previous result: the label becomes the tooltip's view, and the
            // tooltip is then handed to the popup.
            this.popup = new SfPopup();
            this.tooltip = new SfTooltip();
            this.tooltipView = ToolbarHelper.InitializeToolTipView(tooltipView, this);
            this.tooltip = ToolbarHelper.InitializeTooltip(tooltip, tooltipView, this);
            this.popup = ToolbarHelper.InitializePopup(popup, tooltip, this);

            // Without a template, OnDraw paints the divider, and drawing below content keeps that
            // divider beneath the child views.
            if (BackIconTemplate == null)
            {
                DrawingOrder = DrawingOrder.BelowContent;
            }

            // Binds the colour to a theme resource key, so a resource dictionary that defines the
            // key overrides the default supplied by the property's creator.
            SetDynamicResource(BackIconColorProperty, "SfToolbarBackIconColor");
        }

        /// <summary>
        /// Gets or sets the back icon color of the Overlaytoolbar. The default value is #49454F.
        /// </summary>
        /// <value>
        /// It accepts <see cref="Color"/> value and default value is <see cref="Color.FromArgb"/>.
        /// </value>
        /// <remarks>
        /// <para>
        /// <b>Note:</b> This property only applicable for the toolbar items which are added using <see cref="ToolbarItem" />.
        /// If any any items added using <see cref="SfToolbarItem" />, <see cref="SfCustomToolbarItem" />, <see cref="SfSeparatorToolbarItem" /> it will not have any effect.
        /// </para>
        /// </remarks>
        public Color BackIconColor
        {
            get { return (Color)GetValue(BackIconColorProperty); }
            set { SetValue(BackIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Position of the Back button of the Toolbar.
        /// Two Types of this <see cref="OverlayToolbarBackIconPosition"/>are <see langword="OverlayToolbarBackIconPosition.Start"/> and  <see langword="OverlayToolbarBackIconPosition.End"/> .
        /// </summary>
        /// <value>
        /// default value is <see langword="OverlayToolbarBackIconPosition.Start"/> .
        /// </value>
        public OverlayToolbarBackIconPosition BackIconAlignment
        {
            get { return (OverlayToolbarBackIconPosition)GetValue(BackIconAlignmentProperty); }
            set { SetValue(BackIconAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template for back icon in the Overlay toolbar.
        /// </summary>
        /// <value>
        /// It takes the <see cref="DataTemplate"/> value, and the default value is <see langword="null"/>.
        /// </value>
        /// <remarks>
        /// <para>
        /// <b>Note:</b> If the customized back icon's width or height is greater than 56, then the back icon will be fixed to 56 by default. Back button template does not command the properties of the toolbar. So a customized back button template should be designed according to the toolbar's orientation.
        ///</para>
        /// </remarks>
        public DataTemplate BackIconTemplate
        {
            get { return (DataTemplate)GetValue(BackIconTemplateProperty); }
            set { SetValue(BackIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the tooltip text to back button.
        /// </summary>
        /// <value>
        /// It takes the <see cref="string"/> value and default value is <see cref="string.Empty"/>.
        /// </value>
        public string BackIconToolTipText
        {
            get { return (string)GetValue(BackIconToolTipTextProperty); }
            set { SetValue(BackIconToolTipTextProperty, value); }
        }

        /// <summary>
        /// Drives both the tooltip and the tap. A press inside the back icon sets isPressed. Mouse
        /// Entered or Hover shows the tooltip inside the icon and hides it outside. Cancelled or
        /// Exited always hides the tooltip. Exited also fires the tap if the press started inside
        /// and the pointer is still inside.
        /// </summary>
        internal void OnTouchInteraction(PointerEventArgs e)
        {
            // Nothing to hit-test until CreateBackIcon has run, for example before the control has
            // an SfToolbar parent.
            if (BackIcon == null)
            {
                return;
            }

            Point touchPoint = new(e.TouchPoint.X, e.TouchPoint.Y);
            // The bounds come from arranging the back icon, so the test is in this control's
            // coordinates. For example, with a horizontal start layout the area is 0..56 by the
            // full height.
            bool canShowTooltip = BackIcon.Bounds.Contains(touchPoint);
            if (e.Action == PointerActions.Pressed && canShowTooltip)
            {
                this.isPressed = true;
            }

            if (e.PointerDeviceType == PointerDeviceType.Mouse)
            {
                if (e.Action == PointerActions.Entered || e.Action == PointerActions.Hover)
                {
                    this.UpdatePopup(canShowTooltip);
                }
            }
            
            if (e.Action == PointerActions.Cancelled || e.Action == PointerActions.Exited)
            {
                // The tap fires only on Exited, not on Cancelled, and only for a press that began
                // inside the icon. Clearing the flag afterwards stops a later Exited from firing
                // it again.
                if ((e.Action == PointerActions.Exited && this.isPressed) && canShowTooltip)
                {
                    this.OnBackIconTapped();
                    this.isPressed = false;
                }

                this.UpdatePopup(canShowTooltip: false);
            }
        }

        /// <summary>
        /// Has two outcomes. With canShowTooltip false, it hides the tooltip, closes the popup and
        /// clears IsTooltipOpen. Otherwise, it shows the tooltip once per open cycle, and only
        /// while all collaborators exist and BackIconToolTipText is non-empty. The null checks
        /// matter because OnHandlerChanged nulls these fields on detach.
        /// </summary>
        internal void UpdatePopup(bool canShowTooltip)
        {
            if (this.tooltip != null && this.popup != null && !canShowTooltip)
            {
                this.tooltip.Hide(false);
                this.popup.IsOpen = false;
                IsTooltipOpen = false;
                return;
            }

            if (this.popup != null && !IsTooltipOpen && this.tooltipView != null && this.tooltip != null && ToolbarLayout != null && BackIcon != null && !string.IsNullOrEmpty(BackIconToolTipText))
            {
                // Position and text styling are copied from ToolTipSettings on every show, so
                // changes to those settings take effect the next time the tooltip appears.
                this.tooltip.Position = ToolbarHelper.GetTooltipPosition(this);
                this.tooltip.Background = ToolTipSettings.Background;
                this.tooltipView.TextColor = ToolTipSettings.TextStyle.TextColor;
                this.tooltipView.FontSize = ToolTipSettings.TextStyle.FontSize;
                this.tooltipView.FontFamily = ToolTipSettings.TextStyle.FontFamily;
                this.tooltipView.FontAttributes = ToolTipSettings.TextStyle.FontAttributes;
                this.tooltipView.FontAutoScalingEnabled = ToolTipSettings.TextStyle.FontAutoScalingEnabled;
                var toolTipText = this.BackIconToolTipText;
                this.tooltipView.Text = toolTipText;
                ToolbarHelper.ShowTooltip(toolTipText, this.tooltip, this.popup, BackIcon, this);
                // Stops later Hover events inside the icon from re-showing the tooltip until a
                // hide resets this flag.
                IsTooltipOpen = true;
            }
        }

        /// <inheritdoc/>
        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            // Paints the divider only for the built-in back icon; a templated back icon gets no
            // divider.
            canvas.SaveState();
            if (BackIcon == null || BackIconTemplate != null)
            {
                return;
            }

            // Orientation comes from the parent; when the parent is not an SfToolbar, the vertical
            // branch is taken.
            SfToolbar? parentToolbar = this.Parent as SfToolbar;
            var isHorizontal = parentToolbar != null && parentToolbar.Orientation == ToolbarOrientation.Horizontal;

            // The cross-axis extent less SeparatorSize, halved and clamped at zero, is the inset
            // on each end. For example, height 56 gives (56 - 28) / 2 = 14, so the line runs from
            // y 14 with length 28. With height 20, the inset is 0 and the line spans the full
            // height.
            float size = (isHorizontal ? dirtyRect.Height : dirtyRect.Width) - SeparatorSize;
            size = size / 2 < 0 ? 0 : size / 2;

            canvas.FillColor = DividedLineStroke;
            float lineWidth = (float)DividedLineStrokeThickness;

            if (isHorizontal)
            {
                bool isRTL = ((IToolbarView)this).IsRTL;
                if (BackIconAlignment == OverlayToolbarBackIconPosition.Start)
                {
                    // With start alignment the line sits at the leading edge; in right-to-left it
                    // moves to the far edge. For example, width 300 and thickness 1 gives x = 299.
                    var x = isRTL ? dirtyRect.Width - lineWidth : dirtyRect.X;
                    canvas.FillRectangle(x, dirtyRect.Y + size, lineWidth, dirtyRect.Height - 2 * (size));
                }
                else
                {
                    // With end alignment the line sits just before the reserved area. For example,
                    // width 300 and thickness 1 gives x = 300 - 56 - 1 = 243, or x = X + 56 in
                    // right-to-left.
                    var x = isRTL ? dirtyRect.X + BackButtonAreaSize : dirtyRect.Width - BackButtonAreaSize - lineWidth;
                    canvas.FillRectangle(x, dirtyRect.Y + size, lineWidth, dirtyRect.Height - 2 * (size));
                }
            }
            else
            {
                if (BackIconAlignment == OverlayToolbarBackIconPosition.Start)
                {
                    canvas.FillRectangle(dirtyRect.X + size, dirtyRect.Y, dirtyRect.Width - 2 * (size), lineWidth);
                }
                else
                {
                    // The vertical end divider sits just above the bottom back-button area. For
                    // example, height 300 and thickness 1 gives y = 243.
                    var heightExclusingSeparator = dirtyRect.Height - BackButtonAreaSize - lineWidth;
                    canvas.FillRectangle(dirtyRect.X + size, heightExclusingSeparator, dirtyRect.Width - 2 * (size), lineWidth);
                }
            }

            canvas.RestoreState();
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(string? propertyName = null)
        {
            // The divider's x position depends on IsRTL, so a flow-direction change needs a
            // redraw.
            if (propertyName == nameof(FlowDirection))
            {
                InvalidateDrawable();
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <inheritdoc/>
        protected override void OnHandlerChanged()
        {
            // Handler changes are ignored entirely, including the base call, unless the parent is
            // an SfToolbar.
            if (Parent is not SfToolbar)
            {
                return;
            }

            base.OnHandlerChanged();

            // This runs on both attach and detach. An icon is created only when none exists yet.
            if (this.BackIcon == null)
            {
                this.CreateBackIcon();
            }

            // A null handler means detach: touch listening stops, the popup is closed, the tooltip
            // is hidden, the label's handler is disconnected and the main items' views are
            // released.
            if (Handler == null)
            {
                this.RemoveTouchListener(this);
                if (this.popup != null)
                {
                    this.popup.IsOpen = false;
                    // Replaces the popup's content template with one that produces no view before
                    // the popup field is cleared.
                    this.popup.ContentTemplate = new DataTemplate(() =>
                    {
                        return null!;
                    });
                    // These fields are nulled here, so UpdatePopup's null checks skip showing
                    // afterwards.
                    this.popup = null!;
                }

                if (this.tooltip != null)
                {
                    this.tooltip.Hide(false);
                    this.tooltip = null!;
                }

                if (this.tooltipView != null)
                {
                    this.tooltipView.Handler?.DisconnectHandler();
                    this.tooltipView = null!;
                }

                if (MainToolbarItems != null)
                {
                    this.RemoveLayoutChildren(MainToolbarItems);
                    MainToolbarItems = null;
                }
            }
        }

        /// <inheritdoc/>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            // The original constraints are kept here because the loop overwrites widthConstraint
            // and heightConstraint with the layout's content size. The scroll view and layout are
            // always measured against the originals. Other children are measured against whatever
            // values the parameters hold at that point, so children after the layout see its
            // content size. The back icon is not measured here.
            double availableWidth = widthConstraint;
            double availableHeight = heightConstraint;

            foreach (var child in this.Children)
            {
                if (child != null && child.IsVisible && child != this.BackIcon)
                {
                    if (child is SfInteractiveScrollView || child is SfToolbarLayout)
                    {
                        child.Measure(availableWidth, availableHeight);
                    }
                    else
                    {
                        child.Measure(widthConstraint, heightConstraint);
                    }

                    if (child is SfToolbarLayout layout)
                    {
                        var layoutSize = layout.GetContentSize();
                        // Only a horizontal parent adds the back-button area to the width. For
                        // example, layout content 200x48 gives 256x48. Vertically, content 48x200
                        // stays 48x200. If there is no SfToolbarLayout child, the incoming
                        // constraints are returned unchanged.
                        var backIconSize = this.Parent is SfToolbar toolbar && toolbar.Orientation == ToolbarOrientation.Horizontal ? BackButtonAreaSize : 0;
                        widthConstraint = layoutSize.Width + backIconSize;
                        heightConstraint = layoutSize.Height;
                    }
                }
            }

            return new Size(widthConstraint, heightConstraint);
        }

        /// <inheritdoc/>
        protected override Size ArrangeContent(Rect bounds)
        {
            // Splits the bounds into a back-button rect and a layout rect along the main axis,
            // using the divider thickness as an extra gap.
            double lineWidth = DividedLineStrokeThickness;

            SfToolbar? parentToolbar = this.Parent as SfToolbar;
            var isHorizontal = parentToolbar != null && parentToolbar.Orientation == ToolbarOrientation.Horizontal;

            if (BackIcon != null && BackIcon.IsVisible)
            {
                Rect backButtonBounds;
                Rect layoutBounds;

                if (isHorizontal)
                {
                    if (BackIconAlignment == OverlayToolbarBackIconPosition.Start)
                    {
                        // Example with bounds (0,0,300,56) and thickness 1: the back icon gets
                        // (0,0,56,56) and the layout gets (1,0,243,56), because the layout x is
                        // offset only by the thickness.
                        backButtonBounds = new Rect(bounds.X, bounds.Y, BackButtonAreaSize, bounds.Height);
                        var adjustedX = bounds.X + lineWidth;
                        layoutBounds = new Rect(adjustedX, bounds.Y, bounds.Width - BackButtonAreaSize - lineWidth, bounds.Height);
                    }
                    else
                    {
                        // Example with bounds (0,0,300,56) and thickness 1: the layout gets
                        // (0,0,243,56) and the back icon gets (244,0,56,56).
                        var adjustedWidth = bounds.Width - BackButtonAreaSize - lineWidth;
                        layoutBounds = new Rect(bounds.X, bounds.Y, adjustedWidth, bounds.Height);
                        backButtonBounds = new Rect(bounds.X + bounds.Width - BackButtonAreaSize, bounds.Y, BackButtonAreaSize, bounds.Height);
                    }
                }
                else
                {
                    if (BackIconAlignment == OverlayToolbarBackIconPosition.Start)
                    {
                        // The vertical start case gives the back icon the top 56 units and the
                        // layout the rest. For example, bounds (0,0,48,300) and thickness 1 give
                        // the layout (0,1,48,243).
                        backButtonBounds = new Rect(bounds.X, bounds.Y, bounds.Width, BackButtonAreaSize);
                        var layoutY = bounds.Y + lineWidth;
                        layoutBounds = new Rect(bounds.X, layoutY, bounds.Width, bounds.Height - lineWidth - BackButtonAreaSize);
                    }
                    else
                    {
                        var layoutHeight = bounds.Height - lineWidth - BackButtonAreaSize;
                        layoutBounds = new Rect(bounds.X, bounds.Y, bounds.Width, layoutHeight);
                        // The vertical end case gives the back icon the bottom 56 units. For
                        // example, bounds height 300 puts it at y 244 and gives the layout height
                        // 243.
                        backButtonBounds = new Rect(bounds.X, bounds.Y + bounds.Height - BackButtonAreaSize, bounds.Width, BackButtonAreaSize);
                    }
                }

                BackIcon.Arrange(backButtonBounds);

                foreach (var child in this.Children)
                {
                    if (child != null && child.IsVisible && child != this.BackIcon)
                    {
                        // Only the scroll view and item layout are confined to the reduced rect;
                        // any other child is arranged over the full bounds.
                        if (child is SfInteractiveScrollView || child is SfToolbarLayout)
                        {
                            child.Arrange(layoutBounds);
                        }
                        else
                        {
                            child.Arrange(bounds);
                        }
                    }
                }
            }
            else
            {
                // Without a visible back icon, no space is reserved and every visible child fills
                // the whole bounds.
                foreach (var child in this.Children)
                {
                    if (child != null && child.IsVisible)
                    {
                        child.Arrange(bounds);
                    }
                }
            }

            return bounds.Size;
        }

        /// <summary>
        /// Recolours the icon only when the back icon is an SfIconButton and the new value is a
        /// Color. CreateBackIcon reads BackIconColor, so an icon built later picks up the current
        /// value.
        /// </summary>
        private static void OnBackIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = bindable as SfOverlayToolbar;
            if (toolbar == null)
            {
                return;
            }

            if (toolbar.BackIcon is SfIconButton backIcon)
            {
                if (newValue is Color newColor)
                {
                    backIcon.UpdateIconColor(newColor);
                }
            }
        }

        private static void OnOverlayBackButtonPositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = bindable as SfOverlayToolbar;
            if (toolbar == null)
            {
                return;
            }

            // Arrangement and divider position both depend on the alignment, so the parent and
            // this control are remeasured and redrawn.
            toolbar.TriggerInvalidateMeasure();
        }

        /// <summary>
        /// Rebuilds the back icon for a new template. The current icon is removed from this control
        /// and, when the parent holds one, from the parent as well. CreateBackIcon then builds the
        /// built-in icon or the templated one. Nothing is built while the parent is not an
        /// SfToolbar.
        /// </summary>
        private static void OnOverlayBackIconTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = bindable as SfOverlayToolbar;
            if (toolbar == null)
            {
                return;
            }

            if (toolbar.BackIcon != null)
            {
                toolbar.Children.Remove(toolbar.BackIcon);
                toolbar.BackIcon = null;
                // The parent keeps its own reference and child entry for the shared button, so
                // both must be cleared or the stale button would remain there.
                if (toolbar.Parent is SfToolbar toolbarControl && toolbarControl.BackIcon != null)
                {
                    toolbarControl.Children.Remove(toolbarControl.BackIcon);
                    toolbarControl.BackIcon = null;
                }
            }

            toolbar.CreateBackIcon();
            toolbar.TriggerInvalidateMeasure();
        }

        private void TriggerInvalidateMeasure()
        {
            (this.Parent as SfToolbar)?.InvalidateMeasure();
            this.InvalidateMeasure();
            this.InvalidateDrawable();
        }

        /// <summary>
        /// Requires an SfToolbar parent, because the button is shared with that parent and the
        /// arrow direction follows its orientation. The built-in path returns early when an icon
        /// already exists, so repeated handler changes do not duplicate it. The template path
        /// always builds a new button.
        /// </summary>
        private void CreateBackIcon()
        {
            if (this.Parent is not SfToolbar parentToolbar)
            {
                return;
            }

            bool isHorizontal = parentToolbar.Orientation == ToolbarOrientation.Horizontal;
            if (BackIconTemplate == null)
            {
                if (this.BackIcon != null)
                {
                    return;
                }

                Color iconColor = BackIconColor;

                TextStyle textStyle = new TextStyle
                {
                    TextColor = iconColor,
                    FontSize = 24,
                };

                // Horizontal toolbars get a left arrow and vertical ones an up arrow, matching the
                // side the main toolbar is returned to.
                SfIcon iconType = isHorizontal ? SfIcon.ShortLeftArrow : SfIcon.ShortUpArrow;

                // The semantics node exposes the button to accessibility with a click action that
                // performs the same tap as the pointer path.
                var backwardButtonNode = new SemanticsNode
                {
                    Id = 0,
                    Text = "Backward",
                    IsTouchEnabled = true,
                    OnClick = (backwardButtonNode) =>
                    {
                        this.OnBackIconTapped();
                    }
                };

                var iconButton = new ToolbarIconButton(new SfIconView(iconType, textStyle, string.Empty, iconColor, iconColor, false, false, null, false, backwardButtonNode)
                {
                    SelectionCornerRadius = 24d
                }, "OverlayButton", this, true, true, true);

                // The built-in button is requested at 40x40 inside the 56-unit area that
                // ArrangeContent reserves.
                iconButton.WidthRequest = 40;
                iconButton.HeightRequest = 40;
                // The same instance is assigned to this control and the parent, which is why a
                // template change clears both references.
                this.BackIcon = iconButton;
                parentToolbar.BackIcon = iconButton;
            }
            else
            {
                var contentView = ToolbarHelper.CreateTemplateView(BackIconTemplate, MainToolbarItems);
                // Template sizes are capped at 56: a request of 80 becomes 56, while 30 stays 30.
                // An unset negative request is left as is because it is not greater than 56.
                contentView.WidthRequest = contentView.WidthRequest > BackButtonAreaSize ? BackButtonAreaSize : contentView.WidthRequest;
                contentView.HeightRequest = contentView.HeightRequest > BackButtonAreaSize ? BackButtonAreaSize : contentView.HeightRequest;
                var iconButton = new ToolbarIconButton(contentView, "OverlayButton", this, true, true, true);
                iconButton.WidthRequest = BackButtonAreaSize;
                iconButton.HeightRequest = BackButtonAreaSize;
                this.BackIcon = iconButton;
                parentToolbar.BackIcon = iconButton;
            }
        }

        private void OnBackIconTapped()
        {
            // Delegates to the helper that makes the main toolbar visible again; both the pointer
            // path and the semantics click end here.
            ToolbarHelper.ReturnMainToolbarVisibility(this);
        }

        /// <summary>
        /// Releases the views that belong to the given items. Each SfToolbarItem is disposed first,
        /// and then its own view, or else its default content view, and its more-item view are
        /// released. Each SeparatorToolbarItem has its default view released. Items of any other
        /// type are skipped.
        /// </summary>
        private void RemoveLayoutChildren(IEnumerable<BaseToolbarItem> items)
        {
            foreach (var item in items)
            {
                if (item is SfToolbarItem toolbarItem)
                {
                    toolbarItem.DisposeToolBarItem();
                    if (toolbarItem.View != null && this.Children.Contains(toolbarItem.View))
                    {
                        // The handler is disconnected only when it has a platform view to release.
                        if (toolbarItem.View.Handler != null && toolbarItem.View.Handler.PlatformView != null)
                        {
                            toolbarItem.View.Handler.DisconnectHandler();
                        }

                        toolbarItem.View = null;
                    }
                    else
                    {
                        // When the item has no view of its own among the children, the helper
                        // looks up its generated view, which is disposed according to its concrete
                        // type.
                        var contentView = ToolbarHelper.GetView(toolbarItem);
                        if (contentView != null && this.Children.Contains(contentView))
                        {
                            if (contentView is CustomToolbarItemView toolbarItemView)
                            {
                                toolbarItemView.Dispose();
                            }
                            else if (contentView is DefaultToolbarItemView toolbarDefaultItemView)
                            {
                                toolbarDefaultItemView.Dispose();
                            }

                            // The view is removed from the children before its handler is
                            // disconnected.
                            this.Remove(contentView);
                            if (contentView.Handler != null && contentView.Handler.PlatformView != null)
                            {
                                contentView.Handler.DisconnectHandler();
                            }
                            if (contentView != null)
                                contentView = null;
                        }
                    }

                    var moreView = toolbarItem.MoreItemView;
                    if (moreView != null)
                    {
                        if (this.Children.Contains(moreView))
                        {
                            if (moreView is MoreItemView menuItemView)
                            {
                                menuItemView.Dispose();
                            }

                            this.Remove(moreView);
                            if (moreView.Handler != null && moreView.Handler.PlatformView != null)
                            {
                                moreView.Handler.DisconnectHandler();
                            }
                        }

                        // The more-item reference is cleared even when that view was never one of
                        // this control's children.
                        if (toolbarItem.MoreItemView != null)
                        {
                            toolbarItem.MoreItemView = null;
                        }
                    }
                }
                else if (item is SeparatorToolbarItem separatorItem)
                {
                    var separatorView = separatorItem.DefaultView;
                    if (separatorView != null && this.Children.Contains(separatorView))
                    {
                        if (separatorView is SeparatorView separatorRenderer)
                        {
                            separatorRenderer.Dispose();
                        }

                        this.Remove(separatorView);
                        if (separatorView.Handler != null && separatorView.Handler.PlatformView != null)
                        {
                            separatorView.Handler.DisconnectHandler();
                        }
                    }

                    // The separator's view reference is dropped whether or not it was found among
                    // the children.
                    if (separatorItem.DefaultView != null)
                    {
                        separatorItem.DefaultView = null;
                    }
                }
            }
        }
    }
}
