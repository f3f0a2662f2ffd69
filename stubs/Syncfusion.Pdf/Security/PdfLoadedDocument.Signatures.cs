// Part of the Syncfusion.Pdf stand-in's PdfLoadedDocument (see Parsing/PdfLoadedDocument.cs): after the document's bytes
// are written, the signatures made on this save are completed (byte range and CMS signature), and a signed document that
// was not changed is written as it was loaded; one that was changed keeps its signed bytes and gets the change appended
// as an incremental update, so that its signatures stay valid.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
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
            bool signed = this.Form is PdfLoadedForm loadedForm && loadedForm.Fields.Items.OfType<PdfLoadedSignatureField>().Any(field => field.IsSigned);
            if (this.SignaturesToComplete.Count > 0 || (signed && !this.Reader.IsEncrypted && !this.IsSignedAsLoaded()))
            {
                stream.Position = 0;
                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                byte[] bytes = signed && !this.Reader.IsEncrypted ? this.AppendAsUpdate(copy.ToArray()) : copy.ToArray();
                stream.SetLength(0);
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
        /// The loaded bytes followed by an incremental update holding every object of the document as written anew,
        /// numbered after the loaded ones, with a cross-reference section and a trailer that points back to the loaded
        /// one's.
        /// </summary>
        private byte[] AppendAsUpdate(byte[] written)
        {
            string original = Encoding.Latin1.GetString(this.Bytes);
            string text = Encoding.Latin1.GetString(written);
            int shift = Regex.Matches(original, @"/Size\s+(\d+)").Select(match => int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max();
            string Renumber(string part) => Regex.Replace(part, @"(?<![\d.])(\d+)(\s+\d+\s+(?:R(?![A-Za-z])|obj))", match => (int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) + shift).ToString(CultureInfo.InvariantCulture) + match.Groups[2].Value);
            int xref = int.Parse(Regex.Match(text, @"startxref\s+(\d+)", RegexOptions.RightToLeft).Groups[1].Value, CultureInfo.InvariantCulture);
            var starts = Regex.Matches(text.Substring(0, xref), @"(?<=^|[\r\n])(\d+)\s+0\s+obj\b").Select(match => (Number: int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), Offset: match.Index)).ToList();
            var update = new StringBuilder(original.EndsWith('\n') ? string.Empty : "\n");
            var offsets = new SortedDictionary<int, int>();
            for (int i = 0; i < starts.Count; i++)
            {
                string item = text.Substring(starts[i].Offset, (i + 1 < starts.Count ? starts[i + 1].Offset : xref) - starts[i].Offset);
                var stream = Regex.Match(item, @">>\s*stream\r?\n");
                int end = item.LastIndexOf("endstream", StringComparison.Ordinal);
                offsets[starts[i].Number + shift] = original.Length + update.Length;
                update.Append(stream.Success && end > stream.Index
                    ? Renumber(item.Substring(0, stream.Index + stream.Length)) + item.Substring(stream.Index + stream.Length, end - stream.Index - stream.Length) + item.Substring(end)
                    : Renumber(item));
            }

            string trailer = text.Substring(text.IndexOf("trailer", xref, StringComparison.Ordinal));
            trailer = Renumber(trailer.Substring(0, trailer.IndexOf("startxref", StringComparison.Ordinal)));
            int previous = int.Parse(Regex.Match(original, @"startxref\s+(\d+)", RegexOptions.RightToLeft).Groups[1].Value, CultureInfo.InvariantCulture);
            int size = offsets.Keys.DefaultIfEmpty(shift).Max() + 1;
            trailer = Regex.Replace(trailer, @"/Size\s+\d+", "/Size " + size + " /Prev " + previous);
            int start = original.Length + update.Length;
            update.Append("xref\n0 1\n0000000000 65535 f \n").Append(offsets.Keys.First()).Append(' ').Append(offsets.Count).Append('\n');
            foreach (int offset in offsets.Values)
            {
                update.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }

            update.Append(trailer).Append("startxref\n").Append(start).Append("\n%%EOF\n");
            return this.Bytes.Concat(Encoding.Latin1.GetBytes(update.ToString())).ToArray();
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
