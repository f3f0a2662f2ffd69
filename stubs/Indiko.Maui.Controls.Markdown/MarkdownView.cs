// Stand-in for Indiko.Maui.Controls.Markdown's MarkdownView: Markdig parses MarkdownText and each block
// becomes a MAUI label (headings larger and bold, emphasis and code as spans, list items with a bullet).
using Markdig;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace Indiko.Maui.Controls.Markdown;

/// <summary>
/// Only MarkdownText and TextHorizontalTextAlignment exist here; the library's control also takes
/// per-element fonts, colours and sizes, which this stub lacks.
/// </summary>
public class MarkdownView : ContentView
{
    public static readonly BindableProperty MarkdownTextProperty =
        BindableProperty.Create(nameof(MarkdownText), typeof(string), typeof(MarkdownView), string.Empty,
            propertyChanged: (b, _, _) => ((MarkdownView)b).Render());

    public static readonly BindableProperty TextHorizontalTextAlignmentProperty =
        BindableProperty.Create(nameof(TextHorizontalTextAlignment), typeof(TextAlignment), typeof(MarkdownView), TextAlignment.Start,
            propertyChanged: (b, _, _) => ((MarkdownView)b).Render());

    private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().Build();

    public string MarkdownText
    {
        get => (string)GetValue(MarkdownTextProperty);
        set => SetValue(MarkdownTextProperty, value);
    }

    public TextAlignment TextHorizontalTextAlignment
    {
        get => (TextAlignment)GetValue(TextHorizontalTextAlignmentProperty);
        set => SetValue(TextHorizontalTextAlignmentProperty, value);
    }

    private void Render()
    {
        var stack = new VerticalStackLayout { Spacing = 6 };
        foreach (var block in Markdig.Markdown.Parse(MarkdownText ?? string.Empty, Pipeline))
            AddBlock(stack, block, string.Empty);
        Content = stack;
    }

    private void AddBlock(VerticalStackLayout stack, Block block, string prefix)
    {
        switch (block)
        {
            case HeadingBlock heading:
                stack.Add(NewLabel(prefix, heading.Inline, FontAttributes.Bold, 24 - 2 * heading.Level));
                break;
            case ParagraphBlock paragraph:
                stack.Add(NewLabel(prefix, paragraph.Inline, FontAttributes.None, 14));
                break;
            case CodeBlock code:
                stack.Add(new Label { Text = prefix + code.Lines.ToString(), FontFamily = "monospace", HorizontalTextAlignment = TextHorizontalTextAlignment });
                break;
            case ListBlock list:
                var number = int.TryParse(list.OrderedStart, out var start) ? start : 1;
                foreach (var item in list.OfType<ListItemBlock>())
                {
                    var bullet = list.IsOrdered ? $"{number++}{list.OrderedDelimiter} " : "• ";
                    var first = true;
                    foreach (var child in item)
                    {
                        AddBlock(stack, child, prefix + (first ? bullet : new string(' ', bullet.Length)));
                        first = false;
                    }
                }
                break;
            case ThematicBreakBlock:
                stack.Add(new BoxView { HeightRequest = 1, Color = Colors.Gray });
                break;
            case ContainerBlock container:
                foreach (var child in container)
                    AddBlock(stack, child, prefix);
                break;
            case LeafBlock leaf:
                stack.Add(new Label { Text = prefix + leaf.Lines.ToString(), HorizontalTextAlignment = TextHorizontalTextAlignment });
                break;
        }
    }

    private Label NewLabel(string prefix, ContainerInline? inline, FontAttributes attributes, double size)
    {
        var text = new FormattedString();
        if (prefix.Length > 0)
            text.Spans.Add(new Span { Text = prefix });
        if (inline is not null)
            AddInlines(text, inline, attributes);
        return new Label { FormattedText = text, FontSize = size, HorizontalTextAlignment = TextHorizontalTextAlignment };
    }

    private static void AddInlines(FormattedString text, ContainerInline container, FontAttributes attributes)
    {
        foreach (var inline in container)
        {
            switch (inline)
            {
                case LiteralInline literal:
                    text.Spans.Add(new Span { Text = literal.Content.ToString(), FontAttributes = attributes });
                    break;
                case CodeInline codeInline:
                    text.Spans.Add(new Span { Text = codeInline.Content, FontFamily = "monospace" });
                    break;
                case LineBreakInline:
                    text.Spans.Add(new Span { Text = "\n" });
                    break;
                case EmphasisInline emphasis:
                    AddInlines(text, emphasis, attributes | (emphasis.DelimiterCount >= 2 ? FontAttributes.Bold : FontAttributes.Italic));
                    break;
                // Links and images reach this case and become plain text spans, with no tap
                // handling and no picture, unlike the library's control.
                case ContainerInline inner:
                    AddInlines(text, inner, attributes);
                    break;
                case HtmlInline html:
                    text.Spans.Add(new Span { Text = html.Tag, FontAttributes = attributes });
                    break;
            }
        }
    }
}
