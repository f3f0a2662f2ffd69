using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Renders a signature form field and keeps the signature ink color in sync with the widget.
    /// </summary>
    internal class SignatureWidgetView : FormWidgetView
    {
        internal SignatureWidgetView(Widget widget) : base(widget)
        {
            widget.PropertyChanged += Widget_PropertyChanged;
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an ink signature follows the widget's ForegroundColor; other signature kinds
            // are left unchanged.
            if (e.PropertyName == "ForegroundColor" && Widget.Field is SignatureFormField signatureField && signatureField.Signature is InkAnnotation inkAnnotation)
                inkAnnotation.Color = Widget.ForegroundColor;
        }
    }
}
