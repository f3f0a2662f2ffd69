namespace Syncfusion.Maui.PdfViewer
{
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Handlers;
    using Microsoft.Maui.Platform;
#if WINDOWS
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Input;
    using WinRT.Interop;
#endif

    /// <summary>
    /// A custom text box control which does not allow text predictions.
    /// This control is based on the Editor control.
    /// </summary>
    internal class CustomizedEditor : Editor
    {
        /// <summary>
        /// Gets or sets a value indicating whether the text inside the editor should be selected when focused.
        /// </summary>
        internal bool SelectAllOnFocus
        {
            get; set;
        } = true;

        internal CustomizedEditor()
        {
            IsSpellCheckEnabled = false;
            IsTextPredictionEnabled = false;
        }
        
#if WINDOWS
        /// <summary>
        /// Occurs when the handler for this CustomizedEditor changes.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            // The flag is read only when the handler changes, so setting it afterwards does not
            // affect a text box that already has the select-all behaviour.
            if (SelectAllOnFocus)
            {
                if (Handler != null)
                {
                    // Any handler that is not an EditorHandler gives null here, and then no focus
                    // hook is attached.
                    var platformHandler = Handler as EditorHandler;

                    if (platformHandler != null)
                    {
                        var textBox = platformHandler.PlatformView;

                        // Selecting on focus means the first keystroke after focusing replaces the
                        // whole existing text.
                        textBox.GotFocus += (s, e) =>
                        {
                            textBox.SelectAll();
                        };
                    }
                }
            }

            base.OnHandlerChanged();
        }
#endif

    }
}
