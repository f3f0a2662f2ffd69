// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: makes the annotation objects of a loaded page
// from the annotations PdfPig reads. Replies (/IRT) go to the annotation they answer; pop-up windows stay with theirs.
using System.Globalization;
using System.Text.RegularExpressions;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Actions;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Tokens;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>
    /// Builds the loaded annotation models of a page from the annotations PdfPig reads, skipping
    /// pop-up windows, and returns those that answer no other annotation. Each model gets its place
    /// in the page's /Annots array: it is found by matching the same dictionary object, or else
    /// taken as the count of annotations seen so far. Create picks the model class by subtype and
    /// converts the geometry: Rect and QuadPoints go to the unrotated page through FromUserSpace,
    /// while line, polyline and ink points are only shifted by the crop box origin, so they keep
    /// PDF's upward y axis. Create also copies the shared entries and every raw dictionary entry.
    /// An annotation with /IRT is added to the Comments of the annotation whose /Annots object
    /// number it names; it stays in the top-level list when no such annotation exists or when it
    /// names itself. MarkLoaded runs last, on every model, because the setters used while reading
    /// mark each model as modified.
    /// </summary>
    internal static class PdfAnnotationReader
    {
        internal static List<PdfAnnotation> Read(PdfLoadedPage page)
        {
            var source = page.Source;
            List<(long? Number, DictionaryToken? Dictionary)> entries = GetEntries(page, source.Dictionary);
            var annotations = new List<PdfAnnotation>();
            var models = new List<PdfAnnotation>();
            var byNumber = new Dictionary<long, PdfAnnotation>();
            var replies = new List<(PdfAnnotation Reply, long Answered)>();
            int position = 0;
            foreach (Annotation annotation in source.GetAnnotations())
            {
                int index = entries.FindIndex(entry => ReferenceEquals(entry.Dictionary, annotation.AnnotationDictionary));
                index = index < 0 ? position : index;
                position++;
                if (annotation.Type == AnnotationType.Popup)
                {
                    continue;
                }

                PdfAnnotation model = Create(page, annotation);
                model.AnnotsIndex = index;
                models.Add(model);
                if (index < entries.Count && entries[index].Number is long number)
                {
                    byNumber[number] = model;
                }

                if (annotation.AnnotationDictionary.TryGet(NameToken.Create("IRT"), out IndirectReferenceToken answered))
                {
                    replies.Add((model, answered.Data.ObjectNumber));
                }
                else
                {
                    annotations.Add(model);
                }
            }

            foreach (var (reply, answered) in replies)
            {
                if (byNumber.TryGetValue(answered, out PdfAnnotation? owner) && owner != reply)
                {
                    owner.Comments.Items.Add(reply);
                }
                else
                {
                    annotations.Add(reply);
                }
            }

            foreach (PdfAnnotation annotation in models)
            {
                annotation.MarkLoaded();
            }

            return annotations;
        }

        /// <summary>
        /// The page's /Annots entries: the object number of each and its dictionary.
        /// </summary>
        private static List<(long? Number, DictionaryToken? Dictionary)> GetEntries(PdfLoadedPage page, DictionaryToken pageDictionary)
        {
            var entries = new List<(long? Number, DictionaryToken? Dictionary)>();
            IToken? annots = pageDictionary.TryGet(NameToken.Annots, out IToken token) ? Resolve(page, token) : null;
            foreach (IToken entry in (annots as ArrayToken)?.Data ?? Array.Empty<IToken>())
            {
                entries.Add((entry is IndirectReferenceToken reference ? reference.Data.ObjectNumber : null, Resolve(page, entry) as DictionaryToken));
            }

            return entries;
        }

        private static IToken Resolve(PdfLoadedPage page, IToken token)
        {
            return token is IndirectReferenceToken reference ? page.Document.Reader.Structure.GetObject(reference.Data).Data : token;
        }

        private static PdfAnnotation Create(PdfLoadedPage page, Annotation annotation)
        {
            DictionaryToken dictionary = annotation.AnnotationDictionary;
            // PdfPig turns rectangles onto the page as shown; the viewer wants them on the unrotated page, as in the file.
            double[] rectangle = ReadNumbers(dictionary, "Rect");
            RectangleF bounds = rectangle.Length == 4 ? page.FromUserSpace(rectangle[0], rectangle[1], rectangle[2], rectangle[3]) : RectangleF.Empty;
            PdfAnnotation model;
            switch (annotation.Type)
            {
                case AnnotationType.Square:
                    model = new PdfLoadedSquareAnnotation(bounds);
                    break;
                case AnnotationType.Circle:
                    model = new PdfLoadedCircleAnnotation(bounds);
                    break;
                case AnnotationType.Line:
                    model = new PdfLoadedLineAnnotation(bounds) { Points = ReadPoints(page, dictionary, "L") };
                    break;
                case AnnotationType.PolyLine:
                    model = new PdfLoadedPolyLineAnnotation(bounds) { Points = ReadPoints(page, dictionary, "Vertices") };
                    break;
                case AnnotationType.Polygon:
                    model = new PdfLoadedPolygonAnnotation(bounds) { Points = ReadPoints(page, dictionary, "Vertices") };
                    break;
                case AnnotationType.Ink:
                    model = new PdfLoadedInkAnnotation(bounds) { InkPoints = ReadInk(page, dictionary) };
                    break;
                case AnnotationType.Highlight or AnnotationType.Underline or AnnotationType.StrikeOut or AnnotationType.Squiggly:
                    model = new PdfLoadedTextMarkupAnnotation(bounds, Enum.Parse<PdfTextMarkupAnnotationType>(annotation.Type.ToString()))
                    {
                        MarkupBounds = ReadNumbers(dictionary, "QuadPoints").Chunk(8).Where(quad => quad.Length == 8).Select(quad => ReadQuadrilateral(page, quad)).ToList(),
                    };
                    break;
                case AnnotationType.Text:
                    model = new PdfLoadedPopupAnnotation(bounds);
                    ReadIcon(model, dictionary);
                    break;
                case AnnotationType.FreeText:
                    model = new PdfLoadedFreeTextAnnotation(bounds);
                    ReadAppearanceString(model, dictionary);
                    break;
                case AnnotationType.Stamp:
                    model = new PdfLoadedRubberStampAnnotation(bounds);
                    ReadIcon(model, dictionary);
                    break;
                case AnnotationType.Link when annotation.Action is AbstractGoToAction goTo && PdfDestination.Create(page.Document, goTo.Destination) is PdfDestination destination:
                    model = new PdfLoadedDocumentLinkAnnotation(bounds, destination);
                    break;
                case AnnotationType.Link when annotation.Action is UriAction uri:
                    model = new PdfLoadedUriAnnotation(bounds, uri.Uri);
                    break;
                default:
                    model = new PdfLoadedAnnotation(dictionary.TryGet(NameToken.Subtype, out NameToken subtype) ? subtype.Data : annotation.Type.ToString(), bounds);
                    break;
            }

            model.Color = ReadColor(dictionary, "C");
            model.InnerColor = ReadColor(dictionary, "IC");
            model.Author = ReadString(dictionary, "T");
            model.Subject = ReadString(dictionary, "Subj");
            model.Text = annotation.Content;
            model.Name = annotation.Name;
            model.ModifiedDate = ReadDate(annotation.ModifiedDate);
            model.Opacity = dictionary.TryGet(NameToken.Create("CA"), out NumericToken opacity) ? (float)opacity.Data : 1f;
            model.AnnotationFlags = (PdfAnnotationFlags)(int)annotation.Flags;
            model.Border.Load(dictionary.TryGet(NameToken.Create("BS"), out DictionaryToken style) && style.TryGet(NameToken.Create("W"), out NumericToken width)
                ? (float)width.Data
                : (float)annotation.Border.BorderWidth);
            foreach (var (key, value) in dictionary.Data)
            {
                model.Dictionary.Load(key, value switch
                {
                    BooleanToken boolean => boolean.Data,
                    NumericToken number => number.Data,
                    StringToken text => text.Data,
                    HexToken hex => hex.Data,
                    _ => value,
                });
            }

            return model;
        }

        /// <summary>
        /// x, y pairs of user space, from the page's bottom left corner.
        /// </summary>
        private static int[]? ReadPoints(PdfLoadedPage page, DictionaryToken dictionary, string key)
        {
            return dictionary.ContainsKey(NameToken.Create(key))
                ? ReadNumbers(dictionary, key).Select((value, i) => (int)Math.Round(value - (i % 2 == 0 ? page.CropBox.Left : page.CropBox.Bottom))).ToArray()
                : null;
        }

        private static List<List<float>>? ReadInk(PdfLoadedPage page, DictionaryToken dictionary)
        {
            if (!dictionary.TryGet(NameToken.Create("InkList"), out ArrayToken strokes))
            {
                return null;
            }

            return strokes.Data.OfType<ArrayToken>()
                .Select(stroke => stroke.Data.OfType<NumericToken>().Select((value, i) => (float)(value.Data - (i % 2 == 0 ? page.CropBox.Left : page.CropBox.Bottom))).ToList())
                .ToList();
        }

        private static RectangleF ReadQuadrilateral(PdfLoadedPage page, double[] quadrilateral)
        {
            double[] x = { quadrilateral[0], quadrilateral[2], quadrilateral[4], quadrilateral[6] };
            double[] y = { quadrilateral[1], quadrilateral[3], quadrilateral[5], quadrilateral[7] };
            return page.FromUserSpace(x.Min(), y.Min(), x.Max(), y.Max());
        }

        private static double[] ReadNumbers(DictionaryToken dictionary, string key)
        {
            return dictionary.TryGet(NameToken.Create(key), out ArrayToken array) ? array.Data.OfType<NumericToken>().Select(value => value.Data).ToArray() : Array.Empty<double>();
        }

        private static void ReadIcon(PdfAnnotation model, DictionaryToken dictionary)
        {
            if (dictionary.TryGet(NameToken.Name, out NameToken name))
            {
                if (model is PdfLoadedPopupAnnotation && Enum.TryParse(name.Data, out PdfPopupIcon icon))
                {
                    model.IconValue = icon;
                }
                else
                {
                    model.IconName = name.Data;
                }
            }
        }

        /// <summary>
        /// The font, its size and the text colour of a free text's default appearance (/DA), such as
        /// "0 0 1 rg /Helv 12 Tf".
        /// </summary>
        private static void ReadAppearanceString(PdfAnnotation model, DictionaryToken dictionary)
        {
            string appearance = ReadString(dictionary, "DA") ?? string.Empty;
            Match font = Regex.Match(appearance, @"/(\S+)\s+([\d.]+)\s+Tf");
            if (font.Success)
            {
                string name = font.Groups[1].Value;
                var family = name.Contains("Cour", StringComparison.Ordinal) ? PdfFontFamily.Courier
                    : name.Contains("Ti", StringComparison.Ordinal) ? PdfFontFamily.TimesRoman
                    : name.Contains("Sym", StringComparison.Ordinal) ? PdfFontFamily.Symbol
                    : PdfFontFamily.Helvetica;
                model.FontValue = new PdfStandardFont(family, float.Parse(font.Groups[2].Value, CultureInfo.InvariantCulture));
            }

            model.TextColorValue = ReadOperatorColor(appearance, "rg") ?? new PdfColor(255, 0, 0, 0);
            model.BorderColorValue = ReadOperatorColor(appearance, "RG") ?? default;
        }

        private static PdfColor? ReadOperatorColor(string appearance, string colorOperator)
        {
            Match color = Regex.Match(appearance, @"([\d.]+)\s+([\d.]+)\s+([\d.]+)\s+" + colorOperator + @"\b");
            if (!color.Success)
            {
                return null;
            }

            float Channel(int group) => float.Parse(color.Groups[group].Value, CultureInfo.InvariantCulture);
            return new PdfColor(Channel(1), Channel(2), Channel(3));
        }

        /// <summary>
        /// A colour array: none (transparent), gray, RGB or CMYK.
        /// </summary>
        private static PdfColor ReadColor(DictionaryToken dictionary, string key)
        {
            if (!dictionary.TryGet(NameToken.Create(key), out ArrayToken array))
            {
                return default;
            }

            float[] c = array.Data.OfType<NumericToken>().Select(value => (float)value.Data).ToArray();
            return c.Length switch
            {
                1 => new PdfColor(c[0], c[0], c[0]),
                3 => new PdfColor(c[0], c[1], c[2]),
                4 => new PdfColor((1 - c[0]) * (1 - c[3]), (1 - c[1]) * (1 - c[3]), (1 - c[2]) * (1 - c[3])),
                _ => default,
            };
        }

        private static string? ReadString(DictionaryToken dictionary, string key)
        {
            return dictionary.TryGet(NameToken.Create(key), out IToken token) ? token switch
            {
                StringToken text => text.Data,
                HexToken hex => hex.Data,
                _ => null,
            } : null;
        }

        /// <summary>
        /// A PDF date, "D:YYYYMMDDHHmmSS" with optional parts and time zone; the zone is not kept.
        /// </summary>
        private static DateTime ReadDate(string? value)
        {
            string digits = new string((value ?? string.Empty).Replace("D:", string.Empty).TakeWhile(char.IsDigit).Take(14).ToArray());
            return digits.Length >= 4 && DateTime.TryParseExact(digits + "0101000000"[(digits.Length - 4)..], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                ? date
                : default;
        }
    }
}
