/*
 * Exercises the PDF library's loaded-document reader on files built in memory with PdfSharp
 * through TestPdf. The tests cover opening with and without passwords, page sizes and rotation,
 * text extraction with word and glyph bounds, case-aware search, annotations, encryption kept on
 * save, and the bookmark tree. Most annotation tests round-trip: they save to a new stream and
 * open a fresh document from it, so only what was written survives. One test also reads the saved
 * bytes with PdfPig, a separate parser, to see a flattened annotation as page content.
 */
using PdfSharp.Pdf;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Xunit;

namespace SyncfusionPdf.Tests;

public class PdfLoadedDocumentTests
{
    /// <summary>
    /// This is the same text the viewer test expects when a wrong password fails a load; here both
    /// a missing and a wrong password give it.
    /// </summary>
    private const string InvalidPassword = "Can't open an encrypted document. The password is invalid.";

    // The viewer's search options are an enumeration of its own; the document reads them by name.
    private enum SearchOptions
    {
        None,
        CaseSensitive,
    }

    /// <summary>
    /// No rewind is needed before reopening, because the constructor reads the stream from its
    /// start, as the rotation test shows.
    /// </summary>
    private static PdfLoadedDocument SaveAndLoad(PdfLoadedDocument document)
    {
        var saved = new MemoryStream();
        document.Save(saved);
        return new PdfLoadedDocument(saved);
    }

    [Fact]
    public void Load_OpensPlainAndEncryptedDocuments_AndAMissingOrWrongPasswordFailsWithTheViewersMessage()
    {
        MemoryStream plain = TestPdf.OnePage();
        Assert.Equal(1, new PdfLoadedDocument(plain).PageCount);

        PdfSharp.Pdf.PdfDocument document = TestPdf.Create();
        TestPdf.AddPage(document, 300, 400);
        TestPdf.AddPage(document, 300, 400);
        byte[] encrypted = TestPdf.Save(document, "user", "owner").ToArray();
        // Either the user password or the owner password opens the file.
        Assert.Equal(2, new PdfLoadedDocument(new MemoryStream(encrypted), "user").PageCount);
        Assert.Equal(2, new PdfLoadedDocument(new MemoryStream(encrypted), "owner").PageCount);
        // No password and a wrong one throw the same exception type with the same message.
        Assert.Equal(InvalidPassword, Assert.Throws<UnauthorizedAccessException>(() => new PdfLoadedDocument(new MemoryStream(encrypted))).Message);
        Assert.Equal(InvalidPassword, Assert.Throws<UnauthorizedAccessException>(() => new PdfLoadedDocument(new MemoryStream(encrypted), "wrong")).Message);
    }

    [Fact]
    public void Pages_HaveTheUnrotatedSize_AndTheirRotationInQuarterTurns()
    {
        PdfSharp.Pdf.PdfDocument document = TestPdf.Create();
        TestPdf.AddPage(document, 612, 792);
        TestPdf.AddPage(document, 300, 400, 90);
        TestPdf.AddPage(document, 300, 400, 270);
        MemoryStream stream = TestPdf.Save(document);

        // The stream is read from its start, wherever it was left.
        var loaded = new PdfLoadedDocument(stream);
        Assert.Equal(3, loaded.Pages.Count);
        // Sizes are the unrotated page box: the second page keeps 300 x 400 even though its
        // 90-degree turn shows it landscape.
        Assert.Equal((612f, 792f, PdfPageRotateAngle.RotateAngle0), (loaded.Pages[0].Size.Width, loaded.Pages[0].Size.Height, loaded.Pages[0].Rotation));
        Assert.Equal((300f, 400f, PdfPageRotateAngle.RotateAngle90), (loaded.Pages[1].Size.Width, loaded.Pages[1].Size.Height, loaded.Pages[1].Rotation));
        Assert.Equal(PdfPageRotateAngle.RotateAngle270, loaded.Pages[2].Rotation);
        // Pages come back as PdfLoadedPage, which the annotation tests rely on when they cast.
        Assert.IsType<PdfLoadedPage>(loaded.Pages[1]);
    }

    [Fact]
    public void ExtractText_GivesLinesInReadingOrder_WithWordAndGlyphBoundsOnTheShownPage()
    {
        PdfSharp.Pdf.PdfDocument document = TestPdf.Create();
        // The lower line is written first, yet extraction returns the higher one first, because
        // order follows position on the page, not content order.
        TestPdf.AddPage(document, 612, 792, 0, (300, 600, 12, "second line"), (72, 700, 20, "Hello world"));
        TestPdf.AddPage(document, 300, 400, 90, (50, 350, 10, "turned"));
        var loaded = new PdfLoadedDocument(TestPdf.Save(document));

        string text = loaded.Pages[0].ExtractText(out TextLineCollection lines);
        Assert.Equal(new[] { "Hello world", "second line" }, lines.TextLine.Select(line => line.Text));
        Assert.Equal("Hello world" + Environment.NewLine + "second line", text);
        TextWord hello = lines.TextLine[0].WordCollection[0];
        // There is one glyph per letter, so the word has five.
        Assert.Equal(("Hello", 5), (hello.Text, hello.Glyphs.Count));
        // Measured from the top left: the baseline at 700 of 792 puts the 20 pt font's ascent and descent at about 78 and 96.
        Assert.InRange(hello.Bounds.X, 71, 74);
        // From the top, the baseline sits at 792 - 700 = 92; the bounds reach about 14 pt above it
        // for the ascent and about 4 pt below it for the descent.
        Assert.InRange(hello.Bounds.Y, 75, 82);
        Assert.InRange(hello.Bounds.Bottom, 94, 98);
        Assert.True(hello.Glyphs[1].Bounds.X > hello.Glyphs[0].Bounds.X);
        // The word's right edge is exactly its last glyph's right edge.
        Assert.Equal(hello.Glyphs[^1].Bounds.Right, lines.TextLine[0].WordCollection[0].Bounds.Right);

        // A page turned a quarter clockwise shows user space point (x, y) at (y, x) from its top left, and the text runs
        // down it, its letters standing to the right of the baseline (their descent to its left).
        loaded.Pages[1].ExtractText(out TextLineCollection turned);
        TextWord word = Assert.Single(Assert.Single(turned.TextLine).WordCollection);
        Assert.Equal("turned", word.Text);
        // Point (50, 350) shows at (350, 50); X sits just left of 350 because the descent lies on
        // the baseline's left.
        Assert.InRange(word.Bounds.X, 347, 350);
        Assert.InRange(word.Bounds.Y, 49, 52);
        // Text running down the page makes the word taller than it is wide.
        Assert.True(word.Bounds.Height > word.Bounds.Width);

        // Each call hands out lists of its own.
        lines.TextLine.Clear();
        loaded.Pages[0].ExtractText(out TextLineCollection again);
        // Clearing the first call's list left the second call's two lines intact.
        Assert.Equal(2, again.TextLine.Count);
    }

    [Fact]
    public void FindText_MatchesEachOccurrence_IgnoringCaseUnlessTheOptionsSayOtherwise()
    {
        var loaded = new PdfLoadedDocument(TestPdf.OnePage((72, 700, 12, "Hello hello HELLO"), (72, 600, 12, "help")));

        Assert.True(loaded.FindText("hello", 0, SearchOptions.None, out List<RectangleF> all));
        // Ignoring case, all three spellings on the first line match, and the line with "help"
        // does not.
        Assert.Equal(3, all.Count);
        // Matches come back from left to right.
        Assert.True(all[0].X < all[1].X && all[1].X < all[2].X);
        Assert.True(loaded.FindText("hello", 0, SearchOptions.CaseSensitive, out List<RectangleF> exact));
        // Only the middle, lower-case word matches exactly, at the same X as the second
        // case-insensitive match.
        Assert.InRange(Assert.Single(exact).X, all[1].X - 0.01f, all[1].X + 0.01f);
        Assert.True(loaded.FindText("o h", 0, SearchOptions.None, out List<RectangleF> across));
        // A match may span the space between words: "Hello hello" and "hello HELLO" each hold one
        // "o h".
        Assert.Equal(2, across.Count);
        Assert.False(loaded.FindText("absent", 0, SearchOptions.None, out List<RectangleF> none));
        // When nothing matches, the method returns false with an empty list, not null.
        Assert.Empty(none);
    }

    [Fact]
    public void Save_WritesNewAnnotations_ThatReadBackWithTheirEntriesAndReplies()
    {
        var loaded = new PdfLoadedDocument(TestPdf.OnePage((72, 700, 12, "marked text")));
        var page = (PdfLoadedPage)loaded.Pages[0];
        var square = new PdfSquareAnnotation(new RectangleF(100, 200, 50, 40))
        {
            Author = "Ada",
            Text = "a square",
            Color = new PdfColor(255, 255, 0, 0),
            ModifiedDate = new DateTime(2024, 5, 6, 7, 8, 9),
        };
        square.Border.BorderWidth = 3;
        square.Comments.Add(new PdfPopupAnnotation { Author = "Bob", Text = "a reply" });
        square.SetAppearance(true);
        page.Annotations.Add(square);
        var ink = new PdfInkAnnotation { InkPointsCollection = new List<List<float>> { new List<float> { 10, 20, 30, 40 } }, Bounds = new RectangleF(5, 747, 30, 30) };
        page.Annotations.Add(ink);
        var markup = new PdfTextMarkupAnnotation { BoundsCollection = new List<RectangleF> { new RectangleF(72, 80, 60, 14) }, TextMarkupAnnotationType = PdfTextMarkupAnnotationType.Underline };
        page.Annotations.Add(markup);

        var reloaded = (PdfLoadedPage)SaveAndLoad(loaded).Pages[0];
        // All three annotations come back in the order they were added.
        Assert.Equal(3, reloaded.Annotations.Count);
        var readSquare = Assert.IsType<PdfLoadedSquareAnnotation>(reloaded.Annotations[0]);
        // Bounds read back exactly as given, so saving and loading use the same coordinates.
        Assert.Equal(new RectangleF(100, 200, 50, 40), readSquare.Bounds);
        Assert.Equal(("Ada", "a square", 3), (readSquare.Author, readSquare.Text, readSquare.Border.BorderWidth));
        Assert.Equal((255, 0, 0), (readSquare.Color.R, readSquare.Color.G, readSquare.Color.B));
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), readSquare.ModifiedDate);
        // The popup added to Comments reads back as the square's single reply.
        PdfAnnotation reply = Assert.Single(readSquare.Comments);
        Assert.Equal(("Bob", "a reply"), (reply.Author, reply.Text));
        Assert.Equal(new List<float> { 10, 20, 30, 40 }, Assert.IsType<PdfLoadedInkAnnotation>(reloaded.Annotations[1]).InkPointsCollection!.Single());
        var readMarkup = Assert.IsType<PdfLoadedTextMarkupAnnotation>(reloaded.Annotations[2]);
        Assert.Equal(PdfTextMarkupAnnotationType.Underline, readMarkup.TextMarkupAnnotationType);
        // The markup keeps its single rectangle and its underline type.
        Assert.Equal(new RectangleF(72, 80, 60, 14), Assert.Single(readMarkup.BoundsCollection!));
    }

    [Fact]
    public void Save_DeletesRemovedAnnotations_DrawsFlattenedOnesIntoThePage_AndRewritesChangedOnes()
    {
        var first = new PdfLoadedDocument(TestPdf.OnePage());
        var page = (PdfLoadedPage)first.Pages[0];
        foreach (string author in new[] { "kept", "removed", "flattened" })
        {
            var circle = new PdfCircleAnnotation(new RectangleF(100, 100, 40, 40)) { Author = author, Color = new PdfColor(255, 0, 0, 255) };
            circle.Comments.Add(new PdfPopupAnnotation { Text = author + " reply" });
            page.Annotations.Add(circle);
        }

        var loaded = SaveAndLoad(first);
        var annotations = ((PdfLoadedPage)loaded.Pages[0]).Annotations;
        // Three circles survive the first round trip, each with its own reply.
        Assert.Equal(3, annotations.Count);
        annotations[0].Author = "renamed";
        annotations.Remove(annotations[1]);
        // Remove shifts the indices, so index 1 now holds the third circle, the one authored
        // "flattened".
        annotations[1].Flatten = true;

        var saved = new MemoryStream();
        loaded.Save(saved);
        var reloaded = new PdfLoadedDocument(saved);
        // Of the three circles, only the renamed one stays an annotation: one was deleted and one
        // was drawn into the page.
        PdfAnnotation kept = Assert.Single(((PdfLoadedPage)reloaded.Pages[0]).Annotations);
        Assert.Equal("renamed", kept.Author);
        Assert.Equal("kept reply", Assert.Single(kept.Comments).Text);
        // The flattened circle is page content now: PdfPig sees its path.
        using var pig = UglyToad.PdfPig.PdfDocument.Open(saved.ToArray());
        Assert.NotEmpty(pig.GetPage(1).Paths);
        // PdfPig also finds exactly one circle annotation, so the flattened circle was not also
        // left behind as an annotation.
        Assert.Single(pig.GetPage(1).GetAnnotations(), annotation => annotation.Type == UglyToad.PdfPig.Annotations.AnnotationType.Circle);
    }

    [Fact]
    public void Save_OfADocumentOpenedWithItsUserPassword_KeepsItProtectedByThatPassword()
    {
        PdfSharp.Pdf.PdfDocument document = TestPdf.Create();
        TestPdf.AddPage(document, 300, 400, 0, (20, 300, 12, "secret"));
        var loaded = new PdfLoadedDocument(TestPdf.Save(document, "user", "owner"), "user");
        ((PdfLoadedPage)loaded.Pages[0]).Annotations.Add(new PdfSquareAnnotation(new RectangleF(10, 10, 20, 20)) { Author = "Ada" });

        var saved = new MemoryStream();
        loaded.Save(saved);
        // The saved copy still refuses to open without a password.
        Assert.Throws<UnauthorizedAccessException>(() => new PdfLoadedDocument(new MemoryStream(saved.ToArray())));
        var reopened = new PdfLoadedDocument(new MemoryStream(saved.ToArray()), "user");
        Assert.Equal("Ada", Assert.Single(((PdfLoadedPage)reopened.Pages[0]).Annotations).Author);
        reopened.Pages[0].ExtractText(out TextLineCollection lines);
        // After reopening with the user password, text extraction reads the content decrypted.
        Assert.Equal("secret", Assert.Single(lines.TextLine).Text);
    }

    [Fact]
    public void Bookmarks_GiveTheOutlineTree_WithEachDestinationsPageAndPointFromTheTop()
    {
        PdfSharp.Pdf.PdfDocument document = TestPdf.Create();
        TestPdf.AddPage(document, 612, 792);
        PdfPage second = TestPdf.AddPage(document, 612, 792);
        PdfOutline chapter = document.Outlines.Add("Chapter", second);
        chapter.PageDestinationType = PdfPageDestinationType.Xyz;
        chapter.Left = 36;
        // Top 692 is in user space, counted up from the bottom of the 792-pt page.
        chapter.Top = 692;
        chapter.Outlines.Add("Section", document.Pages[0]);
        document.Outlines.Add("Appendix", second);

        PdfBookmarkBase outline = new PdfLoadedDocument(TestPdf.Save(document)).Bookmarks;
        // Only the two top-level outlines are listed; the nested one sits under its parent.
        Assert.Equal(new[] { "Chapter", "Appendix" }, outline.Select(bookmark => bookmark.Title));
        PdfBookmark first = outline[0];
        // The reader reports the point from the top, 792 - 692 = 100, with X unchanged at 36.
        Assert.Equal((1, 36f, 100f), (first.Destination!.PageIndex, first.Destination.Location.X, first.Destination.Location.Y));
        PdfBookmark section = Assert.Single(first);
        // A child bookmark with no children of its own has a Count of 0.
        Assert.Equal(("Section", 0, 0), (section.Title, section.Destination!.PageIndex, section.Count));
        // A document without outlines gives an empty collection rather than null.
        Assert.Empty(new PdfLoadedDocument(TestPdf.OnePage()).Bookmarks);
    }
}
