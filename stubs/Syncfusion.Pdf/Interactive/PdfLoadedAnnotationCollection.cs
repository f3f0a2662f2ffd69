// Stands in for Syncfusion.Pdf.Interactive.PdfLoadedAnnotationCollection: the annotations of a loaded page, those
// read from the file (sticky note replies and pop-up windows are kept with the annotation they belong to) and those
// added since. Saving writes the additions, changes and removals.
namespace Syncfusion.Pdf.Interactive
{
    public class PdfLoadedAnnotationCollection : IEnumerable<PdfAnnotation>
    {
        private readonly Parsing.PdfLoadedPage m_page;

        private readonly List<PdfAnnotation> m_items;

        internal PdfLoadedAnnotationCollection(Parsing.PdfLoadedPage page, List<PdfAnnotation> items)
        {
            this.m_page = page;
            this.m_items = items;
            foreach (PdfAnnotation annotation in items)
            {
                annotation.Page = page;
            }
        }

        public int Count => this.m_items.Count;

        /// <summary>
        /// Annotations read from the file and removed since: saving deletes them.
        /// </summary>
        internal List<PdfAnnotation> Removed { get; } = new List<PdfAnnotation>();

        public PdfAnnotation this[int index] => this.m_items[index];

        public int Add(PdfAnnotation annotation)
        {
            this.Insert(this.m_items.Count, annotation);
            return this.m_items.Count - 1;
        }

        public void Insert(int index, PdfAnnotation annotation)
        {
            annotation.Page = this.m_page;
            this.m_items.Insert(index, annotation);
            this.Removed.Remove(annotation);
        }

        public void Remove(PdfAnnotation annotation)
        {
            if (this.m_items.Remove(annotation) && annotation.AnnotsIndex != null)
            {
                this.Removed.Add(annotation);
            }
        }

        public int IndexOf(PdfAnnotation annotation) => this.m_items.IndexOf(annotation);

        public IEnumerator<PdfAnnotation> GetEnumerator() => this.m_items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
