using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Syncfusion.Maui.PdfViewer;

namespace Obvolix.Tests;

/// <summary>
/// Reading a PDF in the viewer of the PDF page: text search, text selection and copy, links, outline, custom bookmarks
/// and thumbnails, on a document made here. Points on a page are in its own units from its top left (Helvetica 24 pt:
/// a line with its baseline at y from the bottom spans about 792 - y - 17 to 792 - y + 5).
/// </summary>
public class PdfViewerReadingTests : AppTestHost
{
    /// <summary>
    /// Three pages: "Apple apple pineapple", a web link over "Visit the site" and a link to page 3 over "Go to the end"
    /// on page 1; "Nothing but pears here" on page 2; "The last apple" on page 3. Its outline: Fruits (page 1) holding
    /// Pears (page 2), then The end (page 3).
    /// </summary>
    static byte[] Document()
    {
        var document = new PdfDocument();
        string[][] lines = [["Apple apple pineapple", "Visit the site", "Go to the end"], ["Nothing but pears here"], ["The last apple"]];
        foreach (var text in lines)
            TextPage(document, string.Concat(text.Select((line, i) => $"BT /F1 24 Tf 72 {700 - 100 * i} Td ({line}) Tj ET\n")));
        document.Pages[0].AddWebLink(new PdfRectangle(new PdfSharp.Drawing.XRect(72, 590, 160, 30)), "https://example.org/fruit");
        document.Pages[0].AddDocumentLink(new PdfRectangle(new PdfSharp.Drawing.XRect(72, 490, 160, 30)), 3);
        document.Outlines.Add("Fruits", document.Pages[0]).Outlines.Add("Pears", document.Pages[1]);
        document.Outlines.Add("The end", document.Pages[2]);
        var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }

    SfPdfViewer viewer = null!;

    /// <summary>Starts the app with the document in the resource library and opens it there in the PDF page.</summary>
    void Open()
    {
        viewer = OpenFromLibrary("Fruit", Document());
        Shows("page 1 of 3");
        Shows("PdfPageView {page 1}");
        // The page takes touches once its links and the layer that takes its touches are laid over it.
        Assert.True(host.WaitFor(() => viewer.GetVisualTreeDescendants().OfType<VisualElement>().Where(view => view.Width > 0)
            .Select(view => view.GetType().Name).ToList() is var views && views.Contains("LinkView") && views.Contains("AnnotationContainerExt")));
    }

    [Fact]
    public void SearchHighlightsTheMatchesCountsThemAndGoesFromOneToTheNext()
    {
        Open();
        Do("tap PrimaryToolbarSearch", "Find in the document");
        Do("fill Find in the document=apple");
        Do("tap SearchDialogSearchButton", "1 / 4");
        // The three matches of page 1 are highlighted, the first as the current one.
        var page1 = host.Dump();
        Assert.Equal(3, page1.Split('\n').Count(line => line.Contains("highlight")));
        Assert.Contains("highlight #50F97D00 61x22 at 72,75", page1);
        Assert.Contains("highlight #32FFFF00 59x22 at 140,75", page1);
        Assert.Contains("highlight #32FFFF00 59x22 at 251,75", page1);
        Do("tap SearchDialogNextSearchButton", "2 / 4", "highlight #50F97D00 59x22 at 140,75");
        Do("tap SearchDialogNextSearchButton", "3 / 4");
        // Page 2 has no match: the fourth is on page 3, and the next one wraps to the first.
        Do("tap SearchDialogNextSearchButton", "4 / 4", "page 3 of 3");
        Do("tap SearchDialogNextSearchButton", "1 / 4", "page 1 of 3");
        Do("tap SearchDialogPreviousSearchButton", "4 / 4", "page 3 of 3");
        // Matching case, "Apple" is left out; the search starts on the page shown.
        Do("tap SearchDialogMatchCaseCheckBox", "1 / 3", "highlight #50F97D00 59x22 at 164,75");
        Do("fill Find in the document=cherry");
        Do("tap SearchDialogSearchButton", "No matches were found.", "0 / 0", "!highlight");

        // The same search through the viewer's own members.
        Do("tap SearchDialogCloseButtonIcon");
        host.Invoke(() => { viewer.SearchTextCommand.Execute("pears"); return 0; });
        Shows("page 2 of 3");
        Shows("highlight #50F97D00");
        var result = Run(() => viewer.SearchTextAsync("APPLE", TextSearchOptions.CaseSensitive));
        Assert.Equal(0, result.TotalMatchesCount);
        Assert.Equal(4, Run(() => viewer.SearchTextAsync("APPLE")).TotalMatchesCount);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void WordsSelectedByDraggingAreReportedAndCopiedFromTheContextMenu()
    {
        Open();
        var selected = new List<string>();
        host.Invoke(() => { viewer.TextSelectionChanged += (sender, e) => selected.Add(e.SelectedText.Trim()); return 0; });
        Do("drag 1 60 85 190 85", "Copy");
        Assert.Equal("Apple apple", Assert.Single(selected));
        Assert.Contains("highlight", host.Dump());
        Do("tap Copy", "clipboard: Apple apple", "!Copy");
        Assert.Equal("Apple apple", Run(Clipboard.GetTextAsync)?.Trim());

        // Over two lines: the first from the word pressed on, a line break, the second up to the letter released on.
        Do("drag 1 70 80 110 185", "Copy");
        Assert.Equal("Apple apple pineapple" + Environment.NewLine + "Visi", selected[^1]);
        // A tap elsewhere on the page lets the selection go.
        Do("touch 1 400 600", "!Copy");
        // With text selection off, a drag selects nothing.
        host.Invoke(() => viewer.EnableTextSelection = false);
        Do("drag 1 60 685 190 685");
        Assert.Equal(2, selected.Count);
        Assert.DoesNotContain("Copy", host.Dump());
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ATappedWebLinkOpensThroughTheDialogAndADocumentLinkGoesToItsPage()
    {
        Open();
        Do("touch 1 100 185", "Do you want to open / https://example.org/fruit?");
        Do("tap Cancel", "!Do you want to open");
        Assert.DoesNotContain("launcher:", host.Dump());
        Do("touch 1 100 185", "Do you want to open");
        Do("tap Open", "launcher: https://example.org/fruit");
        Do("touch 1 100 285", "page 3 of 3");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void TheOutlineListsTheDocumentsOutlineAndGoesToTheChosenPage()
    {
        Open();
        Assert.Equal(["Fruits", "The end"], host.Invoke(() => viewer.DocumentOutline.Select(element => element.Title!).ToList()));
        var pears = host.Invoke(() => viewer.DocumentOutline[0].Children![0]);
        Assert.Equal("Pears", pears.Title);
        host.Invoke(() => { viewer.GoToOutlineElement(pears); return 0; });
        Shows("page 2 of 3");

        Do("tap PrimaryToolbarOutline", "Fruits", "The end");
        Do("tap The end", "page 3 of 3", "!Fruits");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void CustomBookmarksAreAddedRenamedRemovedAndGoneTo()
    {
        Open();
        Do("tap PrimaryToolbarOutline");
        Do("tap CustomBookmarks", "No Bookmarks");
        Do("tap CustomBookmarksAddButton", "Page 1");
        // A page has one bookmark at most: its add button goes.
        Assert.DoesNotContain("CustomBookmarksAddButton", host.Dump());
        Do("tap PrimaryToolbarNextPage", "page 2 of 3");
        Do("tap PrimaryToolbarOutline");
        Do("tap CustomBookmarks");
        Do("tap CustomBookmarksAddButton", "Page 2");
        // Each bookmark's edit button (after the pane's back button) opens its menu.
        Do("tap MaterialIconButton #2", "Rename", "Delete");
        Do("tap Rename", "CustomBookmarkEditEntry");
        Do("enter CustomBookmarkEditEntry=Chapter one", "Button \"Chapter one\"");
        Do("tap MaterialIconButton #3", "Delete");
        Do("tap Delete", "!Page 2");
        Assert.Equal([("Chapter one", 1)], host.Invoke(() => viewer.CustomBookmarks.Select(b => (b.Name, b.PageNumber)).ToList()));
        Do("tap Chapter one", "page 1 of 3");
        host.Invoke(() => { viewer.GoToPage(3); return 0; });
        Shows("page 3 of 3");
        host.Invoke(() => { viewer.GoToBookmark(viewer.CustomBookmarks[0]); return 0; });
        Shows("page 1 of 3");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void ThumbnailsShowEachPageAndATapGoesToItsPage()
    {
        Open();
        Do("tap PrimaryToolbarThumbnail", "Page Thumbnails", "03");
        Assert.True(host.WaitFor(() => host.Dump().Split('\n').Count(line => line.Contains("Image = image 153x198")) == 3), host.Dump());
        Do("tap 03", "page 3 of 3", "!Page Thumbnails");
        host.Invoke(() => viewer.IsThumbnailViewVisible = true);
        Shows("Page Thumbnails");
        Do("tap 02", "page 2 of 3");
        Assert.Empty(host.Errors);
    }
}
