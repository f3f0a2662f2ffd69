/*
 * Single-line entry for a text form field. When the widget's field is a TextFormField, the
 * constructor copies its alignment, password mode, text, length limit and page-scaled font size,
 * and binds the text colour to the widget's foreground colour. Typed text flows only into the
 * field's IntermediateText. Dispose detaches that flow.
 */
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Entry = Microsoft.Maui.Controls.Entry;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a single-line text input view.
    /// </summary>
    internal class UISingleLineTextInputView : Entry
    {
        private TextFormField? textField;

        #region Constructor       

        internal UISingleLineTextInputView(Widget fieldItem)
        {
            if (fieldItem.Field is TextFormField field)
            {
                this.textField = field;
                this.BindingContext = fieldItem;
                // The binding names the widget as its source explicitly, so colour updates follow
                // the widget even if BindingContext later changes.
                this.SetBinding(Entry.TextColorProperty, Syncfusion.Maui.Core.Internals.BindingHelper.CreateBinding<Widget, Microsoft.Maui.Graphics.Color>("ForegroundColor", (widget) => widget.ForegroundColor, source: fieldItem));
                this.HorizontalTextAlignment = TextBoxWidgetView.GetTextAlignment(field.TextAlignment);
                this.IsPassword = field.IsPassword;
                // Text is copied once here, and later changes to the field's text are not pushed
                // into this entry.
                this.Text = field.Text;
                if (field.MaxLength > 0)
                {
                    this.MaxLength = field.MaxLength;
                }
                this.Margin = 0;
                // For example, a font size of 10 at multiplier 2 gives 20.
                this.FontSize = field.FontSize * field.PageSizeMultiplier;
                this.IsSpellCheckEnabled = false;
                this.IsTextPredictionEnabled = false;
                this.TextChanged += UISingleLineTextInputView_TextChanged;
                this.VerticalTextAlignment = TextAlignment.Center;
            }
        }

        private void FormItem_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ForegroundColor")
            {
                if (sender is Widget widget)
                {
                    this.TextColor = widget.ForegroundColor;
                }
            }
        }

        #endregion

        #region Internal Methods

        internal void Dispose()
        {
            // Once detached and cleared, typing no longer reaches the field.
            this.TextChanged -= UISingleLineTextInputView_TextChanged;
            this.textField = null;
        }

        #endregion

        #region Private Methods   

        private void UISingleLineTextInputView_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (this.textField != null)
            {
                this.textField.IntermediateText = e.NewTextValue;
            }
        }

        #endregion
    }
}
