using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The document side of the annotations loader: the viewer's annotations made from those the document holds,
    /// and written back into it when it is saved or printed.
    /// </summary>
    internal partial class AnnotationsLoader
    {
        private readonly object saveLock = new object();

        /// <summary>
        /// The annotation of the document each annotation was read from, or was last saved as.
        /// </summary>
        private readonly Dictionary<Annotation, PdfAnnotation> pdfAnnotations = new Dictionary<Annotation, PdfAnnotation>();

        #region Reading

        /// <summary>
        /// Makes the viewer's annotation from one of the page's annotations; null for the kinds the viewer does
        /// not show as annotations (links, file attachments, ...). Positions are turned onto the page as shown.
        /// </summary>
        private Annotation? ReadAnnotation(PdfLoadedPage page, int pageNumber, PdfAnnotation pdfAnnotation)
        {
            float width = page.Size.Width, height = page.Size.Height;
            PdfPageRotateAngle rotation = page.Rotation;
            RectF bounds = ConversionUtil.AdjustForRotation(width, height, rotation, ConversionUtil.ConvertRectangleFToRectF(pdfAnnotation.Bounds));
            PointF ToViewer(float x, float y)
            {
                // Points are in PDF user space, measured up from the bottom of the page.
                Point point = ConversionUtil.AdjustForRotation(width, height, rotation, x, height - y);
                return new PointF((float)point.X, (float)point.Y);
            }

            List<PointF> ToPoints(int[]? values)
            {
                var points = new List<PointF>();
                for (int i = 0; values != null && i + 1 < values.Length; i += 2)
                {
                    points.Add(ToViewer(values[i], values[i + 1]));
                }

                return points;
            }

            float borderWidth = pdfAnnotation.Border.Width;
            Annotation? annotation = null;
            switch (pdfAnnotation)
            {
                case PdfLoadedSquareAnnotation:
                    var square = new SquareAnnotation(bounds);
                    square.SetThickness(borderWidth);
                    square.SetBorderStyleWithoutNotification(IsCloudy(pdfAnnotation) ? BorderStyle.Cloudy : BorderStyle.Solid);
                    annotation = square;
                    break;
                case PdfLoadedCircleAnnotation:
                    var circle = new CircleAnnotation(bounds);
                    circle.SetThickness(borderWidth);
                    annotation = circle;
                    break;
                case PdfLoadedLineAnnotation line when line.LinePoints?.Length >= 4:
                    List<PointF> ends = ToPoints(line.LinePoints);
                    bool isArrow = pdfAnnotation.Dictionary["LE"]?.ToString()?.Contains("OpenArrow", StringComparison.Ordinal) == true;
                    annotation = new LineAnnotation(new[] { ends[0].X, ends[0].Y, ends[1].X, ends[1].Y }, borderWidth, isArrow ? LineEndingStyle.Open : LineEndingStyle.None);
                    break;
                case PdfLoadedPolyLineAnnotation polyline when polyline.PolylinePoints?.Length >= 4:
                    annotation = new PolylineAnnotation(ToPoints(polyline.PolylinePoints), borderWidth);
                    break;
                case PdfLoadedPolygonAnnotation polygon when polygon.PolygonPoints?.Length >= 6:
                    var polygonAnnotation = new PolygonAnnotation(ToPoints(polygon.PolygonPoints), borderWidth);
                    polygonAnnotation.SetBorderStyleWithoutNotification(IsCloudy(pdfAnnotation) ? BorderStyle.Cloudy : BorderStyle.Solid);
                    annotation = polygonAnnotation;
                    break;
                case PdfLoadedInkAnnotation ink when ink.InkPointsCollection != null:
                    var strokes = ink.InkPointsCollection.Select(stroke =>
                    {
                        var points = new List<float>();
                        for (int i = 0; i + 1 < stroke.Count; i += 2)
                        {
                            PointF point = ToViewer(stroke[i], stroke[i + 1]);
                            points.Add(point.X);
                            points.Add(point.Y);
                        }

                        return points;
                    }).ToList();
                    var inkAnnotation = new InkAnnotation(strokes, borderWidth, InkState.Dry)
                    {
                        IsSignature = pdfAnnotation.Dictionary["IsSignature"] is true,
                    };
                    annotation = inkAnnotation;
                    break;
                case PdfLoadedTextMarkupAnnotation markup when markup.BoundsCollection != null:
                    List<RectF> lines = markup.BoundsCollection.Select(line => (RectF)ConversionUtil.AdjustForRotation(width, height, rotation, ConversionUtil.ConvertRectangleFToRectF(line))).ToList();
                    RectF markupBounds = lines.Count > 0 ? ConversionUtil.GetBoundingBox(lines) : bounds;
                    annotation = markup.TextMarkupAnnotationType switch
                    {
                        PdfTextMarkupAnnotationType.Underline => new UnderlineAnnotation(pageNumber, lines, markupBounds) { Rotation = rotation },
                        PdfTextMarkupAnnotationType.StrikeOut => new StrikeOutAnnotation(pageNumber, lines, markupBounds) { Rotation = rotation },
                        PdfTextMarkupAnnotationType.Squiggly => new SquigglyAnnotation(pageNumber, lines, markupBounds) { Rotation = rotation },
                        _ => new HighlightAnnotation(pageNumber, lines, markupBounds) { Rotation = rotation },
                    };
                    break;
                case PdfLoadedPopupAnnotation popup:
                    StickyNoteIcon icon = Enum.TryParse(popup.Icon?.ToString(), out StickyNoteIcon parsed) ? parsed : StickyNoteIcon.Note;
                    var note = new StickyNoteAnnotation(icon, pdfAnnotation.Text ?? string.Empty, pageNumber, bounds.Location) { IsNewlyAdded = false };
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    note.DateTime = (pdfAnnotation.ModifiedDate == default ? DateTime.Now : pdfAnnotation.ModifiedDate).ToString(culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern, culture);
                    annotation = note;
                    break;
                case PdfLoadedFreeTextAnnotation freeText:
                    var freeTextAnnotation = new FreeTextAnnotation(freeText.MarkupText ?? pdfAnnotation.Text ?? string.Empty, pageNumber, bounds)
                    {
                        FontSize = freeText.Font?.Size ?? 0,
                        BorderColor = ToColor(freeText.BorderColor),
                        BorderWidth = borderWidth,
                        FreeTextRotation = pdfAnnotation.Dictionary["Rotate"] is double angle ? (int)angle : 0,
                        loadedAnnotation = freeText,
                        pdfDictionary = pdfAnnotation.Dictionary["AP"],
                    };
                    freeTextAnnotation.SetColor(ToColor(freeText.TextMarkupColor));
                    freeTextAnnotation.SetFillColor(ToColor(pdfAnnotation.Color));
                    annotation = freeTextAnnotation;
                    break;
                case PdfLoadedRubberStampAnnotation stamp:
                    StampAnnotation stampAnnotation = Enum.TryParse(stamp.Icon?.TrimStart('#'), true, out StampType stampType)
                        ? new StampAnnotation(stampType, pageNumber, bounds.Location)
                        : new StampAnnotation(GetCustomStampView(pdfAnnotation, stamp.Icon), pageNumber, bounds, bounds.Center);
                    stampAnnotation.SetBounds(bounds);
                    stampAnnotation.IsSignature = pdfAnnotation.Dictionary["IsSignature"] is true;
                    stampAnnotation.LoadedPageRotation = (int)ConversionUtil.ConvertPdfRotateAngleToDouble(rotation);
                    stampAnnotation.AnnotationRotation = pdfAnnotation.Dictionary["Rotate"] is double stampAngle ? (int)stampAngle : 0;
                    annotation = stampAnnotation;
                    break;
            }

            if (annotation == null)
            {
                return null;
            }

            // Shapes, lines and inks keep the colour and fill of the file; free text set its own above.
            if (annotation is not FreeTextAnnotation)
            {
                annotation.SetColor(ToColor(pdfAnnotation.Color));
                annotation.SetFillColor(ToColor(pdfAnnotation.InnerColor));
            }

            annotation.SetName(pdfAnnotation.Name ?? string.Empty);
            annotation.Author = pdfAnnotation.Author;
            annotation.Subject = pdfAnnotation.Subject;
            if (annotation is not StickyNoteAnnotation and not FreeTextAnnotation)
            {
                annotation.SetPdfText(pdfAnnotation.Text ?? string.Empty);
            }

            annotation.SetOpacity(pdfAnnotation.Opacity);
            if (pdfAnnotation.ModifiedDate != default)
            {
                annotation.SetModifiedDate(pdfAnnotation.ModifiedDate);
            }

            annotation.SetIsLocked((pdfAnnotation.AnnotationFlags & PdfAnnotationFlags.Locked) != 0);
            annotation.Hidden = (pdfAnnotation.AnnotationFlags & PdfAnnotationFlags.Hidden) != 0;
            annotation.CustomData = pdfAnnotation.Dictionary["CustomData"] as string;
            foreach (PdfAnnotation reply in pdfAnnotation.Comments)
            {
                annotation.Comments.Add(new Comment(reply.Author, reply.Text, reply.ModifiedDate == default ? DateTime.Now : reply.ModifiedDate));
            }

            return annotation;
        }

        /// <summary>
        /// Tells whether the annotation's border effect (/BE) draws its border as clouds (style /C).
        /// </summary>
        private static bool IsCloudy(PdfAnnotation pdfAnnotation)
        {
            return pdfAnnotation.Dictionary["BE"]?.ToString()?.Replace(" ", string.Empty).Contains("/S,/C", StringComparison.Ordinal) == true
                || pdfAnnotation.Dictionary["BE"]?.ToString()?.Replace(" ", string.Empty).Contains("/S/C", StringComparison.Ordinal) == true;
        }

        /// <summary>
        /// The view of a custom stamp read from the document: its name in a frame.
        /// </summary>
        private static View GetCustomStampView(PdfAnnotation pdfAnnotation, string? name)
        {
            return new Border
            {
                Stroke = Color.FromArgb("#1C4CA8"),
                StrokeThickness = 2,
                BackgroundColor = Color.FromArgb("#E3EAF8"),
                StrokeShape = new RoundRectangle { CornerRadius = 4 },
                Content = new Label
                {
                    Text = (pdfAnnotation.Subject ?? name ?? pdfAnnotation.Text ?? string.Empty).TrimStart('#'),
                    TextColor = Color.FromArgb("#1C4CA8"),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                },
            };
        }

        /// <summary>
        /// The colour of a PDF colour; one with no alpha, meaning no colour, is transparent.
        /// </summary>
        private static Color ToColor(PdfColor color)
        {
            return color.A == 0 ? Colors.Transparent : Color.FromRgba(color.R, color.G, color.B, color.A);
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes the document with its annotations and form field values to the stream.
        /// </summary>
        internal void Save(Stream stream)
        {
            this.Save(stream, CancellationToken.None);
        }

        /// <summary>
        /// Writes the document with its annotations and form field values to the stream; a cancelled save writes
        /// nothing.
        /// </summary>
        internal void Save(Stream stream, CancellationToken cancellationToken)
        {
            PdfLoadedDocument? document = this.Document;
            if (document == null)
            {
                return;
            }

            lock (this.saveLock)
            {
                if (this.WriteChanges(document, false, cancellationToken))
                {
                    document.Save(stream);
                }
            }
        }

        /// <summary>
        /// Writes the document to print to the stream: the annotations and form fields not hidden are drawn into the
        /// pages. The document itself keeps its annotations and fields as they were.
        /// </summary>
        internal void SaveDocumentForPrinting(MemoryStream stream)
        {
            PdfLoadedDocument? document = this.Document;
            if (document == null)
            {
                return;
            }

            lock (this.saveLock)
            {
                try
                {
                    if (this.WriteChanges(document, true, CancellationToken.None))
                    {
                        document.Save(stream);
                        stream.Position = 0;
                    }
                }
                finally
                {
                    // The next save decides the flattening again from each annotation's FlattenOnSave.
                    foreach (PdfAnnotation pdfAnnotation in this.pdfAnnotations.Values)
                    {
                        pdfAnnotation.Flatten = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the viewer's annotations and form field values into the document: removed annotations are taken
        /// out, the others written over the ones they were read from or last saved as. False when cancelled.
        /// </summary>
        private bool WriteChanges(PdfLoadedDocument document, bool isPrinting, CancellationToken cancellationToken)
        {
            this.EnsureAnnotationsLoaded();
            foreach (Annotation removed in this.removedAnnotations)
            {
                if (this.pdfAnnotations.TryGetValue(removed, out PdfAnnotation? pdfAnnotation) && GetPage(document, removed) is PdfLoadedPage removedPage)
                {
                    removedPage.Annotations.Remove(pdfAnnotation);
                }
            }

            foreach (Annotation annotation in this.annotations.ToList())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                if (GetPage(document, annotation) is not PdfLoadedPage page)
                {
                    continue;
                }

                this.pdfAnnotations.TryGetValue(annotation, out PdfAnnotation? saved);
                if (saved is PdfLoadedAnnotation)
                {
                    // Read from the document: written over in place; put back when it was removed and added again.
                    if (page.Annotations.IndexOf(saved) < 0)
                    {
                        page.Annotations.Add(saved);
                    }
                }
                else if (saved != null)
                {
                    // Made by an earlier save: made again from the annotation as it is now.
                    page.Annotations.Remove(saved);
                    saved = null;
                }

                this.pdfAnnotations[annotation] = annotation.SaveToPage(page, saved, this.Settings!, isPrinting);
            }

            foreach (FormField field in this.FormFields)
            {
                field.Save();
                // As the annotations: drawn into the page when printed (shown fields only) or flattened on save.
                field.LoadedField.Flatten = field.FlattenOnSave || (isPrinting && !field.IsHidden);
            }

            return !cancellationToken.IsCancellationRequested;
        }

        /// <summary>
        /// The page of the document the annotation is on; null when it is past the last page.
        /// </summary>
        private static PdfLoadedPage? GetPage(PdfLoadedDocument document, Annotation annotation)
        {
            return annotation.PageNumber >= 1 && annotation.PageNumber <= document.PageCount ? document.Pages[annotation.PageNumber - 1] as PdfLoadedPage : null;
        }

        #endregion
    }
}
