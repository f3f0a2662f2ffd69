/*
 * Turns the viewer's annotations into flat AnnotationData records and writes them as XFDF or as
 * camel-cased JSON, then reads such files back into new annotations. It also passes form field
 * values through the PDF library's form export and import. On export, ToData builds the records,
 * and WriteXfdf or the JSON serializer turns them into text. On import, ReadXfdf or the JSON
 * deserializer gives records, and FromData builds the annotations. JSON keeps each record's own
 * page-as-shown coordinates and 1-based page. XFDF goes through PageGeometry of the record's page,
 * so a page outside the document drops that annotation from either XFDF direction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The import and export of the annotations loader: annotations written to, and read from, an XFDF file (the
    /// XML form of annotation data, positions in PDF user space, pages counted from 0) or a JSON file (positions
    /// in points from the top left of the page as shown, pages counted from 1); and the values of the form fields
    /// in the formats of the form data.
    /// </summary>
    internal partial class AnnotationsLoader
    {
        /// <summary>
        /// Every element that WriteXfdf creates is in this namespace. ReadXfdf requires the root
        /// and the annots elements to be in it, but it reads the children of annots whatever their
        /// namespace.
        /// </summary>
        private static readonly XNamespace XfdfNamespace = "http://ns.adobe.com/xfdf/";

        /// <summary>
        /// The same options serve both writing and reading, so property names match both ways.
        /// FillColor becomes "fillColor", and null properties such as Points on a square are left
        /// out of the output.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = true,
        };

        /// <summary>
        /// Writes the given annotations, or all of the document's when none are given, to the stream in the format.
        /// </summary>
        internal void ExportAnnotations(Stream stream, AnnotationDataFormat format, CancellationToken cancellationToken, List<Annotation>? annotations)
        {
            // The outer ToList fixes the sequence before the loop, so the loop walks a list of its
            // own.
            var data = new List<AnnotationData>();
            foreach (Annotation annotation in (annotations ?? this.Annotations.ToList()).ToList())
            {
                // Cancelling returns before anything is written, so the stream gets either the
                // whole file or nothing.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                data.Add(ToData(annotation));
            }

            // Any format other than Xfdf produces JSON.
            string text = format == AnnotationDataFormat.Xfdf
                ? this.WriteXfdf(data)
                : JsonSerializer.Serialize(new AnnotationFile { Annotations = data }, JsonOptions);
            // Encoding.GetBytes emits no byte order mark, so the stream holds only the encoded
            // text.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads the annotations of the stream, in the format, as new annotations of the viewer.
        /// </summary>
        /// <exception cref="FormatException">The stream does not hold annotations in the format.</exception>
        internal List<Annotation> ImportAndGetAnnotations(Stream stream, AnnotationDataFormat format, CancellationToken cancellationToken)
        {
            // leaveOpen keeps the caller's stream usable after the reader is disposed. Byte order
            // mark detection is on, so a file with a UTF-16 mark is decoded as UTF-16, and any
            // other file is read as UTF-8.
            using var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, leaveOpen: true);
            string text = reader.ReadToEnd();
            List<AnnotationData> data;
            try
            {
                // A JSON literal null, or a root object without "annotations", ends in
                // FormatException rather than an empty list.
                data = format == AnnotationDataFormat.Xfdf
                    ? this.ReadXfdf(text)
                    : JsonSerializer.Deserialize<AnnotationFile>(text, JsonOptions)?.Annotations ?? throw new FormatException("The file holds no annotations in JSON.");
            }
            catch (Exception exception) when (exception is XmlException or JsonException)
            {
                // Only XML and JSON parse errors are wrapped here. The FormatException thrown by
                // ReadXfdf for a wrong root, or by float.Parse inside Numbers, reaches the caller
                // unwrapped.
                throw new FormatException("The file is not of the format " + format + ".", exception);
            }

            var result = new List<Annotation>();
            foreach (AnnotationData item in data)
            {
                // Unlike export, cancelling here keeps the annotations already built and returns
                // them as a partial list.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // FromData gives null for an unknown type or for too few points, and such records
                // are skipped without an error.
                if (FromData(item) is Annotation annotation)
                {
                    this.Listen(annotation);
                    result.Add(annotation);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the values of the form fields to the stream in the format.
        /// </summary>
        internal void ExportFormData(Stream stream, DataFormat format, CancellationToken cancellationToken)
        {
            // Reading Document once means the null check and the later calls use the same
            // document.
            PdfLoadedDocument? document = this.Document;
            if (document?.Form == null)
            {
                return;
            }

            // The fields are saved even when cancellation has been requested; only the export
            // itself is skipped.
            foreach (FormField field in this.FormFields)
            {
                field.Save();
            }

            if (!cancellationToken.IsCancellationRequested)
            {
                document.Form.ExportData(stream, format, string.Empty);
            }
        }

        /// <summary>
        /// Sets the form fields to the values of the stream, in the format; the fields then show the values.
        /// </summary>
        internal void ImportFormData(Stream stream, DataFormat format, bool continueImportOnError, CancellationToken cancellationToken)
        {
            PdfLoadedDocument? document = this.Document;
            // Cancellation is checked only here. Once ImportData starts, the import and the
            // refresh of every field run to the end.
            if (document?.Form == null || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            document.Form.ImportData(stream, format, continueImportOnError);
            foreach (FormField field in this.FormFields)
            {
                field.UpdateImportedValue();
            }
        }

        #region Annotation data

        /// <summary>
        /// Fills the properties shared by every kind first. The switch then sets Type and the
        /// kind's own geometry and style. Bounds are X, Y, Width, Height of the page as shown.
        /// </summary>
        private static AnnotationData ToData(Annotation annotation)
        {
            RectF bounds = annotation.BoundingBox;
            var data = new AnnotationData
            {
                Page = annotation.PageNumber,
                Bounds = new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height },
                Color = ToHex(annotation.Color),
                FillColor = ToHex(annotation.FillColor),
                Opacity = annotation.Opacity,
                Author = annotation.Author,
                Subject = annotation.Subject,
                Name = annotation.Name,
                Text = annotation.Text,
                ModifiedDate = annotation.ModifiedDate,
                Locked = annotation.IsLocked,
                Hidden = annotation.Hidden,
                CustomData = annotation.CustomData,
                Comments = annotation.Comments.Select(comment => new CommentData { Author = comment.Author, Text = comment.Text, ModifiedDate = comment.ModifiedDate }).ToList(),
            };
            // The first matching case wins. An annotation matching no case keeps an empty Type,
            // and FromData maps an empty Type to null.
            switch (annotation)
            {
                case SquareAnnotation square:
                    data.Type = "square";
                    data.BorderWidth = square.BorderWidth;
                    data.BorderStyle = square.BorderStyle.ToString();
                    break;
                case CircleAnnotation circle:
                    data.Type = "circle";
                    data.BorderWidth = circle.BorderWidth;
                    break;
                case LineAnnotation line:
                    data.Type = "line";
                    data.BorderWidth = line.BorderWidth;
                    // Line points are already a flat list of numbers, stored as they are. FromData
                    // pairs them and keeps the first two points as start and end.
                    data.Points = line.Points.ToArray();
                    data.LineEnding = line.LineEndingStyle.ToString();
                    break;
                case PolylineAnnotation polyline:
                    data.Type = "polyline";
                    data.BorderWidth = polyline.BorderWidth;
                    // Points are flattened into x,y pairs, so (10,20) and (30,40) become
                    // [10,20,30,40].
                    data.Points = polyline.Points.SelectMany(point => new[] { point.X, point.Y }).ToArray();
                    break;
                case PolygonAnnotation polygon:
                    data.Type = "polygon";
                    data.BorderWidth = polygon.BorderWidth;
                    data.BorderStyle = polygon.BorderStyle.ToString();
                    data.Points = polygon.Points.SelectMany(point => new[] { point.X, point.Y }).ToArray();
                    break;
                case InkAnnotation ink:
                    data.Type = "ink";
                    data.BorderWidth = ink.BorderWidth;
                    // Each stroke stays a separate flat array, so the strokes can be told apart
                    // again on import.
                    data.InkList = ink.PointsCollection.Select(stroke => stroke.ToArray()).ToArray();
                    break;
                case TextMarkupAnnotation markup:
                    // Markup kinds not named here are written as "highlight".
                    data.Type = markup switch
                    {
                        UnderlineAnnotation => "underline",
                        StrikeOutAnnotation => "strikeout",
                        SquigglyAnnotation => "squiggly",
                        _ => "highlight",
                    };
                    // One box per marked text line, each as X, Y, Width, Height.
                    data.TextBounds = markup.TextBoundsCollection.Select(line => new[] { line.X, line.Y, line.Width, line.Height }).ToArray();
                    break;
                case StickyNoteAnnotation note:
                    // "text" is the XFDF element name for a note, and it is also the key FromData
                    // matches.
                    data.Type = "text";
                    data.Icon = note.Icon.ToString();
                    break;
                case FreeTextAnnotation freeText:
                    data.Type = "freetext";
                    data.BorderWidth = freeText.BorderWidth;
                    data.BorderColor = ToHex(freeText.BorderColor);
                    data.FontSize = freeText.FontSize;
                    break;
                case StampAnnotation stamp:
                    data.Type = "stamp";
                    // A standard stamp keeps its StampType name in Icon. A custom stamp keeps its
                    // image as base64 in Image. A custom stamp without a stream gets neither, so
                    // no stamp case of FromData matches it.
                    if (stamp.IsCustomStamp)
                    {
                        if (stamp.Stream != null)
                        {
                            var image = new MemoryStream();
                            // Rewinding a seekable stream copies the whole image even after
                            // earlier reads. A stream that cannot seek is copied from its current
                            // position.
                            if (stamp.Stream.CanSeek)
                            {
                                stamp.Stream.Position = 0;
                            }

                            stamp.Stream.CopyTo(image);
                            data.Image = Convert.ToBase64String(image.ToArray());
                        }
                    }
                    else
                    {
                        data.Icon = stamp.StampType.ToString();
                    }

                    break;
            }

            return data;
        }

        /// <summary>
        /// Builds the annotation from Type, with guards on the geometry each kind needs. It then
        /// applies the common properties with setters, so only Author, Subject, Hidden and
        /// CustomData go through plain property sets.
        /// </summary>
        private static Annotation? FromData(AnnotationData data)
        {
            // Bounds of any length other than 4 give a zero rectangle.
            RectF bounds = data.Bounds.Length == 4 ? new RectF(data.Bounds[0], data.Bounds[1], data.Bounds[2], data.Bounds[3]) : RectF.Zero;
            // ToPoints drops an odd trailing number, and null Points give no points.
            List<PointF> points = ToPoints(data.Points);
            // Text boxes without exactly four numbers are dropped.
            List<RectF> textBounds = (data.TextBounds ?? Array.Empty<float[]>()).Where(line => line.Length == 4).Select(line => new RectF(line[0], line[1], line[2], line[3])).ToList();
            // A line needs at least 2 points, a polyline 2 and a polygon 3. A stamp first tries
            // Icon as a StampType and only then the base64 Image. Line endings other than Open
            // come back as None.
            Annotation? annotation = data.Type switch
            {
                "square" => new SquareAnnotation(bounds),
                "circle" => new CircleAnnotation(bounds),
                "line" when points.Count >= 2 => new LineAnnotation(new[] { points[0].X, points[0].Y, points[1].X, points[1].Y }, data.BorderWidth, data.LineEnding == nameof(LineEndingStyle.Open) ? LineEndingStyle.Open : LineEndingStyle.None),
                "polyline" when points.Count >= 2 => new PolylineAnnotation(points, data.BorderWidth),
                "polygon" when points.Count >= 3 => new PolygonAnnotation(points, data.BorderWidth),
                "ink" when data.InkList != null => new InkAnnotation(data.InkList.Select(stroke => stroke.ToList()).ToList(), data.Page),
                "highlight" => new HighlightAnnotation(data.Page, textBounds, bounds),
                "underline" => new UnderlineAnnotation(data.Page, textBounds, bounds),
                "strikeout" => new StrikeOutAnnotation(data.Page, textBounds, bounds),
                "squiggly" => new SquigglyAnnotation(data.Page, textBounds, bounds),
                "text" => new StickyNoteAnnotation(Enum.TryParse(data.Icon, out StickyNoteIcon icon) ? icon : StickyNoteIcon.Note, data.Text ?? string.Empty, data.Page, bounds.Location) { IsNewlyAdded = false },
                "freetext" => new FreeTextAnnotation(data.Text ?? string.Empty, data.Page, bounds) { FontSize = data.FontSize, BorderColor = FromHex(data.BorderColor), BorderWidth = data.BorderWidth },
                "stamp" when Enum.TryParse(data.Icon, out StampType stampType) => new StampAnnotation(stampType, data.Page, bounds.Location),
                "stamp" when data.Image != null => new StampAnnotation(new MemoryStream(Convert.FromBase64String(data.Image)), data.Page, bounds),
                _ => null,
            };
            if (annotation == null)
            {
                return null;
            }

            // Page and bounds are set after construction for every kind, so the record's stored
            // box is the one kept.
            annotation.PageNumber = data.Page;
            annotation.SetBounds(bounds);
            switch (annotation)
            {
                case ShapeAnnotation shape:
                    shape.SetThickness(data.BorderWidth);
                    break;
                case InkAnnotation ink:
                    ink.SetThickness(data.BorderWidth);
                    break;
                case StickyNoteAnnotation note:
                    // The note's date text uses the current culture's short date pattern, a space,
                    // and its short time pattern.
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    note.DateTime = data.ModifiedDate.ToString(culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern, culture);
                    break;
            }

            // A border style applies only to squares and polygons; other kinds ignore a parsed
            // style.
            if (Enum.TryParse(data.BorderStyle, out BorderStyle borderStyle))
            {
                (annotation as SquareAnnotation)?.SetBorderStyleWithoutNotification(borderStyle);
                (annotation as PolygonAnnotation)?.SetBorderStyleWithoutNotification(borderStyle);
            }

            // A missing colour becomes Transparent, which mirrors ToHex writing null for a
            // transparent colour.
            annotation.SetColor(FromHex(data.Color));
            annotation.SetFillColor(FromHex(data.FillColor));
            annotation.SetOpacity(data.Opacity);
            annotation.Author = data.Author;
            annotation.Subject = data.Subject;
            annotation.SetName(data.Name ?? string.Empty);
            // Notes and free text got their text in the constructor; every other kind gets it
            // here.
            if (annotation is not StickyNoteAnnotation and not FreeTextAnnotation)
            {
                annotation.SetPdfText(data.Text ?? string.Empty);
            }

            // default(DateTime) marks a date missing from JSON, and it is replaced by the current
            // time.
            annotation.SetModifiedDate(data.ModifiedDate == default ? DateTime.Now : data.ModifiedDate);
            annotation.SetIsLocked(data.Locked);
            annotation.Hidden = data.Hidden;
            annotation.CustomData = data.CustomData;
            // Replies are appended to the new annotation's Comments; a null list adds none.
            foreach (CommentData comment in data.Comments ?? new List<CommentData>())
            {
                annotation.Comments.Add(new Comment(comment.Author, comment.Text, comment.ModifiedDate));
            }

            return annotation;
        }

        /// <summary>
        /// Pairs the numbers into points: [1,2,3,4,5] gives (1,2) and (3,4), and the 5 is dropped.
        /// </summary>
        private static List<PointF> ToPoints(float[]? values)
        {
            var points = new List<PointF>();
            for (int i = 0; values != null && i + 1 < values.Length; i += 2)
            {
                points.Add(new PointF(values[i], values[i + 1]));
            }

            return points;
        }

        /// <summary>
        /// A colour as #AARRGGBB; none for a transparent one.
        /// </summary>
        private static string? ToHex(Color color)
        {
            // A colour with zero alpha is written as no colour at all, whatever its RGB.
            return color.Alpha == 0 ? null : color.ToArgbHex(true);
        }

        /// <summary>
        /// A colour of XFDF, #RRGGBB: its alpha goes to the opacity.
        /// </summary>
        private static string? ToRgbHex(string? argbHex)
        {
            // "#80FF0000" loses its two alpha digits and becomes "#FF0000". A string of any other
            // length, or null, passes unchanged.
            return argbHex?.Length == 9 ? "#" + argbHex.Substring(3) : argbHex;
        }

        private static Color FromHex(string? hex)
        {
            // A six-digit XFDF colour parses as opaque, because XFDF keeps transparency in the
            // opacity attribute instead.
            return string.IsNullOrEmpty(hex) ? Colors.Transparent : Color.FromArgb(hex);
        }

        #endregion

        #region XFDF

        /// <summary>
        /// Writes the annotations as XFDF: one element per annotation, named after its kind, with its page, its
        /// rectangle and points in PDF user space, and its replies.
        /// </summary>
        private string WriteXfdf(List<AnnotationData> data)
        {
            // Each record becomes one child of annots, named by its Type.
            var annots = new XElement(XfdfNamespace + "annots");
            foreach (AnnotationData item in data)
            {
                // A record whose page is not in the document is left out of the file.
                if (this.GetGeometry(item.Page) is not PageGeometry page)
                {
                    continue;
                }

                // XFDF counts pages from 0, so page 1 is written as "0".
                var element = new XElement(XfdfNamespace + item.Type, new XAttribute("page", item.Page - 1));
                if (item.Bounds.Length == 4)
                {
                    // The rectangle is written as left, bottom, right, top in PDF user space.
                    element.Add(new XAttribute("rect", Join(page.ToPdf(new RectF(item.Bounds[0], item.Bounds[1], item.Bounds[2], item.Bounds[3])))));
                }

                AddAttribute(element, "color", ToRgbHex(item.Color));
                AddAttribute(element, "interior-color", ToRgbHex(item.FillColor));
                AddAttribute(element, "border-color", ToRgbHex(item.BorderColor));
                // Opacity and width are always written because their text is never empty; a width
                // of 0 is written as "0".
                AddAttribute(element, "opacity", item.Opacity.ToString(CultureInfo.InvariantCulture));
                AddAttribute(element, "width", item.BorderWidth.ToString(CultureInfo.InvariantCulture));
                AddAttribute(element, "style", item.BorderStyle);
                AddAttribute(element, "name", item.Name);
                AddAttribute(element, "title", item.Author);
                AddAttribute(element, "subject", item.Subject);
                AddAttribute(element, "date", ToPdfDate(item.ModifiedDate));
                AddAttribute(element, "icon", item.Icon);
                // Only an Open line ending is written, as "OpenArrow".
                AddAttribute(element, "tail", item.LineEnding == nameof(LineEndingStyle.Open) ? "OpenArrow" : null);
                // A font size of 0 means none and is left out.
                AddAttribute(element, "fontsize", item.FontSize > 0 ? item.FontSize.ToString(CultureInfo.InvariantCulture) : null);
                // Set flags are joined by commas: hidden and locked give "hidden,locked", and
                // neither leaves the attribute out.
                AddAttribute(element, "flags", string.Join(",", new[] { item.Hidden ? "hidden" : null, item.Locked ? "locked" : null }.OfType<string>()) is string flags && flags.Length > 0 ? flags : null);
                AddAttribute(element, "customdata", item.CustomData);
                if (item.Points != null)
                {
                    List<float> pdfPoints = ToPoints(item.Points).SelectMany(point => page.ToPdf(point)).ToList();
                    // A line with at least two points gets start and end attributes. Every other
                    // kind with points, and a line with fewer points, gets a vertices element
                    // written as "x,y;x,y".
                    if (item.Type == "line" && pdfPoints.Count >= 4)
                    {
                        element.Add(new XAttribute("start", Join(pdfPoints.Take(2))), new XAttribute("end", Join(pdfPoints.Skip(2).Take(2))));
                    }
                    else
                    {
                        element.Add(new XElement(XfdfNamespace + "vertices", JoinPairs(pdfPoints)));
                    }
                }

                if (item.InkList != null)
                {
                    // Each stroke becomes its own gesture element, in user space.
                    element.Add(new XElement(XfdfNamespace + "inklist", item.InkList.Select(stroke => new XElement(XfdfNamespace + "gesture", JoinPairs(ToPoints(stroke).SelectMany(point => page.ToPdf(point)))))));
                }

                if (item.TextBounds != null)
                {
                    // Each text box becomes a quad of eight numbers: left top, right top, left
                    // bottom, right bottom. Box [10,20,110,32] as left, bottom, right, top gives
                    // 10,32,110,32,10,20,110,20.
                    element.Add(new XAttribute("coords", Join(item.TextBounds.Where(line => line.Length == 4).SelectMany(line =>
                    {
                        float[] box = page.ToPdf(new RectF(line[0], line[1], line[2], line[3]));
                        return new[] { box[0], box[3], box[2], box[3], box[0], box[1], box[2], box[1] };
                    }))));
                }

                // Empty text writes no contents element.
                if (!string.IsNullOrEmpty(item.Text))
                {
                    element.Add(new XElement(XfdfNamespace + "contents", item.Text));
                }

                if (item.Image != null)
                {
                    element.Add(new XElement(XfdfNamespace + "imagedata", item.Image));
                }

                foreach (CommentData comment in item.Comments ?? new List<CommentData>())
                {
                    // A reply always has a contents element, empty when its text is null.
                    var reply = new XElement(XfdfNamespace + "reply", new XElement(XfdfNamespace + "contents", comment.Text ?? string.Empty));
                    AddAttribute(reply, "title", comment.Author);
                    AddAttribute(reply, "date", ToPdfDate(comment.ModifiedDate));
                    element.Add(reply);
                }

                annots.Add(element);
            }

            // xml:space on the root asks readers to keep the whitespace inside the text.
            return new XDocument(new XElement(XfdfNamespace + "xfdf", new XAttribute(XNamespace.Xml + "space", "preserve"), annots)).ToString();
        }

        /// <summary>
        /// Reads the annotations of an XFDF file.
        /// </summary>
        private List<AnnotationData> ReadXfdf(string text)
        {
            // Malformed XML throws XmlException here, which the import method turns into
            // FormatException.
            XElement? root = XDocument.Parse(text).Root;
            if (root == null || root.Name != XfdfNamespace + "xfdf")
            {
                throw new FormatException("The file is no XFDF.");
            }

            var data = new List<AnnotationData>();
            // Every child of annots is read. Its local name becomes Type, so names FromData does
            // not know are dropped there.
            foreach (XElement element in root.Elements(XfdfNamespace + "annots").Elements())
            {
                // The 0-based page attribute is shifted to 1-based: "3" gives page 4, and a
                // missing attribute gives page 1. A non-integer value makes the cast throw
                // FormatException.
                int pageNumber = (int?)element.Attribute("page") + 1 ?? 1;
                if (this.GetGeometry(pageNumber) is not PageGeometry page)
                {
                    continue;
                }

                float[] rect = Numbers((string?)element.Attribute("rect"));
                string? flags = (string?)element.Attribute("flags");
                // Opacity and width default to 1 when absent. The flags match as substrings, so
                // any flags text containing "hidden" hides the annotation.
                var item = new AnnotationData
                {
                    Type = element.Name.LocalName,
                    Page = pageNumber,
                    Color = (string?)element.Attribute("color"),
                    FillColor = (string?)element.Attribute("interior-color"),
                    BorderColor = (string?)element.Attribute("border-color"),
                    Opacity = (float?)element.Attribute("opacity") ?? 1f,
                    BorderWidth = (float?)element.Attribute("width") ?? 1f,
                    BorderStyle = (string?)element.Attribute("style"),
                    Name = (string?)element.Attribute("name"),
                    Author = (string?)element.Attribute("title"),
                    Subject = (string?)element.Attribute("subject"),
                    ModifiedDate = FromPdfDate((string?)element.Attribute("date")),
                    Icon = (string?)element.Attribute("icon"),
                    LineEnding = (string?)element.Attribute("tail") == "OpenArrow" ? nameof(LineEndingStyle.Open) : null,
                    FontSize = (double?)element.Attribute("fontsize") ?? 0,
                    Hidden = flags?.Contains("hidden", StringComparison.Ordinal) == true,
                    Locked = flags?.Contains("locked", StringComparison.Ordinal) == true,
                    CustomData = (string?)element.Attribute("customdata"),
                    Text = (string?)element.Element(XfdfNamespace + "contents"),
                    Image = (string?)element.Element(XfdfNamespace + "imagedata"),
                    Comments = element.Elements(XfdfNamespace + "reply").Select(reply => new CommentData
                    {
                        Author = (string?)reply.Attribute("title"),
                        Text = (string?)reply.Element(XfdfNamespace + "contents"),
                        ModifiedDate = FromPdfDate((string?)reply.Attribute("date")),
                    }).ToList(),
                };
                // A rect without exactly four numbers leaves Bounds empty, which FromData turns
                // into a zero rectangle.
                if (rect.Length == 4)
                {
                    RectF bounds = page.FromPdf(rect);
                    item.Bounds = new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height };
                }

                // A start attribute means a line, so start and end are concatenated. Otherwise the
                // vertices text is used, which is empty when the element is absent.
                float[] points = element.Attribute("start") != null
                    ? Numbers((string?)element.Attribute("start")).Concat(Numbers((string?)element.Attribute("end"))).ToArray()
                    : Numbers((string?)element.Element(XfdfNamespace + "vertices"));
                if (points.Length > 0)
                {
                    item.Points = ToPoints(points).SelectMany(point => page.FromPdf(point)).ToArray();
                }

                XElement? inkList = element.Element(XfdfNamespace + "inklist");
                if (inkList != null)
                {
                    item.InkList = inkList.Elements(XfdfNamespace + "gesture").Select(gesture => ToPoints(Numbers(gesture.Value)).SelectMany(point => page.FromPdf(point)).ToArray()).ToArray();
                }

                // Coords are read in groups of eight, and a trailing partial group is dropped.
                float[] coords = Numbers((string?)element.Attribute("coords"));
                if (coords.Length >= 8)
                {
                    item.TextBounds = coords.Chunk(8).Where(quad => quad.Length == 8).Select(quad =>
                    {
                        // The quad's bounding box comes from the minimum and maximum of its even
                        // (x) and odd (y) entries. 10,32,110,32,10,20,110,20 gives [10,20,110,32],
                        // which FromPdf turns back into a page-as-shown rectangle.
                        RectF line = page.FromPdf(new[] { quad.Where((value, i) => i % 2 == 0).Min(), quad.Where((value, i) => i % 2 == 1).Min(), quad.Where((value, i) => i % 2 == 0).Max(), quad.Where((value, i) => i % 2 == 1).Max() });
                        return new[] { line.X, line.Y, line.Width, line.Height };
                    }).ToArray();
                }

                data.Add(item);
            }

            return data;
        }

        /// <summary>
        /// The size and rotation of the document's page (1 for the first); null past the last page.
        /// </summary>
        private PageGeometry? GetGeometry(int pageNumber)
        {
            PdfLoadedDocument? document = this.Document;
            // Pages are counted from 1, so 0, a negative number, or one past PageCount gives null.
            // So does a viewer with no document.
            if (document == null || pageNumber < 1 || pageNumber > document.PageCount)
            {
                return null;
            }

            PdfPageBase page = document.Pages[pageNumber - 1];
            return new PageGeometry(page.Size.Width, page.Size.Height, page.Rotation);
        }

        private static void AddAttribute(XElement element, string name, string? value)
        {
            // A null or empty value adds no attribute, so optional properties leave no trace in
            // the element.
            if (!string.IsNullOrEmpty(value))
            {
                element.Add(new XAttribute(name, value));
            }
        }

        private static string Join(IEnumerable<float> values)
        {
            // Invariant culture keeps 1.5 as "1.5" in cultures that use a comma for decimals, so
            // the commas stay separators.
            return string.Join(",", values.Select(value => value.ToString(CultureInfo.InvariantCulture)));
        }

        private static string JoinPairs(IEnumerable<float> values)
        {
            // [1,2,3,4] becomes "1,2;3,4". With an odd count, the last group holds a single
            // number.
            return string.Join(";", values.Chunk(2).Select(Join));
        }

        private static float[] Numbers(string? text)
        {
            // Commas, semicolons and spaces all separate numbers, so "1,2;3 4" gives [1,2,3,4].
            // Text that is not a number makes float.Parse throw FormatException.
            return (text ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(value => float.Parse(value, CultureInfo.InvariantCulture)).ToArray();
        }

        private static string ToPdfDate(DateTime date)
        {
            // Writes "D:" and fourteen digits for year through seconds, with no time zone.
            return "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        private static DateTime FromPdfDate(string? text)
        {
            // Removes "D:", pads with zeros to fourteen digits and cuts there, so a time zone
            // suffix is dropped. A date lacking its day pads to day 00, fails to parse, and
            // becomes the current time, as does null text.
            return DateTime.TryParseExact(text?.Replace("D:", string.Empty).PadRight(14, '0')[..14], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.Now;
        }

        #endregion

        /// <summary>
        /// A page's size and rotation, turning positions of the page as shown into PDF user space and back.
        /// </summary>
        private sealed class PageGeometry
        {
            private readonly float width;

            private readonly float height;

            private readonly PdfPageRotateAngle rotation;

            /// <summary>
            /// The width and height are the page's size as the document gives it, and the rotation
            /// is the page's own.
            /// </summary>
            internal PageGeometry(float width, float height, PdfPageRotateAngle rotation)
            {
                this.width = width;
                this.height = height;
                this.rotation = rotation;
            }

            /// <summary>
            /// The rectangle as left, bottom, right, top in user space.
            /// </summary>
            internal float[] ToPdf(RectF bounds)
            {
                Rect box = ConversionUtil.ReverseRotation(this.width, this.height, this.rotation, bounds);
                // After the rotation is undone, y is flipped from a top edge to a bottom edge. A
                // box with top 100 and bottom 150 on a page 792 high gives bottom 642 and top 692.
                return new[] { (float)box.Left, (float)(this.height - box.Bottom), (float)box.Right, (float)(this.height - box.Top) };
            }

            internal float[] ToPdf(PointF point)
            {
                Point unrotated = ConversionUtil.ReverseRotation(this.width, this.height, this.rotation, point.X, point.Y);
                // Only y is flipped, measured from the page height; x stays as unrotated.
                return new[] { (float)unrotated.X, (float)(this.height - unrotated.Y) };
            }

            /// <summary>
            /// The rectangle given as left, bottom, right, top in user space.
            /// </summary>
            internal RectF FromPdf(float[] box)
            {
                // Min, max and Abs accept the two corners in either order. [10,642,60,692] on a
                // page 792 high gives left 10, top 100, width 50, height 50 before the rotation is
                // applied.
                var unrotated = new Rect(Math.Min(box[0], box[2]), this.height - Math.Max(box[1], box[3]), Math.Abs(box[2] - box[0]), Math.Abs(box[3] - box[1]));
                return ConversionUtil.AdjustForRotation(this.width, this.height, this.rotation, unrotated);
            }

            internal float[] FromPdf(PointF point)
            {
                // The inverse of ToPdf for a point: y is flipped first, then the page rotation is
                // applied.
                Point shown = ConversionUtil.AdjustForRotation(this.width, this.height, this.rotation, point.X, this.height - point.Y);
                return new[] { (float)shown.X, (float)shown.Y };
            }
        }

        /// <summary>
        /// The JSON file of annotations.
        /// </summary>
        private sealed class AnnotationFile
        {
            /// <summary>
            /// The JSON root object, with the records under "annotations".
            /// </summary>
            public List<AnnotationData>? Annotations { get; set; }
        }

        /// <summary>
        /// One annotation as it is exported and imported, positions in points from the top left of its page as shown.
        /// </summary>
        private sealed class AnnotationData
        {
            /// <summary>
            /// Selects the kind in FromData and names the element in XFDF; empty matches no kind.
            /// </summary>
            public string Type { get; set; } = string.Empty;

            /// <summary>
            /// Page number counted from 1.
            /// </summary>
            public int Page { get; set; }

            /// <summary>
            /// Empty means no rectangle, which FromData reads as a zero rectangle.
            /// </summary>
            public float[] Bounds { get; set; } = Array.Empty<float>();

            public string? Color { get; set; }

            public string? FillColor { get; set; }

            public string? BorderColor { get; set; }

            /// <summary>
            /// Defaults to 1, so a JSON record without opacity imports as opaque.
            /// </summary>
            public float Opacity { get; set; } = 1f;

            /// <summary>
            /// Defaults to 0 when JSON omits it, while XFDF reading defaults a missing width to 1.
            /// </summary>
            public float BorderWidth { get; set; }

            public string? BorderStyle { get; set; }

            public string? Author { get; set; }

            public string? Subject { get; set; }

            public string? Name { get; set; }

            public string? Text { get; set; }

            /// <summary>
            /// Left at default when JSON omits it; FromData then uses the current time.
            /// </summary>
            public DateTime ModifiedDate { get; set; }

            public bool Locked { get; set; }

            public bool Hidden { get; set; }

            public string? CustomData { get; set; }

            public string? Icon { get; set; }

            public string? LineEnding { get; set; }

            /// <summary>
            /// 0 means no font size is set.
            /// </summary>
            public double FontSize { get; set; }

            /// <summary>
            /// Flat x,y pairs in page-as-shown coordinates.
            /// </summary>
            public float[]? Points { get; set; }

            /// <summary>
            /// One flat x,y array per ink stroke.
            /// </summary>
            public float[][]? InkList { get; set; }

            /// <summary>
            /// One X, Y, Width, Height array per marked text line.
            /// </summary>
            public float[][]? TextBounds { get; set; }

            /// <summary>
            /// The custom stamp image as base64.
            /// </summary>
            public string? Image { get; set; }

            public List<CommentData>? Comments { get; set; }
        }

        /// <summary>
        /// A reply as it is exported and imported.
        /// </summary>
        private sealed class CommentData
        {
            public string? Author { get; set; }

            public string? Text { get; set; }

            /// <summary>
            /// Written to XFDF with the same date format as the annotation's own date.
            /// </summary>
            public DateTime ModifiedDate { get; set; }
        }
    }
}
