// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: writes the annotations of the loaded pages into
// the document PDFsharp opened. New ones are added, changed ones rewritten, removed ones deleted (with their replies
// and pop-up windows), flattened ones drawn into the page's content; appearance streams are drawn from the entries.
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Tokens;
using PdfDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfFont = Syncfusion.Pdf.Graphics.PdfFont;

namespace Syncfusion.Pdf.Interactive
{
    internal static class PdfAnnotationWriter
    {
        private static readonly string[] MarkupSubtypes = { "Highlight", "Underline", "StrikeOut", "Squiggly" };

        internal static void Write(PdfLoadedDocument model, PdfDocument document)
        {
            foreach (PdfLoadedPage page in model.Pages.Created)
            {
                if (page.ReadAnnotations is PdfLoadedAnnotationCollection annotations)
                {
                    new PageWriter(page, document).Write(annotations);
                }
            }
        }

        /// <summary>
        /// The subtype written: a text markup's follows its markup type.
        /// </summary>
        private static string GetSubtype(PdfAnnotation annotation)
        {
            return MarkupSubtypes.Contains(annotation.Subtype) ? annotation.MarkupType.ToString() : annotation.Subtype;
        }

        private sealed class PageWriter
        {
            private readonly PdfLoadedPage m_page;

            private readonly PdfDocument m_document;

            private readonly PdfPage m_target;

            private readonly PdfItem[] m_original;

            private readonly HashSet<int> m_removed = new HashSet<int>();

            private readonly List<PdfItem> m_added = new List<PdfItem>();

            private readonly PdfContentBuilder m_flattened = new PdfContentBuilder();

            private int m_flattenedCount;

            internal PageWriter(PdfLoadedPage page, PdfDocument document)
            {
                this.m_page = page;
                this.m_document = document;
                this.m_target = document.Pages[page.Index];
                this.m_original = this.m_target.Elements.GetArray("/Annots")?.Elements.Items ?? Array.Empty<PdfItem>();
            }

            internal void Write(PdfLoadedAnnotationCollection annotations)
            {
                foreach (PdfAnnotation annotation in annotations.Removed)
                {
                    this.Remove(annotation);
                }

                foreach (PdfAnnotation annotation in annotations)
                {
                    this.Write(annotation, null, null);
                }

                var annots = new PdfArray(this.m_document);
                for (int i = 0; i < this.m_original.Length; i++)
                {
                    if (!this.m_removed.Contains(i))
                    {
                        annots.Elements.Add(this.m_original[i]);
                    }
                }

                this.m_added.ForEach(annots.Elements.Add);
                this.m_target.Elements["/Annots"] = annots;
                if (!this.m_flattened.IsEmpty)
                {
                    // The page's own content is wrapped in q/Q, so the state it leaves does not move the drawing.
                    this.m_target.Contents.PrependContent().CreateStream(System.Text.Encoding.ASCII.GetBytes("q\n"));
                    this.m_target.Contents.AppendContent().CreateStream(System.Text.Encoding.ASCII.GetBytes("Q\n").Concat(this.m_flattened.GetBytes()).ToArray());
                }
            }

            /// <summary>
            /// Writes an annotation, or a reply to the annotation whose reference and rectangle are given.
            /// </summary>
            private void Write(PdfAnnotation annotation, PdfItem? answered, double[]? answeredRectangle)
            {
                PdfDictionary? dictionary = annotation.AnnotsIndex is int index ? Resolve(this.m_original.ElementAtOrDefault(index)) : null;
                double[] rectangle = this.GetRectangle(annotation, answeredRectangle);
                if (dictionary != null && !annotation.IsModified)
                {
                    this.WriteComments(annotation, this.m_original[annotation.AnnotsIndex!.Value], rectangle);
                    return;
                }

                if (annotation.Flatten && answered == null)
                {
                    PdfItem? appearance = dictionary != null && !annotation.AppearanceRequested ? GetAppearance(dictionary) : null;
                    appearance ??= this.CreateAppearance(annotation, rectangle)?.Reference;
                    if (appearance != null)
                    {
                        this.Paint(appearance, rectangle);
                    }

                    this.Remove(annotation);
                    return;
                }

                bool isNew = dictionary == null;
                if (dictionary == null)
                {
                    dictionary = new PdfDictionary(this.m_document);
                    this.m_document.Internals.AddObject(dictionary);
                    this.m_added.Add(dictionary.Reference!);
                }

                this.WriteEntries(annotation, dictionary, rectangle, answered, isNew);
                this.WriteComments(annotation, dictionary.Reference ?? (PdfItem)dictionary, rectangle);
            }

            private void WriteComments(PdfAnnotation annotation, PdfItem reference, double[] rectangle)
            {
                foreach (PdfAnnotation reply in annotation.Comments.Removed)
                {
                    this.Remove(reply);
                }

                foreach (PdfAnnotation reply in annotation.Comments)
                {
                    this.Write(reply, reference, rectangle);
                }
            }

            /// <summary>
            /// Leaves a loaded annotation out of /Annots, with its pop-up window and its replies.
            /// </summary>
            private void Remove(PdfAnnotation annotation)
            {
                if (annotation.AnnotsIndex is int index && index < this.m_original.Length)
                {
                    this.m_removed.Add(index);
                    if (Resolve(this.m_original[index])?.Elements.GetReference("/Popup") is PdfReference popup)
                    {
                        int popupIndex = Array.FindIndex(this.m_original, item => item is PdfReference reference && reference.ObjectID == popup.ObjectID);
                        if (popupIndex >= 0)
                        {
                            this.m_removed.Add(popupIndex);
                        }
                    }
                }

                foreach (PdfAnnotation reply in annotation.Comments.Concat(annotation.Comments.Removed))
                {
                    this.Remove(reply);
                }
            }

            private void WriteEntries(PdfAnnotation annotation, PdfDictionary dictionary, double[] rectangle, PdfItem? answered, bool isNew)
            {
                var entries = dictionary.Elements;
                string subtype = answered != null ? "Text" : GetSubtype(annotation);
                entries.SetName("/Type", "/Annot");
                entries.SetName("/Subtype", "/" + subtype);
                entries["/Rect"] = PdfContentBuilder.NumberArray(this.m_document, rectangle);
                if (!entries.ContainsKey("/P") && this.m_target.Reference != null)
                {
                    entries["/P"] = this.m_target.Reference;
                }

                this.SetColor(entries, "/C", annotation.Color);
                this.SetColor(entries, "/IC", annotation.InnerColor);
                SetText(entries, "/T", annotation.Author);
                SetText(entries, "/Subj", annotation.Subject);
                SetText(entries, "/Contents", subtype == "FreeText" ? annotation.MarkupTextValue ?? annotation.Text : annotation.Text);
                SetText(entries, "/NM", annotation.Name);
                if (annotation.ModifiedDate != default)
                {
                    entries.SetString("/M", "D:" + annotation.ModifiedDate.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
                }

                if (annotation.Opacity < 1)
                {
                    entries.SetReal("/CA", annotation.Opacity);
                }
                else
                {
                    entries.Remove("/CA");
                }

                // Replies are read with the annotation they answer, not shown as notes of their own.
                entries.SetInteger("/F", (int)(answered != null ? annotation.AnnotationFlags | PdfAnnotationFlags.Hidden : annotation.AnnotationFlags));
                float width = annotation.Border.Width;
                entries["/Border"] = PdfContentBuilder.NumberArray(this.m_document, 0, 0, width);
                var style = new PdfDictionary(this.m_document);
                style.Elements.SetName("/Type", "/Border");
                style.Elements.SetReal("/W", width);
                style.Elements.SetName("/S", "/S");
                entries["/BS"] = style;
                if (annotation.BorderEffect.Style is Enum effect)
                {
                    var borderEffect = new PdfDictionary(this.m_document);
                    borderEffect.Elements.SetName("/S", effect.ToString() == "Cloudy" ? "/C" : "/S");
                    borderEffect.Elements.SetReal("/I", annotation.BorderEffect.Intensity);
                    entries["/BE"] = borderEffect;
                }

                switch (subtype)
                {
                    case "Line":
                        entries["/L"] = this.PointArray(annotation.Points);
                        var endings = new PdfArray(this.m_document);
                        endings.Elements.Add(new PdfName("/None"));
                        endings.Elements.Add(new PdfName("/" + annotation.LineEnding));
                        entries["/LE"] = endings;
                        break;
                    case "PolyLine" or "Polygon":
                        entries["/Vertices"] = this.PointArray(annotation.Points);
                        break;
                    case "Ink":
                        var strokes = new PdfArray(this.m_document);
                        foreach (List<float> stroke in annotation.InkPoints ?? new List<List<float>>())
                        {
                            strokes.Elements.Add(this.PointArray(stroke.Select(value => (double)value)));
                        }

                        entries["/InkList"] = strokes;
                        break;
                    case "Highlight" or "Underline" or "StrikeOut" or "Squiggly":
                        var quadrilaterals = new List<double>();
                        foreach (RectangleF bounds in annotation.MarkupBounds ?? new List<RectangleF>())
                        {
                            double[] u = this.m_page.ToUserSpace(bounds);
                            quadrilaterals.AddRange(new[] { u[0], u[3], u[2], u[3], u[0], u[1], u[2], u[1] });
                        }

                        entries["/QuadPoints"] = PdfContentBuilder.NumberArray(this.m_document, quadrilaterals.ToArray());
                        break;
                    case "Text":
                        entries.SetName("/Name", "/" + (GetIconName(annotation) ?? (answered != null ? "Comment" : "Note")));
                        if (answered != null)
                        {
                            entries["/IRT"] = answered;
                            entries.SetName("/RT", "/R");
                        }

                        break;
                    case "FreeText":
                        PdfFont font = annotation.FontValue ?? new PdfStandardFont(PdfFontFamily.Helvetica, 12);
                        PdfColor text = annotation.TextColorValue.A > 0 ? annotation.TextColorValue : new PdfColor(255, 0, 0, 0);
                        string appearance = $"/F{font.BaseFont.Replace("-", string.Empty)} {PdfContentBuilder.Number(font.Size)} Tf {Channels(text)} rg";
                        entries.SetString("/DA", annotation.BorderColorValue.A > 0 ? $"{appearance} {Channels(annotation.BorderColorValue)} RG" : appearance);
                        break;
                    case "Stamp":
                        if (GetIconName(annotation) is string name)
                        {
                            entries.SetName("/Name", "/" + name);
                        }

                        break;
                }

                if (annotation.AppearanceRequested || (isNew && subtype == "Stamp"))
                {
                    if (this.CreateAppearance(annotation, rectangle) is PdfDictionary form)
                    {
                        var appearances = new PdfDictionary(this.m_document);
                        appearances.Elements["/N"] = form.Reference;
                        entries["/AP"] = appearances;
                    }
                }
                else if (!isNew && MarkupSubtypes.Contains(subtype))
                {
                    // The marked text moved: the old appearance no longer covers it, and viewers draw markups from
                    // their quadrilaterals.
                    entries.Remove("/AP");
                }

                foreach (string key in annotation.Dictionary.Changed)
                {
                    if (this.ToItem(annotation.Dictionary[key]) is PdfItem item)
                    {
                        entries["/" + key] = item;
                    }
                    else
                    {
                        entries.Remove("/" + key);
                    }
                }
            }

            /// <summary>
            /// The user space rectangle: the bounds, grown to hold the points of lines, ink and markups with their
            /// stroke; around those points when the bounds are empty; for a reply without bounds, the top left corner
            /// of the annotation answered.
            /// </summary>
            private double[] GetRectangle(PdfAnnotation annotation, double[]? answeredRectangle)
            {
                var points = new List<(double X, double Y)>();
                if (annotation.Points is int[] values)
                {
                    points.AddRange(this.ToUserPoints(values.Select(value => (double)value)));
                }

                foreach (List<float> stroke in annotation.InkPoints ?? new List<List<float>>())
                {
                    points.AddRange(this.ToUserPoints(stroke.Select(value => (double)value)));
                }

                foreach (RectangleF line in annotation.MarkupBounds ?? new List<RectangleF>())
                {
                    double[] u = this.m_page.ToUserSpace(line);
                    points.Add((u[0], u[1]));
                    points.Add((u[2], u[3]));
                }

                RectangleF bounds = annotation.Bounds;
                if (bounds != RectangleF.Empty)
                {
                    if (annotation.Subtype == "Stamp" && annotation.RotateValue.Degrees % 180 == 90)
                    {
                        // A stamp on a turned page is given the width and height it shows; it turns with the page.
                        bounds = new RectangleF(bounds.X, bounds.Y, bounds.Height, bounds.Width);
                    }

                    double[] rectangle = this.m_page.ToUserSpace(bounds);
                    points.Add((rectangle[0], rectangle[1]));
                    points.Add((rectangle[2], rectangle[3]));
                    if (points.Count == 2)
                    {
                        return rectangle;
                    }
                }

                if (points.Count > 0)
                {
                    // The appearance's box is the rectangle: it holds the whole width of the strokes.
                    double margin = annotation.Border.Width;
                    return new[] { points.Min(p => p.X) - margin, points.Min(p => p.Y) - margin, points.Max(p => p.X) + margin, points.Max(p => p.Y) + margin };
                }

                if (answeredRectangle != null)
                {
                    return new[] { answeredRectangle[0], answeredRectangle[3] - 20, answeredRectangle[0] + 20, answeredRectangle[3] };
                }

                return this.m_page.ToUserSpace(bounds);
            }

            /// <summary>
            /// Draws the appearance stream from the annotation's entries, in user space; null for kinds not drawn.
            /// </summary>
            private PdfDictionary? CreateAppearance(PdfAnnotation annotation, double[] rectangle)
            {
                var builder = new PdfContentBuilder();
                string subtype = GetSubtype(annotation);
                double left = rectangle[0], bottom = rectangle[1], right = rectangle[2], top = rectangle[3];
                double width = annotation.Border.Width;
                PdfColor stroke = annotation.Color, fill = annotation.InnerColor;
                bool isStroked = stroke.A > 0 && width > 0;
                if (annotation.Opacity < 1 || subtype == "Highlight")
                {
                    builder.SetOpacity(annotation.Opacity, multiply: subtype == "Highlight");
                }

                if (isStroked)
                {
                    builder.SetStrokeColor(stroke);
                    builder.SetLineWidth(width);
                }

                if (fill.A > 0)
                {
                    builder.SetFillColor(fill);
                }

                switch (subtype)
                {
                    case "Square":
                        builder.Rectangle(left + (width / 2), bottom + (width / 2), right - left - width, top - bottom - width);
                        builder.Paint(isStroked, fill.A > 0);
                        break;
                    case "Circle":
                        builder.Ellipse(left + (width / 2), bottom + (width / 2), right - left - width, top - bottom - width);
                        builder.Paint(isStroked, fill.A > 0);
                        break;
                    case "Line" or "PolyLine" or "Polygon":
                        var points = this.ToUserPoints((annotation.Points ?? Array.Empty<int>()).Select(value => (double)value)).ToList();
                        builder.SetRoundEnds();
                        builder.Polyline(points, close: subtype == "Polygon");
                        builder.Paint(isStroked, subtype == "Polygon" && fill.A > 0);
                        if (subtype == "Line" && annotation.LineEnding == PdfLineEndingStyle.OpenArrow && points.Count >= 2)
                        {
                            DrawOpenArrow(builder, points[0], points[1], Math.Max(6, width * 4));
                        }

                        break;
                    case "Ink":
                        builder.SetRoundEnds();
                        foreach (List<float> inkStroke in annotation.InkPoints ?? new List<List<float>>())
                        {
                            builder.Polyline(this.ToUserPoints(inkStroke.Select(value => (double)value)).ToList(), close: false);
                            builder.Paint(stroke: true, fill: false);
                        }

                        break;
                    case "Highlight" or "Underline" or "StrikeOut" or "Squiggly":
                        DrawMarkup(builder, subtype, stroke, (annotation.MarkupBounds ?? new List<RectangleF>()).Select(this.m_page.ToUserSpace));
                        break;
                    case "Text":
                        DrawNote(builder, rectangle, stroke.A > 0 ? stroke : new PdfColor(255, 255, 230, 80), GetIconName(annotation));
                        break;
                    case "FreeText":
                        return this.CreateBoxAppearance(annotation, rectangle, DrawFreeText);
                    case "Stamp":
                        return annotation.AppearanceValue?.Normal.Graphics.IsEmpty == false
                            ? annotation.AppearanceValue.Normal.CreateForm(this.m_document, GetRotation(annotation.RotateValue.Degrees))
                            : this.CreateBoxAppearance(annotation, rectangle, DrawStandardStamp);
                    default:
                        return null;
                }

                return builder.CreateForm(this.m_document, left, bottom, right, top);
            }

            /// <summary>
            /// An appearance drawn upright in a box the size the annotation shows, turned with the stamp's or text's
            /// rotation so it stands upright on the turned page.
            /// </summary>
            private PdfDictionary CreateBoxAppearance(PdfAnnotation annotation, double[] rectangle, Action<PdfContentBuilder, PdfAnnotation, double, double> draw)
            {
                int degrees = annotation.RotateValue.Degrees;
                double width = rectangle[2] - rectangle[0], height = rectangle[3] - rectangle[1];
                (double boxWidth, double boxHeight) = degrees % 180 == 90 ? (height, width) : (width, height);
                var builder = new PdfContentBuilder();
                if (annotation.Opacity < 1)
                {
                    builder.SetOpacity(annotation.Opacity);
                }

                draw(builder, annotation, boxWidth, boxHeight);
                return builder.CreateForm(this.m_document, 0, 0, boxWidth, boxHeight, GetRotation(degrees));
            }

            private static void DrawFreeText(PdfContentBuilder builder, PdfAnnotation annotation, double width, double height)
            {
                double border = annotation.BorderColorValue.A > 0 ? annotation.Border.Width : 0;
                if (annotation.Color.A > 0)
                {
                    builder.SetFillColor(annotation.Color);
                    builder.Rectangle(0, 0, width, height);
                    builder.Paint(stroke: false, fill: true);
                }

                if (border > 0)
                {
                    builder.SetStrokeColor(annotation.BorderColorValue);
                    builder.SetLineWidth(border);
                    builder.Rectangle(border / 2, border / 2, width - border, height - border);
                    builder.Paint(stroke: true, fill: false);
                }

                PdfFont font = annotation.FontValue ?? new PdfStandardFont(PdfFontFamily.Helvetica, 12);
                double padding = border + 2;
                builder.SaveState();
                builder.Clip(0, 0, width, height);
                builder.SetFillColor(annotation.TextColorValue.A > 0 ? annotation.TextColorValue : new PdfColor(255, 0, 0, 0));
                List<string> lines = Wrap(annotation.MarkupTextValue ?? annotation.Text ?? string.Empty, font, width - (2 * padding));
                for (int i = 0; i < lines.Count; i++)
                {
                    builder.ShowText(font, padding, height - padding - font.Ascent - (i * font.LineHeight), lines[i]);
                }

                builder.RestoreState();
            }

            /// <summary>
            /// A standard stamp: its name in capitals, in its colour, inside a frame.
            /// </summary>
            private static void DrawStandardStamp(PdfContentBuilder builder, PdfAnnotation annotation, double width, double height)
            {
                PdfColor color = annotation.Color.A > 0 ? annotation.Color : new PdfColor(255, 139, 0, 0);
                string label = Regex.Replace(GetIconName(annotation) ?? "Draft", "(?<=[a-z])(?=[A-Z])", " ").ToUpperInvariant();
                double frame = Math.Max(1, Math.Min(width, height) * 0.05);
                builder.SetStrokeColor(color);
                builder.SetLineWidth(frame);
                builder.Rectangle(frame / 2, frame / 2, width - frame, height - frame);
                builder.Paint(stroke: true, fill: false);
                var unit = new PdfStandardFont(PdfFontFamily.Helvetica, 1);
                float size = (float)Math.Max(1, Math.Min(height * 0.6, (width - (4 * frame)) / Math.Max(0.1, unit.GetWidth(label))));
                var font = new PdfStandardFont(PdfFontFamily.Helvetica, size);
                builder.SetFillColor(color);
                builder.ShowText(font, (width - font.GetWidth(label)) / 2, (height - (size * 0.7)) / 2, label);
            }

            private static void DrawNote(PdfContentBuilder builder, double[] rectangle, PdfColor color, string? icon)
            {
                double left = rectangle[0], bottom = rectangle[1], width = rectangle[2] - rectangle[0], height = rectangle[3] - rectangle[1];
                builder.SetFillColor(color);
                builder.SetStrokeColor(new PdfColor(255, 0, 0, 0));
                builder.SetLineWidth(0.5);
                builder.Rectangle(left + 0.5, bottom + 0.5, width - 1, height - 1);
                builder.Paint(stroke: true, fill: true);
                if (icon == nameof(PdfPopupIcon.Help))
                {
                    var font = new PdfStandardFont(PdfFontFamily.Helvetica, (float)(height * 0.7));
                    builder.SetFillColor(new PdfColor(255, 0, 0, 0));
                    builder.ShowText(font, left + ((width - font.GetWidth("?")) / 2), bottom + (height * 0.2), "?");
                    return;
                }

                for (int i = 1; i <= 3; i++)
                {
                    builder.MoveTo(left + (width * 0.2), bottom + (height * i / 4));
                    builder.LineTo(left + (width * 0.8), bottom + (height * i / 4));
                }

                builder.Paint(stroke: true, fill: false);
            }

            private static void DrawMarkup(PdfContentBuilder builder, string subtype, PdfColor color, IEnumerable<double[]> lines)
            {
                builder.SetFillColor(color);
                builder.SetStrokeColor(color);
                foreach (double[] line in lines)
                {
                    double left = line[0], bottom = line[1], right = line[2], height = line[3] - line[1];
                    double thickness = Math.Max(1, height / 16);
                    builder.SetLineWidth(thickness);
                    switch (subtype)
                    {
                        case "Highlight":
                            builder.Rectangle(left, bottom, right - left, height);
                            builder.Paint(stroke: false, fill: true);
                            break;
                        case "Underline":
                            builder.MoveTo(left, bottom + thickness);
                            builder.LineTo(right, bottom + thickness);
                            builder.Paint(stroke: true, fill: false);
                            break;
                        case "StrikeOut":
                            builder.MoveTo(left, bottom + (height / 2));
                            builder.LineTo(right, bottom + (height / 2));
                            builder.Paint(stroke: true, fill: false);
                            break;
                        default:
                            double step = Math.Max(2, height / 6);
                            builder.MoveTo(left, bottom + thickness);
                            for (double x = left + step, i = 1; x <= right; x += step, i++)
                            {
                                builder.LineTo(x, bottom + thickness + (i % 2 * step));
                            }

                            builder.Paint(stroke: true, fill: false);
                            break;
                    }
                }
            }

            private static void DrawOpenArrow(PdfContentBuilder builder, (double X, double Y) start, (double X, double Y) end, double length)
            {
                double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
                foreach (double side in new[] { -Math.PI / 6, Math.PI / 6 })
                {
                    builder.MoveTo(end.X - (length * Math.Cos(angle + side)), end.Y - (length * Math.Sin(angle + side)));
                    builder.LineTo(end.X, end.Y);
                }

                builder.Paint(stroke: true, fill: false);
            }

            private static List<string> Wrap(string text, PdfFont font, double width)
            {
                var lines = new List<string>();
                foreach (string paragraph in text.Replace("\r", string.Empty).Split('\n'))
                {
                    string line = string.Empty;
                    foreach (string word in paragraph.Split(' '))
                    {
                        string candidate = line.Length == 0 ? word : line + " " + word;
                        if (line.Length > 0 && font.GetWidth(candidate) > width)
                        {
                            lines.Add(line);
                            line = word;
                        }
                        else
                        {
                            line = candidate;
                        }
                    }

                    lines.Add(line);
                }

                return lines;
            }

            /// <summary>
            /// Draws a form XObject into the page's content so that its box, turned by its matrix, fills the rectangle.
            /// </summary>
            private void Paint(PdfItem appearance, double[] rectangle)
            {
                if (Resolve(appearance) is not PdfDictionary form || form.Elements.GetArray("/BBox") is not PdfArray box)
                {
                    return;
                }

                double[] m = form.Elements.GetArray("/Matrix") is PdfArray matrix && matrix.Elements.Count == 6
                    ? Enumerable.Range(0, 6).Select(matrix.Elements.GetReal).ToArray()
                    : new double[] { 1, 0, 0, 1, 0, 0 };
                var corners = new[] { (box.Elements.GetReal(0), box.Elements.GetReal(1)), (box.Elements.GetReal(2), box.Elements.GetReal(3)), (box.Elements.GetReal(0), box.Elements.GetReal(3)), (box.Elements.GetReal(2), box.Elements.GetReal(1)) }
                    .Select(p => ((m[0] * p.Item1) + (m[2] * p.Item2) + m[4], (m[1] * p.Item1) + (m[3] * p.Item2) + m[5])).ToList();
                double minX = corners.Min(c => c.Item1), minY = corners.Min(c => c.Item2), maxX = corners.Max(c => c.Item1), maxY = corners.Max(c => c.Item2);
                double scaleX = maxX > minX ? (rectangle[2] - rectangle[0]) / (maxX - minX) : 1, scaleY = maxY > minY ? (rectangle[3] - rectangle[1]) / (maxY - minY) : 1;
                if (!form.IsIndirect)
                {
                    this.m_document.Internals.AddObject(form);
                }

                var resources = this.m_target.Resources;
                var xObjects = resources.Elements.GetDictionary("/XObject");
                if (xObjects == null)
                {
                    xObjects = new PdfDictionary(this.m_document);
                    resources.Elements["/XObject"] = xObjects;
                }

                string name;
                do
                {
                    name = "/Flattened" + ++this.m_flattenedCount;
                }
                while (xObjects.Elements.ContainsKey(name));

                xObjects.Elements[name] = form.Reference;
                this.m_flattened.SaveState();
                this.m_flattened.Transform(scaleX, 0, 0, scaleY, rectangle[0] - (minX * scaleX), rectangle[1] - (minY * scaleY));
                this.m_flattened.Append(name + " Do");
                this.m_flattened.RestoreState();
            }

            private IEnumerable<(double X, double Y)> ToUserPoints(IEnumerable<double> values)
            {
                double[] list = values.ToArray();
                for (int i = 0; i + 1 < list.Length; i += 2)
                {
                    yield return (list[i] + this.m_page.CropBox.Left, list[i + 1] + this.m_page.CropBox.Bottom);
                }
            }

            private PdfArray PointArray(IEnumerable<double>? values)
            {
                return PdfContentBuilder.NumberArray(this.m_document, this.ToUserPoints(values ?? Array.Empty<double>()).SelectMany(p => new[] { p.X, p.Y }).ToArray());
            }

            private PdfArray PointArray(int[]? values) => this.PointArray(values?.Select(value => (double)value));

            /// <summary>
            /// A value of the annotation's dictionary as PDFsharp writes it; PdfPig's tokens keep their kind.
            /// </summary>
            private PdfItem? ToItem(object? value)
            {
                switch (value)
                {
                    case bool boolean:
                        return new PdfBoolean(boolean);
                    case string text:
                        return new PdfString(text);
                    case int or long:
                        return new PdfInteger(Convert.ToInt32(value));
                    case float or double:
                        return new PdfReal(Convert.ToDouble(value));
                    case NameToken name:
                        return new PdfName("/" + name.Data);
                    case NumericToken number:
                        return number.HasDecimalPlaces ? new PdfReal(number.Data) : new PdfInteger(number.Int);
                    case StringToken text:
                        return new PdfString(text.Data);
                    case HexToken hex:
                        return new PdfString(hex.Data);
                    case BooleanToken boolean:
                        return new PdfBoolean(boolean.Data);
                    case ArrayToken array:
                        var items = new PdfArray(this.m_document);
                        foreach (PdfItem item in array.Data.Select(this.ToItem).OfType<PdfItem>())
                        {
                            items.Elements.Add(item);
                        }

                        return items;
                    case DictionaryToken tokens:
                        var dictionary = new PdfDictionary(this.m_document);
                        foreach (var (key, token) in tokens.Data)
                        {
                            if (this.ToItem(token) is PdfItem item)
                            {
                                dictionary.Elements["/" + key] = item;
                            }
                        }

                        return dictionary;
                    case IndirectReferenceToken reference:
                        return this.m_document.Internals.GetObject(new PdfObjectID((int)reference.Data.ObjectNumber, reference.Data.Generation))?.Reference;
                    default:
                        return null;
                }
            }

            private static PdfDictionary? Resolve(PdfItem? item)
            {
                return item is PdfReference reference ? reference.Value as PdfDictionary : item as PdfDictionary;
            }

            /// <summary>
            /// The normal appearance stream of a loaded annotation, for its appearance state when it has several.
            /// </summary>
            private static PdfItem? GetAppearance(PdfDictionary annotation)
            {
                PdfItem? normal = annotation.Elements.GetDictionary("/AP")?.Elements["/N"];
                if (Resolve(normal) is PdfDictionary states && states.Stream == null)
                {
                    return annotation.Elements.GetName("/AS") is string state && state.Length > 0 ? states.Elements[state] : null;
                }

                return normal;
            }

            private static double[]? GetRotation(int degrees)
            {
                if (degrees % 360 == 0)
                {
                    return null;
                }

                double radians = degrees * Math.PI / 180;
                return new[] { Math.Round(Math.Cos(radians), 6), Math.Round(Math.Sin(radians), 6), -Math.Round(Math.Sin(radians), 6), Math.Round(Math.Cos(radians), 6), 0, 0 };
            }

            private static string? GetIconName(PdfAnnotation annotation)
            {
                return annotation.IconValue?.ToString() ?? annotation.IconName;
            }

            private void SetColor(PdfDictionary.DictionaryElements entries, string key, PdfColor color)
            {
                if (color.A > 0)
                {
                    entries[key] = PdfContentBuilder.NumberArray(this.m_document, color.R / 255d, color.G / 255d, color.B / 255d);
                }
                else
                {
                    entries.Remove(key);
                }
            }

            private static void SetText(PdfDictionary.DictionaryElements entries, string key, string? value)
            {
                if (value != null)
                {
                    entries.SetString(key, value);
                }
            }

            private static string Channels(PdfColor color)
            {
                return $"{PdfContentBuilder.Number(color.R / 255d)} {PdfContentBuilder.Number(color.G / 255d)} {PdfContentBuilder.Number(color.B / 255d)}";
            }
        }
    }
}
