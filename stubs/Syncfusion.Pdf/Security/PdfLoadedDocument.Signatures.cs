// Part of the Syncfusion.Pdf stand-in's PdfLoadedDocument (see Parsing/PdfLoadedDocument.cs): after the document's bytes
// are written, the signatures made on this save are completed (byte range and CMS signature), and a signed document that
// was not changed is written as it was loaded, so that its signatures stay valid.
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Security;

namespace Syncfusion.Pdf.Parsing
{
    public partial class PdfLoadedDocument
    {
        /// <summary>
        /// The signatures written on the current save, whose byte ranges and values are filled in once it is written.
        /// </summary>
        internal List<PdfSignature> SignaturesToComplete { get; } = new List<PdfSignature>();

        /// <summary>
        /// Called by Save once the document is written to the stream (from its start).
        /// </summary>
        partial void OnSaved(Stream stream);

        partial void OnSaved(Stream stream)
        {
            if (this.SignaturesToComplete.Count > 0)
            {
                stream.Position = 0;
                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                byte[] bytes = copy.ToArray();
                foreach (PdfSignature signature in this.SignaturesToComplete)
                {
                    signature.Complete(bytes);
                }

                this.SignaturesToComplete.Clear();
                stream.Position = 0;
                stream.Write(bytes);
                stream.Position = 0;
            }
            else if (this.IsSignedAsLoaded())
            {
                stream.SetLength(0);
                stream.Write(this.Bytes);
                stream.Position = 0;
            }
        }

        /// <summary>
        /// True when the document holds signed fields and nothing of it was changed since it was loaded: no field, no
        /// redaction and no annotation.
        /// </summary>
        private bool IsSignedAsLoaded()
        {
            if (this.Form is not PdfLoadedForm form || !form.Fields.Items.OfType<PdfLoadedSignatureField>().Any(field => field.IsSigned) || form.IsChanged || this.AppliedRedactions.Count > 0)
            {
                return false;
            }

            static bool IsChanged(PdfAnnotation annotation) => annotation.AnnotsIndex == null || annotation.IsModified || annotation.Flatten || annotation.Comments.Removed.Count > 0 || annotation.Comments.Any(IsChanged);
            return !this.Pages.Created.Any(page => page.ReadAnnotations is PdfLoadedAnnotationCollection annotations && (annotations.Removed.Count > 0 || annotations.Any(IsChanged)));
        }
    }
}
