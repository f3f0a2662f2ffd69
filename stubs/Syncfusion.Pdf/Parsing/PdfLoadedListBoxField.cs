// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedListBoxField and PdfLoadedListFieldItem: a list box of a loaded form,
// its options, whether several may be chosen, and the chosen ones (/V, /I).
using UglyToad.PdfPig.AcroForms.Fields;
using PdfSharpArray = PdfSharp.Pdf.PdfArray;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedListBoxField : PdfLoadedStyledField
    {
        private const int MultiSelectFlag = 1 << 21;

        /// <summary>
        /// The chosen options change here only through SelectedValue, since SelectedIndex has no
        /// setter in this stub; Syncfusion's list box also lets SelectedIndex be set.
        /// </summary>
        private int[] m_selectedIndex;

        internal PdfLoadedListBoxField(PdfLoadedForm form, string name, AcroListBoxField field)
            : base(form, name, field)
        {
            this.Values = new PdfLoadedListItemCollection(field.Options);
            this.m_selectedIndex = field.SelectedOptionIndices?.Count > 0
                ? field.SelectedOptionIndices.Where(index => index >= 0 && index < this.Values.Count).ToArray()
                : field.SelectedOptions.Select(value => this.Values.IndexOf(this.Values.Find(value))).Where(index => index >= 0).ToArray();
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedListFieldItem>.Create(this, widget => new PdfLoadedListFieldItem(this, widget));
        }

        public PdfLoadedListItemCollection Values { get; }

        public bool MultiSelect => (this.Flags & MultiSelectFlag) != 0;

        /// <summary>
        /// The indices of the chosen options.
        /// </summary>
        public int[] SelectedIndex => this.m_selectedIndex;

        /// <summary>
        /// The chosen options.
        /// </summary>
        public PdfLoadedListItemCollection SelectedItem => new PdfLoadedListItemCollection(this.m_selectedIndex.Select(index => this.Values[index]));

        /// <summary>
        /// Chooses the options whose export values, or texts, are given; only the first when several may not be chosen.
        /// </summary>
        public string[] SelectedValue
        {
            get => this.m_selectedIndex.Select(index => this.Values[index].Value).ToArray();
            set
            {
                int[] indices = (value ?? Array.Empty<string>()).Select(text => this.Values.IndexOf(this.Values.Find(text))).Where(index => index >= 0).Distinct().Take(this.MultiSelect ? int.MaxValue : 1).ToArray();
                this.IsChanged |= !indices.SequenceEqual(this.m_selectedIndex);
                this.m_selectedIndex = indices;
            }
        }

        public PdfLoadedFieldItemCollection<PdfLoadedListFieldItem> Items { get; }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            string[] values = this.SelectedValue;
            if (values.Length == 1)
            {
                field.Elements.SetString("/V", values[0]);
            }
            else
            {
                var array = new PdfSharpArray(document);
                foreach (string value in values)
                {
                    array.Elements.Add(new PdfSharp.Pdf.PdfString(value));
                }

                field.Elements["/V"] = array;
            }

            PdfLoadedListItemCollection.WriteIndices(document, field, this.m_selectedIndex);
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            var lines = this.Values.Select(item => item.Text).ToList();
            SetNormalAppearance(document, widget, this.CreateAppearance(document, width, height, builder => this.DrawLines(builder, lines, width, height, true, this.m_selectedIndex)));
        }
    }

    public class PdfLoadedListFieldItem : PdfLoadedFieldItem
    {
        internal PdfLoadedListFieldItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
        }
    }
}
