// Stand-in for Syncfusion.Maui.TabView's SfTabView and SfTabItem (with TabWidthMode, TabIndicatorPlacement,
// IndicatorWidthMode): a bar of header buttons over the selected tab item; selecting another tab (a tap on its header,
// or a swipe while swiping is on) shows that item, moves the indicator, puts the items in their "Selected" or "Normal"
// visual state and raises SelectionChanged.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

public enum TabWidthMode
{
    /// <summary>The tabs share the bar's width equally.</summary>
    Default,

    /// <summary>Each tab is as wide as its header.</summary>
    SizeToContent,
}

public enum TabIndicatorPlacement
{
    Top,
    Bottom,
}

public enum IndicatorWidthMode
{
    /// <summary>The indicator is as wide as the header's text.</summary>
    Fit,

    /// <summary>The indicator spans the whole tab.</summary>
    Stretch,
}

/// <summary>
/// A tab: its header text (in its font and colour) and the view shown while it is selected, which is the item itself.
/// </summary>
public class SfTabItem : ContentView
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), string.Empty);

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfTabItem), Color.FromRgba(73, 69, 79, 255));

    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfTabItem), 14d);

    public static readonly BindableProperty FontFamilyProperty =
        BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfTabItem), null);

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public string? FontFamily
    {
        get => (string?)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }
}

public class TabItemCollection : ObservableCollection<SfTabItem>
{
}

public class TabSelectionChangedEventArgs : EventArgs
{
    public double NewIndex { get; init; }
    public double OldIndex { get; init; }
}

public class SfTabView : ContentView
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(double), typeof(SfTabView), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((double)o, (double)n));

    private readonly Grid _headers = new();
    private readonly BoxView _indicator = new() { HeightRequest = 2, Color = Color.FromRgba(103, 80, 164, 255) };
    private readonly ContentView _selectedContent = new();
    private readonly Grid _layout = new() { RowDefinitions = { new RowDefinition(48), new RowDefinition(GridLength.Star) } };
    private TabItemCollection _items = new();
    private IList? _itemsSource;
    private bool _enableSwiping = true;

    public SfTabView()
    {
        _items.CollectionChanged += OnItemsChanged;
        _layout.Add(_headers, 0, 0);
        _layout.Add(_selectedContent, 0, 1);
        Content = _layout;
        UpdateSwiping();
    }

    public TabItemCollection Items
    {
        get => _items;
        set
        {
            _items.CollectionChanged -= OnItemsChanged;
            _items = value ?? new TabItemCollection();
            _items.CollectionChanged += OnItemsChanged;
            OnItemsChanged(_items, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Gets or sets objects the tabs are made from: tab items are shown as they are, any other object as a tab
    /// headed by its text.
    /// </summary>
    public IList? ItemsSource
    {
        get => _itemsSource;
        set
        {
            _itemsSource = value;
            var items = new TabItemCollection();
            foreach (var item in value ?? Array.Empty<object>())
            {
                items.Add(item as SfTabItem ?? new SfTabItem { Header = item?.ToString() ?? string.Empty });
            }

            Items = items;
        }
    }

    public double SelectedIndex
    {
        get => (double)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>
    /// Gets or sets whether a left or right swipe over the content selects the next or previous tab.
    /// </summary>
    public bool EnableSwiping
    {
        get => _enableSwiping;
        set
        {
            _enableSwiping = value;
            UpdateSwiping();
        }
    }

    public double TabBarSize
    {
        get => _layout.RowDefinitions[0].Height.Value;
        set => _layout.RowDefinitions[0].Height = value;
    }

    public Thickness TabHeaderPadding
    {
        get => _headers.Padding;
        set => _headers.Padding = value;
    }

    public TabWidthMode TabWidthMode { get => Get<TabWidthMode>(); set => Set(value); }

    public TextAlignment HeaderHorizontalTextAlignment { get => Get<TextAlignment?>() ?? TextAlignment.Center; set => Set<TextAlignment?>(value); }

    public TabIndicatorPlacement IndicatorPlacement { get => Get<TabIndicatorPlacement?>() ?? TabIndicatorPlacement.Bottom; set => Set<TabIndicatorPlacement?>(value); }

    public IndicatorWidthMode IndicatorWidthMode { get => Get<IndicatorWidthMode>(); set => Set(value); }

    public Brush IndicatorBackground
    {
        get => _indicator.Background;
        set
        {
            _indicator.Color = (value as SolidColorBrush)?.Color;
            _indicator.Background = value;
        }
    }

    public event EventHandler<TabSelectionChangedEventArgs>? SelectionChanged;

    private readonly Dictionary<string, object?> _settings = new();

    private T? Get<T>([System.Runtime.CompilerServices.CallerMemberName] string name = "") => _settings.TryGetValue(name, out var value) ? (T?)value : default;

    private void Set<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
    {
        _settings[name] = value;
        BuildHeaders();
    }

    private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => BuildHeaders();

    /// <summary>
    /// Lays out one header button per item, each showing the item's header in its font and colour.
    /// </summary>
    private void BuildHeaders()
    {
        _headers.Children.Clear();
        _headers.ColumnDefinitions.Clear();
        for (var i = 0; i < Items.Count; i++)
        {
            var index = i;
            var item = Items[i];
            var header = new Button
            {
                BackgroundColor = Colors.Transparent,
                AutomationId = item.AutomationId,
                HorizontalOptions = HeaderHorizontalTextAlignment switch
                {
                    TextAlignment.Start => LayoutOptions.Start,
                    TextAlignment.End => LayoutOptions.End,
                    _ => LayoutOptions.Center,
                },
            };
            header.SetBinding(Button.TextProperty, new Binding(nameof(SfTabItem.Header), source: item));
            header.SetBinding(Button.TextColorProperty, new Binding(nameof(SfTabItem.TextColor), source: item));
            header.SetBinding(Button.FontSizeProperty, new Binding(nameof(SfTabItem.FontSize), source: item));
            header.SetBinding(Button.FontFamilyProperty, new Binding(nameof(SfTabItem.FontFamily), source: item));
            header.Clicked += (_, _) => SelectedIndex = index;
            _headers.ColumnDefinitions.Add(new ColumnDefinition(TabWidthMode == TabWidthMode.SizeToContent ? GridLength.Auto : GridLength.Star));
            _headers.Add(header, i, 0);
        }

        ShowSelected();
    }

    private void OnSelectedIndexChanged(double oldIndex, double newIndex)
    {
        ShowSelected();
        SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { NewIndex = newIndex, OldIndex = oldIndex });
    }

    /// <summary>
    /// Shows the selected item, puts the indicator at its header and the items in their visual states.
    /// </summary>
    private void ShowSelected()
    {
        var index = (int)SelectedIndex;
        bool selected = index >= 0 && index < Items.Count;
        _selectedContent.Content = selected ? Items[index] : null;
        for (var i = 0; i < Items.Count; i++)
        {
            VisualStateManager.GoToState(Items[i], i == index ? "Selected" : "Normal");
        }

        _headers.Remove(_indicator);
        if (selected)
        {
            _indicator.VerticalOptions = IndicatorPlacement == TabIndicatorPlacement.Top ? LayoutOptions.Start : LayoutOptions.End;
            _indicator.HorizontalOptions = IndicatorWidthMode == IndicatorWidthMode.Stretch ? LayoutOptions.Fill : LayoutOptions.Center;
            _indicator.WidthRequest = IndicatorWidthMode == IndicatorWidthMode.Stretch ? -1 : Math.Max(24, (Items[index].Header?.Length ?? 0) * Items[index].FontSize * 0.6);
            _headers.Add(_indicator, index, 0);
        }
    }

    private void UpdateSwiping()
    {
        _selectedContent.GestureRecognizers.Clear();
        if (!_enableSwiping)
        {
            return;
        }

        foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Right })
        {
            var swipe = new SwipeGestureRecognizer { Direction = direction };
            swipe.Swiped += (_, e) =>
            {
                var next = (int)SelectedIndex + (e.Direction == SwipeDirection.Left ? 1 : -1);
                if (next >= 0 && next < Items.Count)
                {
                    SelectedIndex = next;
                }
            };
            _selectedContent.GestureRecognizers.Add(swipe);
        }
    }
}
