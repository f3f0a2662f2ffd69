// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedRadioButtonListField and PdfLoadedRadioButtonItem: a group of radio
// buttons of a loaded form; each item is a widget whose "on" state names its value, the selected one is the item in
// its "on" state (/AS), and the group's value (/V) names it.
using Syncfusion.Pdf.Graphics;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedRadioButtonListField : PdfLoadedStyledField
    {
        private int m_selectedIndex;

        internal PdfLoadedRadioButtonListField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            this.Items = new PdfLoadedFieldItemCollection<PdfLoadedRadioButtonItem>(this.Widgets.Select(widget => new PdfLoadedRadioButtonItem(this, widget)));
            this.m_selectedIndex = this.Items.TakeWhile(item => !item.Selected).Count();
            if (this.m_selectedIndex == this.Items.Count)
            {
                this.m_selectedIndex = -1;
            }
        }

        /// <summary>
        /// In this stub an item is chosen only by setting SelectedIndex; Syncfusion's radio button
        /// list also has SelectedValue and SelectedItem, which this stub does not have.
        /// </summary>
        public PdfLoadedFieldItemCollection<PdfLoadedRadioButtonItem> Items { get; }

        /// <summary>
        /// The index of the selected item, -1 when none is.
        /// </summary>
        public int SelectedIndex
        {
            get => this.m_selectedIndex;
            set
            {
                this.IsChanged |= this.m_selectedIndex != value;
                this.m_selectedIndex = value;
            }
        }

        /// <summary>
        /// The brush of the background of every item; only a solid brush has a colour to show.
        /// </summary>
        public PdfBrush? BackBrush
        {
            get => this.BackColor.A > 0 ? new PdfSolidBrush(this.BackColor) : null;
            set => this.BackColor = value is PdfSolidBrush brush ? brush.Color : new PdfColor(0, 0, 0, 0);
        }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            bool selected = this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count;
            field.Elements.SetName("/V", selected ? "/" + this.Items[this.SelectedIndex].Value : "/Off");
            for (int i = 0; i < widgets.Count && i < this.Items.Count; i++)
            {
                widgets[i].Elements.SetName("/AS", i == this.SelectedIndex ? "/" + this.Items[i].Value : "/Off");
            }
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            var states = new PdfSharpDictionary(document);
            states.Elements["/" + this.Items[Math.Min(index, this.Items.Count - 1)].Value] = this.CreateRoundAppearance(document, width, height, true).Reference;
            states.Elements["/Off"] = this.CreateRoundAppearance(document, width, height, false).Reference;
            var appearance = new PdfSharpDictionary(document);
            appearance.Elements["/N"] = states;
            widget.Elements["/AP"] = appearance;
        }

        /// <summary>
        /// A circle with the field's background and border, with a dot when the item is selected.
        /// </summary>
        private PdfSharpDictionary CreateRoundAppearance(PdfSharpDocument document, double width, double height, bool selected)
        {
            var builder = new PdfContentBuilder();
            double size = Math.Min(width, height), inset = this.BorderWidth / 2, x = (width - size) / 2, y = (height - size) / 2;
            if (this.BackColor.A > 0)
            {
                builder.SetFillColor(this.BackColor);
                builder.Ellipse(x + inset, y + inset, size - (2 * inset), size - (2 * inset));
                builder.Paint(stroke: false, fill: true);
            }

            if (this.BorderColor.A > 0 && this.BorderWidth > 0)
            {
                builder.SetStrokeColor(this.BorderColor);
                builder.SetLineWidth(this.BorderWidth);
                builder.Ellipse(x + inset, y + inset, size - (2 * inset), size - (2 * inset));
                builder.Paint(stroke: true, fill: false);
            }

            if (selected)
            {
                builder.SetFillColor(this.ForeColor.A > 0 ? this.ForeColor : new PdfColor(255, 0, 0, 0));
                builder.Ellipse((width / 2) - (size / 5), (height / 2) - (size / 5), 2 * size / 5, 2 * size / 5);
                builder.Paint(stroke: false, fill: true);
            }

            return builder.CreateForm(document, 0, 0, width, height);
        }
    }

    public class PdfLoadedRadioButtonItem : PdfLoadedFieldItem
    {
        internal PdfLoadedRadioButtonItem(PdfLoadedRadioButtonListField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
            var form = field.Form;
            this.Value = PdfLoadedCheckBoxItem.GetOnState(form, widget.Dictionary);
            this.Selected = PdfLoadedField.GetText(form, widget.Dictionary, "AS") == this.Value;
            var characteristics = PdfLoadedField.Get(form, widget.Dictionary, "MK") as DictionaryToken;
            var back = PdfLoadedField.GetColor(form, PdfLoadedField.Get(form, characteristics, "BG"));
            this.BackBrush = back.A > 0 ? new PdfSolidBrush(back) : null;
            this.BorderColor = PdfLoadedField.GetColor(form, PdfLoadedField.Get(form, characteristics, "BC"));
            this.ForeColor = field.ForeColor;
        }

        /// <summary>
        /// The name of the item's "on" state.
        /// </summary>
        public string Value { get; }

        public bool Selected { get; }

        public PdfBrush? BackBrush { get; }

        public PdfColor BorderColor { get; }

        public PdfColor ForeColor { get; }
    }
}
