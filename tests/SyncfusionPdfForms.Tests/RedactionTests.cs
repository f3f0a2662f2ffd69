/*
 * Draws "Public Secret" and a separate "!" with PDFsharp, redacts a box over the second word with
 * Syncfusion, and reads the letters back with PdfPig. The letters are read both before and after
 * the redaction, to check what was removed and that the surviving letters kept their x positions.
 */
using Syncfusion.Drawing;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Redaction;
using Xunit;

namespace SyncfusionPdfForms.Tests
{
    public class RedactionTests
    {
        /// <summary>
        /// The text under a redacted area is gone from the saved document; the text beside it stays where it was.
        /// </summary>
        [Fact]
        public void RedactRemovesTheTextUnderTheArea()
        {
            // 2 Tc adds 2 points after every character, and the second Tj places "!" right after
            // the first string, so its position depends on all the glyphs before it.
            var pdf = new FormPdf("BT /F1 12 Tf 2 Tc 72 700 Td (Public Secret) Tj (!) Tj ET");
            MemoryStream original = pdf.Save();
            double exclamation;
            // The x of "!" is taken from the unredacted file, so the later check compares against
            // its real position.
            using (var before = UglyToad.PdfPig.PdfDocument.Open(original.ToArray()))
            {
                exclamation = before.GetPage(1).Letters.Last().StartBaseLine.X;
            }

            using var document = new PdfLoadedDocument(original);
            // Syncfusion rectangles count y down from the top: the 20-high box starting at height
            // minus 715 covers PDF y 695 to 715, around the baseline at 700, and spans x 120 to
            // 168.
            float top = document.Pages[0].Size.Height - 715;
            ((PdfLoadedPage)document.Pages[0]).AddRedaction(new PdfRedaction(new RectangleF(120, top, 48, 20)));
            Assert.Single(document.Redact());
            var saved = new MemoryStream();
            document.Save(saved);

            using var reader = UglyToad.PdfPig.PdfDocument.Open(saved.ToArray());
            var letters = reader.GetPage(1).Letters;
            // Spaces are dropped before comparing, so the check does not depend on whether the
            // space glyph survives.
            Assert.Equal("Public!", string.Concat(letters.Select(letter => letter.Value)).Replace(" ", string.Empty));
            // Rounded to two places, the "!" must stay where it was, so removing the covered text
            // does not shift the text drawn after it.
            Assert.Equal((72, Math.Round(exclamation, 2)), (letters[0].StartBaseLine.X, Math.Round(letters.Last().StartBaseLine.X, 2)));
        }
    }
}
