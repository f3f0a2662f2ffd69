/*
 * Tests the PDF viewer's annotation handling end to end. Each test builds a PDF in memory with
 * PdfSharp, writes it to the host's data folder and opens it through the app's resource opener. It
 * then drives the SfPdfViewer through toolbar taps and drags or direct calls made via host.Invoke.
 * Results are checked three ways: in the viewer's Annotations collection, in the events that
 * Open's handlers record, and in the saved PDF read back with PdfPig. Open must run first, because
 * Viewer casts the host's current page and the events list fills only once Open attaches the
 * handlers.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Pdf.Parsing;
using PigDocument = UglyToad.PdfPig.PdfDocument;
using PigType = UglyToad.PdfPig.Annotations.AnnotationType;

namespace Obvolix.Tests;

/// <summary>
/// The PDF viewer's annotations on the app's PDF page: those of the document, those added with the annotation
/// toolbar and with AddAnnotation, edits, locks, removal, the comments panel, undo and redo, import and export, save.
/// </summary>
public class PdfViewerAnnotationTests : AppTestHost
{
    /// <summary>
    /// Filled by the handlers Open attaches and drained by Events. Both run through host.Invoke, so
    /// the list is only touched from that side.
    /// </summary>
    readonly List<string> events = [];

    /// <summary>
    /// Shows the PDF in the app's PDF page, opened as the resource library opens a lesson's file, and waits until it is
    /// loaded.
    /// </summary>
    void Open(MemoryStream pdf)
    {
        // Each test starts from a fresh copy of the shared setup, so annotation state never
        // carries over between tests.
        StartAtHome(CopyOf(SetUp.Value));
        var path = Path.Combine(host.DataDir, "lesson.pdf");
        File.WriteAllBytes(path, pdf.ToArray());
        // The lesson is opened the way the resource library opens one, not by handing the stream
        // to the viewer, so the app's own PDFViewPage shows it.
        Run(async () => { await new EducRessources { filepath = path }.OpenRessource(); return 0; });
        // Loaded once the first page shows its image and a view for each of its annotations.
        Assert.True(host.WaitFor(() => host.CurrentPage is PDFViewPage && Viewer is var v && v.PageCount > 0 && Views(v).Any(v => v.GetType().Name == "PdfPageContentView")
            && Views(v).Count(v => v.GetType().Name.EndsWith("AnnotationView")) >= v.Annotations.Count(a => a.PageNumber == 1)));
        // The handlers are attached only after the load wait, so the list records only what
        // happens after the document is shown.
        host.Invoke(() =>
        {
            Viewer.AnnotationAdded += (_, e) => events.Add("added " + e.Annotation.GetType().Name);
            Viewer.AnnotationEdited += (_, e) => events.Add("edited " + e.Annotation.GetType().Name);
            Viewer.AnnotationRemoved += (_, e) => events.Add("removed " + e.Annotation.GetType().Name);
            return 0;
        });
    }

    /// <summary>
    /// Fails with an invalid cast if the current page is not a PDFViewPage, so it is only usable
    /// after Open.
    /// </summary>
    SfPdfViewer Viewer => host.Invoke(() => (SfPdfViewer)((PDFViewPage)host.CurrentPage!).Content);

    T OnViewer<T>(Func<SfPdfViewer, T> read) => host.Invoke(() => read(Viewer));

    /// <summary>
    /// Wraps the action in a function that returns 0 so it goes through the same value-returning
    /// host.Invoke as the read overload.
    /// </summary>
    void OnViewer(Action<SfPdfViewer> act) => host.Invoke(() => { act(Viewer); return 0; });

    /// <summary>
    /// Yields every descendant depth first, each child before its own descendants; the element
    /// passed in is not included.
    /// </summary>
    static IEnumerable<VisualElement> Views(IVisualTreeElement element) =>
        element.GetVisualChildren().OfType<VisualElement>().SelectMany(child => Views(child).Prepend(child));

    /// <summary>
    /// Copied to a list inside Invoke, so later viewer changes do not alter what a test holds.
    /// </summary>
    List<Annotation> Annotations => OnViewer(v => v.Annotations.ToList());

    /// <summary>The events raised since the last call.</summary>
    List<string> Events() => host.Invoke(() => { var raised = events.ToList(); events.Clear(); return raised; });

    /// <summary>The annotations of the PDF the viewer saves, read back with PdfPig: page, type, rectangle, contents, entries.</summary>
    List<(int Page, PigType Type, UglyToad.PdfPig.Core.PdfRectangle Rect, string? Text, string Entries)> Saved()
    {
        // Entries is the PdfPig annotation dictionary as text, which tests search for pairs such
        // as "<W, 3>".
        var stream = new MemoryStream();
        OnViewer(v => v.SaveDocumentCommand.Execute(stream));
        // ToArray reads the whole buffer regardless of the stream's position after saving.
        using var pdf = PigDocument.Open(stream.ToArray());
        // Every annotation dictionary on every page is returned, including replies, which are
        // saved as separate notes; that is why this count can exceed the viewer's.
        return pdf.GetPages().SelectMany(page => page.GetAnnotations().Select(a => (page.Number, a.Type, a.Rectangle, a.Content, a.AnnotationDictionary.ToString()))).ToList();
    }

    /// <summary>Two pages of text, the first with an ink, a free text, a line, a highlight and a note with a reply, the second with a square and a stamp.</summary>
    static MemoryStream AnnotatedPdf()
    {
        // Eight annotation dictionaries in all, but the viewer should list seven, because the
        // reply on the note becomes a comment rather than an annotation.
        var document = TextPages(2);
        PdfPage first = document.Pages[0], second = document.Pages[1];
        Annotate(document, first, "/Ink", [90, 590, 210, 660], a => a.Elements["/InkList"] = new PdfArray(document, Numbers(document, 100, 600, 150, 650, 200, 620)));
        Annotate(document, first, "/FreeText", [300, 400, 420, 430], a => { a.Elements.SetString("/Contents", "free words"); a.Elements.SetString("/DA", "/Helv 12 Tf 0 0 0 rg"); });
        Annotate(document, first, "/Line", [100, 300, 300, 320], a => a.Elements["/L"] = Numbers(document, 100, 310, 300, 310));
        Annotate(document, first, "/Highlight", [72, 696, 200, 714], a => a.Elements["/QuadPoints"] = Numbers(document, 72, 714, 200, 714, 72, 696, 200, 696));
        var note = Annotate(document, first, "/Text", [50, 742, 74, 766], a => { a.Elements.SetString("/Contents", "look here"); a.Elements.SetString("/T", "Ada"); });
        // The reply shares the note's rectangle and points to it through /IRT. This needs
        // note.Reference, which Annotate sets by registering the note as an indirect object.
        Annotate(document, first, "/Text", [50, 742, 74, 766], a => { a.Elements.SetString("/Contents", "a reply"); a.Elements.SetString("/T", "Bob"); a.Elements["/IRT"] = note.Reference!; });
        Annotate(document, second, "/Square", [100, 500, 200, 600], a => { a.Elements.SetString("/T", "Ada"); a.Elements.SetString("/Contents", "a square"); });
        Annotate(document, second, "/Stamp", [300, 500, 400, 540], a => a.Elements.SetName("/Name", "/Approved"));
        return Save(document);
    }

    /// <summary>Pages of a line of Helvetica text each.</summary>
    static PdfDocument TextPages(int count)
    {
        var document = new PdfDocument();
        for (int i = 0; i < count; i++)
            TextPage(document, "BT /F1 14 Tf 72 700 Td (Hello annotations world) Tj ET\n");
        return document;
    }

    static MemoryStream Save(PdfDocument document)
    {
        var stream = new MemoryStream();
        // The false argument leaves the MemoryStream open, so callers can still call ToArray on
        // it.
        document.Save(stream, false);
        return stream;
    }

    static PdfDictionary Annotate(PdfDocument document, PdfPage page, string subtype, double[] rect, Action<PdfDictionary> entries)
    {
        var annotation = new PdfDictionary(document);
        annotation.Elements.SetName("/Type", "/Annot");
        annotation.Elements.SetName("/Subtype", subtype);
        // Rectangles are in PDF points from the bottom left, as [left, bottom, right, top].
        annotation.Elements["/Rect"] = Numbers(document, rect);
        // Every built annotation is blue (0 0 1), which is why the undo checks expect Colors.Blue
        // back.
        annotation.Elements["/C"] = Numbers(document, 0, 0, 1);
        entries(annotation);
        // Added as an indirect object so that Reference is set before it is put in /Annots or used
        // as an /IRT target.
        document.Internals.AddObject(annotation);
        // The page's /Annots array is created on the first annotation and reused for later ones.
        if (page.Elements["/Annots"] is not PdfArray list)
            page.Elements["/Annots"] = list = new PdfArray(document);
        list.Elements.Add(annotation.Reference!);
        return annotation;
    }

    /// <summary>
    /// Each value becomes a PdfReal, so even whole numbers are written as reals.
    /// </summary>
    static PdfArray Numbers(PdfDocument document, params double[] values) => new(document, values.Select(v => (PdfItem)new PdfReal(v)).ToArray());

    [Fact]
    public void TheDocumentsAnnotationsAreLoadedWithTheirPagesBoundsAndRepliesAndShownOnTheirPages()
    {
        Open(AnnotatedPdf());
        var annotations = Annotations;
        // The order matches the order of creation in AnnotatedPdf, minus the reply, which shows up
        // only as a comment on the note.
        Assert.Equal(["InkAnnotation", "FreeTextAnnotation", "LineAnnotation", "HighlightAnnotation", "StickyNoteAnnotation", "SquareAnnotation", "StampAnnotation"],
            annotations.Select(a => a.GetType().Name));
        Assert.Equal([1, 1, 1, 1, 1, 2, 2], annotations.Select(a => a.PageNumber));
        // Bounds in page points from the top left: the square spans 500-600 from the bottom of a 792 high page.
        Assert.Equal(new RectF(100, 192, 100, 100), annotations[5].Bounds);
        // The free text's [300, 400, 420, 430] gives y = 792 - 430 = 362, width 120 and height 30.
        Assert.Equal(new RectF(300, 362, 120, 30), annotations[1].Bounds);
        Assert.Equal("free words", annotations[1].Text);
        var reply = Assert.Single(annotations[4].Comments);
        Assert.Equal(("Bob", "a reply"), (reply.Author, reply.Text));
        // Each is shown by its view, named after it, on its page.
        string[] shown = ["InkAnnotation", "FreeTextAnnotation", "LineAnnotation", "HighlightAnnotation", "StickyNoteAnnotation"];
        // Only page 1's five annotations must have views; the square and stamp on page 2 need not
        // be shown yet.
        Assert.Subset(OnViewer(v => Views(v).Where(v => v.GetType().Name.EndsWith("AnnotationView")).Select(v => v.AutomationId).ToHashSet()), shown.ToHashSet());
        // Loading alone must not mark the document as modified.
        Assert.False(OnViewer(v => v.IsDocumentModified));
    }

    [Fact]
    public void TheAnnotationToolbarDrawsShapesInkAndMarkupsAndPlacesTextNotesAndStampsWhereTapped()
    {
        Open(AnnotatedPdf());
        Events();
        Do("tap PrimaryToolbarAnnotations", "AnnotationsToolbarShapes");
        // Shapes and ink are dragged, a polygon tapped corner by corner up to its first corner again; each tool's own
        // button ends its mode.
        foreach (var (list, tool, toolbar) in new[] { ("AnnotationsToolbarShapes", "ShapeListViewSquare", "RectangleAnnotationEditToolbarSquare"),
            ("AnnotationsToolbarShapes", "ShapeListViewArrow", "ArrowAnnotationEditToolbarArrow"),
            ("AnnotationsToolbarShapes", "ShapeListViewPolygon", "PolygonAnnotationEditToolbarPolygon"),
            ("AnnotationsToolbarTextMarkups", "TextMarkupListViewUnderline", "UnderlineAnnotationEditToolbarUnderline"), ("", "AnnotationsToolbarInk", "InkAnnotationEditToolbarInk") })
        {
            // Ink has no list of its own; its tool button sits directly on the annotations
            // toolbar.
            if (list != "") Do("tap " + list, tool);
            Do("tap " + tool, toolbar);
            switch (tool)
            {
                case "ShapeListViewSquare": Do("drag 1 100 520 200 580"); break;
                case "ShapeListViewArrow": Do("drag 1 250 520 350 600"); break;
                // The fourth touch repeats the first corner, which closes the polygon.
                case "ShapeListViewPolygon": foreach (var corner in new[] { "400 520", "500 520", "450 600", "400 520" }) Do("touch 1 " + corner); break;
                case "TextMarkupListViewUnderline": Do("drag 1 75 85 200 85"); break;
                default: Do("drag 1 400 50 450 90"); break;
            }
            Do("tap " + toolbar);
        }
        // Text dragged over with no tool in use is selected, and its menu marks it.
        Do("drag 1 75 85 200 85", "Button \"Squiggly\"");
        Do("tap Squiggly", "!Button \"Squiggly\"");
        Do("tap AnnotationsToolbarFreeText", "Tap to add a free text");
        Do("touch 1 300 220", "CustomizedEditor");
        Do("fill CustomizedEditor=typed words");
        Do("touch 1 500 250", "Label \"typed words\"");
        Do("tap AnnotationsToolbarStickyNote");
        Do("touch 1 500 300", "StickyNoteDialog");
        Do("fill Write Your Note...=read this");
        Do("tap StickyNoteDialogSave", "!StickyNoteDialog");
        Do("tap AnnotationsToolbarStamps", "Standard Stamps");
        Do("tap Standard Stamps", "DRAFT");
        Do("tap DRAFT", "Tap to add the stamp");
        Do("touch 1 150 650", "Label \"DRAFT\"");

        string[] kinds = ["SquareAnnotation", "LineAnnotation", "PolygonAnnotation", "UnderlineAnnotation", "InkAnnotation", "SquigglyAnnotation", "FreeTextAnnotation", "StickyNoteAnnotation", "StampAnnotation"];
        // Only "added" events are compared, so any edit events raised while drawing do not affect
        // the check.
        Assert.Equal(kinds.Select(kind => "added " + kind), Events().Where(e => e.StartsWith("added")));
        // The seven loaded annotations come first, so the added ones start at index 7.
        var added = Annotations.Skip(7).ToList();
        Assert.Equal(kinds, added.Select(a => a.GetType().Name));
        Assert.All(added, a => Assert.Equal(1, a.PageNumber));
        Assert.Equal(new RectF(100, 520, 100, 60), added[0].Bounds);
        // The arrow tool is expected to produce a LineAnnotation with an open line ending, not a
        // separate arrow type.
        Assert.Equal(LineEndingStyle.Open, ((LineAnnotation)added[1]).LineEndingStyle);
        // Four points, one for each touch, including the closing touch on the first corner.
        Assert.Equal(4, ((PolygonAnnotation)added[2]).Points.Count);
        // The underline and the squiggle are on the words dragged over, on the line of text 700 points up the page.
        Assert.All(new[] { added[3], added[5] }, markup => Assert.InRange(markup.Bounds.Bottom, 792 - 700 - 4, 792 - 700 + 6));
        // Free text and notes are placed with their top left corner at the touch point; the stamp
        // below is centred on it instead.
        Assert.Equal(("typed words", new PointF(300, 220)), (added[6].Text, added[6].Bounds.Location));
        Assert.Equal(("read this", new PointF(500, 300)), (added[7].Text, added[7].Bounds.Location));
        Assert.Equal(new PointF(150, 650), added[8].Bounds.Center);
    }

    [Fact]
    public void AddAnnotationAddsEachKindOnItsPageAndRaisesAnnotationAdded()
    {
        Open(AnnotatedPdf());
        Events();
        var line = new List<RectF> { new(72, 78, 128, 16) };
        Annotation[] added =
        [
            new InkAnnotation([[100, 100, 150, 150, 200, 120]], 1) { Color = Colors.Blue },
            new FreeTextAnnotation("typed words", 1, new RectF(300, 500, 120, 30)),
            new StampAnnotation(StampType.Draft, 2, new PointF(300, 400)),
            new StickyNoteAnnotation(StickyNoteIcon.Help, "read this", 1, new PointF(500, 50)),
            new HighlightAnnotation(1, line, line[0]), new UnderlineAnnotation(1, line, line[0]),
            new StrikeOutAnnotation(1, line, line[0]), new SquigglyAnnotation(1, line, line[0]),
        ];
        foreach (var annotation in added)
            OnViewer(v => v.AddAnnotation(annotation));
        // Seven loaded plus eight added gives 15.
        Assert.True(host.WaitFor(() => Viewer.Annotations.Count == 15));
        Assert.Equal(added.Select(a => "added " + a.GetType().Name), Events());
        Assert.True(OnViewer(v => v.IsDocumentModified));
        Shows("Label \"typed words\"");
        var saved = Saved();
        // Page 2 holds two stamps: the loaded one and the added draft.
        Assert.Equal(2, saved.Count(a => a.Type == PigType.Stamp && a.Page == 2));
        // A top of 500 from the page top is 792 - 500 = 292 in PDF coordinates.
        Assert.Contains(saved, a => a.Type == PigType.FreeText && a.Text == "typed words" && a.Rect.Top == 792 - 500);
        Assert.Contains(saved, a => a.Type == PigType.Text && a.Text == "read this");
        foreach (var markup in new[] { PigType.Highlight, PigType.Underline, PigType.StrikeOut, PigType.Squiggly })
            Assert.Contains(saved, a => a.Type == markup && a.Page == 1 && a.Rect.Bottom < 792 - 78 - 15);
        // Two inks in total: the loaded one and the blue one added here.
        Assert.Equal(2, saved.Count(a => a.Type == PigType.Ink));
    }

    [Fact]
    public void ASelectedAnnotationIsResizedRecolouredThickenedFadedMovedRewordedAndDeleted_ALockRefusesIt()
    {
        Open(AnnotatedPdf());
        Events();
        // The ink of the first page spans 100-200 across and 142-192 down; its handles are 8 points out from there.
        Do("touch 1 150 165", "InkAnnotationEditToolbarDelete");
        // The drag starts on the bottom right handle (200 + 8, 192 + 8) and pulls it out by 50
        // points each way.
        Do("drag 1 208 200 258 250");
        Assert.Equal(new SizeF(151, 101), Annotations[0].Bounds.Size);
        Do("tap InkAnnotationEditToolbarColorPicker", "ColorPalette#FF0000");
        Do("tap ColorPalette#FF0000");
        Do("tap InkAnnotationEditToolbarThickness", "ThicknessPalette6");
        Do("tap ThicknessPalette6");
        Do("tap InkAnnotationEditToolbarColorPicker", "ColorPaletteOpacity");
        Do("tap ColorPaletteOpacity", "OpacityPalette50%");
        Do("tap OpacityPalette50%");
        // A drag from inside the ink moves it by 100 points in each direction.
        Do("drag 1 150 165 250 265");
        var ink = Annotations[0];
        Assert.Equal((Colors.Red, 6f, 0.5f), (ink.Color, ((InkAnnotation)ink).BorderWidth, ink.Opacity));
        Assert.Equal(new RectF(197, 239, 156, 106), ink.Bounds);
        // Five edits in all: resize, colour, thickness, opacity and move.
        Assert.Equal(Enumerable.Repeat("edited InkAnnotation", 5), Events());
        // A note's text is edited in its dialog.
        Do("touch 1 62 38", "StickyNoteDialogEdit");
        Do("tap StickyNoteDialogEdit");
        Do("fill Write Your Note...=look there");
        Do("tap StickyNoteDialogSave", "!StickyNoteDialog");
        Assert.Equal("look there", Annotations[4].Text);
        Assert.Equal(["edited StickyNoteAnnotation"], Events());

        // Locked, its toolbar's buttons are disabled and it stays where it is.
        OnViewer(v => v.AnnotationSettings.IsLocked = true);
        Do("touch 1 250 265", "InkAnnotationEditToolbarColorPicker} (disabled)", "InkAnnotationEditToolbarDelete} (disabled)");
        Do("drag 1 250 265 150 165");
        // The colour and position set before locking stay as they were, and all seven annotations
        // remain.
        Assert.Equal((Colors.Red, new PointF(197, 239), 7), OnViewer(v => (v.Annotations[0].Color, v.Annotations[0].Bounds.Location, v.Annotations.Count)));
        Assert.Empty(Events());

        OnViewer(v => v.AnnotationSettings.IsLocked = false);
        // A touch on empty page space is expected to close the ink's toolbar, so the next touch
        // selects the ink afresh.
        Do("touch 1 500 620", "!InkAnnotationEditToolbarDelete");
        Do("touch 1 250 265", "InkAnnotationEditToolbarDelete");
        Do("tap InkAnnotationEditToolbarDelete", "!InkAnnotationView");
        Assert.Equal(["removed InkAnnotation"], Events());
        var saved = Saved();
        Assert.DoesNotContain(saved, a => a.Type == PigType.Ink);
        Assert.Contains(saved, a => a.Type == PigType.Text && a.Text == "look there");
    }

    [Fact]
    public void ChangesOfAnAnnotationsPropertiesRaiseAnnotationEditedAndAreSaved_ALockRefusesThem()
    {
        Open(AnnotatedPdf());
        Events();
        // All five changes are made in one Invoke on the viewer's side, each raising its own edit
        // event.
        OnViewer(v =>
        {
            var square = (SquareAnnotation)v.Annotations[5];
            square.Color = Colors.Red;
            square.BorderWidth = 3;
            square.Opacity = 0.5f;
            square.Bounds = new RectF(150, 250, 60, 40);
            v.Annotations[1].Text = "other words";
        });
        Assert.Equal(["edited SquareAnnotation", "edited SquareAnnotation", "edited SquareAnnotation", "edited SquareAnnotation", "edited FreeTextAnnotation"], Events());
        var saved = Saved();
        var square = saved.Single(a => a.Type == PigType.Square);
        // Bounds (150, 250, 60, 40) from the top left give a PDF bottom of 792 - 290 = 502 and a
        // top of 792 - 250 = 542, with the right edge at 150 + 60 = 210.
        Assert.Equal((150, 792 - 290, 210, 792 - 250), (square.Rect.Left, square.Rect.Bottom, square.Rect.Right, square.Rect.Top));
        // Red is saved as /C [1 0 0], opacity as /CA and the border width as /W.
        Assert.Contains("<C, [ 1, 0, 0 ]>", square.Entries);
        Assert.Contains("<CA, 0.5>", square.Entries);
        Assert.Contains("<W, 3>", square.Entries);
        Assert.Contains(saved, a => a.Type == PigType.FreeText && a.Text == "other words");

        OnViewer(v =>
        {
            v.AnnotationSettings.IsLocked = true;
            v.Annotations[5].Color = Colors.Green;
            v.Annotations[5].Bounds = new RectF(0, 0, 10, 10);
            v.Annotations[1].Text = "locked words";
            // Removal is refused under the lock too, so the count stays at 7.
            v.RemoveAnnotation(v.Annotations[0]);
        });
        Assert.Empty(Events());
        Assert.Equal((Colors.Red, new RectF(150, 250, 60, 40), "other words", 7),
            OnViewer(v => (v.Annotations[5].Color, v.Annotations[5].Bounds, v.Annotations[1].Text, v.Annotations.Count)));
    }

    [Fact]
    public void RemovingAllAnnotationsLeavesNoneInTheSavedPdf_OneUndoBringsThemAllBack()
    {
        Open(AnnotatedPdf());
        Events();
        OnViewer(v => v.RemoveAllAnnotations());
        // One removed event is raised for each of the seven annotations.
        Assert.Equal(7, Events().Count(e => e.StartsWith("removed")));
        Assert.Empty(Annotations);
        Assert.Empty(Saved());
        OnViewer(v => v.UndoCommand.Execute(null));
        Assert.True(host.WaitFor(() => Viewer.Annotations.Count == 7));
        // Eight dictionaries come back: the seven annotations plus the reply written as its own
        // note.
        Assert.Equal(8, Saved().Count);
    }

    [Fact]
    public void TheCommentsPanelAddsEditsAndDeletesRepliesThatAreSaved()
    {
        Open(AnnotatedPdf());
        Do("tap PrimaryToolbarComments", "Comments 7", "Label \"a reply\"");
        // A tap on the note's item in the panel selects it and opens its reply box.
        Do("tap StickyNote", "CommentReplyEntry");
        Do("fill Add Reply=second reply");
        Do("tap CommentPostButton", "Label \"second reply\"");
        // Index 4 is the sticky note, which keeps the loaded reply plus the posted one.
        Assert.Equal(["a reply", "second reply"], OnViewer(v => v.Annotations[4].Comments.Select(c => c.Text).ToList()));
        Assert.True(OnViewer(v => v.IsDocumentModified));

        Do("tap StickyNote", "ReplyMoreButton");
        // The first reply's menu is used to edit "a reply" into "first reply"; the "#2" tap below
        // deletes the second reply.
        Do("tap ReplyMoreButton", "CommentEditButton");
        Do("tap CommentEditButton", "CommentEditor");
        Do("fill Editor=first reply");
        Do("tap CommentSaveButton", "Label \"first reply\"");
        Do("tap StickyNote", "ReplyMoreButton");
        Do("tap ReplyMoreButton #2", "CommentDeleteButton");
        Do("tap CommentDeleteButton", "!Label \"second reply\"");
        Assert.Equal(["first reply"], OnViewer(v => v.Annotations[4].Comments.Select(c => c.Text).ToList()));
        // A reply is saved as a note in reply to its annotation.
        var saved = Saved().Where(a => a.Type == PigType.Text).ToList();
        // The note and its one remaining reply are the only text annotations saved.
        Assert.Equal(["look here", "first reply"], saved.Select(a => a.Text));
        Assert.Contains("<IRT, ", saved[1].Entries);
    }

    [Fact]
    public void TheUndoAndRedoButtonsTakeBackAndRedoAnAddAnEditAndARemoval()
    {
        Open(AnnotatedPdf());
        var ink = new InkAnnotation([[100, 100, 150, 150]], 1);
        OnViewer(v => v.AddAnnotation(ink));
        OnViewer(v => v.Annotations.Single(a => a is SquareAnnotation).Color = Colors.Red);
        OnViewer(v => v.RemoveAnnotation(v.Annotations.Single(a => a is LineAnnotation)));
        // Seven loaded, plus the added ink, minus the removed line, is still 7.
        Assert.True(host.WaitFor(() => Viewer.Annotations.Count == 7));

        // Undo takes the three changes back in reverse order: first the removal, then the colour,
        // then the add.
        Do("tap PrimaryToolbarUndo", "LineAnnotationView");
        Do("tap PrimaryToolbarUndo");
        // Back to the blue the built PDF gave the square.
        Assert.Equal(Colors.Blue, OnViewer(v => v.Annotations.Single(a => a is SquareAnnotation).Color));
        Do("tap PrimaryToolbarUndo");
        Assert.True(host.WaitFor(() => !Viewer.Annotations.Contains(ink)));
        // Everything taken back: the document is as loaded, and there is nothing more to undo.
        Assert.False(OnViewer(v => v.IsDocumentModified));
        // The string is searched for in the host's dump, which is expected to show the undo button
        // as disabled.
        Assert.Contains("PrimaryToolbarUndo} (disabled)", host.Dump());

        Do("tap PrimaryToolbarRedo");
        Assert.True(host.WaitFor(() => Viewer.Annotations.Contains(ink)));
        Do("tap PrimaryToolbarRedo");
        Assert.Equal(Colors.Red, OnViewer(v => v.Annotations.Single(a => a is SquareAnnotation).Color));
        Do("tap PrimaryToolbarRedo", "!LineAnnotationView", "PrimaryToolbarRedo} (disabled)");
        // Redoing the changes marks the document as modified again.
        Assert.True(OnViewer(v => v.IsDocumentModified));
    }

    [Fact]
    public void AnnotationsAreExportedAndImportedAsXfdfAndJson_AFileInAnotherFormatIsRefused()
    {
        Open(AnnotatedPdf());
        // Type, page and bounds are taken before the round trip, so each import must restore them
        // exactly.
        var kinds = Annotations.Select(a => (a.GetType().Name, a.PageNumber, a.Bounds)).ToList();
        foreach (var format in new[] { AnnotationDataFormat.Xfdf, AnnotationDataFormat.Json })
        {
            var file = new MemoryStream();
            OnViewer(v => v.ExportAnnotations(file, format));
            OnViewer(v => v.RemoveAllAnnotations());
            Assert.True(host.WaitFor(() => Viewer.Annotations.Count == 0));
            // The stream is rewound after export, because the import reads from its current
            // position.
            file.Position = 0;
            OnViewer(v => v.ImportAnnotations(file, format));
            Assert.True(host.WaitFor(() => Viewer.Annotations.Count == kinds.Count));
            Assert.Equal(kinds, Annotations.Select(a => (a.GetType().Name, a.PageNumber, a.Bounds)));
            Assert.Equal("a reply", Annotations[4].Comments.Single().Text);
        }

        var pdf = new MemoryStream(AnnotatedPdf().ToArray());
        // A PDF given as XFDF is refused with an InvalidOperationException that wraps a
        // FormatException, and the seven annotations are left as they were.
        var refused = Assert.Throws<InvalidOperationException>(() => OnViewer(v => v.ImportAnnotations(pdf, AnnotationDataFormat.Xfdf)));
        Assert.IsType<FormatException>(refused.InnerException);
        Assert.Equal(kinds.Count, Annotations.Count);
    }

    [Fact]
    public void SaveWritesThePdfWithItsAnnotationsAndRepliesToTheStream()
    {
        Open(AnnotatedPdf());
        Assert.False(OnViewer(v => v.IsDocumentModified));
        OnViewer(v => v.AddAnnotation(new FreeTextAnnotation("saved words", 2, new RectF(50, 50, 100, 30))));
        // A reply added straight to the Comments collection still marks the document modified and
        // is saved.
        OnViewer(v => v.Annotations[4].Comments.Add(new Comment { Author = "Cy", Text = "second reply" }));
        Assert.True(host.WaitFor(() => Viewer.IsDocumentModified));
        var stream = new MemoryStream();
        var task = OnViewer(v => v.SaveDocumentAsync(stream));
        // SaveDocumentAsync's task is awaited by polling, since the call itself returns as soon as
        // the task starts.
        Assert.True(host.WaitFor(() => task.IsCompleted));
        using var pdf = PigDocument.Open(stream.ToArray());
        var second = pdf.GetPage(2).GetAnnotations().ToList();
        Assert.Contains(second, a => a.Type == PigType.FreeText && a.Content == "saved words");
        Assert.Contains(second, a => a.Type == PigType.Square && a.Content == "a square");
        var notes = pdf.GetPage(1).GetAnnotations().Where(a => a.Type == PigType.Text).ToList();
        // Page 1's text notes come out in order: the note, the loaded reply and the added reply.
        Assert.Equal(["look here", "a reply", "second reply"], notes.Select(a => a.Content));
        // Saving to a stream does not clear the modified flag.
        Assert.True(OnViewer(v => v.IsDocumentModified));
    }

    [Fact]
    public void ImportedAnnotationsAreEditedUndoneAndLockedLikeTheDocumentsOwn()
    {
        Open(AnnotatedPdf());
        var file = new MemoryStream();
        OnViewer(v => v.ExportAnnotations(file, AnnotationDataFormat.Json));
        OnViewer(v => v.RemoveAllAnnotations());
        file.Position = 0;
        OnViewer(v => v.ImportAnnotations(file, AnnotationDataFormat.Json));
        Assert.True(host.WaitFor(() => Viewer.Annotations.Count == 7));
        Events();
        OnViewer(v => v.Annotations[5].Color = Colors.Red);
        Assert.Equal(["edited SquareAnnotation"], Events());
        OnViewer(v => v.UndoCommand.Execute(null));
        // Undo brings back the blue from the exported, removed and reimported square.
        Assert.Equal(Colors.Blue, OnViewer(v => v.Annotations[5].Color));
        OnViewer(v => { v.AnnotationSettings.IsLocked = true; v.Annotations[5].Color = Colors.Green; });
        Assert.Equal(Colors.Blue, OnViewer(v => v.Annotations[5].Color));
    }

    [Fact]
    public void UndoOfATextEditGivesBackTheText()
    {
        Open(AnnotatedPdf());
        OnViewer(v => v.Annotations[1].Text = "other words");
        OnViewer(v => v.UndoCommand.Execute(null));
        Assert.Equal("free words", OnViewer(v => v.Annotations[1].Text));
        OnViewer(v => v.RedoCommand.Execute(null));
        Assert.Equal("other words", OnViewer(v => v.Annotations[1].Text));
    }

    [Fact]
    public void ATextBoxChangedBeforeItsPageIsShownIsSavedWithItsNewText()
    {
        // Six pages, with the only annotation on the last one, so it is changed straight after
        // opening.
        var document = TextPages(6);
        Annotate(document, document.Pages[5], "/FreeText", [300, 400, 420, 430], a => a.Elements.SetString("/Contents", "free words"));
        Open(Save(document));
        OnViewer(v => v.Annotations[0].Text = "other words");
        // That sole annotation is saved with its new text.
        Assert.Equal("other words", Assert.Single(Saved()).Text);
    }
}
