using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a combo box form field widget: the selected item and a drop-down arrow. A tap opens its list
    /// (<see cref="ComboBoxListView"/>), which shows while the view is in edit mode.
    /// </summary>
    internal class ComboBoxWidgetView : FormWidgetView
    {
        private readonly Label selectedItemLabel;

        private bool isInEditMode;

        internal ComboBoxWidgetView(Widget widget) : base(widget)
        {
            selectedItemLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(2, 0, 0, 0),
                BindingContext = widget,
            };
            selectedItemLabel.SetBinding(Label.TextColorProperty, BindingHelper.CreateBinding<Widget, Color>("ForegroundColor", source => source.ForegroundColor, null, BindingMode.Default, null, null, null));
            if (widget.Field is ComboBoxFormField comboBoxField)
            {
                selectedItemLabel.Text = comboBoxField.SelectedItem;
            }

            Children.Add(selectedItemLabel);
        }

        /// <summary>
        /// Occurs when the view enters or leaves edit mode, that is, when its list opens or closes.
        /// </summary>
        internal event EventHandler? EditModeChanged;

        internal bool IsInEditMode
        {
            get
            {
                return isInEditMode;
            }

            set
            {
                if (isInEditMode != value)
                {
                    isInEditMode = value;
                    EditModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        internal override void OnTap(Point tapPoint)
        {
            base.OnTap(tapPoint);
            IsInEditMode = !IsInEditMode;
        }

        internal override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            if (propertyName == nameof(ComboBoxFormField.SelectedItem) && Widget.Field is ComboBoxFormField comboBoxField)
            {
                DispatcherUtils.Dispatch(this, () => selectedItemLabel.Text = comboBoxField.SelectedItem);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The text is 75% of the box height, as in list boxes, and leaves room for the arrow.
            selectedItemLabel.FontSize = Math.Max(1, height * 0.75 - (Widget.BorderWidth * Widget.Field.PageSizeMultiplier));
            selectedItemLabel.WidthRequest = Math.Max(0, width - height);
            selectedItemLabel.HeightRequest = height;
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            base.OnDraw(canvas, dirtyRect);
            // The arrow fills the square at the right end of the box.
            float size = (float)Height, left = (float)Width - size;
            var arrow = new PathF(left + (size * 0.3f), size * 0.4f);
            arrow.LineTo(left + (size * 0.7f), size * 0.4f);
            arrow.LineTo(left + (size * 0.5f), size * 0.65f);
            arrow.Close();
            canvas.FillColor = Widget.ForegroundColor;
            canvas.FillPath(arrow);
        }

        internal new void Dispose()
        {
            EditModeChanged = null;
            Children.Clear();
            base.Dispose();
        }
    }
}
