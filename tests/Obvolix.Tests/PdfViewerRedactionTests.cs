using PdfSharp.Pdf;
using Syncfusion.Maui.PdfViewer;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace Obvolix.Tests;

/// <summary>
/// Redaction in the viewer of the PDF page: marks over text and areas from the redaction toolbar and in code, removed
/// one by one or all, whole pages marked, and the marks applied: the text under them is gone from the saved PDF (read
/// back with PdfPig), the rest stays. Points on a page are in its own units from its top left (Helvetica 24 pt: a line
/// with its baseline at y from the bottom spans about 792 - y - 17 to 792 - y + 5).
/// </summary>
public class PdfViewerRedactionTests : AppTestHost
{
    /// <summary>Two pages: "Secret plan alpha" and "Public notes here" on page 1; "Page two secret" and "Keep this line" on page 2.</summary>
    static byte[] Document()
    {
        var document = new PdfDocument();
        foreach (var text in new[] { new[] { "Secret plan alpha", "Public notes here" }, ["Page two secret", "Keep this line"] })
            TextPage(document, string.Concat(text.Select((line, i) => $"BT /F1 24 Tf 72 {700 - 100 * i} Td ({line}) Tj ET\n")));
        var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }

    SfPdfViewer viewer = null!;

    /// <summary>Starts the app with the document in the resource library and opens it there in the PDF page.</summary>
    void Open()
    {
        viewer = OpenFromLibrary("Plan", Document());
        Shows("page 1 of 2");
        // The page takes touches once the layer that takes its touches is laid over it.
        Assert.True(host.WaitFor(() => viewer.GetVisualTreeDescendants().OfType<VisualElement>().Any(view => view.Width > 0 && view.GetType().Name == "AnnotationContainerExt")));
    }

    T OnViewer<T>(Func<SfPdfViewer, T> read) => host.Invoke(() => read(viewer));

    void OnViewer(Action<SfPdfViewer> act) => host.Invoke(() => { act(viewer); return 0; });

    int Marks => OnViewer(v => v.RedactionMarks.Count);

    int MarkViews => OnViewer(v => v.GetVisualTreeDescendants().Count(view => view.GetType().Name == "RedactionMarkView"));

    /// <summary>The text of each page of the PDF the viewer saves, read back with PdfPig.</summary>
    List<string> Saved()
    {
        var stream = new MemoryStream();
        OnViewer(v => v.SaveDocument(stream));
        using var pdf = PigDocument.Open(stream.ToArray());
        return pdf.GetPages().Select(page => page.Text).ToList();
    }

    [Fact]
    public void TheToolbarMarksTextAndAnAreaAndAfterItsWarningRemovesTheTextUnderThem()
    {
        Open();
        Do("tap PrimaryToolbarRedaction", "RedactionToolbarRedactText");
        Do("tap RedactionToolbarRedactText");
        Assert.Equal(RedactionMode.Text, OnViewer(v => v.RedactionMode));
        // Dragged over the first line's text; the second line is marked by an area around it.
        Do("drag 1 72 85 250 85");
        Assert.True(host.WaitFor(() => Marks == 1 && MarkViews == 1));
        Do("tap RedactionToolbarRedactArea");
        Assert.Equal(RedactionMode.Rect, OnViewer(v => v.RedactionMode));
        Do("drag 1 60 170 320 200");
        Assert.True(host.WaitFor(() => Marks == 2 && MarkViews == 2));
        // Nothing is removed until the marks are applied, after the warning.
        Assert.Contains("Secret plan alpha", Saved()[0]);
        Do("tap RedactionToolbarApply", "Are you sure you want to continue?");
        Do("tap RedactionApplyWarningDialogRedact", "!Are you sure you want to continue?");
        Assert.True(host.WaitFor(() => Marks == 0 && MarkViews == 0 && OnViewer(v => v.IsDocumentModified)));
        var saved = Saved();
        Assert.DoesNotContain("Secret", saved[0]);
        Assert.DoesNotContain("Public", saved[0]);
        Assert.Equal(["Page two secretKeep this line"], saved.Skip(1).Select(text => text.Replace(" ", " ")));
    }

    [Fact]
    public void AMarkIsRemovedFromTheToolbarOrInCodeAllAreRemovedAndWholePagesAreMarkedAndRedacted()
    {
        Open();
        Do("tap PrimaryToolbarRedaction", "RedactionToolbarRedactArea");
        Do("tap RedactionToolbarRedactArea");
        Do("drag 1 60 170 320 200");
        Assert.True(host.WaitFor(() => Marks == 1));
        // Out of the area tool, a touched mark is selected; the toolbar deletes it.
        Do("tap RedactionToolbarRedactArea");
        Do("touch 1 100 185");
        Assert.True(host.WaitFor(() => OnViewer(v => v.SelectedRedactionMark) != null));
        Do("tap RedactionToolbarDelete");
        Assert.True(host.WaitFor(() => Marks == 0 && MarkViews == 0));
        var marks = new[] { new RedactionMark(new RectF(60, 70, 300, 30), 1), new RedactionMark(new RectF(60, 170, 300, 30), 1) };
        OnViewer(v => { foreach (var mark in marks) v.AddRedactionMark(mark); });
        Assert.True(host.WaitFor(() => Marks == 2 && MarkViews == 2));
        OnViewer(v => v.RemoveRedactionMark(marks[0]));
        Assert.True(host.WaitFor(() => Marks == 1 && MarkViews == 1));
        OnViewer(v => v.RemoveAllRedactionMarks());
        Assert.True(host.WaitFor(() => Marks == 0 && MarkViews == 0));
        // A page past the end is no page to mark; page 2 is marked whole and its text removed, page 1's stays.
        OnViewer(v => v.AddPageRedactionMarks([2, 3]));
        Assert.Equal([(2, new RectF(0, 0, 612, 792))], OnViewer(v => v.RedactionMarks.Select(mark => (mark.PageNumber, mark.Bounds)).ToList()));
        Run(async () => { await viewer.RedactAsync(); return 0; });
        Assert.True(host.WaitFor(() => Marks == 0 && OnViewer(v => v.IsDocumentModified)));
        var saved = Saved();
        Assert.Equal("Secret plan alphaPublic notes here", saved[0].Replace(" ", " "));
        Assert.Equal("", saved[1].Trim());
    }

    [Fact]
    public void MarksAreUndoneAndRedoneAndThePageDialogRefusesAPagePastTheEnd()
    {
        Open();
        Do("tap PrimaryToolbarRedaction", "RedactionToolbarRedactPages");
        Do("tap RedactionToolbarRedactPages", "Mark pages for redaction");
        Do("tap RedactionPageSpecificPages");
        Do("fill e.g. 1, 3-5=2-3");
        Do("tap RedactionPageSaveButton", "Enter page numbers from 1 to 2, e.g. 1, 3-5.");
        Assert.Equal(0, Marks);
        Do("fill e.g. 1, 3-5=2");
        Do("tap RedactionPageSaveButton", "!Mark pages for redaction");
        Assert.Equal([2], OnViewer(v => v.RedactionMarks.Select(mark => mark.PageNumber).ToList()));
        // Undo takes the page's mark away, redo puts it back; a mark removed comes back on undo.
        Do("tap PrimaryToolbarUndo");
        Assert.True(host.WaitFor(() => Marks == 0));
        Do("tap PrimaryToolbarRedo");
        Assert.True(host.WaitFor(() => Marks == 1));
        OnViewer(v => v.RemoveRedactionMark(v.RedactionMarks[0]));
        Assert.True(host.WaitFor(() => Marks == 0));
        Do("tap PrimaryToolbarUndo");
        Assert.True(host.WaitFor(() => Marks == 1));
    }

    [Fact]
    public void RedactingRemovesTheAnnotationsUnderTheMarksOnlyAndDoesNothingWithoutMarks()
    {
        Open();
        // With no marks the apply button is off and redacting changes nothing.
        Do("tap PrimaryToolbarRedaction", "{RedactionToolbarApply} (disabled)");
        Run(async () => { await viewer.RedactAsync(); return 0; });
        Assert.False(OnViewer(v => v.IsDocumentModified));
        var under = new FreeTextAnnotation("under", 1, new RectF(300, 80, 60, 20));
        var beside = new FreeTextAnnotation("beside", 1, new RectF(300, 400, 60, 20));
        OnViewer(v => { v.AddAnnotation(under); v.AddAnnotation(beside); v.AddRedactionMark(new RedactionMark(new RectF(60, 70, 400, 30), 1)); });
        Run(async () => { await viewer.RedactAsync(); return 0; });
        // The document is read again once redacted: the annotation beside the mark is kept with it.
        Assert.True(host.WaitFor(() => Marks == 0 && OnViewer(v => v.Annotations.Select(a => a.Text).ToList()) is ["beside"]));
        var stream = new MemoryStream();
        OnViewer(v => v.SaveDocument(stream));
        using var pdf = PigDocument.Open(stream.ToArray());
        Assert.Single(pdf.GetPage(1).GetAnnotations());
        Assert.Equal("Public notes here", pdf.GetPage(1).Text.Replace(" ", " ").Trim());
        // Awaited off the main thread while that is busy, redacting completes only once the annotation under its mark is gone.
        var removed = false;
        OnViewer(v => { v.AnnotationRemoved += (_, _) => removed = true; v.AddAnnotation(new FreeTextAnnotation("again", 1, new RectF(300, 80, 60, 20))); v.AddRedactionMark(new RedactionMark(new RectF(60, 70, 400, 30), 1)); });
        OnViewer(v => v.Dispatcher.Dispatch(() => Thread.Sleep(1000)));
        Assert.True(Task.Run(() => viewer.RedactAsync()).ContinueWith(_ => removed).Result);
    }
}
