using System;
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Entry = Microsoft.Maui.Controls.Entry;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Windows entry for a text form field. It takes colour, alignment, font size, password mode
    /// and length limit from the field. On multiline fields the native text box wraps and accepts
    /// Return.
    /// </summary>
    internal class TextInputView : Entry
    {
        #region Fields

        private Widget? textFieldWidget;
        private TextFormField? textField;

        #endregion

        #region Constructor

        internal TextInputView(Widget fieldWidget)
        {
            // If the field is not a TextFormField, the entry keeps its defaults and does not track
            // text.
            if (fieldWidget.Field is TextFormField field)
            {
                this.textField = field;
                this.BindingContext = fieldWidget;
                this.SetBinding(Entry.TextColorProperty, Syncfusion.Maui.Core.Internals.BindingHelper.CreateBinding<Widget, Microsoft.Maui.Graphics.Color>("ForegroundColor", (widget) => widget.ForegroundColor));
                this.HorizontalTextAlignment = TextBoxWidgetView.GetTextAlignment(field.TextAlignment);
                this.textFieldWidget = fieldWidget;
                // Font size scales with the page. For example, 12 at multiplier 1.5 gives 18.
                this.FontSize = field.FontSize * this.textFieldWidget.Field.PageSizeMultiplier;
                this.TextChanged += TextInputView_TextChanged;
                this.Completed += TextInputView_Completed;
                this.IsPassword = field.IsPassword;
                // A MaxLength of zero or less is treated as no limit, and the Entry default is
                // kept.
                if (field.MaxLength > 0)
                {
                    this.MaxLength = field.MaxLength;
                }
                this.Margin = 0;
                this.IsSpellCheckEnabled = false;
                this.IsTextPredictionEnabled = false;
                this.VerticalTextAlignment = field.IsMultiLine ? TextAlignment.Start : TextAlignment.Center;
            }
        }

        #endregion

        #region Private methods

        private void TextInputView_Completed(object? sender, EventArgs e)
        {
            this.Unfocus();
        }

        private void TextInputView_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (this.textField != null)
            {
                // Live text goes to IntermediateText only. The field's Text is set when the owning
                // view loses focus.
                this.textField.IntermediateText = e.NewTextValue;
            }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Native styling is applied here because the native text box exists only once a handler is
        /// attached. The field's text is loaded at the same point.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            if (this.Handler != null)
            {
#if WINDOWS
                if (this.Handler is Microsoft.Maui.Handlers.EntryHandler platformEntry)
                {
                    if (this.textField != null && this.textField.IsMultiLine)
                    {
                        platformEntry.PlatformView.TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap;
                        platformEntry.PlatformView.AcceptsReturn = true;
                    }
                    platformEntry.PlatformView.Padding = new Microsoft.UI.Xaml.Thickness(0);
                    // A transparent background lets the widget's colour show through.
                    platformEntry.PlatformView.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));
                    platformEntry.PlatformView.CornerRadius = new Microsoft.UI.Xaml.CornerRadius(0);
                }
#endif

                if (this.textField != null)
                {
                    this.Text = textField.Text;
                }
            }
        }

        private void ClearListeners()
        {
        }

        #endregion

        #region Internal methods

        internal void Dispose()
        {
            this.textFieldWidget = null;
            this.textField = null;
            this.TextChanged -= TextInputView_TextChanged;
            ClearListeners();
        }

        #endregion
    }
}
