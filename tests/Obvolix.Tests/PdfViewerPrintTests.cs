using Syncfusion.Maui.PdfViewer;

namespace Obvolix.Tests;

/// <summary>
/// Printing from the viewer of the PDF page: the pages go, rendered through part 002, to the printer stand-in, which
/// the platform stand-in shows printing them.
/// </summary>
public class PdfViewerPrintTests : AppTestHost
{
    [Fact]
    public void TheToolbarPrintsEachPageAndTellsTheViewerWhenDone()
    {
        // The server stand-in's own samples: Fractions has 3 pages.
        var library = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/ObvolixServer/ressources"));
        var viewer = OpenFromLibrary(library, "Fractions");
        Shows("page 1 of 3");
        var completed = new List<PrintStatus>();
        host.Invoke(() => { viewer.PrintDocumentCompleted += (_, e) => completed.Add(e.Status); return 0; });
        // The pages are rendered at the default quality's scale (1: 96 pixels an inch; Fractions is A4).
        Do("tap PrimaryToolbarPrint", "printed: page 1 of 3 (image 793x1122", "printed: page 2 of 3", "printed: page 3 of 3");
        Assert.True(host.WaitFor(() => host.Invoke(() => completed.ToList()) is [PrintStatus.Success]));
        Assert.DoesNotContain("{PrimaryToolbarPrint} (disabled)", host.Dump());
    }
}
