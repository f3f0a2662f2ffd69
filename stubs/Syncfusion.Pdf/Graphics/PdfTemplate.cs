// Stands in for Syncfusion.Pdf.Graphics.PdfTemplate: a canvas of a given size whose drawing becomes a form XObject
// (an appearance) when the document is saved.
using PdfSharp.Pdf;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfTemplate
    {
        internal PdfTemplate(float width, float height)
        {
            this.Size = new SizeF(width, height);
            this.Graphics = new PdfGraphics();
        }

        public PdfGraphics Graphics { get; }

        public SizeF Size { get; }

        /// <summary>
        /// The drawing as a form XObject whose box is the template, (0, 0) to its size.
        /// </summary>
        internal PdfDictionary CreateForm(PdfSharp.Pdf.PdfDocument document, double[]? matrix = null)
        {
            var builder = new PdfContentBuilder();
            this.Graphics.WriteTo(builder, this.Size.Height);
            return builder.CreateForm(document, 0, 0, this.Size.Width, this.Size.Height, matrix);
        }
    }
}
