using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The drop-down list of a combo box form field: its items in rows, shown while the combo box is in edit mode. The
    /// annotation container hands it the taps within it; a tapped item becomes the field's selected item and closes the
    /// list.
    /// </summary>
    internal class ComboBoxListView : ContentView
    {
        /// <summary>
        /// The height of a row, the one the container gives the list per item.
        /// </summary>
        private const double ItemHeight = 25;

        private readonly ComboBoxWidgetView comboBoxWidgetView;

        private readonly ScrollView scrollView;

        private readonly VerticalStackLayout itemsLayout;

        internal ComboBoxListView(ComboBoxWidgetView comboBoxWidgetView)
        {
            this.comboBoxWidgetView = comboBoxWidgetView;
            itemsLayout = new VerticalStackLayout { Spacing = 0 };
            scrollView = new ScrollView { Content = itemsLayout, InputTransparent = true };
            Content = new Border
            {
                Stroke = Colors.Gray,
                StrokeThickness = 1,
                BackgroundColor = Colors.White,
                Content = scrollView,
            };
            if (comboBoxWidgetView.Widget.Field is ComboBoxFormField comboBoxField)
            {
                foreach (string item in comboBoxField.Items)
                {
                    itemsLayout.Add(new Label
                    {
                        Text = item,
                        HeightRequest = ItemHeight,
                        FontSize = 14,
                        Padding = new Thickness(6, 0),
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.NoWrap,
                        BackgroundColor = item == comboBoxField.SelectedItem ? Color.FromArgb("#7ba5e1") : Colors.Transparent,
                    });
                }
            }

            IsVisible = false;
            comboBoxWidgetView.EditModeChanged += ComboBoxWidgetView_EditModeChanged;
        }

        internal bool IsInEditMode => comboBoxWidgetView.IsInEditMode;

        /// <summary>
        /// Selects the item in the row at the point, which is relative to the list's top left.
        /// </summary>
        internal void OnTap(Point point)
        {
            int index = (int)Math.Floor((point.Y + scrollView.ScrollY) / ItemHeight);
            if (comboBoxWidgetView.Widget.Field is ComboBoxFormField comboBoxField && index >= 0 && index < comboBoxField.Items.Count)
            {
                comboBoxField.SelectedItem = comboBoxField.Items[index];
                for (int i = 0; i < itemsLayout.Count; i++)
                {
                    ((Label)itemsLayout[i]).BackgroundColor = i == index ? Color.FromArgb("#7ba5e1") : Colors.Transparent;
                }
            }

            comboBoxWidgetView.IsInEditMode = false;
        }

        private void ComboBoxWidgetView_EditModeChanged(object? sender, EventArgs e)
        {
            IsVisible = comboBoxWidgetView.IsInEditMode && !comboBoxWidgetView.Widget.Field.ReadOnly;
        }
    }
}
