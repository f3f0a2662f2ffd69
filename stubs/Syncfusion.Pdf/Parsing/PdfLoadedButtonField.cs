// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedButtonField and PdfLoadedButtonItem: a push button of a loaded form,
// its caption, background and the go-to actions it runs when pressed (/A, or /U and /D of its additional actions).
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedButtonField : PdfLoadedStyledField
    {
        internal PdfLoadedButtonField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            DictionaryToken widget = this.Widgets[0].Dictionary;
            var actions = Get(form, widget, "AA") as DictionaryToken;
            this.MouseUp = this.ReadAction(Get(form, actions, "U") ?? Get(form, widget, "A"));
            this.MouseDown = this.ReadAction(Get(form, actions, "D"));
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedButtonItem>.Create(this, item => new PdfLoadedButtonItem(this, item));
        }

        /// <summary>
        /// The caption the button shows.
        /// </summary>
        public string? Text => this.Caption;

        /// <summary>
        /// The brush of the background; only a solid brush has a colour to show.
        /// </summary>
        public PdfBrush? BackBrush
        {
            get => this.BackColor.A > 0 ? new PdfSolidBrush(this.BackColor) : null;
            set => this.BackColor = value is PdfSolidBrush brush ? brush.Color : new PdfColor(0, 0, 0, 0);
        }

        /// <summary>
        /// MouseUp and MouseDown are read-only in this stub and hold only a go-to action with an
        /// explicit destination on a page of the document, any other action giving null;
        /// Syncfusion's loaded fields let both be set.
        /// </summary>
        public PdfAction? MouseUp { get; }

        public PdfAction? MouseDown { get; }

        public PdfLoadedFieldItemCollection<PdfLoadedButtonItem> Items { get; }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            foreach (var widget in widgets)
            {
                widget.Elements.GetDictionary("/MK")?.Elements.SetString("/CA", this.Text ?? string.Empty);
            }
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            string[] lines = { this.Text ?? string.Empty };
            SetNormalAppearance(document, widget, this.CreateAppearance(document, width, height, builder => this.DrawLines(builder, lines, width, height, false)));
        }

        /// <summary>
        /// A go-to action with an explicit destination: the page it names and the point at its left and top.
        /// </summary>
        private PdfAction? ReadAction(IToken? token)
        {
            var action = Resolve(this.Form, token) as DictionaryToken;
            if (GetText(this.Form, action, "S") != "GoTo" || Get(this.Form, action, "D") is not ArrayToken destination || destination.Data.Count == 0)
            {
                return null;
            }

            int pageIndex = destination.Data[0] is IndirectReferenceToken page
                ? this.Form.GetPageIndex(new DictionaryToken(new Dictionary<NameToken, IToken> { [NameToken.Create("P")] = page }), null)
                : Resolve(this.Form, destination.Data[0]) is NumericToken number ? number.Int : -1;
            if (pageIndex < 0 || pageIndex >= this.Form.Document.PageCount)
            {
                return null;
            }

            PdfPageBase target = this.Form.Document.Pages[pageIndex];
            string kind = GetText(this.Form, destination.Data.ElementAtOrDefault(1)) ?? "Fit";
            double? left = kind is "XYZ" or "FitR" ? (Resolve(this.Form, destination.Data.ElementAtOrDefault(2)) as NumericToken)?.Double : null;
            double? top = kind switch
            {
                "XYZ" => (Resolve(this.Form, destination.Data.ElementAtOrDefault(3)) as NumericToken)?.Double,
                "FitH" or "FitBH" => (Resolve(this.Form, destination.Data.ElementAtOrDefault(2)) as NumericToken)?.Double,
                "FitR" => (Resolve(this.Form, destination.Data.ElementAtOrDefault(5)) as NumericToken)?.Double,
                _ => null,
            };
            var location = target.FromUserSpace(left ?? target.CropBox.Left, top ?? target.CropBox.Top, left ?? target.CropBox.Left, top ?? target.CropBox.Top);
            return new PdfGoToAction(new PdfDestination(target, new PointF(Math.Max(0, location.X), Math.Max(0, location.Y))));
        }
    }

    public class PdfLoadedButtonItem : PdfLoadedFieldItem
    {
        internal PdfLoadedButtonItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
        }
    }
}
