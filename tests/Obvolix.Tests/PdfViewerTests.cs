using Syncfusion.Maui.PdfViewer;

namespace Obvolix.Tests;

/// <summary>
/// The PDF viewer (part 005) as the app joins it: the resource library (job 30) lists the server's PDFs of the
/// teacher's subject and level, a first tap downloads one and the next opens it in the PDF page's viewer, which
/// loads it (jobs 1 and 2), draws its pages through part 002 (job 3), pages through it (job 4) and zooms (job 5).
/// The viewer's licence is not valid here: it works behind its notice.
/// </summary>
public class PdfViewerTests : AppTestHost
{
    readonly string folder = NewDataDir();

    public PdfViewerTests()
    {
        var level = Directory.CreateDirectory(Path.Combine(folder, "الرياضيات", "1")).FullName;
        File.WriteAllBytes(Path.Combine(level, "Lesson.pdf"), Pdf(3));
        File.WriteAllBytes(Path.Combine(level, "Locked.pdf"), Pdf(2, "1234"));
        File.WriteAllText(Path.Combine(level, "Broken.pdf"), "not a PDF");
        StartServer(ObvolixServer.Server.Create("http://127.0.0.1:0", ["--ressources", folder]));
    }

    /// <summary>A PDF of A4 pages, each with a line across it, encrypted when a password is given.</summary>
    static byte[] Pdf(int pages, string? password = null)
    {
        var document = new PdfSharp.Pdf.PdfDocument();
        for (int i = 0; i < pages; i++)
        {
            var page = document.AddPage();
            page.Width = PdfSharp.Drawing.XUnit.FromPoint(595);
            page.Height = PdfSharp.Drawing.XUnit.FromPoint(842);
            page.Contents.AppendContent().CreateStream(System.Text.Encoding.ASCII.GetBytes($"4 w 72 {700 - 100 * i} m 523 {700 - 100 * i} l S"));
        }
        if (password != null)
        {
            document.SecuritySettings.UserPassword = password;
            document.SecuritySettings.OwnerPassword = password;
        }
        using var stream = new MemoryStream();
        document.Save(stream, false);
        return stream.ToArray();
    }

    /// <summary>A copy of an app set up (a school year, mathematics taught), started, at home.</summary>
    void Start() => StartAtHome(CopyOf(SetUp.Value));

    /// <summary>Opens the resource library and the named PDF in it (downloaded by the first tap), in the viewer.</summary>
    SfPdfViewer Open(string name)
    {
        Do("tap الموارد التعليمية");
        Shows(name);
        for (int i = 0; i < 20 && !host.WaitFor(() => host.CurrentPage is PDFViewPage, 1); i++)
            Do("tap " + name);
        return host.Invoke(() => host.CurrentPage!.FindByName<SfPdfViewer>("pdfViewer"));
    }

    T Get<T>(Func<T> read) => host.Invoke(read);

    [Fact]
    public void LibraryOpensAPdfInTheViewerWhichAlsoLoadsBytesAndUnloads()
    {
        Start();
        var viewer = Open("Lesson");
        Shows("SfPdfViewer {page 1 of 3}");
        Shows("PdfPageContentView = image");
        Assert.Contains("license key is not valid", host.Dump());

        int loaded = 0, unloaded = 0;
        host.Invoke(() =>
        {
            viewer.DocumentLoaded += (s, e) => loaded++;
            viewer.LoadDocument(Pdf(2));
            return 0;
        });
        Shows("SfPdfViewer {page 1 of 2}");
        Assert.Equal(1, loaded);

        host.Invoke(() => { viewer.DocumentUnloaded += (s, e) => unloaded++; viewer.UnloadDocument(); return 0; });
        Assert.True(host.WaitFor(() => !host.Dump().Contains("PdfPageView")));
        Assert.Equal(1, unloaded);
        Assert.Equal(0, Get(() => viewer.PageCount));

        // Its file deleted from the device, the library lists it from the server again, then downloads and opens it.
        var lesson = Path.Combine(host.DataDir, "Documents", "ObvolixRessources", "Lesson.pdf");
        File.Delete(lesson);
        Do("back");
        Do("back");
        Do("tap الموارد التعليمية");
        Assert.True(host.WaitFor(() => Run(() => EducRessources.FindAsync(r => r.name == "Lesson")).filepath != lesson));
        Do("back");
        Open("Lesson");
        Shows("SfPdfViewer {page 1 of 3}");
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void LockedPdfAsksItsPasswordRefusesAWrongOneAndOpensWithTheRightOne()
    {
        Start();
        var viewer = Open("Locked");
        Shows("This PDF file is protected");
        Do("fill Enter Password=0000");
        Do("tap PasswordDialogOk");
        Shows("Check your password");
        Assert.Equal(0, Get(() => viewer.PageCount));
        Do("fill Enter Password=1234");
        Do("tap PasswordDialogOk");
        Shows("SfPdfViewer {page 1 of 2}");
        Assert.DoesNotContain("PasswordDialog", host.Dump());

        // Loaded by the app's code, a wrong password fails the load and none asks for one.
        var failures = new List<string>();
        var requests = 0;
        host.Invoke(() =>
        {
            viewer.DocumentLoadFailed += (s, e) => failures.Add(e.Message);
            viewer.PasswordRequested += (s, e) => requests++;
            viewer.LoadDocument(Pdf(2, "1234"), "0000");
            return 0;
        });
        Assert.True(host.WaitFor(() => failures.Count == 1));
        Assert.Equal("Can't open an encrypted document. The password is invalid.", failures[0]);
        Assert.Equal(0, requests);
        Assert.Equal(0, Get(() => viewer.PageCount));
        host.Invoke(() => { viewer.LoadDocument(Pdf(2, "1234")); return 0; });
        Assert.True(host.WaitFor(() => requests == 1));
        Shows("This PDF file is protected");
    }

    [Fact]
    public void PagesAreRenderedAtTheSizeTheZoomGives()
    {
        Start();
        Open("Lesson");
        Shows("PdfPageContentView = image 595x842");
        Assert.Contains("PdfPageView {page 1} = 595x842", host.Dump());
        Do("tap PrimaryToolbarZoomMode");
        Do("tap 150%");
        // The page is shown at 892.5 x 1263 and drawn at whole pixels below.
        Shows("PdfPageView {page 1} = 893x1263");
        Shows("PdfPageContentView = image 892x1263");
    }

    [Fact]
    public void ToolbarPagesThroughTheDocumentAndAPagePastTheEndIsRefused()
    {
        Start();
        var viewer = Open("Lesson");
        Shows("SfPdfViewer {page 1 of 3}");
        Assert.Contains("PrimaryToolbarPreviousPage} (disabled)", host.Dump());
        Do("tap PrimaryToolbarNextPage");
        Shows("SfPdfViewer {page 2 of 3}");
        Do("tap PrimaryToolbarNextPage");
        Shows("SfPdfViewer {page 3 of 3}");
        Assert.Contains("PrimaryToolbarNextPage} (disabled)", host.Dump());
        Do("tap PrimaryToolbarPreviousPage");
        Shows("SfPdfViewer {page 2 of 3}");

        Do("enter PrimaryToolbarPageNumberEntry=9");
        Shows("Invalid page number");
        Assert.Equal(2, Get(() => viewer.PageNumber));
        Do("tap PageNavigationErrorDialogOk");
        Do("enter PrimaryToolbarPageNumberEntry=1");
        Shows("SfPdfViewer {page 1 of 3}");

        host.Invoke(() => { viewer.GoToLastPage(); return 0; });
        Assert.True(host.WaitFor(() => viewer.PageNumber == 3));
        host.Invoke(() => { viewer.GoToPage(4); return 0; });
        Thread.Sleep(500);
        Assert.Equal(3, Get(() => viewer.PageNumber));
        host.Invoke(() => { viewer.GoToFirstPage(); return 0; });
        Assert.True(host.WaitFor(() => viewer.PageNumber == 1));

        // One page at a time, an offset asked for twice is scrolled to, not scrolled by twice.
        host.Invoke(() => { viewer.PageLayoutMode = PageLayoutMode.Single; viewer.ZoomFactor = 2; return 0; });
        Shows("PdfPageView {page 1} = 1190x1684 at 45,56");
        host.Invoke(() => { viewer.ScrollToOffset(0, 300); viewer.ScrollToOffset(0, 300); return 0; });
        Shows("PdfPageView {page 1} = 1190x1684 at 45,-244", 5);
    }

    [Fact]
    public void ZoomStaysWithinItsLimitsAndFitsThePageWidthOrWholePage()
    {
        Start();
        var viewer = Open("Lesson");
        Shows("SfPdfViewer {page 1 of 3} = zoom 1");
        host.Invoke(() => { viewer.ZoomFactor = 100; return 0; });
        Assert.Equal(Get(() => viewer.MaxZoomFactor), Get(() => viewer.ZoomFactor));
        host.Invoke(() => { viewer.ZoomFactor = 0.01; return 0; });
        Assert.Equal(Get(() => viewer.MinZoomFactor), Get(() => viewer.ZoomFactor));

        Do("tap PrimaryToolbarZoomMode");
        Do("tap Fit to Width");
        Assert.True(host.WaitFor(() => viewer.ZoomMode == ZoomMode.FitToWidth));
        Assert.Equal(Get(() => viewer.Width) / 595, Get(() => viewer.ZoomFactor), 2);
        Do("tap PrimaryToolbarZoomMode");
        Do("tap Fit to Page");
        Assert.True(host.WaitFor(() => viewer.ZoomMode == ZoomMode.FitToPage));
        var fit = Get(() => viewer.ZoomFactor);
        Assert.True(fit * 842 <= Get(() => viewer.Height) && fit < Get(() => viewer.Width) / 595);
        Shows("PdfPageView {page 1} = " + Math.Round(595 * fit) + "x");
    }

    [Fact]
    public void AFileThatIsNoPdfFailsToLoadWithTheReaderMessage()
    {
        Start();
        var viewer = Open("Broken");
        Shows("MessageDialogTitle");
        Assert.Contains("version header", host.Dump());
        Assert.Equal(0, Get(() => viewer.PageCount));
        Assert.Empty(host.Errors);
    }
}
