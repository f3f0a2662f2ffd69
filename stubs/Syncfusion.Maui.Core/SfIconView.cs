// Stands in for Syncfusion.Maui.Core's SfIconView: a built-in icon (with optional text) drawn on a canvas.
using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Draws one of the built-in icons, with an optional text after it.
    /// </summary>
    public class SfIconView : SfView
    {
        public SfIconView(SfIcon icon, TextStyle textStyle, string text, Color iconColor, Color selectionIconColor, bool isSelected, bool showText, ImageSource? imageSource, bool isRTL, SemanticsNode? semanticsNode)
        {
            this.Icon = icon;
            this.TextStyle = textStyle;
            this.Text = text;
            this.IconColor = iconColor;
            this.SelectionIconColor = selectionIconColor;
            this.IsSelected = isSelected;
            this.ShowText = showText;
            this.ImageSource = imageSource;
            this.IsRTL = isRTL;
            this.SemanticsNode = semanticsNode;
            this.DrawingOrder = DrawingOrder.BelowContent;
        }

        public SfIcon Icon { get; }

        public TextStyle TextStyle { get; }

        public string Text { get; }

        public Color IconColor { get; set; }

        public Color SelectionIconColor { get; }

        public bool IsSelected { get; set; }

        public bool ShowText { get; }

        public ImageSource? ImageSource { get; }

        public bool IsRTL { get; }

        public SemanticsNode? SemanticsNode { get; }

        public double SelectionCornerRadius { get; set; }

        /// <summary>
        /// The icon is a square of the font size; text, when shown, adds its rough width.
        /// </summary>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var size = this.TextStyle.FontSize;
            // Unlike the library, the text is not measured: each character counts as 0.6 of the
            // font size, so 5 characters at 12 points give 12 + 36 = 48.
            var textWidth = this.ShowText ? this.Text.Length * size * 0.6 : 0;
            return new Size(size + textWidth, size);
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            var color = this.IsSelected ? this.SelectionIconColor : this.IconColor;
            canvas.StrokeColor = color;
            canvas.StrokeSize = 2;
            float size = (float)this.TextStyle.FontSize, cx = dirtyRect.Center.X, cy = dirtyRect.Center.Y, h = size / 3;
            // Other icons draw nothing here, while the library draws every SfIcon.
            switch (this.Icon)
            {
                case SfIcon.ShortLeftArrow:
                    canvas.DrawLine(cx + h, cy, cx - h, cy);
                    canvas.DrawLine(cx - h, cy, cx, cy - h);
                    canvas.DrawLine(cx - h, cy, cx, cy + h);
                    break;
                case SfIcon.ShortRightArrow:
                    canvas.DrawLine(cx - h, cy, cx + h, cy);
                    canvas.DrawLine(cx + h, cy, cx, cy - h);
                    canvas.DrawLine(cx + h, cy, cx, cy + h);
                    break;
                case SfIcon.ShortUpArrow:
                    canvas.DrawLine(cx, cy + h, cx, cy - h);
                    canvas.DrawLine(cx, cy - h, cx - h, cy);
                    canvas.DrawLine(cx, cy - h, cx + h, cy);
                    break;
                case SfIcon.ShortDownArrow:
                    canvas.DrawLine(cx, cy - h, cx, cy + h);
                    canvas.DrawLine(cx, cy + h, cx - h, cy);
                    canvas.DrawLine(cx, cy + h, cx + h, cy);
                    break;
                case SfIcon.More:
                    canvas.FillColor = color;
                    canvas.FillCircle(cx - h, cy, 2);
                    canvas.FillCircle(cx, cy, 2);
                    canvas.FillCircle(cx + h, cy, 2);
                    break;
            }

            if (this.ShowText)
            {
                canvas.FontColor = color;
                canvas.FontSize = size;
                canvas.DrawString(this.Text, dirtyRect.X + size, dirtyRect.Y, dirtyRect.Width - size, dirtyRect.Height, HorizontalAlignment.Left, VerticalAlignment.Center);
            }
        }
    }
}
