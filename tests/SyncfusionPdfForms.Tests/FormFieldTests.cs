/*
 * Builds small AcroForm PDFs with FormPdf, loads them with Syncfusion's PdfLoadedDocument and
 * checks field values as read and after they are changed, saved and reloaded. The first test
 * covers one field of each kind: it reads the values written into the PDF dictionaries, then sets
 * new values through the loaded fields. The second test round-trips form data through every
 * DataFormat and checks how data that does not match the form or the format is handled.
 */
using Syncfusion.Pdf.Parsing;
using Xunit;

namespace SyncfusionPdfForms.Tests
{
    public class FormFieldTests
    {
        /// <summary>
        /// The values of a text box, a check box, radio buttons, a combo box and a list box are read, changed and found
        /// again in the saved document.
        /// </summary>
        [Fact]
        public void SavedDocumentHoldsTheValuesSetOnTheFields()
        {
            var pdf = new FormPdf();
            // A field given a rectangle is its own widget; its /V holds the initial text that the
            // loaded text box reports.
            pdf.Field("name", "/Tx", new double[] { 50, 700, 250, 720 }).Elements.SetString("/V", "Alice");
            // A /Btn field without the radio flag loads as a check box; the widget's on state is
            // Yes but its /AS is Off, so Checked starts false.
            pdf.Field("agree", "/Btn", null, pdf.Widget(new double[] { 50, 650, 65, 665 }, "Yes"));
            // Ff value 1 << 15 is the PDF radio flag, set on the parent; of the two kids only B is
            // created in its on state, so SelectedIndex starts at 1.
            pdf.Field("choice", "/Btn", null, pdf.Widget(new double[] { 50, 600, 65, 615 }, "A"), pdf.Widget(new double[] { 80, 600, 95, 615 }, "B", true))
                .Elements.SetInteger("/Ff", 1 << 15);
            var combo = pdf.Field("combo", "/Ch", new double[] { 50, 550, 150, 570 });
            // 1 << 17 is the PDF combo flag; without it, as for the list below, a /Ch field loads
            // as a list box.
            combo.Elements.SetInteger("/Ff", 1 << 17);
            combo.Elements["/Opt"] = new PdfSharp.Pdf.PdfArray(null, new PdfSharp.Pdf.PdfString("One"), new PdfSharp.Pdf.PdfString("Two"));
            combo.Elements.SetString("/V", "Two");
            var list = pdf.Field("list", "/Ch", new double[] { 50, 450, 150, 510 });
            list.Elements["/Opt"] = new PdfSharp.Pdf.PdfArray(null, new PdfSharp.Pdf.PdfString("X"), new PdfSharp.Pdf.PdfString("Y"), new PdfSharp.Pdf.PdfString("Z"));
            // Y is the second of X, Y, Z, so the list box reports the single index 1.
            list.Elements.SetString("/V", "Y");

            using var document = new PdfLoadedDocument(pdf.Save());
            var fields = document.Form!.Fields.Cast<PdfLoadedField>().ToDictionary(field => field.Name!);
            var text = (PdfLoadedTextBoxField)fields["name"];
            var check = (PdfLoadedCheckBoxField)fields["agree"];
            var radio = (PdfLoadedRadioButtonListField)fields["choice"];
            var comboBox = (PdfLoadedComboBoxField)fields["combo"];
            var listBox = (PdfLoadedListBoxField)fields["list"];
            Assert.Equal(("Alice", false, 1, "B", 1), (text.Text, check.Checked, radio.SelectedIndex, radio.Items[1].Value, comboBox.SelectedIndex));
            Assert.Equal(new[] { 1 }, listBox.SelectedIndex);
            Assert.Equal(50, text.Bounds.X);
            // The PDF rectangle counts y up from the bottom, while Bounds counts down from the
            // top, so the top edge at PDF y 720 becomes page height minus 720.
            Assert.Equal(document.Pages[0].Size.Height - 720, text.Bounds.Y, 3);

            text.Text = "Bob";
            text.ReadOnly = true;
            check.Checked = true;
            radio.SelectedIndex = 0;
            comboBox.SelectedValue = "One";
            // Z is option index 2, which the reloaded list box reports below.
            listBox.SelectedValue = new[] { "Z" };
            var saved = new MemoryStream();
            // Saving to a new stream and loading that shows the changes were written to the file,
            // not only held on the loaded objects.
            document.Save(saved);

            using var reloaded = new PdfLoadedDocument(saved);
            fields = reloaded.Form!.Fields.Cast<PdfLoadedField>().ToDictionary(field => field.Name!);
            Assert.Equal(("Bob", true, true, 0, "One"), (((PdfLoadedTextBoxField)fields["name"]).Text, fields["name"].ReadOnly, ((PdfLoadedCheckBoxField)fields["agree"]).Checked, ((PdfLoadedRadioButtonListField)fields["choice"]).SelectedIndex, ((PdfLoadedComboBoxField)fields["combo"]).SelectedValue));
            Assert.Equal(new[] { 2 }, ((PdfLoadedListBoxField)fields["list"]).SelectedIndex);
        }
    
        /// <summary>
        /// Form data exported in each format is imported into the form again; a file of another format is refused
        /// unless the import continues on errors.
        /// </summary>
        [Fact]
        public void FormDataComesBackInEachFormat()
        {
            var pdf = new FormPdf();
            pdf.Field("name", "/Tx", new double[] { 50, 700, 250, 720 });
            pdf.Field("choice", "/Btn", null, pdf.Widget(new double[] { 50, 600, 65, 615 }, "A"), pdf.Widget(new double[] { 80, 600, 95, 615 }, "B"))
                .Elements.SetInteger("/Ff", 1 << 15);
            using var document = new PdfLoadedDocument(pdf.Save());
            var text = document.Form!.Fields.OfType<PdfLoadedTextBoxField>().Single();
            var radio = document.Form.Fields.OfType<PdfLoadedRadioButtonListField>().Single();
            foreach (DataFormat format in Enum.GetValues<DataFormat>())
            {
                // Parentheses and a backslash are delimiters and escapes in PDF-style literal
                // strings, so this value tests each format's escaping; appending the format makes
                // every pass's value different from the last.
                text.Text = "Ann (\\) " + format;
                radio.SelectedIndex = 1;
                var data = new MemoryStream();
                document.Form.ExportData(data, format, "form.pdf");
                // Clearing both fields before the import proves that the asserted values come from
                // the exported data.
                text.Text = string.Empty;
                radio.SelectedIndex = -1;
                // The export leaves the stream at its end, so it is rewound before reading.
                data.Position = 0;
                document.Form.ImportData(data, format, false);
                Assert.Equal(("Ann (\\) " + format, 1), (text.Text, radio.SelectedIndex));
            }

            // C is not one of the radio's options, A and B.
            var json = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("{\"choice\":\"C\"}"));
            // Each failing call gets its own copy of the bytes, leaving json unread at position 0
            // for the last import.
            Assert.Throws<FormatException>(() => document.Form.ImportData(new MemoryStream(json.ToArray()), DataFormat.Xfdf, true));
            Assert.Throws<FormatException>(() => document.Form.ImportData(new MemoryStream(json.ToArray()), DataFormat.Json, false));
            document.Form.ImportData(json, DataFormat.Json, true);
            // The loop left the radio at index 1; after the lenient JSON import it is unselected.
            Assert.Equal(-1, radio.SelectedIndex);
        }
    }
}
