using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Represents the step progress bar tooltip view in step progress bar.
    /// </summary>
    internal class ToolTipView : SfTooltip
    {
        private IStepProgressBar stepProgressBarInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolTipView"/> class.
        /// </summary>
        /// <param name="itemInfo">Generic values for creating tooltip view.</param>
        internal ToolTipView(IStepProgressBar itemInfo)
        {
            this.stepProgressBarInfo = itemInfo;
            // Lets taps pass through the tooltip to the steps beneath it.
            this.InputTransparent = true;
            this.Position = Core.TooltipPosition.Default;
        }

        #region Methods

        /// <summary>
        /// Set the content of the tooltip based on the step progress bar tooltip.
        /// </summary>
        /// <param name="stepProgressBarItem">StepProgressBarItem is to set the tooltip.</param>
        internal void SetToolTipContent(StepProgressBarItem stepProgressBarItem)
        {
            // On any null input the method leaves the previous content and styling unchanged.
            if (this.stepProgressBarInfo == null || stepProgressBarInfo.ToolTipSettings == null || stepProgressBarItem == null)
            {
                return;
            }

            var tooltipSettings = stepProgressBarInfo.ToolTipSettings;
            var toolTipTemplate = this.stepProgressBarInfo.ToolTipTemplate;
            // The 1.5 border frames only the default label; with a custom template the border is
            // 0, so the template draws its own frame.
            var borderWidth = toolTipTemplate == null ? (float)1.5 : (float)0;
            // Binds to the step item so that bindings inside a custom tooltip template resolve
            // against it.
            this.BindingContext = stepProgressBarItem;
            // The TimeSpan is passed on as seconds, so a duration of 2.5 seconds becomes 2.5.
            this.Duration = tooltipSettings.Duration.TotalSeconds;
            this.Background = tooltipSettings.Background;
            this.Stroke = tooltipSettings.Stroke;
            this.StrokeWidth = borderWidth;
            this.Content = this.GetToolTipTemplateView(tooltipSettings, toolTipTemplate, stepProgressBarItem);
        }

        /// <summary>
        /// Invalidate the measure of the tooltip view.
        /// </summary>
        internal void InvalidateToolTipLayout()
        {
            this.InvalidateMeasure();
        }
        #endregion

        #region Private Methods
#nullable enable
        /// <summary>
        /// Get the view content of the tooltip.
        /// </summary>
        /// <param name="toolTipSettings">Tooltip settings to create view.</param>
        /// <param name="toolTipTemplate">Tooltip template to set as tooltip view.</param>
        /// <param name="stepProgressBarItem">Step progress bar item to create for view.</param>
        /// <returns>View to set as tooltip view.</returns>
        private View? GetToolTipTemplateView(
            StepProgressBarToolTipSettings toolTipSettings, DataTemplate? toolTipTemplate, StepProgressBarItem stepProgressBarItem)
        {
            // Returning null clears the tooltip content.
            if (toolTipSettings == null || stepProgressBarItem == null)
            {
                return null;
            }

            View? view;

            if (toolTipTemplate is DataTemplateSelector selector)
            {
                // A selector picks the template per item and gets this tooltip as its
                // container; the chosen template is then built for the same item.
                view = StepProgressBarHelper.CreateTemplateView(selector.SelectTemplate(stepProgressBarItem, this), stepProgressBarItem);
            }
            else if (toolTipTemplate != null)
            {
                view = StepProgressBarHelper.CreateTemplateView(toolTipTemplate, stepProgressBarItem);
            }
            else
            {
                view = this.CreateDefaultTemplateView(toolTipSettings, stepProgressBarItem);
            }

            return view;
        }

        /// <summary>
        /// Create default tooltip view.
        /// </summary>
        /// <param name="toolTipSettings">Tooltip settings to create view.</param>
        /// <param name="stepProgressBarItem">Step progress bar item to create for view.</param>
        /// <returns>Default tooltip view.</returns>
        private View CreateDefaultTemplateView(StepProgressBarToolTipSettings toolTipSettings, StepProgressBarItem stepProgressBarItem)
        {
            var textStyle = toolTipSettings.TextStyle;
            var label = new Label();
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalTextAlignment = TextAlignment.Start;
            label.FontSize = textStyle.FontSize;
            label.FontAttributes = textStyle.FontAttributes;
            label.FontFamily = textStyle.FontFamily;
            label.TextColor = textStyle.TextColor;
            label.Text = stepProgressBarItem.ToolTipText.ToString();
            // NoWrap keeps the tooltip text on a single line, so long text is not broken across
            // lines.
            label.LineBreakMode = LineBreakMode.NoWrap;
            return label;
        }
#nullable disable
        #endregion
    }
}
