using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a push button form field widget: its caption centred in its box, in its foreground colour. A tap is
    /// handled by the viewer, which goes to the button's destination.
    /// </summary>
    internal class ButtonItemView : FormWidgetView
    {
        internal ButtonItemView(Widget widget) : base(widget)
        {
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            base.OnDraw(canvas, dirtyRect);
            if (Widget.Field is ButtonFormField buttonField && !string.IsNullOrEmpty(buttonField.Text))
            {
                canvas.FontColor = Widget.ForegroundColor;
                // The field's font size is already scaled to the page; 0 (fit to the box) takes 60% of the height.
                canvas.FontSize = buttonField.FontSize > 0 ? buttonField.FontSize : (float)(Height * 0.6);
                canvas.DrawString(buttonField.Text, new RectF(0, 0, (float)Width, (float)Height), HorizontalAlignment.Center, VerticalAlignment.Center);
            }
        }

        internal new void Dispose()
        {
            Children.Clear();
            base.Dispose();
        }
    }
}
