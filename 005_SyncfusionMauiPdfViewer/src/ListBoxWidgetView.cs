/*
 * Shows a list box field's items as a column of labels inside a ScrollView, and turns taps and
 * keys into changes to the field's SelectedItems collection. Initialize rebuilds the labels each
 * time the size is allocated. SetSelectedItems refreshes the highlighting and is dispatched
 * whenever SelectedItems raises CollectionChanged or the field reports a SelectedItems change. A
 * tap enters edit mode, which lets the scroll view scroll and receive input. Ctrl/Command and
 * Shift state comes from the field's KeyDown and KeyUp events and decides whether a tap replaces,
 * toggles or extends the selection. Up and Down keys move or extend the selection, but only in
 * edit mode.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a list box form field as a scrollable list of selectable items.
    /// </summary>
    internal class ListBoxWidgetView : FormWidgetView
    {
        /// <summary>
        /// Modifier state held from KeyDown until KeyUp and read by OnTap.
        /// </summary>
        private bool isCtrlOrCmdKeyPressed;
        private bool isShiftKeyPressed;
        private ScrollView scrollView;
        private VerticalStackLayout stackLayout;
        private bool isInEditMode;
        private Color selectedItemColor = Color.FromArgb("#7ba5e1");

        internal bool IsInEditMode
        {
            get
            {
                return isInEditMode;
            }
            set
            {
                // Only a real change is pushed to the field and the scroll view.
                if (isInEditMode != value)
                {
                    isInEditMode = value;
                    if (Widget.Field is ListBoxFormField listBoxField)
                        listBoxField.IsInEditMode = value;
                    SetScrollViewState();
                }
            }
        }

        internal ListBoxWidgetView(Widget widget) : base(widget)
        {
            stackLayout = new VerticalStackLayout();
            scrollView = new ScrollView();
            if (Widget.Field is ListBoxFormField listBoxField)
            {
                listBoxField.KeyDown += ListBoxField_KeyDown;
                listBoxField.KeyUp += ListBoxField_KeyUp;
            }
        }

        private void SetScrollViewState()
        {
            // Outside edit mode the scroll view hides its bar, cannot scroll and lets input pass
            // through it.
            scrollView.VerticalScrollBarVisibility = IsInEditMode ? ScrollBarVisibility.Default : ScrollBarVisibility.Never;
            scrollView.Orientation = IsInEditMode ? ScrollOrientation.Vertical : ScrollOrientation.Neither;
            scrollView.InputTransparent = !IsInEditMode;
        }

        private ListBoxFormField GetListBoxField()
        {
            return Widget.Field as ListBoxFormField;
        }

        private void Initialize()
        {
            scrollView.InputTransparent = true;
            float borderWidth = (float)(Widget.BorderWidth * Widget.Field.PageSizeMultiplier);
            // Removing before adding keeps a single handler attached even though Initialize runs
            // on every size allocation; the same is done for the collection handler below.
            Widget.PropertyChanged -= Widget_PropertyChanged;
            Widget.PropertyChanged += Widget_PropertyChanged;
            // Labels are rebuilt in Items order, so a label's index in the stack equals its item
            // index, which SetSelectedItems and OnTap rely on.
            stackLayout.Clear();
            // Padding equal to the scaled border width keeps the rows inside the border stroked by
            // the base OnDraw.
            stackLayout.Padding = new Thickness(borderWidth);
            stackLayout.Spacing = 0d;

            ListBoxFormField listBoxField = GetListBoxField();
            if (listBoxField != null)
            {
                listBoxField.SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
                listBoxField.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                for (int index = 0; index < listBoxField.Items.Count; index++)
                {
                    Label label = new Label();
                    label.LineBreakMode = LineBreakMode.NoWrap;
                    label.Text = " " + listBoxField.Items[index];
                    // Row height and font scale with the page: with multiplier 2 a row is twice
                    // DefaultItemHeight, and its font is three quarters of that height.
                    label.HeightRequest = FormConstants.DefaultItemHeight * Widget.Field.PageSizeMultiplier;
                    label.VerticalOptions = LayoutOptions.Center;
                    label.VerticalTextAlignment = TextAlignment.Center;
                    label.FontSize = label.HeightRequest * 0.75;
                    if (listBoxField.SelectedItems.Contains(listBoxField.Items[index]))
                        label.BackgroundColor = selectedItemColor;

                    label.BindingContext = Widget;
                    // Binding to the widget's ForegroundColor lets later color changes reach the
                    // labels without a rebuild.
                    label.SetBinding(Label.TextColorProperty, BindingHelper.CreateBinding<Widget, Color>("ForegroundColor", source => source.ForegroundColor, null, BindingMode.Default, null, null, null));
                    stackLayout.Add(label);
                }
            }

            scrollView.Content = stackLayout;
            // The scroll view is added once; later rebuilds only replace its content.
            if (!Children.Contains(scrollView))
                Children.Add(scrollView);
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs in addition to the base class handler attached in its constructor.
            BackgroundColor = Widget.BackgroundColor;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The refresh is queued through DispatcherUtils.Dispatch instead of running inside the
            // change notification.
            DispatcherUtils.Dispatch(this, () => SetSelectedItems());
        }

        internal override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            // On a SelectedItems change, the collection handler is attached to the current
            // collection and the highlighting is refreshed.
            if (propertyName == "SelectedItems")
            {
                if (Widget.Field is ListBoxFormField listBoxField)
                    listBoxField.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                DispatcherUtils.Dispatch(this, () => SetSelectedItems());
            }
        }

        /// <summary>
        /// Highlights the selected items and scrolls the first of them into view.
        /// </summary>
        private void SetSelectedItems()
        {
            ListBoxFormField listBoxField = GetListBoxField();
            bool hasScrolled = false;
            // Labels are matched to items by position, one label per item as built by Initialize.
            for (int index = 0; index < stackLayout.Children.Count; index++)
            {
                Label label = stackLayout.Children[index] as Label;
                if (label == null || listBoxField == null)
                    continue;

                string item = listBoxField.Items[index];
                if (listBoxField.SelectedItems.Contains(item))
                {
                    label.BackgroundColor = Color.FromArgb("#7ba5e1");
                    // Row tops assume equal heights: index 3 with 20-unit rows starts at 60, and
                    // is out of view if 60 is above ScrollY or 80 is below ScrollY plus the view
                    // height.
                    double itemTop = index * label.Height;
                    bool isOutOfView = itemTop < scrollView.ScrollY || itemTop + label.Height > scrollView.ScrollY + Height;
                    // Only the first selected item can scroll the view; any selected item sets
                    // hasScrolled, so a visible first selection stops later ones from scrolling.
                    if (isOutOfView && !hasScrolled)
                        scrollView.ScrollToAsync(scrollView.ScrollX, itemTop, false);
                    hasScrolled = true;
                }
                else
                {
                    label.BackgroundColor = Colors.Transparent;
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Rebuilding on every size allocation makes row sizes and highlighting follow the
            // current multiplier and selection.
            Initialize();
        }

        internal override void OnTap(Point tapPoint)
        {
            IsInEditMode = true;
            // The row comes from the tap's Y plus the scroll offset over the scaled item height: Y
            // 35, ScrollY 20 and 25-unit rows give 55 / 25, truncated to index 2.
            int tappedIndex = (int)Math.Truncate((tapPoint.Y + scrollView.ScrollY) / (FormConstants.DefaultItemHeight * Widget.Field.PageSizeMultiplier));
            if (tappedIndex >= stackLayout.Children.Count)
                return;

            ListBoxFormField listBoxField = GetListBoxField();
            if (listBoxField == null)
                return;

            // A single-select field with a selection replaces its first entry in place, ignoring
            // modifier keys.
            if (!listBoxField.IsMultiSelect && listBoxField.SelectedItems.Count > 0)
            {
                listBoxField.SelectedItems[0] = listBoxField.Items[tappedIndex];
                return;
            }

            // Ctrl or Command toggles the tapped item and leaves the rest of the selection as it
            // is.
            if (isCtrlOrCmdKeyPressed)
            {
                if (listBoxField.SelectedItems.Contains(listBoxField.Items[tappedIndex]))
                    listBoxField.SelectedItems.Remove(listBoxField.Items[tappedIndex]);
                else
                    listBoxField.SelectedItems.Add(listBoxField.Items[tappedIndex]);
                return;
            }

            // Shift selects the whole range spanning the tapped item and every current selection:
            // tapping index 1 with 4 and 6 selected leaves 1 through 6 selected.
            if (isShiftKeyPressed && listBoxField.SelectedItems.Count > 0)
            {
                var selectedIndices = listBoxField.SelectedItems.Select(item => listBoxField.Items.IndexOf(item));
                int startIndex = Math.Min(tappedIndex, selectedIndices.Min());
                int endIndex = Math.Max(tappedIndex, selectedIndices.Max());
                listBoxField.SelectedItems.Clear();
                for (int index = startIndex; index <= endIndex; index++)
                    listBoxField.SelectedItems.Add(listBoxField.Items[index]);
                return;
            }

            // A plain tap, or the first tap on a field with nothing selected, selects only the
            // tapped item.
            listBoxField.SelectedItems.Clear();
            listBoxField.SelectedItems.Add(listBoxField.Items[tappedIndex]);
        }

        private void ListBoxField_KeyUp(object sender, KeyEventArgs args)
        {
            // Releasing a modifier clears the flag that OnTap reads.
            if (args.Key == KeyboardKey.Ctrl || args.Key == KeyboardKey.Command)
            {
                isCtrlOrCmdKeyPressed = false;
                return;
            }
            if (args.Key == KeyboardKey.Shift)
                isShiftKeyPressed = false;
        }

        private void ListBoxField_KeyDown(object sender, KeyEventArgs args)
        {
            ListBoxFormField listBoxField = GetListBoxField();
            if (args.Key == KeyboardKey.Ctrl || args.Key == KeyboardKey.Command)
            {
                isCtrlOrCmdKeyPressed = true;
                return;
            }
            if (args.Key == KeyboardKey.Shift)
            {
                isShiftKeyPressed = true;
                return;
            }
            // Arrow keys act only in edit mode with something selected, because movement starts
            // from the selected indices.
            if (!IsInEditMode || listBoxField == null || listBoxField.SelectedItems.Count == 0)
                return;

            // The event's own Shift flag is passed here, not the tracked isShiftKeyPressed.
            if (args.Key == KeyboardKey.Down)
                MoveSelectionDown(listBoxField, args.IsShiftKeyPressed);
            else if (args.Key == KeyboardKey.Up)
                MoveSelectionUp(listBoxField, args.IsShiftKeyPressed);
        }

        /// <summary>
        /// Moves or extends the selection one item down.
        /// </summary>
        private void MoveSelectionDown(ListBoxFormField listBoxField, bool isShiftPressed)
        {
            int lastItemIndex = listBoxField.Items.Count - 1;
            // Movement starts from the selected item lowest in the list.
            int maxIndex = listBoxField.SelectedItems.Max(item => listBoxField.Items.IndexOf(item));
            if (maxIndex > lastItemIndex)
                return;

            // Without Shift, or on a single-select field, the selection is cleared so one item
            // remains; at the last item nothing is cleared and nothing is added.
            if ((!isShiftPressed || !listBoxField.IsMultiSelect) && maxIndex != lastItemIndex)
                listBoxField.SelectedItems.Clear();

            // If the second-to-last entry lies one row below the last one, the run was extended
            // upward, so Down shrinks it by removing that last entry.
            if (listBoxField.SelectedItems.Count > 1)
            {
                int count = listBoxField.SelectedItems.Count;
                int lastSelectedIndex = listBoxField.Items.IndexOf(listBoxField.SelectedItems[count - 1]);
                if (listBoxField.Items.IndexOf(listBoxField.SelectedItems[count - 2]) == lastSelectedIndex + 1)
                {
                    listBoxField.SelectedItems.Remove(listBoxField.Items[lastSelectedIndex]);
                    return;
                }
            }

            // Adds the item below the lowest selection: with 2 and 3 selected out of 6 items,
            // Shift+Down adds 4; a single-select field gets it only after the clear above.
            if (maxIndex < lastItemIndex && (listBoxField.IsMultiSelect || listBoxField.SelectedItems.Count == 0))
                listBoxField.SelectedItems.Add(listBoxField.Items[maxIndex + 1]);
        }

        /// <summary>
        /// Moves or extends the selection one item up.
        /// </summary>
        private void MoveSelectionUp(ListBoxFormField listBoxField, bool isShiftPressed)
        {
            // Movement starts from the selected item highest in the list.
            int minIndex = listBoxField.SelectedItems.Min(item => listBoxField.Items.IndexOf(item));
            if (minIndex < 0)
                return;

            // Same as Down: cleared unless Shift is held on a multi-select field, and left as is
            // at the first item.
            if ((!isShiftPressed || !listBoxField.IsMultiSelect) && minIndex != 0)
                listBoxField.SelectedItems.Clear();

            // If the second-to-last entry lies one row above the last one, the run was extended
            // downward, so Up removes that last entry.
            if (listBoxField.SelectedItems.Count > 1)
            {
                int count = listBoxField.SelectedItems.Count;
                int lastSelectedIndex = listBoxField.Items.IndexOf(listBoxField.SelectedItems[count - 1]);
                if (listBoxField.Items.IndexOf(listBoxField.SelectedItems[count - 2]) == lastSelectedIndex - 1)
                {
                    listBoxField.SelectedItems.Remove(listBoxField.Items[lastSelectedIndex]);
                    return;
                }
            }

            // Adds the item above the highest selection: with 3 and 4 selected, Shift+Up adds 2.
            if (minIndex > 0 && (listBoxField.IsMultiSelect || listBoxField.SelectedItems.Count == 0))
                listBoxField.SelectedItems.Add(listBoxField.Items[minIndex - 1]);
        }
    }
}
