// Stands in for Syncfusion.Pdf.Interactive.PdfPopupAnnotation, PdfPopupIcon and the reply collections
// PdfPopupAnnotationCollection and PdfLoadedPopupAnnotationCollection: a sticky note (a PDF text annotation, /Text)
// with its icon, also used for the replies to an annotation.
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>
    /// The icons of PDF text annotations (/Name); a loaded sticky note's icon is one of these.
    /// </summary>
    public enum PdfPopupIcon
    {
        Note,
        Comment,
        Help,
        Insert,
        Key,
        NewParagraph,
        Paragraph,
    }

    public class PdfPopupAnnotation : PdfAnnotation
    {
        public PdfPopupAnnotation()
            : this(RectangleF.Empty)
        {
        }

        public PdfPopupAnnotation(RectangleF rectangle)
            : base("Text", rectangle)
        {
        }

        /// <summary>
        /// The icon, written by its name: a <see cref="PdfPopupIcon"/> or an icon enumeration of the same names.
        /// </summary>
        public Enum? Icon
        {
            get => this.IconValue;
            set => this.Set(ref this.IconValue, value);
        }
    }

    public class PdfPopupAnnotationCollection : IEnumerable<PdfAnnotation>
    {
        private readonly PdfAnnotation m_owner;

        internal PdfPopupAnnotationCollection(PdfAnnotation owner)
        {
            this.m_owner = owner;
        }

        public int Count => this.Items.Count;

        internal List<PdfAnnotation> Items { get; } = new List<PdfAnnotation>();

        /// <summary>
        /// Replies read from the file and removed since: saving deletes them.
        /// </summary>
        internal List<PdfAnnotation> Removed { get; } = new List<PdfAnnotation>();

        public PdfAnnotation this[int index] => this.Items[index];

        public void Add(PdfPopupAnnotation annotation)
        {
            this.Items.Add(annotation);
            this.m_owner.MarkModified();
        }

        public void Remove(PdfAnnotation annotation)
        {
            if (this.Items.Remove(annotation))
            {
                if (annotation.AnnotsIndex != null)
                {
                    this.Removed.Add(annotation);
                }

                this.m_owner.MarkModified();
            }
        }

        public IEnumerator<PdfAnnotation> GetEnumerator() => this.Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public class PdfLoadedPopupAnnotationCollection : PdfPopupAnnotationCollection
    {
        internal PdfLoadedPopupAnnotationCollection(PdfAnnotation owner)
            : base(owner)
        {
        }
    }
}
