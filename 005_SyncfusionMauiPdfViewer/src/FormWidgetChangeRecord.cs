/*
 * Holds one widget's old and new values together with the optional name of the changed property;
 * only the values and the name can be reassigned after construction.
 */
namespace Syncfusion.Maui.PdfViewer
{
    internal class FormWidgetChangeRecord
    {
        internal FormWidgetChangeRecord(Widget fieldWidget, object? oldValue, object? newValue, string? propertyName)
        {
            this.FieldWidget = fieldWidget;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.PropertyName = propertyName;
        }

        internal Widget FieldWidget { get; }

        internal object? OldValue { get; set; }

        internal object? NewValue { get; set; }

        internal string? PropertyName { get; set; }
    }
}
