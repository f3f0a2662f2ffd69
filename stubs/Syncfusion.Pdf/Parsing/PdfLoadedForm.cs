// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedForm and PdfLoadedFormFieldCollection: a document's interactive form
// (AcroForm, read by PdfPig) and its fields. The field types are written in the form-field files of this stand-in:
// they fill the collection in LoadFields and write themselves back in PdfLoadedDocument.OnSaving.
using UglyToad.PdfPig.AcroForms;

namespace Syncfusion.Pdf.Parsing
{
    public partial class PdfLoadedForm
    {
        internal PdfLoadedForm(PdfLoadedDocument document, AcroForm form)
        {
            this.Document = document;
            this.LoadFields(form);
        }

        public PdfLoadedFormFieldCollection Fields { get; } = new PdfLoadedFormFieldCollection();

        internal PdfLoadedDocument Document { get; }

        /// <summary>
        /// Adds a field object for each field of the form to <see cref="Fields"/>.
        /// </summary>
        partial void LoadFields(AcroForm form);
    }

    public class PdfLoadedFormFieldCollection : System.Collections.IEnumerable
    {
        internal List<object> Items { get; } = new List<object>();

        public System.Collections.IEnumerator GetEnumerator() => this.Items.GetEnumerator();
    }
}
