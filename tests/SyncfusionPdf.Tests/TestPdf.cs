using System.Text;
using PdfSharp.Pdf;

namespace SyncfusionPdf.Tests;

/// <summary>
/// Makes the PDFs of the tests with PDFsharp: pages of a size and rotation with lines of Helvetica text, optionally
/// encrypted.
/// </summary>
internal static class TestPdf
{
    internal static PdfDocument Create()
    {
        return new PdfDocument();
    }

    /// <summary>
    /// Adds a page; each text is (x, baseline y, font size, text) in user space.
    /// </summary>
    internal static PdfPage AddPage(PdfDocument document, double width, double height, int rotate = 0, params (double X, double Y, double Size, string Text)[] texts)
    {
        PdfPage page = document.AddPage();
        page.Width = PdfSharp.Drawing.XUnit.FromPoint(width);
        page.Height = PdfSharp.Drawing.XUnit.FromPoint(height);
        page.Rotate = rotate;
        var font = new PdfDictionary(document);
        font.Elements.SetName("/Type", "/Font");
        font.Elements.SetName("/Subtype", "/Type1");
        font.Elements.SetName("/BaseFont", "/Helvetica");
        var fonts = new PdfDictionary(document);
        fonts.Elements["/F1"] = font;
        page.Resources.Elements["/Font"] = fonts;
        var content = new StringBuilder();
        foreach (var text in texts)
        {
            content.Append(FormattableString.Invariant($"BT /F1 {text.Size} Tf {text.X} {text.Y} Td ({text.Text}) Tj ET\n"));
        }

        page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(content.ToString()));
        return page;
    }

    internal static MemoryStream Save(PdfDocument document, string? userPassword = null, string? ownerPassword = null)
    {
        if (userPassword != null)
        {
            document.SecuritySettings.UserPassword = userPassword;
            document.SecuritySettings.OwnerPassword = ownerPassword ?? userPassword;
        }

        var stream = new MemoryStream();
        document.Save(stream, false);
        return stream;
    }

    internal static MemoryStream OnePage(params (double X, double Y, double Size, string Text)[] texts)
    {
        PdfDocument document = Create();
        AddPage(document, 612, 792, 0, texts);
        return Save(document);
    }
}
