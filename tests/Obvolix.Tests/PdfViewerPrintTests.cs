using SkiaSharp;
using Syncfusion.Maui.PdfViewer;
using SyncfusionPdfForms.Tests;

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

    [Fact]
    public void AFilledFormPrintsWithItsFieldsValues()
    {
        // An empty text box and an unchecked check box: the page's image shows nothing there until they are filled.
        var pdf = new FormPdf("BT /F1 14 Tf 72 750 Td (A form) Tj ET");
        pdf.Field("name", "/Tx", [50, 700, 250, 720]);
        pdf.Field("agree", "/Btn", null, pdf.Widget([50, 650, 65, 665], "Yes"));
        OpenFromLibrary("Form", pdf.Save().ToArray());
        Assert.True(host.WaitFor(() => host.Dump().Contains("{name}")));
        Do("fill name=Bob");
        Do("touch 1 57 184");
        Do("tap PrimaryToolbarPrint", "printed: page 1 of 1");
        using var page = SKBitmap.Decode(Directory.GetFiles(Path.Combine(host.DataDir, ".cache", "Printer"), "page-1.png", SearchOption.AllDirectories).Single());
        // The widgets' places on the A4 page (842 points high), at 96 pixels an inch.
        bool Inked(double left, double top, double right, double bottom)
        {
            for (var y = (int)(top * 4 / 3); y < bottom * 4 / 3; y++)
                for (var x = (int)(left * 4 / 3); x < right * 4 / 3; x++)
                    if (page.GetPixel(x, y).Red < 128) return true;
            return false;
        }
        Assert.True(Inked(50, 842 - 720, 250, 842 - 700), "the text box's value");
        Assert.True(Inked(50, 842 - 665, 65, 842 - 650), "the check box's mark");
        Assert.False(Inked(50, 842 - 640, 250, 842 - 620), "below the fields");
    }
}
