using PdfSharp.Pdf;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Pdf.Parsing;
using SyncfusionPdfForms.Tests;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace Obvolix.Tests;

/// <summary>
/// The PDF viewer's form fields on the app's PDF page: the fields of an AcroForm, filled through their widgets on the
/// page, locked by AllowEditFormFields, saved; form data exported, imported and cleared.
/// </summary>
public class PdfViewerFormTests : AppTestHost
{
    readonly List<string> changes = [];

    /// <summary>A form of a text box, a check box, two radio buttons, a combo box, a list box and a signature field.</summary>
    static MemoryStream FormDocument()
    {
        var pdf = new FormPdf("BT /F1 14 Tf 72 750 Td (A form) Tj ET");
        pdf.Field("name", "/Tx", [50, 700, 250, 720]).Elements.SetString("/V", "Alice");
        pdf.Field("agree", "/Btn", null, pdf.Widget([50, 650, 65, 665], "Yes"));
        pdf.Field("choice", "/Btn", null, pdf.Widget([50, 600, 65, 615], "A"), pdf.Widget([80, 600, 95, 615], "B", true)).Elements.SetInteger("/Ff", 1 << 15);
        var combo = pdf.Field("combo", "/Ch", [50, 550, 150, 570]);
        combo.Elements.SetInteger("/Ff", 1 << 17);
        combo.Elements["/Opt"] = new PdfArray(null, new PdfString("One"), new PdfString("Two"));
        combo.Elements.SetString("/V", "Two");
        var list = pdf.Field("list", "/Ch", [50, 450, 150, 510]);
        list.Elements["/Opt"] = new PdfArray(null, new PdfString("X"), new PdfString("Y"), new PdfString("Z"));
        list.Elements.SetString("/V", "Y");
        pdf.Field("sign", "/Sig", [300, 450, 450, 500]);
        return pdf.Save();
    }

    /// <summary>Shows the PDF in the app's PDF page, opened as the resource library opens a file, once its widgets are on the page.</summary>
    void Open(MemoryStream pdf)
    {
        StartAtHome(CopyOf(SetUp.Value));
        var path = Path.Combine(host.DataDir, "form.pdf");
        File.WriteAllBytes(path, pdf.ToArray());
        Run(async () => { await new EducRessources { filepath = path }.OpenRessource(); return 0; });
        Assert.True(host.WaitFor(() => host.CurrentPage is PDFViewPage && Viewer is var v && v.PageCount > 0 && Views(v).Any(view => view.AutomationId == "sign")));
        OnViewer(v => v.FormFieldValueChanged += (_, e) => changes.Add($"{e.FormField.Name}: {e.OldValue} -> {e.NewValue}"));
    }

    SfPdfViewer Viewer => host.Invoke(() => (SfPdfViewer)((PDFViewPage)host.CurrentPage!).Content);

    T OnViewer<T>(Func<SfPdfViewer, T> read) => host.Invoke(() => read(Viewer));

    void OnViewer(Action<SfPdfViewer> act) => host.Invoke(() => { act(Viewer); return 0; });

    static IEnumerable<VisualElement> Views(IVisualTreeElement element) =>
        element.GetVisualChildren().OfType<VisualElement>().SelectMany(child => Views(child).Prepend(child));

    List<string> Changes() => host.Invoke(() => { var raised = changes.ToList(); changes.Clear(); return raised; });

    /// <summary>The values of the fields as the viewer holds them: text, check, radio, combo and list box.</summary>
    (string, bool, string, string, string) Values() => OnViewer(v => (((TextFormField)v.FormFields[0]).Text, ((CheckboxFormField)v.FormFields[1]).IsChecked,
        ((RadioButtonFormField)v.FormFields[2]).SelectedItem, ((ComboBoxFormField)v.FormFields[3]).SelectedItem, string.Join(",", ((ListBoxFormField)v.FormFields[4]).SelectedItems)));

    /// <summary>The values of the fields of the PDF the viewer saves, read back with PdfPig, a check box's and radio buttons' state as its name.</summary>
    Dictionary<string, string> Saved()
    {
        var stream = new MemoryStream();
        OnViewer(v => v.SaveDocument(stream));
        using var pdf = PigDocument.Open(stream.ToArray());
        Assert.True(pdf.TryGetForm(out var form));
        return form.Fields.ToDictionary(f => f.Information.PartialName, f => f switch
        {
            AcroTextField text => text.Value,
            AcroComboBoxField combo => string.Join(",", combo.SelectedOptions),
            AcroListBoxField list => string.Join(",", list.SelectedOptions),
            _ => f.Dictionary.TryGet(NameToken.V, out var value) ? value.ToString()! : "",
        });
    }

    [Fact]
    public void TheFormsFieldsAreListedAndFilledThroughTheirWidgetsAndSaved_AllowEditFormFieldsFalseRefusesEdits()
    {
        Open(FormDocument());
        Assert.Equal(["TextFormField name", "CheckboxFormField agree", "RadioButtonFormField choice", "ComboBoxFormField combo", "ListBoxFormField list", "SignatureFormField sign"],
            OnViewer(v => v.FormFields.Select(f => f.GetType().Name + " " + f.Name).ToList()));
        Assert.Equal(("Alice", false, "B", "Two", "Y"), Values());
        // Typed text is the field's once the text box is left (here by a touch on the check box, which checks it); the
        // page is 842 points high, the widgets' places are from its top.
        Do("fill name=Bob");
        Do("touch 1 57 184");
        Do("touch 1 57 234");
        Do("touch 1 100 282", "Label \"One\"");
        Do("touch 1 100 304", "!Label \"Two\"");
        Do("touch 1 100 370");
        Assert.Equal(["name: Alice -> Bob", "agree: False -> True", "choice: B -> A", "combo: Two -> One", "list: Z"],
            Changes().Select(c => c.StartsWith("list") ? "list: " + string.Join(",", OnViewer(v => ((ListBoxFormField)v.FormFields[4]).SelectedItems)) : c));
        // A signature field opens the signature pad.
        Do("touch 1 375 367", "DrawSignatureTitle");
        Do("tap DrawSignatureBackButton", "!DrawSignatureTitle");

        OnViewer(v => v.AllowEditFormFields = false);
        Assert.Equal("\"name\" is read-only", host.Execute("fill name=Carl"));
        Do("touch 1 57 184");
        Do("touch 1 80 234");
        Do("touch 1 100 282");
        Assert.DoesNotContain("Label \"Two\"", host.Dump());
        Assert.Empty(Changes());
        Assert.Equal(("Bob", true, "A", "One", "Z"), Values());
        var saved = Saved();
        Assert.Equal(("Bob", "/Yes", "/A", "One", "Z"), (saved["name"], saved["agree"], saved["choice"], saved["combo"], saved["list"]));
    }

    /// <summary>Sets the text box, the check box and the list box in code; the others keep B and Two (cleared, each takes its first item).</summary>
    void Fill() => OnViewer(v =>
    {
        ((TextFormField)v.FormFields[0]).Text = "Bob";
        ((CheckboxFormField)v.FormFields[1]).IsChecked = true;
        ((ListBoxFormField)v.FormFields[4]).SelectedItems = ["Z"];
    });

    [Fact]
    public void FormDataIsExportedClearedAndImportedInEachFormat_AFileInAnotherFormatIsRefused()
    {
        Open(FormDocument());
        Fill();
        foreach (var format in Enum.GetValues<DataFormat>())
        {
            var file = new MemoryStream();
            OnViewer(v => v.ExportFormData(file, format));
            OnViewer(v => v.ClearFormData());
            Assert.Equal(("", false, "A", "One", "X"), Values());
            Shows("ComboBoxWidgetView {combo}\n        Label \"One\"");
            file.Position = 0;
            OnViewer(v => v.ImportFormData(file, format));
            Assert.Equal(("Bob", true, "B", "Two", "Z"), Values());
            Shows("TextInputView \"Bob\"");
            Shows("ComboBoxWidgetView {combo}\n        Label \"Two\"");
        }

        Changes();
        var xfdf = new MemoryStream();
        OnViewer(v => v.ExportFormData(xfdf, DataFormat.Xfdf));
        xfdf.Position = 0;
        var refused = Assert.Throws<InvalidOperationException>(() => OnViewer(v => v.ImportFormData(xfdf, DataFormat.Fdf)));
        Assert.IsType<FormatException>(refused.InnerException);
        Assert.Equal(("Bob", true, "B", "Two", "Z"), Values());
        // Edits made after a refused import are followed as before; Enter leaves the text box.
        Do("enter name=Carl");
        Assert.Equal(["name: Bob -> Carl"], Changes());
        Do("touch 1 57 184");
        Assert.Equal(["agree: True -> False"], Changes());
    }

    [Fact]
    public void OneUndoTakesBackAWholeImportOrClear()
    {
        Open(FormDocument());
        Fill();
        var file = new MemoryStream();
        OnViewer(v => v.ExportFormData(file, DataFormat.Json));
        OnViewer(v => v.ClearFormData());
        OnViewer(v => v.UndoCommand.Execute(null));
        Assert.Equal(("Bob", true, "B", "Two", "Z"), Values());
        OnViewer(v => v.ClearFormData());
        file.Position = 0;
        OnViewer(v => v.ImportFormData(file, DataFormat.Json));
        OnViewer(v => v.UndoCommand.Execute(null));
        Assert.Equal(("", false, "A", "One", "X"), Values());
        OnViewer(v => v.RedoCommand.Execute(null));
        Assert.Equal(("Bob", true, "B", "Two", "Z"), Values());
    }
}
