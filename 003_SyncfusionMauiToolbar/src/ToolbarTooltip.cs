/*
 * One instance holds a label, a tooltip and a popup and reuses them for whichever item it is asked
 * to show. The constructor builds and wires them through ToolbarHelper, UpdatePopup restyles them
 * and shows or hides them for a given item, and DisposeTooltip closes and drops them. Once
 * disposed, the fields are null and UpdatePopup returns at once.
 */
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// The tooltip of a toolbar's items: a label in an <see cref="SfTooltip"/> shown in an <see cref="SfPopup"/> beside
    /// the item, styled from the toolbar's <see cref="ToolbarToolTipSettings"/>.
    /// </summary>
    internal class ToolbarTooltip
    {
        private readonly IToolbarView toolbar;

        private SfPopup? popup;

        private SfTooltip? tooltip;

        private Label? tooltipView;

        internal ToolbarTooltip(IToolbarView toolbar)
        {
            this.toolbar = toolbar;
            this.tooltip = new SfTooltip();
            // The label comes first, then the tooltip that holds it, then the popup that holds the
            // tooltip; each helper takes the piece built before it.
            this.tooltipView = ToolbarHelper.InitializeToolTipView(this.tooltipView!, toolbar);
            this.tooltip = ToolbarHelper.InitializeTooltip(this.tooltip, this.tooltipView, toolbar);
            this.popup = ToolbarHelper.InitializePopup(new SfPopup(), this.tooltip, toolbar);
        }

        internal SfPopup? Popup => this.popup;

        internal SfTooltip? Tooltip => this.tooltip;

        internal Label? TooltipView => this.tooltipView;

        /// <summary>
        /// Shows the item's tooltip text beside its view; a null item, or one without tooltip text, closes it.
        /// </summary>
        internal void UpdatePopup(SfToolbarItem? toolbarItem, bool fromMultiRow, double itemSpacing)
        {
            // All three are null after DisposeTooltip, so a call made after disposal does nothing.
            if (this.popup == null || this.tooltip == null || this.tooltipView == null)
            {
                return;
            }

            var view = toolbarItem != null ? ToolbarHelper.GetView(toolbarItem) : null;
            // An item with no view or with empty tooltip text hides the tooltip and closes the
            // popup, so text from the previous item is not left showing.
            if (toolbarItem == null || view == null || string.IsNullOrEmpty(toolbarItem.ToolTipText))
            {
                this.tooltip.Hide(false);
                this.popup.IsOpen = false;
                return;
            }

            // The settings are copied onto the tooltip and label on every show, so changes to
            // ToolTipSettings appear the next time a tooltip opens.
            var settings = this.toolbar.ToolTipSettings;
            this.tooltip.Position = ToolbarHelper.GetTooltipPosition(this.toolbar);
            this.tooltip.Background = settings.Background;
            this.tooltipView.TextColor = settings.TextStyle.TextColor;
            this.tooltipView.FontSize = settings.TextStyle.FontSize;
            this.tooltipView.FontFamily = settings.TextStyle.FontFamily;
            this.tooltipView.FontAttributes = settings.TextStyle.FontAttributes;
            this.tooltipView.FontAutoScalingEnabled = settings.TextStyle.FontAutoScalingEnabled;
            this.tooltipView.Text = toolbarItem.ToolTipText;
            // fromMultiRow and itemSpacing are used only here, passed straight on to ShowTooltip.
            ToolbarHelper.ShowTooltip(toolbarItem.ToolTipText, this.tooltip, this.popup, view, this.toolbar, fromMultiRow, itemSpacing);
        }

        internal void DisposeTooltip()
        {
            // The popup is closed before its reference is dropped; later calls find null and skip
            // it.
            if (this.popup != null)
            {
                this.popup.IsOpen = false;
                this.popup = null;
            }

            this.tooltip?.Hide(false);
            this.tooltip = null;
            this.tooltipView = null;
        }
    }
}
