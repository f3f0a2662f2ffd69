// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedCheckBoxField, PdfLoadedCheckBoxItem and
// Syncfusion.Pdf.Interactive.PdfCheckBoxStyle: a check box of a loaded form (one widget, or several kids that share the
// field), the state of each widget (its appearance state /AS against its "on" state) and the mark its caption names.
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedCheckBoxField : PdfLoadedStyledField
    {
        internal PdfLoadedCheckBoxField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedCheckBoxItem>.Create(this, widget => new PdfLoadedCheckBoxItem(this, widget));
            this.States = this.Widgets.Select(widget => PdfLoadedCheckBoxItem.GetOnState(form, widget.Dictionary)).ToArray();
            this.Checks = this.Widgets.Select((widget, i) => GetText(form, widget.Dictionary, "AS") is string state ? state == this.States[i] : GetText(form, GetInherited(form, field.Dictionary, "V")) == this.States[i]).ToArray();
            this.Style = PdfLoadedCheckBoxItem.ReadStyle(this.Caption);
        }

        /// <summary>
        /// Checked when a widget is; setting it checks or clears every widget.
        /// </summary>
        public bool Checked
        {
            get => this.Checks.Any(check => check);
            set
            {
                for (int i = 0; i < this.Checks.Length; i++)
                {
                    this.IsChanged |= this.Checks[i] != value;
                    this.Checks[i] = value;
                }
            }
        }

        /// <summary>
        /// Style is read-only in this stub and is taken once from the caption when the field is
        /// loaded, while Syncfusion's loaded check box lets it be set.
        /// </summary>
        public PdfCheckBoxStyle Style { get; }

        public PdfLoadedFieldItemCollection<PdfLoadedCheckBoxItem> Items { get; }

        /// <summary>
        /// The "on" state of each widget, and whether it is in it.
        /// </summary>
        internal string[] States { get; }

        internal bool[] Checks { get; }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            int checkedIndex = Array.IndexOf(this.Checks, true);
            field.Elements.SetName("/V", checkedIndex >= 0 ? "/" + this.States[checkedIndex] : "/Off");
            for (int i = 0; i < widgets.Count && i < this.Checks.Length; i++)
            {
                widgets[i].Elements.SetName("/AS", this.Checks[i] ? "/" + this.States[i] : "/Off");
            }
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            var states = new PdfSharpDictionary(document);
            states.Elements["/" + this.States[Math.Min(index, this.States.Length - 1)]] = this.CreateAppearance(document, width, height, builder => DrawMark(builder, this.Style, this.ForeColor, width, height)).Reference;
            states.Elements["/Off"] = this.CreateAppearance(document, width, height, null).Reference;
            var appearance = new PdfSharpDictionary(document);
            appearance.Elements["/N"] = states;
            widget.Elements["/AP"] = appearance;
        }

        /// <summary>
        /// Draws the mark of a style, in the colour, within a box of the size.
        /// </summary>
        internal static void DrawMark(PdfContentBuilder builder, PdfCheckBoxStyle style, PdfColor color, double width, double height)
        {
            double size = Math.Min(width, height), cx = width / 2, cy = height / 2, r = size * 0.3;
            builder.SetFillColor(color.A > 0 ? color : new PdfColor(255, 0, 0, 0));
            builder.SetStrokeColor(color.A > 0 ? color : new PdfColor(255, 0, 0, 0));
            builder.SetLineWidth(Math.Max(1, size * 0.1));
            builder.SetRoundEnds();
            switch (style)
            {
                case PdfCheckBoxStyle.Circle:
                    builder.Ellipse(cx - r, cy - r, 2 * r, 2 * r);
                    builder.Paint(stroke: false, fill: true);
                    break;
                case PdfCheckBoxStyle.Cross:
                    builder.Polyline(new[] { (cx - r, cy - r), (cx + r, cy + r) }, false);
                    builder.Polyline(new[] { (cx - r, cy + r), (cx + r, cy - r) }, false);
                    builder.Paint(stroke: true, fill: false);
                    break;
                case PdfCheckBoxStyle.Diamond:
                    builder.Polyline(new[] { (cx, cy + r), (cx + r, cy), (cx, cy - r), (cx - r, cy) }, true);
                    builder.Paint(stroke: false, fill: true);
                    break;
                case PdfCheckBoxStyle.Square:
                    builder.Rectangle(cx - (r * 0.8), cy - (r * 0.8), r * 1.6, r * 1.6);
                    builder.Paint(stroke: false, fill: true);
                    break;
                case PdfCheckBoxStyle.Star:
                    builder.Polyline(Enumerable.Range(0, 10).Select(i => (cx + ((i % 2 == 0 ? r : r * 0.4) * Math.Sin(i * Math.PI / 5)), cy + ((i % 2 == 0 ? r : r * 0.4) * Math.Cos(i * Math.PI / 5)))).ToList(), true);
                    builder.Paint(stroke: false, fill: true);
                    break;
                default:
                    builder.Polyline(new[] { (cx - r, cy), (cx - (r * 0.3), cy - (r * 0.8)), (cx + r, cy + r) }, false);
                    builder.Paint(stroke: true, fill: false);
                    break;
            }
        }
    }

    public class PdfLoadedCheckBoxItem : PdfLoadedFieldItem
    {
        internal PdfLoadedCheckBoxItem(PdfLoadedCheckBoxField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
            this.CheckBox = field;
            this.Index = field.Widgets.TakeWhile(other => !ReferenceEquals(other, widget)).Count();
            this.ExportValue = GetOnState(field.Form, widget.Dictionary);
        }

        /// <summary>
        /// The name of the widget's "on" state.
        /// </summary>
        public string ExportValue { get; }

        public bool Checked
        {
            get => this.CheckBox.Checks[this.Index];
            set
            {
                this.CheckBox.IsChanged |= this.CheckBox.Checks[this.Index] != value;
                this.CheckBox.Checks[this.Index] = value;
            }
        }

        private PdfLoadedCheckBoxField CheckBox { get; }

        private int Index { get; }

        /// <summary>
        /// The "on" state of a widget: the name of its normal appearance that is not Off, else Yes.
        /// </summary>
        internal static string GetOnState(PdfLoadedForm form, DictionaryToken widget)
        {
            var normal = PdfLoadedField.Get(form, PdfLoadedField.Get(form, widget, "AP") as DictionaryToken, "N") as DictionaryToken;
            return normal?.Data.Keys.FirstOrDefault(key => key != "Off") ?? (PdfLoadedField.GetText(form, widget, "AS") is string state && state != "Off" ? state : "Yes");
        }

        /// <summary>
        /// The style a caption of ZapfDingbats names (4 check, l circle, 8 cross, u diamond, n square, H star).
        /// </summary>
        internal static PdfCheckBoxStyle ReadStyle(string? caption)
        {
            return caption switch
            {
                "l" => PdfCheckBoxStyle.Circle,
                "8" => PdfCheckBoxStyle.Cross,
                "u" => PdfCheckBoxStyle.Diamond,
                "n" => PdfCheckBoxStyle.Square,
                "H" => PdfCheckBoxStyle.Star,
                _ => PdfCheckBoxStyle.Check,
            };
        }
    }
}

namespace Syncfusion.Pdf.Interactive
{
    public enum PdfCheckBoxStyle
    {
        Check,
        Circle,
        Cross,
        Diamond,
        Square,
        Star,
    }
}
