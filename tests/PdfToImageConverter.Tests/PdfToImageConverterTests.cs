/*
 * Checks the converter's page count, rendering sizes, cropping, async cancellation and reuse
 * against a two-page PDF built in memory with PdfSharp, decoding each returned image stream with
 * SkiaSharp to read its pixel size or colour. Sizes come out in device-independent pixels, 96 per
 * inch against the PDF's 72 points, so each point becomes 4/3 of a pixel.
 */
using PdfSharp.Drawing;
using SkiaSharp;
using Xunit;
using Converter = Syncfusion.Maui.PdfToImageConverter.PdfToImageConverter;
using MauiRect = Microsoft.Maui.Graphics.Rect;
using MauiSize = Microsoft.Maui.Graphics.Size;

namespace PdfToImageConverter.Tests;

public class PdfToImageConverterTests
{
    // Two pages: 612 x 792 pt (816 x 1056 DIPs) with a black 144 x 72 pt rectangle at (72, 72), then 300 x 400 pt.
    private static MemoryStream MakePdf(string? password = null)
    {
        var document = new PdfSharp.Pdf.PdfDocument();
        var page = document.AddPage();
        page.Width = XUnit.FromPoint(612);
        page.Height = XUnit.FromPoint(792);
        using (var graphics = XGraphics.FromPdfPage(page))
            graphics.DrawRectangle(XBrushes.Black, 72, 72, 144, 72);
        page = document.AddPage();
        page.Width = XUnit.FromPoint(300);
        page.Height = XUnit.FromPoint(400);
        // Only the user password is set; without it the converter's page count throws, as the
        // first test checks.
        if (password != null)
            document.SecuritySettings.UserPassword = password;
        var stream = new MemoryStream();
        // Save leaves the stream at its end, and it is returned without a rewind; the converter
        // still reads the whole document.
        document.Save(stream, false);
        return stream;
    }

    private static SKBitmap Decode(Stream? image) => SKBitmap.Decode(image!);

    [Fact]
    public void PageCount_OpensWithAndWithoutPassword()
    {
        Assert.Equal(2, new Converter(MakePdf()).PageCount);
        Assert.Equal(2, new Converter(MakePdf("secret"), "secret").PageCount);
        Assert.Throws<PDFtoImage.Exceptions.PdfPasswordProtectedException>(() => new Converter(MakePdf("secret")).PageCount);
    }

    [Fact]
    public void Convert_PageAtScale_MultipliesTheDipSize()
    {
        using var image = Decode(new Converter(MakePdf()).Convert(0, 1.5f));
        // 612 x 792 pt is 816 x 1056 DIPs, and 1.5 times that is 1224 x 1584.
        Assert.Equal((1224, 1584), (image.Width, image.Height));
    }

    [Fact]
    public void Convert_PageAtSize_StretchesToIt_AndZeroSizeKeepsThePage()
    {
        var converter = new Converter(MakePdf());
        using var sized = Decode(converter.Convert(0, new MauiSize(200, 100), 2f));
        // The requested 200 x 100 is scaled by 2 to 400 x 200, whatever the page's own
        // proportions.
        Assert.Equal((400, 200), (sized.Width, sized.Height));
        using var page = Decode(converter.Convert(0, MauiSize.Zero));
        Assert.Equal((816, 1056), (page.Width, page.Height));
    }

    [Fact]
    public void Convert_Cropped_RendersTheRectangleInPoints()
    {
        // The crop starts 36 pt above and left of the black rectangle: 48 px of white, then black.
        using var image = Decode(new Converter(MakePdf()).Convert(0, new MauiRect(36, 36, 144, 72), 1f));
        // The 144 x 72 pt crop is 192 x 96 px at 4/3 pixels per point; the black rectangle starts
        // 36 pt = 48 px in, so (20, 20) is white and (100, 70) lies inside the black.
        Assert.Equal((192, 96), (image.Width, image.Height));
        Assert.True(image.GetPixel(20, 20).Red > 200);
        Assert.True(image.GetPixel(100, 70).Red < 50);
    }

    [Fact]
    public void Convert_AllPages_GivesOneImagePerPage()
    {
        var images = new Converter(MakePdf()).Convert()!;
        Assert.Equal(2, images.Length);
        using var second = Decode(images[1]);
        // 300 x 400 pt gives 400 x 533.33 DIPs, drawn 533 pixels high.
        Assert.Equal((400, 533), (second.Width, second.Height));
    }

    [Fact]
    public async Task ConvertAsync_Converts_AndGivesNullWhenCancelled()
    {
        var converter = new Converter(MakePdf());
        // An already-cancelled token gives null rather than an exception.
        Assert.Null(await converter.ConvertAsync(0, 1f, new CancellationToken(true)));
        using var image = Decode(await converter.ConvertAsync(1));
        Assert.Equal(400, image.Width);
        Assert.Null(await converter.ConvertAsync(1f, new CancellationToken(true)));
    }

    [Fact]
    public void Convert_PagePastTheEnd_GivesAnEmptyStream()
    {
        // Index 2 is past the last of two pages; the result is an empty stream, not null or an
        // exception.
        Assert.Equal(0, new Converter(MakePdf()).Convert(2)!.Length);
    }

    [Fact]
    public void Dispose_LeavesTheConverterReusable_AndLoadSwitchesDocument()
    {
        var converter = new Converter(MakePdf());
        Assert.Equal(2, converter.PageCount);
        converter.Dispose();
        // After Dispose, the converter still renders page index 1 at its 400-pixel width.
        using var image = Decode(converter.Convert(1));
        Assert.Equal(400, image.Width);

        var single = new PdfSharp.Pdf.PdfDocument();
        single.AddPage();
        var stream = new MemoryStream();
        single.Save(stream, false);
        converter.Load(stream);
        Assert.Equal(1, converter.PageCount);
    }
}
