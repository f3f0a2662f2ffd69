/*
 * WebView that turns MarkdownContent into HTML with Markdig whenever the property changes. The
 * HTML is wrapped in a right-to-left page that loads KaTeX and its auto-render script, which
 * typeset math delimiters in the browser.
 */
using Markdig;

namespace Obvolix.Controls
{
    public class MathMarkdownView : WebView
    {
        /// <summary>
        /// DisableHtml stops raw HTML in the Markdown from being emitted as markup. The pipeline is
        /// built once and shared by every instance.
        /// </summary>
        private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder()
            .DisableHtml()
            .Build();

        public static readonly BindableProperty MarkdownContentProperty =
            BindableProperty.Create(nameof(MarkdownContent), typeof(string), typeof(MathMarkdownView), string.Empty,
            propertyChanged: OnMarkdownContentChanged);

        public string MarkdownContent
        {
            get => (string)GetValue(MarkdownContentProperty);
            set => SetValue(MarkdownContentProperty, value);
        }

        private static void OnMarkdownContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (MathMarkdownView)bindable;
            view.LoadContent((string)newValue);
        }

        private void LoadContent(string markdown)
        {
            var html = GenerateHtml(markdown);
            var source = new HtmlWebViewSource { Html = html };
            Source = source;
        }

        private string GenerateHtml(string markdown)
        {
            // A null value renders as an empty body.
            var markdownContent = Markdown.ToHtml(markdown ?? string.Empty, Pipeline);

            // In this verbatim interpolated string, doubled braces produce literal braces for the
            // JavaScript object and doubled quotes produce a single quote. The sequence "\\["
            // produces two backslashes, which the JavaScript string literal reads as \[.
            return $@"<!DOCTYPE html>
<html dir=""rtl"">
<head>
    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
    <link rel='stylesheet' href='katex.min.css'>
    <script defer src='katex.min.js'></script>
    <script defer src='auto-render.min.js' 
            onload='renderMathInElement(document.body, {{
                delimiters: [
                    {{left: ""$$"", right: ""$$"", display: true}},
                    {{left: ""$"", right: ""$"", display: false}},
                    {{left: ""\\["", right: ""\\]"", display: true}},
                    {{left: ""\\("", right: ""\\)"", display: false}}
                ]
            }});'></script>
    <style>
    </style>
</head>
<body>
    {markdownContent}
</body>
</html>";
        }
    }
}
