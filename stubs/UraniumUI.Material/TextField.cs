// Stand-in for UraniumUI.Material's TextField: an Entry under a label showing its Title.
namespace UraniumUI.Material.Controls;

/// <summary>
/// Only Title and Text exist in this stub, unlike UraniumUI's TextField, which also has an outlined
/// border with a floating title, icons and validations.
/// </summary>
public class TextField : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(TextField), string.Empty);

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(TextField), string.Empty, BindingMode.TwoWay);

    public TextField()
    {
        var title = new Label();
        title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
        entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Title), source: this));
        Content = new VerticalStackLayout { Children = { title, entry } };
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}
