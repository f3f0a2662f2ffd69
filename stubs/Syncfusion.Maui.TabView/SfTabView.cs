// Stand-in for Syncfusion.Maui.TabView's SfTabView and SfTabItem: a row of header buttons over the content of
// the selected tab; selecting another tab switches the content and raises SelectionChanged.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

[ContentProperty(nameof(Content))]
public class SfTabItem : Element
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), string.Empty);

    public static readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem));

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public View? Content
    {
        get => (View?)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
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

    private readonly HorizontalStackLayout _headers = new();
    private readonly ContentView _selectedContent = new();

    public SfTabView()
    {
        Items.CollectionChanged += OnItemsChanged;
        var layout = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        layout.Add(_headers, 0, 0);
        layout.Add(_selectedContent, 0, 1);
        Content = layout;
    }

    public TabItemCollection Items { get; } = new();

    public double SelectedIndex
    {
        get => (double)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public event EventHandler<TabSelectionChangedEventArgs>? SelectionChanged;

    private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        _headers.Children.Clear();
        for (var i = 0; i < Items.Count; i++)
        {
            var index = i;
            var header = new Button { Text = Items[i].Header };
            header.Clicked += (_, _) => SelectedIndex = index;
            _headers.Children.Add(header);
        }
        ShowSelected();
    }

    private void OnSelectedIndexChanged(double oldIndex, double newIndex)
    {
        ShowSelected();
        SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { NewIndex = newIndex, OldIndex = oldIndex });
    }

    private void ShowSelected()
    {
        var index = (int)SelectedIndex;
        _selectedContent.Content = index >= 0 && index < Items.Count ? Items[index].Content : null;
    }
}
