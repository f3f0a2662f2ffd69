// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: writes the applied redactions of a page into the
// document PDFsharp opened. The page's content is written again without the glyphs whose centre lies in a redacted
// area (see PdfTextRemover), the annotations over the areas are removed, and the boxes of the fill colours and their
// overlays are drawn on top.
using System.Text;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Content;
using PdfSharpArray = PdfSharp.Pdf.PdfArray;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;
using PdfSharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf.Redaction
{
    /// <summary>
    /// Writes the applied redactions of one page into the PDFsharp document. The page's content
    /// streams are joined and, when the centre of some PdfPig letter falls in an area, rewritten by
    /// PdfTextRemover. They are then wrapped in q/Q and followed by new content that paints each
    /// fill box and draws each overlay as a form XObject named /Redaction plus the first free
    /// number. Annotations overlapping the areas are removed. Only glyphs are taken out; images and
    /// paths under an area stay, hidden only beneath an opaque box.
    /// </summary>
    internal static class PdfRedactionWriter
    {
        internal static void Write(PdfLoadedDocument model, PdfSharpDocument document, int pageIndex, List<PdfRedaction> redactions)
        {
            if (pageIndex < 0 || pageIndex >= document.PageCount)
            {
                return;
            }

            PdfPageBase page = model.Pages[pageIndex];
            PdfSharpPage target = document.Pages[pageIndex];
            List<Letter> letters;
            lock (model.SyncRoot)
            {
                letters = model.Reader.GetPage(pageIndex + 1).Letters.ToList();
            }

            var areas = redactions.Select(redaction => redaction.Bounds).ToList();
            var removed = letters.Where(letter => IsInside(page.FromShownSpace(letter.GlyphRectangle), areas)).ToHashSet();
            var glyphs = letters.GroupBy(letter => letter.TextSequence).ToDictionary(group => group.Key, group => group.ToList());
            byte[] content = Enumerable.Range(0, target.Contents.Elements.Count)
                .SelectMany(i => (target.Contents.Elements.GetDictionary(i)?.Stream?.UnfilteredValue ?? Array.Empty<byte>()).Append((byte)'\n')).ToArray();
            if (removed.Count > 0)
            {
                content = new PdfTextRemover(glyphs, removed).Rewrite(content, target.Resources);
            }

            var boxes = new PdfContentBuilder();
            foreach (PdfRedaction redaction in redactions)
            {
                double[] box = ToUserSpace(page, redaction.Bounds);
                if (redaction.FillColor.A > 0)
                {
                    boxes.SetFillColor(new PdfColor(redaction.FillColor));
                    boxes.Rectangle(box[0], box[1], box[2] - box[0], box[3] - box[1]);
                    boxes.Paint(stroke: false, fill: true);
                }

                if (!redaction.Appearance.Graphics.IsEmpty)
                {
                    var resources = target.Resources;
                    var objects = resources.Elements.GetDictionary("/XObject") ?? new PdfSharpDictionary(document);
                    resources.Elements["/XObject"] = objects;
                    int count = 1;
                    while (objects.Elements.ContainsKey("/Redaction" + count))
                    {
                        count++;
                    }

                    objects.Elements["/Redaction" + count] = redaction.Appearance.CreateForm(document).Reference;
                    boxes.SaveState();
                    boxes.Transform(1, 0, 0, 1, box[0], box[3] - redaction.Bounds.Height);
                    boxes.Append($"/Redaction{count} Do");
                    boxes.RestoreState();
                }

                RemoveAnnotations(document, target, box);
            }

            // Wrapping the old content in q and Q restores whatever graphics state it leaves
            // changed, so the boxes and overlays after it are drawn in the page's default user
            // space.
            byte[] rewritten = Encoding.ASCII.GetBytes("q\n").Concat(content).Concat(Encoding.ASCII.GetBytes("\nQ\n")).Concat(boxes.GetBytes()).ToArray();
            target.Contents.Elements.Clear();
            target.Contents.AppendContent().CreateStream(rewritten);
        }

        /// <summary>
        /// A glyph is redacted when its centre lies in one of the areas.
        /// </summary>
        private static bool IsInside(RectangleF glyph, List<RectangleF> areas)
        {
            float x = glyph.X + (glyph.Width / 2), y = glyph.Y + (glyph.Height / 2);
            return areas.Any(area => x >= area.X && x <= area.Right && y >= area.Y && y <= area.Bottom);
        }

        /// <summary>
        /// The user space rectangle (left, bottom, right, top) of an area given from the top left of the page as shown.
        /// </summary>
        private static double[] ToUserSpace(PdfPageBase page, RectangleF area)
        {
            double width = page.CropBox.Width, height = page.CropBox.Height;
            (double Left, double Top) Unturn(double x, double y) => page.Rotation switch
            {
                PdfPageRotateAngle.RotateAngle90 => (y, height - x),
                PdfPageRotateAngle.RotateAngle180 => (width - x, height - y),
                PdfPageRotateAngle.RotateAngle270 => (width - y, x),
                _ => (x, y),
            };
            var corners = new[] { Unturn(area.X, area.Y), Unturn(area.Right, area.Bottom) };
            double left = corners.Min(corner => corner.Left), right = corners.Max(corner => corner.Left);
            double top = corners.Min(corner => corner.Top), bottom = corners.Max(corner => corner.Top);
            return new[] { page.CropBox.Left + left, page.CropBox.Top - bottom, page.CropBox.Left + right, page.CropBox.Top - top };
        }

        /// <summary>
        /// Removes from the page the annotations (and the fields of the widgets) that overlap the area.
        /// </summary>
        private static void RemoveAnnotations(PdfSharpDocument document, PdfSharpPage page, double[] box)
        {
            var annotations = page.Elements.GetArray("/Annots");
            for (int i = annotations?.Elements.Count - 1 ?? -1; i >= 0; i--)
            {
                if (annotations!.Elements.GetDictionary(i) is not PdfSharpDictionary annotation)
                {
                    continue;
                }

                var rectangle = annotation.Elements.GetRectangle("/Rect");
                if (rectangle.X1 < box[2] && rectangle.X2 > box[0] && rectangle.Y1 < box[3] && rectangle.Y2 > box[1])
                {
                    annotations.Elements.RemoveAt(i);
                    if (annotation.Elements.GetName("/Subtype") == "/Widget")
                    {
                        var field = annotation.Elements.ContainsKey("/T") || annotation.Elements.GetDictionary("/Parent") is not PdfSharpDictionary parent ? annotation : parent;
                        PdfFieldFlattener.RemoveReference(field.Elements.GetArray("/Kids"), annotation);
                        if (field.Elements.GetArray("/Kids") is not PdfSharpArray kids || kids.Elements.Count == 0)
                        {
                            PdfFieldFlattener.RemoveReference(field.Elements.GetDictionary("/Parent")?.Elements.GetArray("/Kids") ?? document.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.GetArray("/Fields"), field);
                        }
                    }
                }
            }
        }

    }
}
