// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedComboBoxField, PdfLoadedComboBoxItem, PdfLoadedListItem and
// PdfLoadedListItemCollection: a combo box of a loaded form, its options (/Opt: shown text and export value) and the
// selected one (/V, /I); the choice fields' options are items of a list.
using UglyToad.PdfPig.AcroForms.Fields;
using PdfSharpArray = PdfSharp.Pdf.PdfArray;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedComboBoxField : PdfLoadedStyledField
    {
        private string m_selectedValue;

        internal PdfLoadedComboBoxField(PdfLoadedForm form, string name, AcroComboBoxField field)
            : base(form, name, field)
        {
            this.Values = new PdfLoadedListItemCollection(field.Options);
            this.m_selectedValue = field.SelectedOptions.FirstOrDefault() ?? string.Empty;
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedComboBoxItem>.Create(this, widget => new PdfLoadedComboBoxItem(this, widget));
        }

        public PdfLoadedListItemCollection Values { get; }

        /// <summary>
        /// The value chosen, an option's export value or text, or text typed into an editable combo box.
        /// </summary>
        public string SelectedValue
        {
            get => this.m_selectedValue;
            set
            {
                string chosen = this.Values.Find(value)?.Value ?? value ?? string.Empty;
                this.IsChanged |= this.m_selectedValue != chosen;
                this.m_selectedValue = chosen;
            }
        }

        /// <summary>
        /// The index of the selected option, -1 when the value is none of them.
        /// </summary>
        public int SelectedIndex => this.Values.IndexOf(this.Values.Find(this.m_selectedValue));

        public PdfLoadedFieldItemCollection<PdfLoadedComboBoxItem> Items { get; }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            field.Elements.SetString("/V", this.SelectedValue);
            PdfLoadedListItemCollection.WriteIndices(document, field, this.SelectedIndex >= 0 ? new[] { this.SelectedIndex } : Array.Empty<int>());
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            string text = this.SelectedIndex >= 0 ? this.Values[this.SelectedIndex].Text : this.SelectedValue;
            SetNormalAppearance(document, widget, this.CreateAppearance(document, width, height, builder => this.DrawLines(builder, new[] { text }, width, height, false)));
        }
    }

    public class PdfLoadedComboBoxItem : PdfLoadedFieldItem
    {
        internal PdfLoadedComboBoxItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
        }
    }

    /// <summary>
    /// An option of a choice field: the text shown and the value exported.
    /// </summary>
    public class PdfLoadedListItem
    {
        internal PdfLoadedListItem(string text, string value)
        {
            this.Text = text;
            this.Value = value;
        }

        public string Text { get; }

        public string Value { get; }
    }

    public class PdfLoadedListItemCollection : IEnumerable<PdfLoadedListItem>
    {
        private readonly List<PdfLoadedListItem> m_items;

        internal PdfLoadedListItemCollection(IEnumerable<AcroChoiceOption> options)
            : this(options.Select(option => new PdfLoadedListItem(option.Name, option.HasExportValue ? option.ExportValue : option.Name)))
        {
        }

        internal PdfLoadedListItemCollection(IEnumerable<PdfLoadedListItem> items)
        {
            this.m_items = items.ToList();
        }

        public int Count => this.m_items.Count;

        public PdfLoadedListItem this[int index] => this.m_items[index];

        public IEnumerator<PdfLoadedListItem> GetEnumerator() => this.m_items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

        internal int IndexOf(PdfLoadedListItem? item) => item == null ? -1 : this.m_items.IndexOf(item);

        /// <summary>
        /// The option whose export value, else whose text, is the value.
        /// </summary>
        internal PdfLoadedListItem? Find(string? value)
        {
            return this.m_items.FirstOrDefault(item => item.Value == value) ?? this.m_items.FirstOrDefault(item => item.Text == value);
        }

        /// <summary>
        /// Writes the indices of the selected options (/I), which readers prefer to the values when options repeat.
        /// </summary>
        internal static void WriteIndices(PdfSharpDocument document, PdfSharpDictionary field, IEnumerable<int> indices)
        {
            var array = new PdfSharpArray(document);
            foreach (int index in indices.OrderBy(index => index))
            {
                array.Elements.Add(new PdfSharp.Pdf.PdfInteger(index));
            }

            if (array.Elements.Count == 0)
            {
                field.Elements.Remove("/I");
            }
            else
            {
                field.Elements["/I"] = array;
            }
        }
    }
}
