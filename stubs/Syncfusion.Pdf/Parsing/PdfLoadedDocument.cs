// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedDocument: a PDF read from a stream, with a password when it is
// encrypted. PdfPig reads it (pages, text, annotations, outline, form); Save writes the original document with the
// changes made here (annotations; form fields and signatures through the hooks of their files) through PDFsharp.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Interactive;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.AcroForms;
using UglyToad.PdfPig.Exceptions;

namespace Syncfusion.Pdf.Parsing
{
    public partial class PdfLoadedDocument : IDisposable
    {
        /// <summary>
        /// The message of the exception a missing or wrong password raises; the viewer tells the two apart by it.
        /// </summary>
        internal const string InvalidPasswordMessage = "Can't open an encrypted document. The password is invalid.";

        private PdfBookmarkBase? m_bookmarks;

        private PdfLoadedForm? m_form;

        private bool m_isFormRead;

        public PdfLoadedDocument(Stream file)
            : this(file, null)
        {
        }

        /// <summary>
        /// Reads the whole stream, from its start when it can seek.
        /// </summary>
        /// <exception cref="UnauthorizedAccessException">The document is encrypted and the password opens it not.</exception>
        public PdfLoadedDocument(Stream file, string? password)
        {
            if (file.CanSeek)
            {
                file.Position = 0;
            }

            using (var copy = new MemoryStream())
            {
                file.CopyTo(copy);
                this.Bytes = copy.ToArray();
            }

            this.Password = password;
            try
            {
                var options = new ParsingOptions();
                if (password != null)
                {
                    options.Password = password;
                }

                this.Reader = PdfDocument.Open(this.Bytes, options);
            }
            catch (PdfDocumentEncryptedException exception)
            {
                throw new UnauthorizedAccessException(InvalidPasswordMessage, exception);
            }

            this.Pages = new PdfLoadedPageCollection(this, this.Reader.NumberOfPages);
        }

        public PdfLoadedPageCollection Pages { get; }

        public int PageCount => this.Pages.Count;

        /// <summary>
        /// The outline: its top-level bookmarks, none when the document has no outline.
        /// </summary>
        public PdfBookmarkBase Bookmarks
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.m_bookmarks ??= new PdfBookmarkBase(this, this.Reader.TryGetBookmarks(out var bookmarks, false) ? bookmarks.Roots : Array.Empty<UglyToad.PdfPig.Outline.BookmarkNode>());
                }
            }
        }

        /// <summary>
        /// The interactive form, null when the document has none.
        /// </summary>
        public PdfLoadedForm? Form
        {
            get
            {
                lock (this.SyncRoot)
                {
                    if (!this.m_isFormRead)
                    {
                        this.m_isFormRead = true;
                        this.m_form = this.Reader.TryGetForm(out AcroForm form) ? new PdfLoadedForm(this, form) : null;
                    }

                    return this.m_form;
                }
            }
        }

        /// <summary>
        /// The original bytes of the document.
        /// </summary>
        internal byte[] Bytes { get; }

        internal string? Password { get; }

        internal PdfDocument Reader { get; }

        /// <summary>
        /// PdfPig reads from one thread at a time: every read takes this lock.
        /// </summary>
        internal object SyncRoot { get; } = new object();

        /// <summary>
        /// Finds the text on the page, line by line; the options match letter case when they name CaseSensitive or
        /// MatchCase. Each match gives the rectangle of its glyphs, on the page as shown, as the words' bounds are.
        /// </summary>
        public bool FindText(string text, int index, Enum options, out List<RectangleF> matchRect)
        {
            matchRect = new List<RectangleF>();
            if (string.IsNullOrEmpty(text) || index < 0 || index >= this.PageCount)
            {
                return false;
            }

            string[] names = options.ToString().Split(',', StringSplitOptions.TrimEntries);
            var comparison = names.Contains("CaseSensitive") || names.Contains("MatchCase") ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (TextLine line in this.Pages[index].GetLines())
            {
                List<TextGlyph> glyphs = line.WordCollection.SelectMany(word => word.Glyphs).ToList();
                string lineText = string.Concat(glyphs.Select(glyph => glyph.Text));
                for (int start = lineText.IndexOf(text, comparison); start >= 0; start = lineText.IndexOf(text, start + text.Length, comparison))
                {
                    matchRect.Add(TextWord.Union(glyphs.Skip(start).Take(text.Length).Select(glyph => glyph.Bounds)));
                }
            }

            return matchRect.Count > 0;
        }

        /// <summary>
        /// Writes the document with its changes to the stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            lock (this.SyncRoot)
            {
                using PdfSharp.Pdf.PdfDocument document = this.OpenForWriting();
                PdfAnnotationWriter.Write(this, document);
                this.OnSaving(document);
                document.Save(stream, false);
                this.OnSaved(stream);
            }
        }

        public void Dispose()
        {
            this.Reader.Dispose();
        }

        /// <summary>
        /// The files of the form fields, signatures and redactions write their changes here, before the document is saved.
        /// </summary>
        partial void OnSaving(PdfSharp.Pdf.PdfDocument document);

        /// <summary>
        /// The original document, opened by PDFsharp to be changed. PDFsharp changes an encrypted document only when
        /// opened with its owner password; opened with the user password (or none, when only an owner password
        /// restricts it), its pages are copied into a new document that the same password protects.
        /// </summary>
        private PdfSharp.Pdf.PdfDocument OpenForWriting()
        {
            try
            {
                return PdfReader.Open(new MemoryStream(this.Bytes, false), this.Password, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException) when (this.Reader.IsEncrypted)
            {
                using var source = PdfReader.Open(new MemoryStream(this.Bytes, false), this.Password, PdfDocumentOpenMode.Import);
                var copy = new PdfSharp.Pdf.PdfDocument();
                foreach (PdfSharp.Pdf.PdfPage page in source.Pages)
                {
                    copy.AddPage(page);
                }

                if (!string.IsNullOrEmpty(this.Password))
                {
                    copy.SecuritySettings.UserPassword = this.Password;
                }

                return copy;
            }
        }
    }
}
