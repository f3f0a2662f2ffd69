// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedTextBoxField and PdfLoadedTextBoxItem: a text field of a loaded form,
// its text (/V), default text (/DV), flags and maximum length, and its widgets; the text is written to /V and drawn in
// the widgets' appearances when the document is saved.
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedTextBoxField : PdfLoadedStyledField
    {
        private const int MultilineFlag = 1 << 12;

        private const int PasswordFlag = 1 << 13;

        private const int DoNotScrollFlag = 1 << 23;

        private string m_text;

        internal PdfLoadedTextBoxField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            this.m_text = GetText(form, GetInherited(form, field.Dictionary, "V")) ?? string.Empty;
            this.DefaultValue = GetText(form, GetInherited(form, field.Dictionary, "DV"));
            this.MaxLength = GetInherited(form, field.Dictionary, "MaxLen") is NumericToken length ? length.Int : 0;
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedTextBoxItem>.Create(this, widget => new PdfLoadedTextBoxItem(this, widget));
        }

        public string Text
        {
            get => this.m_text;
            set
            {
                this.IsChanged |= this.m_text != value;
                this.m_text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// DefaultValue and MaxLength are read-only in this stub and are taken once from /DV and
        /// /MaxLen when the field is loaded, unlike Syncfusion, where both can also be set.
        /// </summary>
        public string? DefaultValue { get; }

        public int MaxLength { get; }

        /// <summary>
        /// Multiline, Password and Scrollable only read the field flags here and have no setters,
        /// unlike Syncfusion, where each can also be set.
        /// </summary>
        public bool Multiline => (this.Flags & MultilineFlag) != 0;

        public bool Password => (this.Flags & PasswordFlag) != 0;

        public bool Scrollable => (this.Flags & DoNotScrollFlag) == 0;

        public PdfLoadedFieldItemCollection<PdfLoadedTextBoxItem> Items { get; }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            field.Elements.SetString("/V", this.Text);
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            string text = this.Password ? new string('*', this.Text.Length) : this.Text;
            IReadOnlyList<string> lines = this.Multiline ? this.Wrap(text, width - (2 * (Math.Max(1, this.BorderWidth) + 1))) : new[] { text.Replace('\n', ' ').Replace("\r", string.Empty) };
            SetNormalAppearance(document, widget, this.CreateAppearance(document, width, height, builder => this.DrawLines(builder, lines, width, height, this.Multiline)));
        }

        /// <summary>
        /// The text broken into lines at its line breaks and between words where a line would be wider than the box.
        /// </summary>
        private List<string> Wrap(string text, double width)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && this.Font.GetWidth(candidate) > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }

                lines.Add(line);
            }

            return lines;
        }
    }

    public class PdfLoadedTextBoxItem : PdfLoadedFieldItem
    {
        internal PdfLoadedTextBoxItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
        }
    }
}
