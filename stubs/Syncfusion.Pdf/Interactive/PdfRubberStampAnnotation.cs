// Stands in for Syncfusion.Pdf.Interactive.PdfRubberStampAnnotation: a new stamp (/Stamp), either a standard one named
// by its icon or a custom one drawn on its appearance.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfRubberStampAnnotation : PdfAnnotation
    {
        public PdfRubberStampAnnotation(RectangleF rectangle)
            : base("Stamp", rectangle)
        {
            this.AppearanceValue = new PdfAppearance(new PdfTemplate(rectangle.Width, rectangle.Height));
        }

        /// <summary>
        /// The normal appearance, a template the size of the stamp.
        /// </summary>
        public PdfAppearance Appearance => this.AppearanceValue!;

        /// <summary>
        /// The standard stamp, written by its name (Approved, Draft, Confidential ...).
        /// </summary>
        public Enum? Icon
        {
            get => this.IconValue;
            set => this.Set(ref this.IconValue, value);
        }

        public PdfAnnotationRotateAngle Rotate
        {
            get => this.RotateValue;
            set => this.Set(ref this.RotateValue, value);
        }
    }
}
