/*
 * Draws a check box form field widget and changes its checked state when tapped. A tap on a widget
 * of a mutually exclusive field sets the field's CheckedIndex; otherwise it flips the field's own
 * IsChecked. Every field property change redraws the view through the dispatcher. OnDraw then
 * paints the mark of the field's style in the widget's foreground colour, and only while IsChecked
 * holds.
 */
using System;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a check box form field widget and toggles it when tapped: the mark of the field's style is drawn while the
    /// widget is checked.
    /// </summary>
    internal class CheckboxWidgetView : FormWidgetView
    {
        internal CheckboxWidgetView(Widget widget) : base(widget)
        {
        }

        /// <summary>
        /// A widget of a mutually exclusive field is checked on its own; the others follow the field.
        /// </summary>
        private bool IsChecked => Widget.Field is CheckboxFormField checkBoxField && (checkBoxField.IsMutuallyExclusive ? Widget is CheckBoxWidget checkBoxWidget && checkBoxWidget.IsChecked : checkBoxField.IsChecked);

        internal override void OnTap(Point tapPoint)
        {
            base.OnTap(tapPoint);
            if (Widget.Field is not CheckboxFormField checkBoxField)
            {
                return;
            }

            // In a mutually exclusive field, tapping the checked widget clears the field and tapping another checks it.
            if (checkBoxField.IsMutuallyExclusive)
            {
                // IndexOf gives the widget's position in the field's Widgets, so tapping the
                // unchecked second widget sets CheckedIndex to 1.
                checkBoxField.CheckedIndex = IsChecked ? -1 : checkBoxField.Widgets.IndexOf(Widget);
            }
            else
            {
                checkBoxField.IsChecked = !checkBoxField.IsChecked;
            }
        }

        internal override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            // Any property change triggers a redraw, not only a change of the checked state, and
            // the invalidation is run through DispatcherUtils for this view.
            DispatcherUtils.Dispatch(this, () => InvalidateDrawable());
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            base.OnDraw(canvas, dirtyRect);
            if (!IsChecked || Widget.Field is not CheckboxFormField checkBoxField)
            {
                return;
            }

            // The mark is sized from the smaller side: a 20 by 30 box gives size 20, centre (10,
            // 15) and radius 6, so most marks span 12 units.
            float width = (float)Width, height = (float)Height, size = Math.Min(width, height);
            float centerX = width / 2f, centerY = height / 2f, radius = size * 0.3f;
            canvas.FillColor = Widget.ForegroundColor;
            canvas.StrokeColor = Widget.ForegroundColor;
            // The stroke is 10% of the smaller side but never thinner than
            // FormConstants.DefaultCheckBoxCheckSize.
            canvas.StrokeSize = Math.Max(FormConstants.DefaultCheckBoxCheckSize, size * 0.1f);
            canvas.StrokeLineCap = LineCap.Round;
            switch (checkBoxField.Style)
            {
                case CheckBoxStyle.Circle:
                    canvas.FillCircle(centerX, centerY, radius);
                    break;
                case CheckBoxStyle.Cross:
                    canvas.DrawLine(centerX - radius, centerY - radius, centerX + radius, centerY + radius);
                    canvas.DrawLine(centerX - radius, centerY + radius, centerX + radius, centerY - radius);
                    break;
                case CheckBoxStyle.Diamond:
                    var diamond = new PathF(centerX, centerY - radius);
                    diamond.LineTo(centerX + radius, centerY);
                    diamond.LineTo(centerX, centerY + radius);
                    diamond.LineTo(centerX - radius, centerY);
                    diamond.Close();
                    canvas.FillPath(diamond);
                    break;
                case CheckBoxStyle.Square:
                    // The side is 1.6 times the radius, so radius 6 gives a 9.6 square centred in
                    // the box.
                    canvas.FillRectangle(centerX - (radius * 0.8f), centerY - (radius * 0.8f), radius * 1.6f, radius * 1.6f);
                    break;
                case CheckBoxStyle.Star:
                    var star = new PathF();
                    // Ten points alternate between the full radius and 40% of it in 36 degree
                    // steps, starting straight above the centre, which outlines a five-pointed
                    // star.
                    for (int i = 0; i < 10; i++)
                    {
                        float length = i % 2 == 0 ? radius : radius * 0.4f;
                        var point = new PointF(centerX + (length * (float)Math.Sin(i * Math.PI / 5)), centerY - (length * (float)Math.Cos(i * Math.PI / 5)));
                        if (i == 0)
                        {
                            star.MoveTo(point);
                        }
                        else
                        {
                            star.LineTo(point);
                        }
                    }

                    star.Close();
                    canvas.FillPath(star);
                    break;
                default:
                    // Any other style gets a tick: an open path from the left middle, down below
                    // the centre, then up to the top right, stroked rather than filled.
                    var check = new PathF(centerX - radius, centerY);
                    check.LineTo(centerX - (radius * 0.3f), centerY + (radius * 0.8f));
                    check.LineTo(centerX + radius, centerY - radius);
                    canvas.DrawPath(check);
                    break;
            }
        }

        /// <summary>
        /// Because new hides the base Dispose, this runs only when called through a
        /// CheckboxWidgetView reference.
        /// </summary>
        internal new void Dispose()
        {
            Children.Clear();
            base.Dispose();
        }
    }
}
