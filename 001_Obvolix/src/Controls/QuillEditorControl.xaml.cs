using System.Web;

namespace Obvolix.Controls
{
    public partial class QuillEditorControl : ContentView
    {
        /// <summary>
        /// Set only while HtmlText is assigned from an editor message, so the property callback
        /// doesn't send the same HTML back into the page.
        /// </summary>
        private bool _isUpdatingFromNative = false;

        public static readonly BindableProperty HtmlTextProperty =
            BindableProperty.Create(
                nameof(HtmlText),
                typeof (string),
                typeof (QuillEditorControl),
                default (string),
                BindingMode.TwoWay,
                propertyChanged: OnHtmlTextChanged);

        public string HtmlText
        {
            get => (string)GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }

        public QuillEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When user updates the MAUI property in your XAML, push it into the WebView
        /// </summary>
        private static async void OnHtmlTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (QuillEditorControl)bindable;
            
            // If the change came from the WebView itself, don't push it back down (prevents infinite looping!)
            if (control._isUpdatingFromNative) return;

            // When user updates the MAUI property in your XAML, push it into the WebView
            string? htmlContent = newValue as string;
            if (htmlContent != null)
            {
                // Escapes quotes, backslashes and line breaks so the HTML fits inside the
                // single-quoted JavaScript string.
                string escapedHtml = HttpUtility.JavaScriptStringEncode(htmlContent);
                await control.EditorWebView.EvaluateJavaScriptAsync($"setHtmlContent('{escapedHtml}')");
            }
        }
        /// <summary>
        /// Values set before the page finished loading never reached setHtmlContent, so the current
        /// value is pushed again after every navigation.
        /// </summary>
        private async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Load the initial HTML string into Quill once the page is fully loaded
            if (!string.IsNullOrEmpty(HtmlText))
            {
                string escapedHtml = HttpUtility.JavaScriptStringEncode(HtmlText);
                await EditorWebView.EvaluateJavaScriptAsync($"setHtmlContent('{escapedHtml}')");
            }
        }
        private void OnWebViewNavigating(object? sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("quill://contentchanged"))
            {
                e.Cancel = true;

                // Extract the data from the URL query
                var uri = new Uri(e.Url);
                var queryParams = HttpUtility.ParseQueryString(uri.Query);
                string? updatedHtml = queryParams.Get("data");

                // Update without triggering OnHtmlTextChanged
                _isUpdatingFromNative = true;   
                // The property callback runs during this synchronous assignment while the flag is
                // still set, so clearing it afterwards is safe.
                HtmlText = updatedHtml;
                _isUpdatingFromNative = false;
            }
        }
    }
}
