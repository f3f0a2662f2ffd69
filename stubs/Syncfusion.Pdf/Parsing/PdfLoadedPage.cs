// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedPage and PdfLoadedPageCollection: the pages of a loaded document and
// the annotations of each.
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    public partial class PdfLoadedPage : PdfPageBase
    {
        private PdfLoadedAnnotationCollection? m_annotations;

        internal PdfLoadedPage(PdfLoadedDocument document, int index)
            : base(document, index)
        {
        }

        public PdfLoadedAnnotationCollection Annotations
        {
            get
            {
                lock (this.Document.SyncRoot)
                {
                    return this.m_annotations ??= new PdfLoadedAnnotationCollection(this, PdfAnnotationReader.Read(this));
                }
            }
        }

        /// <summary>
        /// The annotations when they were asked for, else null: saving has then nothing of the page's to write.
        /// </summary>
        internal PdfLoadedAnnotationCollection? ReadAnnotations => this.m_annotations;
    }

    /// <summary>
    /// Pages can only be read through this stub's collection: it has no Add, Insert or RemoveAt,
    /// while Syncfusion's PdfLoadedPageCollection can add and remove pages of a loaded document.
    /// </summary>
    public class PdfLoadedPageCollection : IEnumerable<PdfPageBase>
    {
        private readonly PdfLoadedDocument m_document;

        private readonly PdfLoadedPage?[] m_pages;

        internal PdfLoadedPageCollection(PdfLoadedDocument document, int count)
        {
            this.m_document = document;
            this.m_pages = new PdfLoadedPage?[count];
        }

        public int Count => this.m_pages.Length;

        public PdfPageBase this[int index]
        {
            get
            {
                lock (this.m_document.SyncRoot)
                {
                    return this.m_pages[index] ??= new PdfLoadedPage(this.m_document, index);
                }
            }
        }

        internal IEnumerable<PdfLoadedPage> Created => this.m_pages.OfType<PdfLoadedPage>();

        public IEnumerator<PdfPageBase> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
