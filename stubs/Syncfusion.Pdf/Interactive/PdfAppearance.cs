// Stands in for Syncfusion.Pdf.Interactive.PdfAppearance: the normal appearance of an annotation or signature field,
// a template drawn on.
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfAppearance
    {
        internal PdfAppearance(PdfTemplate normal)
        {
            this.Normal = normal;
        }

        public PdfTemplate Normal { get; }
    }
}
