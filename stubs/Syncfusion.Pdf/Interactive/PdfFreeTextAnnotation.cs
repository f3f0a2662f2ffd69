// Stands in for Syncfusion.Pdf.Interactive.PdfFreeTextAnnotation: a new text box (/FreeText) whose text is drawn in a
// standard font, in its text colour, on its colour, inside its border.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfFreeTextAnnotation : PdfAnnotation
    {
        public PdfFreeTextAnnotation(RectangleF rectangle)
            : base("FreeText", rectangle)
        {
        }

        public PdfColor BorderColor
        {
            get => this.BorderColorValue;
            set => this.Set(ref this.BorderColorValue, value);
        }

        public PdfFont? Font
        {
            get => this.FontValue;
            set => this.Set(ref this.FontValue, value);
        }

        /// <summary>
        /// The text shown in the box.
        /// </summary>
        public string? MarkupText
        {
            get => this.MarkupTextValue;
            set => this.Set(ref this.MarkupTextValue, value);
        }

        public PdfAnnotationRotateAngle Rotate
        {
            get => this.RotateValue;
            set => this.Set(ref this.RotateValue, value);
        }

        /// <summary>
        /// The colour of the text.
        /// </summary>
        public PdfColor TextMarkupColor
        {
            get => this.TextColorValue;
            set => this.Set(ref this.TextColorValue, value);
        }
    }
}
