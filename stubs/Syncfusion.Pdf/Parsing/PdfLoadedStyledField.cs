// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedStyledField: what every kind of field shows, read from its first widget
// (colours of the appearance characteristics, border width, default appearance's font and colour, visibility, place on
// its page), and written to all its widgets with their new appearances when the document is saved.
using System.Globalization;
using System.Text.RegularExpressions;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public abstract class PdfLoadedStyledField : PdfLoadedField
    {
        /// <summary>
        /// The annotation flags (/F) of a widget that hide it, on screen and in print.
        /// </summary>
        private const int HiddenFlag = 2;

        private const int PrintFlag = 4;

        private const int NoViewFlag = 32;

        private PdfColor m_backColor;

        private PdfColor m_borderColor;

        private PdfColor m_foreColor;

        private float m_borderWidth;

        private PdfFormFieldVisibility m_visibility;

        internal PdfLoadedStyledField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            DictionaryToken widget = this.Widgets[0].Dictionary;
            var characteristics = Get(form, widget, "MK") as DictionaryToken;
            this.m_backColor = GetColor(form, Get(form, characteristics, "BG"));
            this.m_borderColor = GetColor(form, Get(form, characteristics, "BC"));
            this.DefaultAppearance = GetText(form, GetInherited(form, widget, "DA")) ?? GetText(form, Get(form, form.Document.Reader.Structure.Catalog.CatalogDictionary, "AcroForm") as DictionaryToken, "DA") ?? string.Empty;
            this.m_foreColor = ReadColor(this.DefaultAppearance);
            this.m_borderWidth = Get(form, widget, "BS") is DictionaryToken border
                ? (float)GetNumber(form, border, "W", 1)
                : Get(form, widget, "Border") is ArrayToken array && array.Data.Count > 2 && Resolve(form, array.Data[2]) is NumericToken width ? (float)width.Double : 1f;
            int flags = (int)GetNumber(form, widget, "F");
            this.m_visibility = (flags & HiddenFlag) != 0 ? PdfFormFieldVisibility.Hidden : PdfFormFieldVisibility.Visible;
            this.Visible = (flags & NoViewFlag) == 0;
            this.Page = form.Document.Pages[this.Widgets[0].PageIndex];
            this.Bounds = ToBounds(this.Page, this.Widgets[0]);
            this.Caption = GetText(form, characteristics, "CA");
            float size = ReadFontSize(this.DefaultAppearance);
            this.Font = new PdfStandardFont(ReadFontFamily(this.DefaultAppearance), size > 0 ? size : AutoFontSize(this.Bounds.Height));
            this.TextAlignment = GetInherited(form, field.Dictionary, "Q") is NumericToken quadding ? (PdfTextAlignment)Math.Clamp(quadding.Int, 0, 2) : PdfTextAlignment.Left;
        }

        public PdfColor BackColor
        {
            get => this.m_backColor;
            set => this.Change(ref this.m_backColor, value);
        }

        public PdfColor BorderColor
        {
            get => this.m_borderColor;
            set => this.Change(ref this.m_borderColor, value);
        }

        public PdfColor ForeColor
        {
            get => this.m_foreColor;
            set => this.Change(ref this.m_foreColor, value);
        }

        public float BorderWidth
        {
            get => this.m_borderWidth;
            set => this.Change(ref this.m_borderWidth, value);
        }

        public PdfFormFieldVisibility Visibility
        {
            get => this.m_visibility;
            set => this.Change(ref this.m_visibility, value);
        }

        /// <summary>
        /// False when the widget is never shown on screen (its NoView flag).
        /// </summary>
        public bool Visible { get; }

        /// <summary>
        /// The bounds of the first widget, in points from the top left of its unrotated page.
        /// </summary>
        public RectangleF Bounds { get; }

        public PdfPageBase Page { get; }

        /// <summary>
        /// The font of the default appearance; a size of 0 there (fit to the box) gives a size that fits its height.
        /// </summary>
        public PdfFont Font { get; }

        public PdfTextAlignment TextAlignment { get; }

        /// <summary>
        /// The normal caption of the appearance characteristics (a button's text, a check box's mark).
        /// </summary>
        internal string? Caption { get; }

        internal string DefaultAppearance { get; }

        internal static RectangleF ToBounds(PdfPageBase page, FieldWidget widget)
        {
            var rectangle = widget.Rectangle;
            return page.FromUserSpace(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Top);
        }

        internal override void WriteTo(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            string appearance = Regex.Replace(this.DefaultAppearance, @"(-?[\d.]+\s+){1,4}(g|rg|k)\b", string.Empty).Trim();
            if (!appearance.Contains("Tf"))
            {
                appearance = "/Helv 0 Tf " + appearance;
                EnsureFont(document, "/Helv");
            }

            field.Elements.SetString("/DA", (appearance + " " + ToColorOperator(this.ForeColor)).Trim());
            for (int i = 0; i < widgets.Count; i++)
            {
                var widget = widgets[i];
                var characteristics = widget.Elements.GetDictionary("/MK") ?? new PdfSharpDictionary(document);
                characteristics.Elements["/BG"] = ToColorArray(document, this.BackColor);
                characteristics.Elements["/BC"] = ToColorArray(document, this.BorderColor);
                widget.Elements["/MK"] = characteristics;
                var border = widget.Elements.GetDictionary("/BS") ?? new PdfSharpDictionary(document);
                border.Elements.SetReal("/W", this.BorderWidth);
                widget.Elements["/BS"] = border;
                widget.Elements.Remove("/Border");
                int flags = widget.Elements.GetInteger("/F") & ~(HiddenFlag | PrintFlag);
                widget.Elements.SetInteger("/F", this.Visibility == PdfFormFieldVisibility.Hidden ? flags | HiddenFlag : flags | PrintFlag);
                var rectangle = widget.Elements.GetRectangle("/Rect");
                this.WriteAppearance(document, widget, i, rectangle.Width, rectangle.Height);
            }

            this.WriteValue(document, field, widgets);
        }

        /// <summary>
        /// Writes the value of the field into its dictionary (or those of its widgets).
        /// </summary>
        internal abstract void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets);

        /// <summary>
        /// Draws the normal appearance of a widget with the field's value and look.
        /// </summary>
        internal abstract void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height);

        /// <summary>
        /// An appearance of the widget's size: its background, its border and what the builder draws inside.
        /// </summary>
        internal PdfSharpDictionary CreateAppearance(PdfSharpDocument document, double width, double height, Action<PdfContentBuilder>? draw)
        {
            var builder = new PdfContentBuilder();
            if (this.BackColor.A > 0)
            {
                builder.SetFillColor(this.BackColor);
                builder.Rectangle(0, 0, width, height);
                builder.Paint(stroke: false, fill: true);
            }

            if (this.BorderColor.A > 0 && this.BorderWidth > 0)
            {
                builder.SetStrokeColor(this.BorderColor);
                builder.SetLineWidth(this.BorderWidth);
                builder.Rectangle(this.BorderWidth / 2, this.BorderWidth / 2, Math.Max(0, width - this.BorderWidth), Math.Max(0, height - this.BorderWidth));
                builder.Paint(stroke: true, fill: false);
            }

            if (draw != null)
            {
                builder.SaveState();
                draw(builder);
                builder.RestoreState();
            }

            return builder.CreateForm(document, 0, 0, width, height);
        }

        /// <summary>
        /// Draws lines of text in the box within the border, each aligned, from the top (several lines) or centred
        /// vertically (one line); what leaves the box is clipped.
        /// </summary>
        internal void DrawLines(PdfContentBuilder builder, IReadOnlyList<string> lines, double width, double height, bool fromTop, ICollection<int>? highlighted = null)
        {
            double inset = Math.Max(1, this.BorderWidth) + 1;
            builder.Append("/Tx BMC");
            builder.Clip(inset, inset, Math.Max(0, width - (2 * inset)), Math.Max(0, height - (2 * inset)));
            PdfFont font = this.Font;
            double lineHeight = font.LineHeight;
            double top = fromTop ? height - inset : (height + (lines.Count * lineHeight)) / 2;
            for (int i = 0; i < lines.Count; i++)
            {
                double lineTop = top - (i * lineHeight);
                if (highlighted?.Contains(i) == true)
                {
                    builder.SetFillColor(new PdfColor(255, 153, 193, 218));
                    builder.Rectangle(inset, lineTop - lineHeight, Math.Max(0, width - (2 * inset)), lineHeight);
                    builder.Paint(stroke: false, fill: true);
                }

                double free = width - (2 * inset) - font.GetWidth(lines[i]);
                double x = inset + (this.TextAlignment switch
                {
                    PdfTextAlignment.Center => free / 2,
                    PdfTextAlignment.Right => free,
                    _ => 1,
                });
                builder.SetFillColor(this.ForeColor.A > 0 ? this.ForeColor : new PdfColor(255, 0, 0, 0));
                builder.ShowText(font, x, lineTop - font.Ascent, lines[i]);
            }

            builder.Append("EMC");
        }

        internal static void SetNormalAppearance(PdfSharpDocument document, PdfSharpDictionary widget, PdfSharpDictionary form)
        {
            var appearance = new PdfSharpDictionary(document);
            appearance.Elements["/N"] = form.Reference;
            widget.Elements["/AP"] = appearance;
        }

        private void Change<T>(ref T field, T value)
        {
            this.IsChanged |= !EqualityComparer<T>.Default.Equals(field, value);
            field = value;
        }

        /// <summary>
        /// The last fill colour a default appearance string sets; black when it sets none.
        /// </summary>
        private static PdfColor ReadColor(string appearance)
        {
            var match = Regex.Matches(appearance, @"((?:-?[\d.]+\s+){1,4})(g|rg|k)\b").LastOrDefault();
            double[] values = match?.Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray() ?? Array.Empty<double>();
            static byte Channel(double value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);
            return match?.Groups[2].Value switch
            {
                "g" when values.Length == 1 => new PdfColor(255, Channel(values[0]), Channel(values[0]), Channel(values[0])),
                "rg" when values.Length == 3 => new PdfColor(255, Channel(values[0]), Channel(values[1]), Channel(values[2])),
                "k" when values.Length == 4 => new PdfColor(255, Channel((1 - values[0]) * (1 - values[3])), Channel((1 - values[1]) * (1 - values[3])), Channel((1 - values[2]) * (1 - values[3]))),
                _ => new PdfColor(255, 0, 0, 0),
            };
        }

        private static float ReadFontSize(string appearance)
        {
            var match = Regex.Match(appearance, @"/\S+\s+(-?[\d.]+)\s+Tf");
            return match.Success ? float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// The standard font a default appearance's font name stands for (the names Acrobat gives them, or the base fonts).
        /// </summary>
        private static PdfFontFamily ReadFontFamily(string appearance)
        {
            string name = Regex.Match(appearance, @"/(\S+)\s+-?[\d.]+\s+Tf").Groups[1].Value;
            return name.StartsWith("Cour", StringComparison.OrdinalIgnoreCase) ? PdfFontFamily.Courier
                : name.StartsWith("TiRo", StringComparison.OrdinalIgnoreCase) || name.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? PdfFontFamily.TimesRoman
                : name.StartsWith("Symb", StringComparison.OrdinalIgnoreCase) ? PdfFontFamily.Symbol
                : PdfFontFamily.Helvetica;
        }

        /// <summary>
        /// The size of a font fitted to a box: the line fills the box within its border, at most 12 points.
        /// </summary>
        private static float AutoFontSize(float height)
        {
            return Math.Clamp((height - 4) / 1.2f, 1, 12);
        }

        /// <summary>
        /// Adds a standard font under the name to the form's default resources, for readers that draw the field again.
        /// </summary>
        private static void EnsureFont(PdfSharpDocument document, string name)
        {
            var form = document.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (form == null)
            {
                return;
            }

            var resources = form.Elements.GetDictionary("/DR") ?? new PdfSharpDictionary(document);
            var fonts = resources.Elements.GetDictionary("/Font") ?? new PdfSharpDictionary(document);
            if (!fonts.Elements.ContainsKey(name))
            {
                var font = new PdfSharpDictionary(document);
                font.Elements.SetName("/Type", "/Font");
                font.Elements.SetName("/Subtype", "/Type1");
                font.Elements.SetName("/BaseFont", "/Helvetica");
                font.Elements.SetName("/Encoding", "/WinAnsiEncoding");
                fonts.Elements[name] = font;
            }

            resources.Elements["/Font"] = fonts;
            form.Elements["/DR"] = resources;
        }
    }

    /// <summary>
    /// Stands in for the widget items of a loaded field (its kids that are widgets): where each is, and its border.
    /// </summary>
    public abstract class PdfLoadedFieldItem
    {
        internal PdfLoadedFieldItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
        {
            this.Field = field;
            this.Widget = widget;
            this.Page = field.Form.Document.Pages[widget.PageIndex];
            this.Bounds = PdfLoadedStyledField.ToBounds(this.Page, widget);
            var border = PdfLoadedField.Get(field.Form, widget.Dictionary, "BS") as DictionaryToken;
            this.BorderWidth = border != null ? (float)PdfLoadedField.GetNumber(field.Form, border, "W", 1) : field.BorderWidth;
        }

        public RectangleF Bounds { get; }

        public PdfPageBase Page { get; }

        public int PageIndex => this.Widget.PageIndex;

        public float BorderWidth { get; }

        internal PdfLoadedStyledField Field { get; }

        internal PdfLoadedField.FieldWidget Widget { get; }
    }

    /// <summary>
    /// Stands in for the item collections of the loaded fields: a field's widget items in the order of its kids.
    /// </summary>
    public class PdfLoadedFieldItemCollection<TItem> : IEnumerable<TItem>
        where TItem : PdfLoadedFieldItem
    {
        private readonly List<TItem> m_items;

        internal PdfLoadedFieldItemCollection(IEnumerable<TItem> items)
        {
            this.m_items = items.ToList();
        }

        public int Count => this.m_items.Count;

        public TItem this[int index] => this.m_items[index];

        public IEnumerator<TItem> GetEnumerator() => this.m_items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// The items of a field: one per widget when its widgets are kids of it, none when the field is its own widget.
        /// </summary>
        internal static PdfLoadedFieldItemCollection<TItem> Create(PdfLoadedStyledField field, Func<PdfLoadedField.FieldWidget, TItem> create)
        {
            bool ownWidget = field.Widgets.Count == 1 && ReferenceEquals(field.Widgets[0].Dictionary, field.Source.Dictionary);
            return new PdfLoadedFieldItemCollection<TItem>(ownWidget ? Array.Empty<TItem>() : field.Widgets.Select(create));
        }
    }
}
