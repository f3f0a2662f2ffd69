/*
 * Draws one radio option as a filled, outlined circle, with a center dot when its value equals the
 * field's SelectedItem. Tapping sets SelectedItem to this widget's value. Every field property
 * change then queues a redraw through the dispatcher, so each view subscribed to that field
 * updates its dot.
 */
using System;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a radio button form field option as a circle with a filled dot when selected.
    /// </summary>
    internal class RadioButtonWidgetView : FormWidgetView
    {
        internal RadioButtonWidgetView(RadioButtonWidget widget) : base(widget)
        {
            // Overrides the base constructor's background choice; OnDraw paints the circle's fill
            // instead.
            BackgroundColor = Colors.Transparent;
        }

        /// <summary>
        /// Hides the base Dispose with new, so children are cleared only when it is called through
        /// a RadioButtonWidgetView reference.
        /// </summary>
        internal new void Dispose()
        {
            Children.Clear();
            Clear();
            base.Dispose();
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            // The base draws no rectangle for radio widgets, so the circle outline is the only
            // border.
            base.OnDraw(canvas, dirtyRect);
            canvas.StrokeColor = Widget.Field.IsRequired ? Colors.Red : Widget.BorderColor;
            // Fill uses the same rule as the base background: read-only fields use the widget
            // color, and other fields switch to the default color when
            // IsBackColorWhiteOrTransparent is true.
            if (Widget.Field.ReadOnly)
                canvas.FillColor = Widget.BackgroundColor;
            else
                canvas.FillColor = IsBackColorWhiteOrTransparent() ? FormConstants.DefaultBackgroundColor : Widget.BackgroundColor;

            float borderWidth = (float)(Widget.BorderWidth * Widget.Field.PageSizeMultiplier);
            canvas.StrokeSize = borderWidth;
            // The circle fits the smaller side, shrunk by the stroke: a 20 x 24 view with stroke 2
            // gives radius 9 centered at (10, 12).
            PointF center = new PointF((float)Bounds.Width / 2f, (float)Bounds.Height / 2f);
            double diameter = Math.Min(Bounds.Width, Bounds.Height);
            canvas.FillCircle(center, (float)(diameter - borderWidth) / 2f);
            canvas.DrawCircle(center, (float)(diameter - borderWidth) / 2f);

            if (Widget is RadioButtonWidget radioButtonWidget && radioButtonWidget.Field is RadioButtonFormField radioButtonField && radioButtonWidget.Value == radioButtonField.SelectedItem)
            {
                canvas.FillColor = Widget.ForegroundColor;
                // The dot's radius is a fifth of the diameter, 4 for a 20-unit view.
                canvas.FillCircle(center, (float)diameter / 5f);
            }
        }

        internal override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            DispatcherUtils.Dispatch(this, () => InvalidateDrawable());
        }

        internal override void OnTap(Point tapPoint)
        {
            base.OnTap(tapPoint);
            if (Widget is RadioButtonWidget radioButtonWidget && radioButtonWidget.Field is RadioButtonFormField radioButtonField)
                radioButtonField.SelectedItem = radioButtonWidget.Value;
        }
    }
}
