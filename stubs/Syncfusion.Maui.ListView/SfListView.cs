// Stands in for Syncfusion.Maui.ListView's SfListView (with ListViewItem, VisualContainer, GridLayout, AutoFitMode and
// the item event arguments): lists the items of its source, each made from the item template inside a ListViewItem,
// in one column or in the span of a grid layout, in a scroll view; raises ItemTapped (and selects the item), ItemLongPress,
// ItemDisappearing and ScrollStateChanged, and rebuilds its items when the source changes or is refreshed.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.GridCommon.ScrollAxis;

namespace Syncfusion.Maui.ListView
{
    public enum AutoFitMode
    {
        /// <summary>Every item is <see cref="SfListView.ItemSize"/> high.</summary>
        None,

        /// <summary>Each item is as high as its content.</summary>
        DynamicHeight,
    }

    /// <summary>
    /// Lays the items out in rows of <see cref="SpanCount"/> columns.
    /// </summary>
    public class GridLayout
    {
        public int SpanCount { get; set; } = 1;
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object dataItem)
        {
            this.DataItem = dataItem;
        }

        public object DataItem { get; }
    }

    public class ItemLongPressEventArgs : EventArgs
    {
        public ItemLongPressEventArgs(object dataItem)
        {
            this.DataItem = dataItem;
        }

        public object DataItem { get; }
    }

    public class ItemDisappearingEventArgs : EventArgs
    {
        public ItemDisappearingEventArgs(object dataItem)
        {
            this.DataItem = dataItem;
        }

        public object DataItem { get; }
    }

    /// <summary>
    /// The list was scrolled to the given offset.
    /// </summary>
    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollStateChangedEventArgs(double scrollOffset)
        {
            this.ScrollOffset = scrollOffset;
        }

        public double ScrollOffset { get; }
    }

    /// <summary>
    /// The view of one item: a tap selects and reports it, a long press reports it.
    /// </summary>
    public class ListViewItem : ContentView, ILongPressGestureListener
    {
        private readonly SfListView listView;

        internal ListViewItem(SfListView listView, object dataItem, View content)
        {
            this.listView = listView;
            this.DataItem = dataItem;
            this.BindingContext = dataItem;
            this.Content = content;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => this.listView.OnItemTapped(this);
            this.GestureRecognizers.Add(tap);
            this.AddGestureListener(this);
        }

        internal object DataItem { get; }

        void ILongPressGestureListener.OnLongPress(LongPressEventArgs e) => this.listView.OnItemLongPress(this);
    }

    /// <summary>
    /// The grid the item views are laid out in; its rows scroll along the list's scroll view.
    /// </summary>
    public class VisualContainer : Grid
    {
        internal VisualContainer(ScrollView scrollView)
        {
            this.ScrollRows = new ScrollAxisBase(new ScrollInfo(() => scrollView.ScrollY));
        }

        public ScrollAxisBase? ScrollRows { get; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged((IEnumerable?)o, (IEnumerable?)n));

        private readonly ScrollView scrollView = new();
        private readonly VisualContainer container;
        private DataTemplate? itemTemplate;
        private GridLayout? itemsLayout;
        private double itemSize = 48;
        private Color selectionBackground = Color.FromRgba(103, 80, 164, 31);

        public SfListView()
        {
            this.container = new VisualContainer(this.scrollView);
            this.scrollView.Content = this.container;
            this.scrollView.Scrolled += (s, e) => this.ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(e.ScrollY));
            this.SelectedItems.CollectionChanged += (s, e) => this.UpdateSelection();
            this.Content = this.scrollView;
        }

        public event EventHandler<ItemTappedEventArgs>? ItemTapped;

        public event EventHandler<ItemLongPressEventArgs>? ItemLongPress;

        public event EventHandler<ItemDisappearingEventArgs>? ItemDisappearing;

        public event EventHandler<ScrollStateChangedEventArgs>? ScrollStateChanged;

        public IEnumerable? ItemsSource
        {
            get => (IEnumerable?)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate? ItemTemplate
        {
            get => this.itemTemplate;
            set
            {
                this.itemTemplate = value;
                this.RefreshView();
            }
        }

        public GridLayout? ItemsLayout
        {
            get => this.itemsLayout;
            set
            {
                this.itemsLayout = value;
                this.RefreshView();
            }
        }

        public AutoFitMode AutoFitMode { get; set; }

        /// <summary>
        /// Gets or sets the height of each item while <see cref="AutoFitMode"/> is None.
        /// </summary>
        public double ItemSize
        {
            get => this.itemSize;
            set
            {
                this.itemSize = value;
                this.RefreshView();
            }
        }

        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

        /// <summary>
        /// Gets the selected items, shown on <see cref="SelectionBackground"/>.
        /// </summary>
        public ObservableCollection<object> SelectedItems { get; } = new();

        /// <summary>
        /// Gets or sets the selected item: setting it makes it the only one selected.
        /// </summary>
        public object? SelectedItem
        {
            get => this.SelectedItems.LastOrDefault();
            set
            {
                this.SelectedItems.Clear();
                if (value != null)
                {
                    this.SelectedItems.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the item the list is on (the last one tapped, unless set otherwise).
        /// </summary>
        public object? CurrentItem { get; set; }

        public Color SelectionBackground
        {
            get => this.selectionBackground;
            set
            {
                this.selectionBackground = value;
                this.UpdateSelection();
            }
        }

        public VisualContainer GetVisualContainer() => this.container;

        /// <summary>
        /// Removes every item view, as the list goes away.
        /// </summary>
        public void Clear()
        {
            this.container.Children.Clear();
            this.container.RowDefinitions.Clear();
        }

        /// <summary>
        /// Makes every item's view again from the template.
        /// </summary>
        public void RefreshView() => this.RefreshItem(-1, -1, true);

        /// <summary>
        /// Makes the views of the items from start to end (-1 for all) again.
        /// </summary>
        public void RefreshItem(int startIndex, int endIndex, bool reload)
        {
            var items = this.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var old = this.container.Children.OfType<ListViewItem>().ToList();
            int first = startIndex < 0 ? 0 : startIndex, last = endIndex < 0 ? items.Count - 1 : Math.Min(endIndex, items.Count - 1);
            foreach (var view in old.Where(view => !items.Contains(view.DataItem)))
            {
                this.ItemDisappearing?.Invoke(this, new ItemDisappearingEventArgs(view.DataItem));
            }

            this.container.Children.Clear();
            this.container.RowDefinitions.Clear();
            this.container.ColumnDefinitions.Clear();
            int span = Math.Max(1, this.itemsLayout?.SpanCount ?? 1);
            for (int column = 0; column < span; column++)
            {
                this.container.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            }

            for (int i = 0; i < items.Count; i++)
            {
                var kept = !reload || i < first || i > last ? old.FirstOrDefault(view => view.DataItem == items[i]) : null;
                var view = kept ?? new ListViewItem(this, items[i], this.itemTemplate?.CreateContent() as View ?? new Label { Text = items[i]?.ToString() });
                view.HeightRequest = this.AutoFitMode == AutoFitMode.DynamicHeight ? -1 : this.itemSize;
                if (i % span == 0)
                {
                    this.container.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                }

                this.container.Add(view, i % span, i / span);
            }

            this.UpdateSelection();
        }

        internal void OnItemTapped(ListViewItem item)
        {
            if (this.SelectionMode == SelectionMode.Single)
            {
                this.SelectedItem = item.DataItem;
            }
            else if (this.SelectionMode == SelectionMode.Multiple && !this.SelectedItems.Remove(item.DataItem))
            {
                this.SelectedItems.Add(item.DataItem);
            }

            this.CurrentItem = item.DataItem;
            this.ItemTapped?.Invoke(this, new ItemTappedEventArgs(item.DataItem));
        }

        internal void OnItemLongPress(ListViewItem item) => this.ItemLongPress?.Invoke(this, new ItemLongPressEventArgs(item.DataItem));

        private void OnItemsSourceChanged(IEnumerable? oldSource, IEnumerable? newSource)
        {
            if (oldSource is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= this.OnCollectionChanged;
            }

            if (newSource is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += this.OnCollectionChanged;
            }

            this.RefreshItem(-1, -1, false);
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => this.RefreshItem(-1, -1, false);

        private void UpdateSelection()
        {
            foreach (var view in this.container.Children.OfType<ListViewItem>())
            {
                view.BackgroundColor = this.SelectedItems.Contains(view.DataItem) ? this.selectionBackground : Colors.Transparent;
            }
        }
    }
}

namespace Syncfusion.Maui.ListView.Helpers
{
    public static class SfListViewHelper
    {
        /// <summary>
        /// Gets the grid the list lays its item views out in.
        /// </summary>
        public static VisualContainer? GetVisualContainer(SfListView listView) => listView.GetVisualContainer();
    }
}

namespace Syncfusion.Maui.ListView.CollectionViewLayouts
{
    /// <summary>
    /// Marks the namespace, which the PDF viewer imports but takes nothing from.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
