using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An undoable change of a property of a form field widget: undo gives the widget its old value, redo its new one.
    /// </summary>
    internal class FormWidgetEditCommand : IChangeCommand
    {
        private readonly FormWidgetChangeRecord change;

        internal FormWidgetEditCommand(FormWidgetChangeRecord change)
        {
            this.change = change;
        }

        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        public void Redo()
        {
            this.SetPropertyValue(this.change.NewValue);
        }

        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Undo()
        {
            this.SetPropertyValue(this.change.OldValue);
        }

        /// <summary>
        /// Sets the recorded property of the widget; a value of another type than the property's is not applied.
        /// </summary>
        private void SetPropertyValue(object? value)
        {
            Widget widget = this.change.FieldWidget;
            switch (this.change.PropertyName)
            {
                case nameof(Widget.BackgroundColor) when value is Color color:
                    widget.BackgroundColor = color;
                    break;
                case nameof(Widget.BorderColor) when value is Color color:
                    widget.BorderColor = color;
                    break;
                case nameof(Widget.ForegroundColor) when value is Color color:
                    widget.ForegroundColor = color;
                    break;
                case nameof(Widget.BorderWidth) when value is float width:
                    widget.BorderWidth = width;
                    break;
            }
        }
    }
}
