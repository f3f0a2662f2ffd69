namespace Syncfusion.Maui.PdfViewer
{
    using Microsoft.Maui.Handlers;
#if WINDOWS
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Input;
#endif

    /// <summary>
    /// A custom text box control which does not allow text predictions.
    /// This control is based on the Entry control.
    /// </summary>
    internal class CustomizedEntry : Microsoft.Maui.Controls.Entry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomizedEntry"/> class.
        /// </summary>
        internal CustomizedEntry()
        {
            IsSpellCheckEnabled = false;
            IsTextPredictionEnabled = false;
        }

        /// <summary>
        /// Gets or sets the keyboard height.
        /// </summary>
        internal int KeyboardHeight { get; set; }

#if WINDOWS
        /// <summary>
        /// Occurs when the handler for this CustomizedEntry changes.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            // Unlike CustomizedEditor, there is no opt-out flag here, so every attached handler
            // gets select-on-focus and the Escape handling.
            if (Handler != null)
            {
                var platformHandler = Handler as EntryHandler;

                if (platformHandler != null)
                {
                    var textBox = platformHandler.PlatformView;

                    textBox.GotFocus += (s, e) =>
                    {
                        textBox.SelectAll();
                    };

                    // KeyDown is hooked on the native text box because Escape does not reach the
                    // cross-platform Entry as an event.
                    textBox.KeyDown += OnWindowsKeyDown;
                }
            }
            base.OnHandlerChanged();
        }

        private void OnWindowsKeyDown(object? sender, KeyRoutedEventArgs e)
        {
            // Escape only removes focus; the text is kept as typed.
            if(e.Key == Windows.System.VirtualKey.Escape)
            {
                Unfocus();
                // Marking the key handled stops Escape from routing on to parent elements.
                e.Handled = true;
            }
        }
#endif
    }
}
