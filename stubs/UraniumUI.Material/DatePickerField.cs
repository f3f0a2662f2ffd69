// Stand-in for UraniumUI.Material's DatePickerField: a DatePicker under a label showing its Title, with a
// clear button when AllowClear is set.
namespace UraniumUI.Material.Controls;

/// <summary>
/// Here the title is a plain Label above a DatePicker and a clear button, unlike UraniumUI, whose
/// field draws the title as a floating label on an outlined border and has more properties, such as
/// an icon.
/// </summary>
public class DatePickerField : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(DatePickerField), string.Empty);

    public static readonly BindableProperty DateProperty =
        BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(DatePickerField), null, BindingMode.TwoWay);

    public static readonly BindableProperty AllowClearProperty =
        BindableProperty.Create(nameof(AllowClear), typeof(bool), typeof(DatePickerField), true);

    public DatePickerField()
    {
        var title = new Label();
        title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        var picker = new DatePicker();
        picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(Date), BindingMode.TwoWay, source: this));
        var clear = new Button { Text = "✕" };
        clear.SetBinding(IsVisibleProperty, new Binding(nameof(AllowClear), source: this));
        clear.Clicked += (_, _) => Date = null;
        var row = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        row.Add(picker, 0);
        row.Add(clear, 1);
        Content = new VerticalStackLayout { Children = { title, row } };
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public DateTime? Date
    {
        get => (DateTime?)GetValue(DateProperty);
        set => SetValue(DateProperty, value);
    }

    public bool AllowClear
    {
        get => (bool)GetValue(AllowClearProperty);
        set => SetValue(AllowClearProperty, value);
    }
}
