/*
 * Builds a one-page PDF with PDFsharp whose catalog points to an AcroForm, and hands back the page
 * and the field dictionaries so tests can set more entries before saving. The constructor makes
 * the page with an empty /Annots array, a Helvetica font resource named F1, a content stream from
 * the given text, and the form's /Fields array. Widget adds each widget annotation to the page's
 * /Annots, and Field adds each field to /Fields. A widget must be made before it is passed to
 * Field, because Field links it through its indirect reference.
 */
using PdfSharp.Pdf;

namespace SyncfusionPdfForms.Tests
{
    /// <summary>
    /// Makes the PDFs of the tests with PDFsharp: a page of text in Helvetica and an AcroForm of fields.
    /// </summary>
    internal sealed class FormPdf
    {
        private readonly PdfDocument m_document = new PdfDocument();

        /// <summary>
        /// The AcroForm's /Fields array; only fields go in, never the kid widgets of a parent
        /// field.
        /// </summary>
        private readonly PdfArray m_fields;

        internal FormPdf(string text = "")
        {
            this.Page = this.m_document.AddPage();
            // Widget appends to this array, so it must exist before any widget is made.
            this.Page.Elements["/Annots"] = new PdfArray(this.m_document);
            var font = new PdfDictionary(this.m_document);
            font.Elements.SetName("/Type", "/Font");
            font.Elements.SetName("/Subtype", "/Type1");
            font.Elements.SetName("/BaseFont", "/Helvetica");
            var fonts = new PdfDictionary(this.m_document);
            fonts.Elements["/F1"] = font;
            this.Page.Resources.Elements["/Font"] = fonts;
            // The text is raw content-stream operators, such as BT ... Tj ET, which may use the F1
            // font.
            this.Page.Contents.AppendContent().CreateStream(System.Text.Encoding.ASCII.GetBytes(text));
            this.m_fields = new PdfArray(this.m_document);
            var form = new PdfDictionary(this.m_document);
            form.Elements["/Fields"] = this.m_fields;
            // The form dictionary becomes an indirect object so that the catalog can refer to it
            // by Reference.
            this.m_document.Internals.AddObject(form);
            this.m_document.Internals.Catalog.Elements["/AcroForm"] = form.Reference;
        }

        internal PdfPage Page { get; }

        /// <summary>
        /// Adds a field; with a rectangle it is its own widget on the page, else a parent of the widgets given.
        /// </summary>
        internal PdfDictionary Field(string name, string type, double[]? rectangle, params PdfDictionary[] widgets)
        {
            // With a rectangle the field and its widget are one dictionary, which Widget has
            // already added to the page's annotations.
            PdfDictionary field = rectangle != null ? this.Widget(rectangle) : new PdfDictionary(this.m_document);
            field.Elements.SetString("/T", name);
            field.Elements.SetName("/FT", type);
            if (rectangle == null)
            {
                // The field must be an indirect object before its Reference is written into each
                // kid's /Parent.
                this.m_document.Internals.AddObject(field);
                var kids = new PdfArray(this.m_document);
                foreach (PdfDictionary widget in widgets)
                {
                    widget.Elements["/Parent"] = field.Reference;
                    kids.Elements.Add(widget.Reference!);
                }

                field.Elements["/Kids"] = kids;
            }

            this.m_fields.Elements.Add(field.Reference!);
            return field;
        }

        /// <summary>
        /// A widget annotation on the page; with an "on" state, a check box's or radio button's in that state or off.
        /// </summary>
        internal PdfDictionary Widget(double[] rectangle, string? onState = null, bool on = false)
        {
            var widget = new PdfDictionary(this.m_document);
            widget.Elements.SetName("/Type", "/Annot");
            widget.Elements.SetName("/Subtype", "/Widget");
            // The rectangle is [left, bottom, right, top] in PDF user space, with y counting up
            // from the bottom.
            widget.Elements["/Rect"] = new PdfArray(this.m_document, rectangle.Select(value => (PdfItem)new PdfReal(value)).ToArray());
            widget.Elements["/P"] = this.Page.Reference;
            if (onState != null)
            {
                var states = new PdfDictionary(this.m_document);
                // The normal-appearance dictionary names the two states, the on state and Off;
                // their appearances are left as empty dictionaries.
                states.Elements["/" + onState] = new PdfDictionary(this.m_document);
                states.Elements["/Off"] = new PdfDictionary(this.m_document);
                var appearance = new PdfDictionary(this.m_document);
                appearance.Elements["/N"] = states;
                widget.Elements["/AP"] = appearance;
                // /AS picks the current state, which a loader reads as checked or selected.
                widget.Elements.SetName("/AS", on ? "/" + onState : "/Off");
            }

            this.m_document.Internals.AddObject(widget);
            // The page's /Annots lists every widget, including kids whose field is only a parent.
            this.Page.Elements.GetArray("/Annots")!.Elements.Add(widget.Reference!);
            return widget;
        }

        internal MemoryStream Save()
        {
            var stream = new MemoryStream();
            this.m_document.Save(stream, false);
            // Rewound so that a loader reads from the start.
            stream.Position = 0;
            return stream;
        }
    }
}
