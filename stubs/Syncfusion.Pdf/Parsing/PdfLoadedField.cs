// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedField: a field of a loaded document's interactive form. PdfPig reads the
// form (the field's kind, name, flags, value and widgets); the changes made here are written back through PDFsharp when
// the document is saved (ApplyTo, from PdfLoadedDocument.OnSaving).
using System.Globalization;
using System.Text;
using Syncfusion.Pdf.Graphics;
using UglyToad.PdfPig.AcroForms;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokens;
using PdfSharpArray = PdfSharp.Pdf.PdfArray;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public abstract class PdfLoadedField
    {
        /// <summary>
        /// The field flags (/Ff) of every kind of field: read only and required.
        /// </summary>
        private const int ReadOnlyFlag = 1;

        private const int RequiredFlag = 2;

        private readonly Dictionary<string, string> m_entries = new Dictionary<string, string>();

        private readonly HashSet<string> m_changedEntries = new HashSet<string>();

        private bool m_readOnly;

        internal PdfLoadedField(PdfLoadedForm form, string name, AcroFieldBase field)
        {
            this.Form = form;
            this.Name = name;
            this.Source = field;
            this.Flags = (int)GetNumber(form, field.Dictionary, "Ff");
            this.m_readOnly = (this.Flags & ReadOnlyFlag) != 0;
            this.Required = (this.Flags & RequiredFlag) != 0;
            foreach (var (key, value) in field.Dictionary.Data)
            {
                if (GetText(form, value) is string text)
                {
                    this.m_entries[key] = text;
                }
            }

            this.Widgets = FieldWidget.Read(form, field);
        }

        /// <summary>
        /// The fully qualified name: the partial names of the field and of its parents, joined by periods.
        /// </summary>
        public string? Name { get; }

        public bool Required { get; }

        public bool ReadOnly
        {
            get => this.m_readOnly;
            set
            {
                this.IsChanged |= this.m_readOnly != value;
                this.m_readOnly = value;
            }
        }

        /// <summary>
        /// The entries of the field's dictionary that hold text (strings, names and numbers), keys without the slash.
        /// </summary>
        public IReadOnlyDictionary<string, string> Dictionary => this.m_entries;

        /// <summary>
        /// Draws the field's appearance into its page's content and removes the field when the document is saved.
        /// </summary>
        public bool Flatten
        {
            get => this.m_flatten;
            set
            {
                this.IsChanged |= this.m_flatten != value;
                this.m_flatten = value;
            }
        }

        private bool m_flatten;

        internal PdfLoadedForm Form { get; }

        internal AcroFieldBase Source { get; }

        internal int Flags { get; }

        internal IReadOnlyList<FieldWidget> Widgets { get; }

        /// <summary>
        /// Set by every change of the model, so that saving knows whether the document still is as it was loaded.
        /// </summary>
        internal bool IsChanged { get; set; }

        /// <summary>
        /// The text of an entry of the field's dictionary, empty when it has none.
        /// </summary>
        public string GetValue(string key)
        {
            return this.m_entries.TryGetValue(key.TrimStart('/'), out string? value) ? value : string.Empty;
        }

        /// <summary>
        /// Sets an entry of the field's dictionary to a text string; a null value removes the entry.
        /// </summary>
        public void SetValue(string key, string? value)
        {
            key = key.TrimStart('/');
            string? old = this.m_entries.TryGetValue(key, out string? current) ? current : null;
            if (old == value)
            {
                return;
            }

            if (value == null)
            {
                this.m_entries.Remove(key);
            }
            else
            {
                this.m_entries[key] = value;
            }

            this.m_changedEntries.Add(key);
            this.IsChanged = true;
        }

        /// <summary>
        /// Writes the changes of the field into the document PDFsharp opened from the same bytes.
        /// </summary>
        internal void ApplyTo(PdfSharpDocument document)
        {
            if (!this.IsChanged || FindField(document, this.Name) is not PdfSharpDictionary field)
            {
                return;
            }

            int flags = field.Elements.GetInteger("/Ff");
            field.Elements.SetInteger("/Ff", this.ReadOnly ? flags | ReadOnlyFlag : flags & ~ReadOnlyFlag);
            foreach (string key in this.m_changedEntries)
            {
                if (this.m_entries.TryGetValue(key, out string? value))
                {
                    field.Elements.SetString("/" + key, value);
                }
                else
                {
                    field.Elements.Remove("/" + key);
                }
            }

            List<PdfSharpDictionary> widgets = GetWidgets(field);
            this.WriteTo(document, field, widgets);
            if (this.Flatten)
            {
                PdfFieldFlattener.Flatten(document, field, widgets);
            }
        }

        /// <summary>
        /// Writes what the kind of field holds: its value, its look and the appearances of its widgets.
        /// </summary>
        internal abstract void WriteTo(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets);

        /// <summary>
        /// The field object of the form for a field of PdfPig's form: null for the parts of a field that are no field.
        /// </summary>
        internal static PdfLoadedField? Create(PdfLoadedForm form, string name, AcroFieldBase field)
        {
            return field switch
            {
                AcroTextField => new PdfLoadedTextBoxField(form, name, field),
                AcroCheckboxField or AcroCheckboxesField => new PdfLoadedCheckBoxField(form, name, field),
                AcroRadioButtonsField or AcroRadioButtonField => new PdfLoadedRadioButtonListField(form, name, field),
                AcroComboBoxField comboBox => new PdfLoadedComboBoxField(form, name, comboBox),
                AcroListBoxField listBox => new PdfLoadedListBoxField(form, name, listBox),
                AcroPushButtonField => new PdfLoadedButtonField(form, name, field),
                AcroSignatureField => new PdfLoadedSignatureField(form, name, field),
                _ => null,
            };
        }

        /// <summary>
        /// The field's dictionary in the document PDFsharp opened, found by its fully qualified name.
        /// </summary>
        internal static PdfSharpDictionary? FindField(PdfSharpDocument document, string? name)
        {
            var form = document.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            return form?.Elements.GetArray("/Fields") is PdfSharpArray fields ? FindField(fields, string.Empty, name) : null;
        }

        private static PdfSharpDictionary? FindField(PdfSharpArray fields, string prefix, string? name)
        {
            for (int i = 0; i < fields.Elements.Count; i++)
            {
                if (fields.Elements.GetDictionary(i) is not PdfSharpDictionary field || !field.Elements.ContainsKey("/T"))
                {
                    continue;
                }

                string fullName = prefix + field.Elements.GetString("/T");
                if (fullName == name)
                {
                    return field;
                }

                if (field.Elements.GetArray("/Kids") is PdfSharpArray kids && FindField(kids, fullName + ".", name) is PdfSharpDictionary found)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// The widget annotations of a field: its kids without a name, or the field itself when it is its own widget.
        /// </summary>
        internal static List<PdfSharpDictionary> GetWidgets(PdfSharpDictionary field)
        {
            var widgets = new List<PdfSharpDictionary>();
            if (field.Elements.GetArray("/Kids") is PdfSharpArray kids)
            {
                for (int i = 0; i < kids.Elements.Count; i++)
                {
                    if (kids.Elements.GetDictionary(i) is PdfSharpDictionary kid && !kid.Elements.ContainsKey("/T"))
                    {
                        widgets.Add(kid);
                    }
                }
            }

            if (widgets.Count == 0)
            {
                widgets.Add(field);
            }

            return widgets;
        }

        /// <summary>
        /// A token of the document with its reference resolved.
        /// </summary>
        internal static IToken? Resolve(PdfLoadedForm form, IToken? token)
        {
            while (token is IndirectReferenceToken reference)
            {
                lock (form.Document.SyncRoot)
                {
                    token = form.Document.Reader.Structure.GetObject(reference.Data)?.Data;
                }
            }

            return token;
        }

        internal static IToken? Get(PdfLoadedForm form, DictionaryToken? dictionary, string key)
        {
            return dictionary != null && dictionary.TryGet(NameToken.Create(key), out IToken token) ? Resolve(form, token) : null;
        }

        internal static double GetNumber(PdfLoadedForm form, DictionaryToken? dictionary, string key, double fallback = 0)
        {
            return Get(form, dictionary, key) is NumericToken number ? number.Double : fallback;
        }

        /// <summary>
        /// A string, name or number as text; null for the other kinds of token.
        /// </summary>
        internal static string? GetText(PdfLoadedForm form, IToken? token)
        {
            return Resolve(form, token) switch
            {
                StringToken text => text.Data,
                HexToken hex => hex.Data,
                NameToken name => name.Data,
                NumericToken number => number.Double.ToString(CultureInfo.InvariantCulture),
                _ => null,
            };
        }

        internal static string? GetText(PdfLoadedForm form, DictionaryToken? dictionary, string key)
        {
            return dictionary != null && dictionary.TryGet(NameToken.Create(key), out IToken token) ? GetText(form, token) : null;
        }

        /// <summary>
        /// The value of an entry the field inherits from its parents when it has none of its own.
        /// </summary>
        internal static IToken? GetInherited(PdfLoadedForm form, DictionaryToken? dictionary, string key)
        {
            for (int depth = 0; dictionary != null && depth < 32; depth++)
            {
                if (Get(form, dictionary, key) is IToken value)
                {
                    return value;
                }

                dictionary = Get(form, dictionary, "Parent") as DictionaryToken;
            }

            return null;
        }

        /// <summary>
        /// A colour of an appearance characteristics array: none (transparent), gray, RGB or CMYK.
        /// </summary>
        internal static PdfColor GetColor(PdfLoadedForm form, IToken? token)
        {
            double[] values = Resolve(form, token) is ArrayToken array
                ? array.Data.Select(item => Resolve(form, item) is NumericToken number ? number.Double : 0).ToArray()
                : Array.Empty<double>();
            return values.Length switch
            {
                1 => new PdfColor(255, ToByte(values[0]), ToByte(values[0]), ToByte(values[0])),
                3 => new PdfColor(255, ToByte(values[0]), ToByte(values[1]), ToByte(values[2])),
                4 => new PdfColor(255, ToByte((1 - values[0]) * (1 - values[3])), ToByte((1 - values[1]) * (1 - values[3])), ToByte((1 - values[2]) * (1 - values[3]))),
                _ => new PdfColor(0, 0, 0, 0),
            };
        }

        internal static PdfSharpArray ToColorArray(PdfSharpDocument document, PdfColor color)
        {
            return color.A == 0 ? new PdfSharpArray(document) : PdfContentBuilder.NumberArray(document, color.R / 255d, color.G / 255d, color.B / 255d);
        }

        internal static string ToColorOperator(PdfColor color)
        {
            return $"{PdfContentBuilder.Number(color.R / 255d)} {PdfContentBuilder.Number(color.G / 255d)} {PdfContentBuilder.Number(color.B / 255d)} rg";
        }

        private static byte ToByte(double channel)
        {
            return (byte)Math.Round(Math.Clamp(channel, 0, 1) * 255);
        }

        /// <summary>
        /// A widget of a field as PdfPig reads it: its dictionary, its page and its rectangle in user space.
        /// </summary>
        internal sealed class FieldWidget
        {
            private FieldWidget(DictionaryToken dictionary, int pageIndex, PdfRectangle rectangle)
            {
                this.Dictionary = dictionary;
                this.PageIndex = pageIndex;
                this.Rectangle = rectangle;
            }

            internal DictionaryToken Dictionary { get; }

            internal int PageIndex { get; }

            internal PdfRectangle Rectangle { get; }

            /// <summary>
            /// The widgets of a field: its kids that are no fields, or the field itself.
            /// </summary>
            internal static List<FieldWidget> Read(PdfLoadedForm form, AcroFieldBase field)
            {
                var widgets = new List<FieldWidget>();
                if (field is AcroNonTerminalField group)
                {
                    foreach (AcroFieldBase child in group.Children)
                    {
                        widgets.Add(Create(form, child.Dictionary, null, child.PageNumber));
                    }
                }
                else if (Get(form, field.Dictionary, "Kids") is ArrayToken kids)
                {
                    foreach (IToken kid in kids.Data)
                    {
                        if (Resolve(form, kid) is DictionaryToken dictionary && !dictionary.ContainsKey(NameToken.Create("T")))
                        {
                            widgets.Add(Create(form, dictionary, (kid as IndirectReferenceToken)?.Data, null));
                        }
                    }
                }

                if (widgets.Count == 0)
                {
                    widgets.Add(Create(form, field.Dictionary, null, field.PageNumber));
                }

                return widgets;
            }

            private static FieldWidget Create(PdfLoadedForm form, DictionaryToken dictionary, IndirectReference? reference, int? pageNumber)
            {
                double[] rectangle = Get(form, dictionary, "Rect") is ArrayToken array
                    ? array.Data.Select(item => Resolve(form, item) is NumericToken number ? number.Double : 0).ToArray()
                    : new double[4];
                int pageIndex = pageNumber is int number ? number - 1 : form.GetPageIndex(dictionary, reference);
                return new FieldWidget(dictionary, Math.Clamp(pageIndex, 0, Math.Max(0, form.Document.PageCount - 1)), rectangle.Length == 4 ? new PdfRectangle(rectangle[0], rectangle[1], rectangle[2], rectangle[3]) : default);
            }
        }
    }

    public partial class PdfLoadedForm
    {
        private Dictionary<IndirectReference, int>? m_pageNumbers;

        private Dictionary<IndirectReference, int>? m_annotationPages;

        /// <summary>
        /// Adds a field object for each field of PdfPig's form; the parents that only group fields give their name as a
        /// prefix to those of their kids.
        /// </summary>
        partial void LoadFields(AcroForm form)
        {
            foreach (AcroFieldBase field in form.Fields)
            {
                this.AddField(field, string.Empty);
            }
        }

        /// <summary>
        /// Whether a field was changed since the document was loaded.
        /// </summary>
        internal bool IsChanged => this.Fields.Items.OfType<PdfLoadedField>().Any(loaded => loaded.IsChanged);

        /// <summary>
        /// The page of a widget: the one its /P entry names, else the one whose annotations list it.
        /// </summary>
        internal int GetPageIndex(DictionaryToken widget, IndirectReference? reference)
        {
            lock (this.Document.SyncRoot)
            {
                if (this.m_pageNumbers == null)
                {
                    this.m_pageNumbers = new Dictionary<IndirectReference, int>();
                    this.m_annotationPages = new Dictionary<IndirectReference, int>();
                    var pages = this.Document.Reader.Structure.Catalog.CatalogDictionary.Data.GetValueOrDefault("Pages");
                    this.ReadPageTree(pages, 0);
                }
            }

            if (widget.TryGet(NameToken.Create("P"), out IToken page) && page is IndirectReferenceToken pageReference && this.m_pageNumbers.TryGetValue(pageReference.Data, out int index))
            {
                return index;
            }

            return reference is IndirectReference annotation && this.m_annotationPages!.TryGetValue(annotation, out int annotationPage) ? annotationPage : 0;
        }

        /// <summary>
        /// Numbers the pages of the page tree in order and notes the page of each annotation they list.
        /// </summary>
        private int ReadPageTree(IToken? node, int next)
        {
            if (PdfLoadedField.Resolve(this, node) is not DictionaryToken dictionary)
            {
                return next;
            }

            if (PdfLoadedField.Get(this, dictionary, "Kids") is ArrayToken kids)
            {
                foreach (IToken kid in kids.Data)
                {
                    if (kid is IndirectReferenceToken reference && PdfLoadedField.Resolve(this, kid) is DictionaryToken child && !child.ContainsKey(NameToken.Create("Kids")))
                    {
                        this.m_pageNumbers![reference.Data] = next;
                        if (PdfLoadedField.Get(this, child, "Annots") is ArrayToken annotations)
                        {
                            foreach (var annotation in annotations.Data.OfType<IndirectReferenceToken>())
                            {
                                this.m_annotationPages![annotation.Data] = next;
                            }
                        }

                        next++;
                    }
                    else
                    {
                        next = this.ReadPageTree(kid, next);
                    }
                }
            }

            return next;
        }

        private void AddField(AcroFieldBase field, string prefix)
        {
            string name = prefix + field.Information.PartialName;
            if (field is AcroNonTerminalField group && field is not AcroCheckboxesField && field is not AcroRadioButtonsField)
            {
                foreach (AcroFieldBase child in group.Children)
                {
                    this.AddField(child, name + ".");
                }
            }
            else if (PdfLoadedField.Create(this, name, field) is PdfLoadedField loaded)
            {
                this.Fields.Items.Add(loaded);
            }
        }
    }

    public partial class PdfLoadedDocument
    {
        /// <summary>
        /// Writes the changes of the form fields, the signatures to be made and the redactions applied into the document
        /// PDFsharp opened, before it is saved.
        /// </summary>
        partial void OnSaving(PdfSharpDocument document)
        {
            if (this.Form is PdfLoadedForm form)
            {
                foreach (PdfLoadedField field in form.Fields.Items.OfType<PdfLoadedField>())
                {
                    field.ApplyTo(document);
                }
            }

            this.WriteRedactions(document);
        }
    }

    /// <summary>
    /// Draws the widgets of a field into the content of their pages and removes the field and its widgets.
    /// </summary>
    internal static class PdfFieldFlattener
    {
        internal static void Flatten(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            foreach (PdfSharpDictionary widget in widgets)
            {
                PdfSharp.Pdf.PdfPage? page = FindPage(document, widget);
                if (page == null)
                {
                    continue;
                }

                if (widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N") is PdfSharpDictionary normal)
                {
                    string? state = widget.Elements.GetName("/AS");
                    PdfSharpDictionary? form = normal.Stream != null ? normal : state != null ? normal.Elements.GetDictionary(state) : null;
                    if (form != null && (widget.Elements.GetInteger("/F") & 2) == 0)
                    {
                        Paint(document, page, form, widget.Elements.GetRectangle("/Rect"));
                    }
                }

                RemoveReference(page.Elements.GetArray("/Annots"), widget);
            }

            if (field.Elements.GetDictionary("/Parent") is PdfSharpDictionary parent)
            {
                RemoveReference(parent.Elements.GetArray("/Kids"), field);
            }
            else
            {
                RemoveReference(document.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.GetArray("/Fields"), field);
            }
        }

        internal static PdfSharp.Pdf.PdfPage? FindPage(PdfSharpDocument document, PdfSharpDictionary widget)
        {
            foreach (PdfSharp.Pdf.PdfPage page in document.Pages)
            {
                var annotations = page.Elements.GetArray("/Annots");
                for (int i = 0; annotations != null && i < annotations.Elements.Count; i++)
                {
                    if (ReferenceEquals(annotations.Elements.GetDictionary(i), widget))
                    {
                        return page;
                    }
                }
            }

            return null;
        }

        internal static void RemoveReference(PdfSharpArray? array, PdfSharpDictionary item)
        {
            for (int i = array?.Elements.Count - 1 ?? -1; i >= 0; i--)
            {
                if (ReferenceEquals(array!.Elements.GetDictionary(i), item))
                {
                    array.Elements.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Draws a form XObject into the page's content so that its box fills the rectangle.
        /// </summary>
        private static void Paint(PdfSharpDocument document, PdfSharp.Pdf.PdfPage page, PdfSharpDictionary form, PdfSharp.Pdf.PdfRectangle rectangle)
        {
            var box = form.Elements.GetRectangle("/BBox");
            double scaleX = box.Width > 0 ? rectangle.Width / box.Width : 1, scaleY = box.Height > 0 ? rectangle.Height / box.Height : 1;
            if (!form.IsIndirect)
            {
                document.Internals.AddObject(form);
            }

            var resources = page.Resources;
            var objects = resources.Elements.GetDictionary("/XObject");
            if (objects == null)
            {
                objects = new PdfSharpDictionary(document);
                resources.Elements["/XObject"] = objects;
            }

            int count = 1;
            while (objects.Elements.ContainsKey("/FlattenedField" + count))
            {
                count++;
            }

            objects.Elements["/FlattenedField" + count] = form.Reference;
            var content = new StringBuilder("q\n");
            content.Append($"{PdfContentBuilder.Number(scaleX)} 0 0 {PdfContentBuilder.Number(scaleY)} {PdfContentBuilder.Number(rectangle.X1 - (box.X1 * scaleX))} {PdfContentBuilder.Number(rectangle.Y1 - (box.Y1 * scaleY))} cm\n");
            content.Append($"/FlattenedField{count} Do\nQ\n");
            page.Contents.PrependContent().CreateStream(Encoding.ASCII.GetBytes("q\n"));
            page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes("Q\n" + content));
        }
    }
}
