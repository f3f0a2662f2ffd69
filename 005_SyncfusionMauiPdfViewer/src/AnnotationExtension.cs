/*
 * Writes the viewer's annotation objects into a PDF page through the Syncfusion PDF library,
 * either building a new PDF annotation or updating one already read from the document. SaveToPage
 * switches on the annotation's concrete type and converts its geometry with
 * ConversionUtil.ReverseRotation and the page height. It then copies author, text, date and
 * replies; SaveComments builds each reply, and ClearAllComments first empties the old reply list.
 * A shared tail applies bounds, name, subject, custom data, colors, opacity and SetAnnotationFlag
 * flags, adds new annotations to the page, and then regenerates or restores the appearance.
 * Callers should keep the returned object, because it can differ from the one passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Maui.Graphics;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Maui.PdfViewer.Annotations;
using Point = Microsoft.Maui.Graphics.Point;
using PointF = Microsoft.Maui.Graphics.PointF;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Class implements the functionalities of Annotation.
    /// </summary>
    internal static class AnnotationExtension
    {
        /// <summary>
        /// Save the comment to page.
        /// </summary>
        /// <param name="comment">Represents comment.</param>
        /// <returns>Return the pdf annotation.</returns>
        private static PdfPopupAnnotation SaveComments(Comment comment)
        {
            // Each reply becomes a bare popup with no bounds, carrying only author, text and
            // modified date. Every branch below adds the result to an annotation's Comments list,
            // never to the page itself.
            PdfPopupAnnotation popup = new PdfPopupAnnotation
            {
                Author = comment.Author,
                Text = comment.Text,
                ModifiedDate = comment.ModifiedDate
            };

            return popup;
        }

        /// <summary>
        /// Save the annotation to the page.
        /// </summary>
        /// <returns>Return the saved pdf annotation.</returns>
        internal static PdfAnnotation SaveToPage(this Annotation annotation, PdfLoadedPage loadedPage, PdfAnnotation? pdfAnnotation, AnnotationSettings settings, bool isPrinting = false)
        {
            // The viewer's bounding box is converted using the page's width, height and rotation.
            // The result, rectangleF, is the PDF bounds for most new annotations, and the shared
            // tail writes it again to every non-stamp annotation whose bounds are not empty.
            var rotatedBounds = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, annotation.BoundingBox);
            RectangleF rectangleF = new RectangleF((float)rotatedBounds.X, (float)rotatedBounds.Y, (float)rotatedBounds.Width, (float)rotatedBounds.Height);
            // Becomes true only when a changed loaded stamp is replaced by a new one that is
            // already inserted into the page. The tail reads it so that it does not add that stamp
            // a second time.
            bool isStampAnnotation = false;
            // Each case either creates a PDF annotation when pdfAnnotation is null or updates a
            // matching existing one. A viewer type that no case handles leaves pdfAnnotation as it
            // came in, so a null input is returned as null.
            switch (annotation)
            {
                case SquareAnnotation square:
                    // There is no PDF counterpart yet, so a new square is built. The tail adds it
                    // to loadedPage.Annotations because it is not a PdfLoadedAnnotation.
                    if (pdfAnnotation == null)
                    {
                        PdfSquareAnnotation squareAnnotation = new PdfSquareAnnotation(rectangleF);
                        // The int cast truncates the width, so a BorderWidth of 2.7 is written as
                        // 2.
                        squareAnnotation.Border.BorderWidth = (int)square.BorderWidth;
                        // Flattening is requested when saving with FlattenOnSave or when printing,
                        // but never for a hidden annotation. This same test recurs in nearly every
                        // branch and again in the tail.
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            squareAnnotation.Flatten = true;
                        }
                        // The border effect is read, given the viewer's border style and a fixed
                        // intensity of 2, and assigned back to the annotation.
                        var borderEffect = squareAnnotation.BorderEffect;
                        borderEffect.Style = square.BorderStyle;
                        borderEffect.Intensity = 2f;
                        squareAnnotation.BorderEffect = borderEffect;
                        // Author and Text are copied only when they are non-empty, so an empty
                        // viewer value never clears the PDF value. The tail repeats the Author
                        // copy for every type.
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            squareAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            squareAnnotation.Text = annotation.Text;
                        }

                        squareAnnotation.ModifiedDate = annotation.ModifiedDate;
                        // The null-conditional comparison makes a null Comments list behave like
                        // an empty one, so no replies are added in either case.
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                squareAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }

                        pdfAnnotation = squareAnnotation;
                    }
                    else
                    {
                        // An existing annotation from the file can be either a square type or a
                        // rectangle type, and each type gets its own set of properties. If it is
                        // neither, this case changes nothing and only the tail applies.
                        if (pdfAnnotation is PdfLoadedSquareAnnotation squareAnnotation)
                        {
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                squareAnnotation.Flatten = true;
                            }

                            // For this type the width goes to BorderLineWidth as a float after
                            // truncation to int, so 3.6 becomes 3.0.
                            squareAnnotation.Border.BorderLineWidth = (float)(int)square.BorderWidth;
                            var borderEffect = squareAnnotation.BorderEffect;
                            borderEffect.Style = square.BorderStyle;
                            borderEffect.Intensity = 2f;
                            squareAnnotation.BorderEffect = borderEffect;
                            // The existing replies are removed before the viewer's list is added
                            // again. This keeps the saved list equal to annotation.Comments and
                            // stops repeated saves from duplicating replies.
                            ClearAllComments(squareAnnotation.Comments);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                squareAnnotation.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                squareAnnotation.Text = annotation.Text;
                            }

                            squareAnnotation.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    squareAnnotation.Comments.Add(SaveComments(comment));
                                }
                            }
                        }
                        else if (pdfAnnotation is PdfLoadedRectangleAnnotation rectangleAnnotation)
                        {
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                rectangleAnnotation.Flatten = true;
                            }

                            // The rectangle type receives the same truncated width through three
                            // properties: LineBorder.BorderWidth, Border.Width and
                            // LineBorder.BorderLineWidth.
                            rectangleAnnotation.LineBorder.BorderWidth = (int)square.BorderWidth;

                            rectangleAnnotation.Border.Width = (float)(int)square.BorderWidth;

                            rectangleAnnotation.LineBorder.BorderLineWidth = (float)(int)square.BorderWidth;
                            var borderEffect = rectangleAnnotation.BorderEffect;
                            borderEffect.Style = square.BorderStyle;
                            borderEffect.Intensity = 2f;
                            rectangleAnnotation.BorderEffect = borderEffect;
                            ClearAllComments(rectangleAnnotation.Comments);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                rectangleAnnotation.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                rectangleAnnotation.Text = annotation.Text;
                            }

                            rectangleAnnotation.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    rectangleAnnotation.Comments.Add(SaveComments(comment));
                                }
                            }
                        }
                    }

                    break;
                case CircleAnnotation circle:
                    // Circles follow the square pattern, except that they set no border effect.
                    if (pdfAnnotation == null)
                    {
                        PdfCircleAnnotation circleAnnotation = new PdfCircleAnnotation(rectangleF);
                        circleAnnotation.Border.BorderWidth = (int)circle.BorderWidth;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            circleAnnotation.Flatten = true;
                        }

                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            circleAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            circleAnnotation.Text = annotation.Text;
                        }

                        circleAnnotation.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                circleAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }

                        pdfAnnotation = circleAnnotation;
                    }
                    else
                    {
                        // As with squares, an existing shape read from the file can be a circle
                        // type or an ellipse type.
                        if (pdfAnnotation is PdfLoadedCircleAnnotation circleAnnotation)
                        {
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                circleAnnotation.Flatten = true;
                            }

                            circleAnnotation.Border.BorderWidth = (int)circle.BorderWidth;
                            ClearAllComments(circleAnnotation.Comments);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                circleAnnotation.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                circleAnnotation.Text = annotation.Text;
                            }

                            circleAnnotation.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    circleAnnotation.Comments.Add(SaveComments(comment));
                                }
                            }
                        }
                        else if (pdfAnnotation is PdfLoadedEllipseAnnotation ellipseAnnotation)
                        {
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                ellipseAnnotation.Flatten = true;
                            }

                            // The ellipse takes the truncated width through both of its Border
                            // properties.
                            ellipseAnnotation.Border.BorderLineWidth = (float)(int)circle.BorderWidth;

                            ellipseAnnotation.Border.BorderWidth = (int)circle.BorderWidth;

                            // The as-cast gives null when the ellipse is not also a
                            // PdfLoadedStyledAnnotation, and then the third width assignment is
                            // skipped.
                            var loadedStyledAnnotation = ellipseAnnotation as PdfLoadedStyledAnnotation;
                            if (loadedStyledAnnotation != null)
                            {
                                loadedStyledAnnotation.Border.Width = (float)(int)circle.BorderWidth;
                            }
                            ClearAllComments(ellipseAnnotation.Comments);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                ellipseAnnotation.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                ellipseAnnotation.Text = annotation.Text;
                            }

                            ellipseAnnotation.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    ellipseAnnotation.Comments.Add(SaveComments(comment));
                                }
                            }
                        }
                    }

                    break;
                case LineAnnotation line:
                    // The line geometry comes from the first four values of line.Points, read as
                    // start x, start y, end x and end y. The Points list must hold at least four
                    // values.
                    int[]? linePoints = new int[4];
                    float[]? linePointsFloat = new float[] { line.Points[0], line.Points[1], line.Points[2], line.Points[3] };
                    Point? startPoint = new Point(linePointsFloat[0], linePointsFloat[1]);
                    Point? endPoint = new Point(linePointsFloat[2], linePointsFloat[3]);
                    // Each end point is converted on its own with the page size and rotation, in
                    // the same way as the bounds were converted.
                    startPoint = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, startPoint.Value.X, startPoint.Value.Y);
                    endPoint = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, endPoint.Value.X, endPoint.Value.Y);
                    // The converted coordinates are truncated to whole numbers but stored back in
                    // the float array, so 120.8 becomes 120.0.
                    linePointsFloat[0] = (int)startPoint.Value.X;
                    linePointsFloat[1] = (int)startPoint.Value.Y;
                    linePointsFloat[2] = (int)endPoint.Value.X;
                    linePointsFloat[3] = (int)endPoint.Value.Y;
                    linePoints[0] = (int)linePointsFloat[0];

                    // Y is flipped against the page height because PDF line points measure upward
                    // from the bottom edge. On a page 792 points high, a viewer y of 100 becomes
                    // 692.
                    linePoints[1] = (int)(loadedPage.Size.Height - linePointsFloat[1]);

                    linePoints[2] = (int)linePointsFloat[2];

                    linePoints[3] = (int)(loadedPage.Size.Height - linePointsFloat[3]);

                    // A line read from the file keeps its object and gets new points, width,
                    // flattening, author, text and replies. Its end style is not changed in this
                    // branch.
                    if (pdfAnnotation is PdfLoadedLineAnnotation lineAnnotation)
                    {
                        lineAnnotation.LinePoints = linePoints;

                        // The width is truncated and written both as LineBorder.BorderLineWidth
                        // and as Border.Width.
                        lineAnnotation.LineBorder.BorderLineWidth = (float)(int)line.BorderWidth;

                        lineAnnotation.Border.Width = (float)(int)line.BorderWidth;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            lineAnnotation.Flatten = true;
                        }
                        ClearAllComments(lineAnnotation.Comments);
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            lineAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            lineAnnotation.Text = annotation.Text;
                        }

                        lineAnnotation.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                lineAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }
                    }
                    else if ((pdfAnnotation is PdfLineAnnotation) || pdfAnnotation == null)
                    {
                        // This path is reached for a new line or for an unsaved PdfLineAnnotation.
                        // Only a new line gets author, text, date and replies; both get the width,
                        // points, end style and flattening below.
                        PdfLineAnnotation? lineAnnot = null;
                        if (pdfAnnotation == null)
                        {
                            // The converted rectangle is passed to the constructor, and the line's
                            // actual geometry is set afterwards through LinePoints.
                            lineAnnot = new PdfLineAnnotation(rectangleF);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                lineAnnot.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                lineAnnot.Text = annotation.Text;
                            }

                            lineAnnot.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    lineAnnot.Comments.Add(SaveComments(comment));
                                }
                            }

                            pdfAnnotation = lineAnnot;
                        }
                        else
                        {
                            // A PdfLineAnnotation that was already created but not yet saved is
                            // reused as it is, so its earlier author, text and replies remain.
                            lineAnnot = pdfAnnotation as PdfLineAnnotation;
                        }

                        if (lineAnnot != null)
                        {
                            lineAnnot.lineBorder.BorderWidth = (int)line.BorderWidth;
                            lineAnnot.LinePoints = linePoints;
                            // Only LineEndingStyle.Open maps to OpenArrow. Every other viewer
                            // style is saved with no line ending.
                            lineAnnot.EndLineStyle = line.LineEndingStyle == LineEndingStyle.Open ? PdfLineEndingStyle.OpenArrow : PdfLineEndingStyle.None;

                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                lineAnnot.Flatten = true;
                            }
                        }
                    }

                    break;
                case PolylineAnnotation polyline:
                    // The points are packed into one flat int array of x,y pairs, with point i
                    // stored at indices 2i and 2i+1. For example, three points give six entries.
                    List<PointF> polylinePoints = polyline.Points;
                    int[] polylinePointsFloat = new int[polylinePoints.Count * 2];
                    for (int i = 0; i < polylinePoints.Count; i++)
                    {
                        // Each point is widened to a double-based Point for the conversion call
                        // and narrowed back to PointF for storage.
                        PointF? point = (PointF)new Point(polylinePoints[i].X, polylinePoints[i].Y);
                        point = (PointF)ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, point.Value.X, point.Value.Y);
                        int index = i * 2;
                        polylinePointsFloat[index] = (int)point.Value.X;
                        // The page height and the converted y are truncated separately before the
                        // subtraction, so height 792 and y 50.9 give 792 - 50 = 742.
                        polylinePointsFloat[index + 1] = (int)loadedPage.Size.Height - (int)point.Value.Y;
                    }
                    // An existing polyline from the file gets the new point array, width,
                    // flattening, author, text and rebuilt replies.
                    if (pdfAnnotation is PdfLoadedPolyLineAnnotation polyLineAnnotation)
                    {
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            polyLineAnnotation.Flatten = true;
                        }

                        polyLineAnnotation.PolylinePoints = polylinePointsFloat;

                        // The polyline width is written to Border.Width and
                        // LineBorder.BorderLineWidth without truncation, unlike most other shapes.
                        polyLineAnnotation.Border.Width = polyline.BorderWidth;

                        polyLineAnnotation.LineBorder.BorderLineWidth = polyline.BorderWidth;
                        ClearAllComments(polyLineAnnotation.Comments);
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            polyLineAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            polyLineAnnotation.Text = annotation.Text;
                        }

                        polyLineAnnotation.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                polyLineAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }
                    }
                    else if ((pdfAnnotation is PdfPolyLineAnnotation) || pdfAnnotation == null)
                    {
                        PdfPolyLineAnnotation? polyLineAnnotation1 = null;
                        if (pdfAnnotation == null)
                        {
                            // The constructor takes the packed points and an empty string, with no
                            // rectangle. The new polyline gets author, text, date and replies only
                            // on this path.
                            polyLineAnnotation1 = new PdfPolyLineAnnotation(polylinePointsFloat, string.Empty);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                polyLineAnnotation1.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                polyLineAnnotation1.Text = annotation.Text;
                            }

                            polyLineAnnotation1.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    polyLineAnnotation1.Comments.Add(SaveComments(comment));
                                }
                            }

                            pdfAnnotation = polyLineAnnotation1;
                        }
                        else
                        {
                            polyLineAnnotation1 = pdfAnnotation as PdfPolyLineAnnotation;
                        }

                        if (polyLineAnnotation1 != null)
                        {
                            // Flattening, width and points are applied to both a new polyline and
                            // an unsaved one that was passed in.
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                polyLineAnnotation1.Flatten = true;
                            }

                            // BorderLineWidth keeps the fractional width, while BorderWidth takes
                            // the truncated int.
                            polyLineAnnotation1.Border.BorderLineWidth = polyline.BorderWidth;

                            polyLineAnnotation1.Border.BorderWidth = (int)polyline.BorderWidth;

                            polyLineAnnotation1.PolylinePoints = polylinePointsFloat;
                        }
                    }

                    break;
                case PolygonAnnotation polygon:
                    // Polygon points use the same packing and the same per-value truncation and Y
                    // flip as the polyline case.
                    List<PointF> polyPoints = polygon.Points;
                    int[] polygonPointsFloat = new int[polyPoints.Count * 2];
                    for (int i = 0; i < polyPoints.Count; i++)
                    {
                        PointF? point = (PointF)new Point(polyPoints[i].X, polyPoints[i].Y);
                        point = (PointF)ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, point.Value.X, point.Value.Y);
                        int index = i * 2;
                        polygonPointsFloat[index] = (int)point.Value.X;
                        polygonPointsFloat[index + 1] = (int)loadedPage.Size.Height - (int)point.Value.Y;
                    }

                    // An existing polygon from the file gets new points, a truncated width,
                    // flattening, author, text and rebuilt replies. Its border style is not
                    // changed in this branch.
                    if (pdfAnnotation is PdfLoadedPolygonAnnotation polygonAnnotation)
                    {
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            polygonAnnotation.Flatten = true;
                        }
                        polygonAnnotation.PolygonPoints = polygonPointsFloat;

                        // The border is read, both width fields are set to the truncated value,
                        // and the border is assigned back.
                        var border = polygonAnnotation.Border;
                        border.BorderWidth = (int)polygon.BorderWidth;
                        border.BorderLineWidth = (int)polygon.BorderWidth;
                        polygonAnnotation.Border = border;

                        ClearAllComments(polygonAnnotation.Comments);
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            polygonAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            polygonAnnotation.Text = annotation.Text;
                        }

                        polygonAnnotation.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                polygonAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }
                    }
                    else if ((pdfAnnotation is PdfPolygonAnnotation) || pdfAnnotation == null)
                    {
                        PdfPolygonAnnotation? polygonAnnotation1 = null;
                        if (pdfAnnotation == null)
                        {
                            polygonAnnotation1 = new PdfPolygonAnnotation(polygonPointsFloat, string.Empty);
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                polygonAnnotation1.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                polygonAnnotation1.Text = annotation.Text;
                            }

                            polygonAnnotation1.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    polygonAnnotation1.Comments.Add(SaveComments(comment));
                                }
                            }
                            // For polygons, the flatten request is set only on a newly created
                            // annotation. An unsaved PdfPolygonAnnotation that was passed in keeps
                            // its current Flatten value.
                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                polygonAnnotation1.Flatten = true;
                            }

                            pdfAnnotation = polygonAnnotation1;
                        }
                        else
                        {
                            polygonAnnotation1 = pdfAnnotation as PdfPolygonAnnotation;
                        }

                        if (polygonAnnotation1 != null)
                        {
                            // New and unsaved polygons both get the width, the packed points, and
                            // the viewer's border style with an intensity of 2.
                            polygonAnnotation1.Border.BorderLineWidth = polygon.BorderWidth;
                            polygonAnnotation1.Border.BorderWidth = (int)polygon.BorderWidth;
                            polygonAnnotation1.PolygonPoints = polygonPointsFloat;
                            var borderEffect = polygonAnnotation1.BorderEffect;
                            borderEffect.Style = polygon.BorderStyle;
                            borderEffect.Intensity = 2f;
                            polygonAnnotation1.BorderEffect = borderEffect;
                        }
                    }

                    break;
                case InkAnnotation ink:
                    // Ink is a list of strokes, and each stroke is a flat list of alternating x
                    // and y values. The strokes are processed in two passes: rotation first, then
                    // the Y flip.
                    List<List<float>> inkPoints = new List<List<float>>();
                    List<List<float>> updatedInkPoints = new List<List<float>>();
                    foreach (List<float>? points in ink.PointsCollection)
                    {
                        List<float> newPoints = new List<float>();
                        // The loop steps by two, so each stroke must hold an even number of
                        // values. With an odd count, points[i + 1] would read past the end and
                        // throw.
                        for (int i = 0; i < points.Count; i += 2)
                        {
                            // The stroke values are not truncated here, unlike line, polyline and
                            // polygon points, so ink keeps fractional coordinates.
                            var point = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, points[i], points[i + 1]);
                            newPoints.Add((float)point.X);
                            newPoints.Add((float)point.Y);
                        }

                        updatedInkPoints.Add(newPoints);
                    }

                    foreach (List<float>? points in updatedInkPoints)
                    {
                        List<float> newPoints = new List<float>();
                        for (int i = 0; i < points.Count; i += 2)
                        {
                            newPoints.Add(points[i]);
                            // The second pass keeps x and flips y against the page height. For
                            // example, y 30 on a page 600 points high becomes 570.
                            newPoints.Add((float)loadedPage.Size.Height - points[i + 1]);
                        }

                        inkPoints.Add(newPoints);
                    }

                    if (pdfAnnotation is PdfLoadedInkAnnotation inkAnnotation)
                    {
                        // Ink read from the file has its strokes replaced by the flipped list. The
                        // width is written through three properties, each truncated to an int.
                        inkAnnotation.InkPointsCollection = inkPoints;

                        inkAnnotation.Border.Width = (float)(int)ink.BorderWidth;

                        inkAnnotation.BorderLineWidth = (float)(int)ink.BorderWidth;

                        inkAnnotation.BorderWidth = (int)ink.BorderWidth;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            if (inkAnnotation != null)
                            {
                                inkAnnotation.Flatten = true;
                            }
                        }

                        if (inkAnnotation != null)
                        {
                            ClearAllComments(inkAnnotation.Comments);
                        }

                        if (inkAnnotation != null)
                        {
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                inkAnnotation.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                inkAnnotation.Text = annotation.Text;
                            }

                            inkAnnotation.ModifiedDate = annotation.ModifiedDate;
                        }
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                inkAnnotation?.Comments.Add(SaveComments(comment));
                            }
                        }
                    }
                    else if ((pdfAnnotation is PdfInkAnnotation) || pdfAnnotation == null)
                    {
                        PdfInkAnnotation? inkAnnotation1 = null;
                        if (pdfAnnotation == null)
                        {
                            // No rectangle is passed to the constructor. Bounds is set from
                            // rectangleF just before the object becomes pdfAnnotation.
                            inkAnnotation1 = new PdfInkAnnotation();
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                inkAnnotation1.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                inkAnnotation1.Text = annotation.Text;
                            }

                            inkAnnotation1.ModifiedDate = annotation.ModifiedDate;
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    inkAnnotation1.Comments.Add(SaveComments(comment));
                                }
                            }

                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                inkAnnotation1.Flatten = true;
                            }

                            inkAnnotation1.Bounds = rectangleF;
                            pdfAnnotation = inkAnnotation1;
                        }
                        else
                        {
                            inkAnnotation1 = pdfAnnotation as PdfInkAnnotation;
                        }

                        if (inkAnnotation1 != null)
                        {
                            // New and unsaved ink both get the strokes and the truncated width
                            // through the three width properties.
                            inkAnnotation1.InkPointsCollection = inkPoints;

                            inkAnnotation1.Border.Width = (float)(int)ink.BorderWidth;

                            inkAnnotation1.BorderLineWidth = (float)(int)ink.BorderWidth;

                            inkAnnotation1.BorderWidth = (int)ink.BorderWidth;

                            // Signature ink is marked with an IsSignature boolean in its
                            // dictionary. It is flattened unless it belongs to a form-field
                            // signature. The hidden check runs last, so a hidden signature is
                            // never flattened, whatever the earlier tests set.
                            if (ink.IsSignature)
                            {
                                inkAnnotation1.Dictionary.SetBoolean("IsSignature", true);

                                if (!ink.IsFormFieldSignature)
                                {
                                    pdfAnnotation.Flatten = true;
                                }

                                if (ink.Hidden)
                                {
                                    pdfAnnotation.Flatten = false;
                                }
                            }
                        }
                    }

                    break;
                case StampAnnotation stamp:
                    if (pdfAnnotation == null)
                    {
                        // The position comes from the converted bounds, but the width and height
                        // are the viewer's unconverted values.
                        RectangleF rect = new RectangleF(rectangleF.X, rectangleF.Y, annotation.BoundingBox.Width, annotation.BoundingBox.Height);
                        // The page rotation is mapped to the matching annotation rotation. A page
                        // at 0 degrees, or any other unlisted value, keeps Normal.
                        PdfAnnotationRotateAngle angle = PdfAnnotationRotateAngle.Normal;
                        if (loadedPage.Rotation == PdfPageRotateAngle.RotateAngle90)
                        {
                            angle = PdfAnnotationRotateAngle.RotateAngle90;
                        }
                        else if (loadedPage.Rotation == PdfPageRotateAngle.RotateAngle180)
                        {
                            angle = PdfAnnotationRotateAngle.RotateAngle180;
                        }
                        else if (loadedPage.Rotation == PdfPageRotateAngle.RotateAngle270)
                        {
                            angle = PdfAnnotationRotateAngle.RotateAngle270;
                        }

                        if (stamp.IsCustomStamp)
                        {
                            PdfRubberStampAnnotation customAnnotation = new PdfRubberStampAnnotation(rect);
                            // Without a stream, the custom stamp is still created but gets no
                            // image and no rotation.
                            if (stamp.Stream != null)
                            {
                                Stream imageStream = stamp.Stream;

                                // A seekable stream is rewound so the image is read from its start
                                // even if it was read before. A non-seekable stream is read from
                                // its current position.
                                if (imageStream.CanSeek)
                                {
                                    imageStream.Position = 0;
                                }

                                PdfBitmap imageStampBitmap = new PdfBitmap(imageStream);

                                customAnnotation.Rotate = angle;

                                // The image is drawn into the normal appearance at the origin,
                                // filling the stamp's unconverted width and height.
                                customAnnotation.Appearance.Normal.Graphics.DrawImage(imageStampBitmap, new RectangleF(0, 0, annotation.BoundingBox.Width, annotation.BoundingBox.Height));
                            }

                            pdfAnnotation = customAnnotation;

                            // For a custom stamp, FlattenOnSave or printing gives Flatten false
                            // when the stamp is hidden and true otherwise.
                            if ((annotation.FlattenOnSave || isPrinting) && customAnnotation != null)
                            {
                                if (annotation.Hidden)
                                {
                                    customAnnotation.Flatten = false;
                                }
                                else
                                {
                                    customAnnotation.Flatten = true;
                                }
                            }

                            if (customAnnotation != null)
                            {
                                if (!string.IsNullOrEmpty(annotation.Author))
                                {
                                    customAnnotation.Author = annotation.Author;
                                }

                                if (!string.IsNullOrEmpty(annotation.Text))
                                {
                                    customAnnotation.Text = annotation.Text;
                                }

                                customAnnotation.ModifiedDate = annotation.ModifiedDate;
                            }

                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    customAnnotation?.Comments.Add(SaveComments(comment));
                                }
                            }

                            pdfAnnotation = customAnnotation;
                            // A signature stamp is marked with IsSignature in its dictionary. It
                            // is flattened unless it is a form-field signature, and the later
                            // hidden check turns flattening off again.
                            if (stamp.IsSignature)
                            {
                                customAnnotation?.Dictionary?.SetBoolean("IsSignature", true);
                                if (pdfAnnotation != null)
                                {
                                    if (!stamp.IsFormFieldSignature)
                                    {
                                        pdfAnnotation.Flatten = true;
                                    }

                                    if (stamp.Hidden)
                                    {
                                        pdfAnnotation.Flatten = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A standard stamp takes its icon from StampType. It gets no author,
                            // text or replies in this branch, though the tail still applies name,
                            // author, subject, colors and flags.
                            PdfRubberStampAnnotation rubberStamp = new PdfRubberStampAnnotation(rect);
                            rubberStamp.Icon = stamp.StampType;
                            rubberStamp.Rotate = angle;
                            if ((annotation.FlattenOnSave || isPrinting) && rubberStamp != null)
                            {
                                if (annotation.Hidden)
                                {
                                    rubberStamp.Flatten = false;
                                }
                                else
                                {
                                    rubberStamp.Flatten = true;
                                }
                            }

                            pdfAnnotation = rubberStamp;
                        }
                    }
                    else
                    {
                        if (pdfAnnotation is PdfRubberStampAnnotation stampPdfAnnotation)
                        {
                            // For an unsaved PdfRubberStampAnnotation, the image is redrawn only
                            // when it is a custom stamp with a stream. Here Rotate takes the
                            // page's own rotation value.
                            if (stamp.IsCustomStamp && stamp.Stream != null)
                            {
                                Stream imageStream = stamp.Stream;

                                if (imageStream.CanSeek)
                                {
                                    imageStream.Position = 0;
                                }

                                PdfBitmap imageStampBitmap = new PdfBitmap(imageStream);

                                stampPdfAnnotation.Rotate = loadedPage.Rotation;

                                stampPdfAnnotation.Appearance.Normal.Graphics.DrawImage(imageStampBitmap, new RectangleF(0, 0, annotation.BoundingBox.Width, annotation.BoundingBox.Height));
                            }

                            if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                            {
                                if (stampPdfAnnotation != null)
                                {
                                    stampPdfAnnotation.Flatten = true;
                                }
                            }

                            if (stampPdfAnnotation != null)
                            {
                                // As with other existing annotations, the replies are cleared and
                                // then rebuilt from the viewer's list.
                                ClearAllComments(stampPdfAnnotation.Comments);
                            }

                            if (stampPdfAnnotation != null)
                            {
                                if (!string.IsNullOrEmpty(annotation.Author))
                                {
                                    stampPdfAnnotation.Author = annotation.Author;
                                }

                                if (!string.IsNullOrEmpty(annotation.Text))
                                {
                                    stampPdfAnnotation.Text = annotation.Text;
                                }

                                stampPdfAnnotation.ModifiedDate = annotation.ModifiedDate;
                            }
                            if (annotation.Comments?.Count > 0)
                            {
                                foreach (Comment comment in annotation.Comments)
                                {
                                    stampPdfAnnotation?.Comments.Add(SaveComments(comment));
                                }
                            }
                        }
                        else if (pdfAnnotation is PdfLoadedRubberStampAnnotation loadedStampPdfAnnotation && stamp.IsCustomStampViewChanged)
                        {
                            // This path runs only when the loaded stamp's view has changed and it
                            // is a custom stamp with an image. The loaded object is then replaced
                            // by a fresh PdfRubberStampAnnotation rather than edited in place.
                            if (stamp.IsCustomStamp && stamp.Stream != null)
                            {
                                Stream imageStream = stamp.Stream;

                                if (imageStream.CanSeek)
                                {
                                    imageStream.Position = 0;
                                }

                                PdfBitmap imageStampBitmap = new PdfBitmap(imageStream);

                                // The double modulo keeps the difference between 0 and 359 even
                                // when it is negative. A page at 0 with an annotation at 90 gives
                                // -90 % 360 = -90, then +360 = 270, then % 360 = 270.
                                int diff = ((stamp.LoadedPageRotation - stamp.AnnotationRotation) % 360 + 360) % 360;
                                RectangleF stampBounds = new RectangleF(rectangleF.X, rectangleF.Y, (float)annotation.BoundingBox.Width, (float)annotation.BoundingBox.Height);
                                // A quarter-turn difference swaps width and height, so a 100 by 40
                                // box becomes 40 by 100 and matches the rotated image.
                                if(diff == 90 || diff == 270)
                                {
                                    stampBounds = new RectangleF(rectangleF.X, rectangleF.Y, (float)annotation.BoundingBox.Height, (float)annotation.BoundingBox.Width);
                                }

                                PdfRubberStampAnnotation rubberStampAnnotation = new PdfRubberStampAnnotation(stampBounds);

                                // The image fills the possibly swapped box, starting from the
                                // origin of the new appearance.
                                rubberStampAnnotation.Appearance.Normal.Graphics.DrawImage(imageStampBitmap, new RectangleF(0, 0, (float)stampBounds.Width, (float)stampBounds.Height));

                                if (!string.IsNullOrEmpty(annotation.Author))
                                {
                                    rubberStampAnnotation.Author = annotation.Author;
                                }

                                if (!string.IsNullOrEmpty(annotation.Text))
                                {
                                    rubberStampAnnotation.Text = annotation.Text;
                                }

                                rubberStampAnnotation.ModifiedDate = annotation.ModifiedDate;
                                if (annotation.Comments?.Count > 0)
                                {
                                    foreach (Comment comment in annotation.Comments)
                                    {
                                        rubberStampAnnotation.Comments.Add(SaveComments(comment));
                                    }
                                }

                                if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                                {
                                    rubberStampAnnotation.Flatten = true;
                                }

                                // A hidden stamp ends up with Flatten false, even though the check
                                // above could not have set it to true.
                                if (annotation.Hidden)
                                {
                                    rubberStampAnnotation.Flatten = false;
                                }

                                // The replacement goes in at the old annotation's index, so its
                                // place in the page's annotation order is kept. The index must be
                                // read before Remove shifts the list.
                                int index = loadedPage.Annotations.IndexOf(loadedStampPdfAnnotation);
                                loadedPage.Annotations.Remove(loadedStampPdfAnnotation);
                                loadedPage.Annotations.Insert(index, rubberStampAnnotation);
                                // Marks the stamp as already on the page, so the tail skips its
                                // Add call. pdfAnnotation now points at the replacement.
                                isStampAnnotation = true;
                                pdfAnnotation = rubberStampAnnotation;
                            }
                        }
                    }

                    break;
                // The four text markup kinds share one path. The viewer's type picks the bounds
                // list and the PDF markup type, and Highlight is the starting value.
                case HighlightAnnotation or StrikeOutAnnotation or UnderlineAnnotation or SquigglyAnnotation:
                    List<RectF> annotationBounds = new List<RectF>();
                    PdfTextMarkupAnnotationType type = PdfTextMarkupAnnotationType.Highlight;
                    if (annotation is HighlightAnnotation highlight)
                    {
                        annotationBounds = highlight.TextBoundsCollection;
                        type = PdfTextMarkupAnnotationType.Highlight;
                    }
                    else if (annotation is StrikeOutAnnotation strikeOut)
                    {
                        annotationBounds = strikeOut.TextBoundsCollection;
                        type = PdfTextMarkupAnnotationType.StrikeOut;
                    }
                    else if (annotation is UnderlineAnnotation underline)
                    {
                        annotationBounds = underline.TextBoundsCollection;
                        type = PdfTextMarkupAnnotationType.Underline;
                    }
                    else if (annotation is SquigglyAnnotation squiggly)
                    {
                        annotationBounds = squiggly.TextBoundsCollection;
                        type = PdfTextMarkupAnnotationType.Squiggly;
                    }

                    if (pdfAnnotation == null)
                    {
                        PdfTextMarkupAnnotation textMarkupAnnotation = new PdfTextMarkupAnnotation();
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            textMarkupAnnotation.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            textMarkupAnnotation.Text = annotation.Text;
                        }

                        textMarkupAnnotation.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                textMarkupAnnotation.Comments.Add(SaveComments(comment));
                            }
                        }

                        List<RectangleF> bounds = new List<RectangleF>();
                        // Each rectangle in TextBoundsCollection is converted on its own with the
                        // page size and rotation, giving one PDF rectangle per entry.
                        foreach (RectF annotBounds in annotationBounds)
                        {
                            Point? point = new Point(annotBounds.X, annotBounds.Y);
                            RectF? rect = new RectF((float)point.Value.X, (float)point.Value.Y, annotBounds.Width, annotBounds.Height);
                            var bound = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, rect.Value);
                            bounds.Add(new RectangleF((float)bound.X, (float)bound.Y, (float)bound.Width, (float)bound.Height));
                        }
                        textMarkupAnnotation.BoundsCollection = bounds;
                        // The markup type is set only on a newly created annotation.
                        textMarkupAnnotation.TextMarkupAnnotationType = type;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden && (textMarkupAnnotation != null))
                        {
                            textMarkupAnnotation.Flatten = true;
                        }

                        pdfAnnotation = textMarkupAnnotation;
                    }
                    else if (pdfAnnotation is PdfLoadedTextMarkupAnnotation textMarkupAnnotation1)
                    {
                        // An existing markup from the file gets new bounds, flattening, author,
                        // text and replies, but keeps its stored markup type.
                        List<RectangleF> bounds = new List<RectangleF>();
                        foreach (RectF annotBounds in annotationBounds)
                        {
                            Point? point = new Point(annotBounds.X, annotBounds.Y);
                            RectF? rect = new RectF((float)point.Value.X, (float)point.Value.Y, annotBounds.Width, annotBounds.Height);
                            var bound = ConversionUtil.ReverseRotation(loadedPage.Size.Width, loadedPage.Size.Height, loadedPage.Rotation, rect.Value);
                            bounds.Add(new RectangleF((float)bound.X, (float)bound.Y, (float)bound.Width, (float)bound.Height));
                        }
                        textMarkupAnnotation1.BoundsCollection = bounds;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            if (textMarkupAnnotation1 != null)
                            {
                                textMarkupAnnotation1.Flatten = true;
                            }
                        }

                        if (textMarkupAnnotation1 != null)
                        {
                            ClearAllComments(textMarkupAnnotation1.Comments);
                        }

                        if (textMarkupAnnotation1 != null)
                        {
                            if (!string.IsNullOrEmpty(annotation.Author))
                            {
                                textMarkupAnnotation1.Author = annotation.Author;
                            }

                            if (!string.IsNullOrEmpty(annotation.Text))
                            {
                                textMarkupAnnotation1.Text = annotation.Text;
                            }

                            textMarkupAnnotation1.ModifiedDate = annotation.ModifiedDate;
                        }
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                textMarkupAnnotation1?.Comments.Add(SaveComments(comment));
                            }
                        }
                    }

                    break;
                case StickyNoteAnnotation sticky:
                    // Only new sticky notes are built here. A popup read from the file is updated
                    // in the shared tail instead.
                    if (pdfAnnotation == null)
                    {
                        System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.CurrentCulture;
                        // The expected date format is built from the current culture's short date
                        // pattern, then a space, then its short time pattern.
                        string stringFormatDate = provider.DateTimeFormat.ShortDatePattern + ' ' + provider.DateTimeFormat.ShortTimePattern;
                        var popup = new PdfPopupAnnotation(rectangleF);
                        popup.Icon = sticky.Icon;
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            popup.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            popup.Text = annotation.Text;
                        }

                        popup.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                popup.Comments.Add(SaveComments(comment));
                            }
                        }

                        // This value replaces the ModifiedDate set a few lines above.
                        // DateTime.ParseExact throws a FormatException when sticky.DateTime does
                        // not match that culture-dependent pattern.
                        popup.ModifiedDate = DateTime.ParseExact(sticky.DateTime, stringFormatDate, provider);
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            // A flattened note shows the Help icon instead of the icon chosen in
                            // the viewer.
                            popup.Icon = PdfPopupIcon.Help;
                            popup.Flatten = true;
                        }

                        pdfAnnotation = popup;
                    }

                    break;
                case FreeTextAnnotation freeText:
                    if (pdfAnnotation == null)
                    {
                        // Only new free text is built here. A loaded free text is handled in the
                        // tail, depending on IsEditedFromAppearance.
                        var freeTextAnnot = new PdfFreeTextAnnotation(rectangleF);
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            freeTextAnnot.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            freeTextAnnot.Text = annotation.Text;
                        }

                        freeTextAnnot.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                freeTextAnnot.Comments.Add(SaveComments(comment));
                            }
                        }

                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            freeTextAnnot.Flatten = true;
                        }

                        var border = annotation as FreeTextAnnotation;
                        // The border width is copied as given, without truncation, and MarkupText
                        // takes the same text.
                        freeTextAnnot.Border.Width = border.BorderWidth;
                        freeTextAnnot.MarkupText = freeText.Text;
                        pdfAnnotation = freeTextAnnot;
                    }

                    break;
            }

            // The shared tail runs whenever a PDF annotation exists, whether it was created above
            // or passed in unchanged.
            if (pdfAnnotation != null)
            {
                // Rubber stamps keep the bounds set when they were built, and an annotation whose
                // Bounds is still empty is left unchanged. All other annotations take rectangleF.
                if (pdfAnnotation is not PdfRubberStampAnnotation && pdfAnnotation.Bounds != RectangleF.Empty)
                {
                    pdfAnnotation.Bounds = rectangleF;
                }

                // Name and Subject, like Author, are written only when non-empty, so any existing
                // values survive an empty viewer field.
                if (!string.IsNullOrEmpty(annotation.Name))
                {
                    pdfAnnotation.Name = annotation.Name;
                }

                if (!string.IsNullOrEmpty(annotation.Author))
                {
                    pdfAnnotation.Author = annotation.Author;
                }

                if (!string.IsNullOrEmpty(annotation.Subject))
                {
                    pdfAnnotation.Subject = annotation.Subject;
                }

                // The viewer's CustomData is stored under the CustomData key on every saved
                // annotation.
                pdfAnnotation.SetValues("CustomData", annotation.CustomData);
                // Maui color channels run from 0 to 1 and are scaled to bytes by truncation, so
                // 0.5 becomes 127 and 1.0 becomes 255.
                byte alpha = (byte)(annotation.Color.Alpha * 255);
                byte red = (byte)(annotation.Color.Red * 255);
                byte green = (byte)(annotation.Color.Green * 255);
                byte blue = (byte)(annotation.Color.Blue * 255);
                // The border channels stay at 0 unless the annotation is free text, so no other
                // type supplies a border color here.
                byte borderAlpha = 0;
                byte borderRed = 0;
                byte borderGreen = 0;
                byte borderBlue = 0;
                if (annotation is FreeTextAnnotation)
                {
                    var freeTextAnnotation = (FreeTextAnnotation)annotation;
                    // The free text's text is copied here only when it was edited through the
                    // appearance.
                    if (freeTextAnnotation.IsEditedFromAppearance)
                    {
                        pdfAnnotation.Text = freeTextAnnotation.Text;
                    }

                    borderAlpha = (byte)(freeTextAnnotation.BorderColor.Alpha * 255);
                    borderRed = (byte)(freeTextAnnotation.BorderColor.Red * 255);
                    borderGreen = (byte)(freeTextAnnotation.BorderColor.Green * 255);
                    borderBlue = (byte)(freeTextAnnotation.BorderColor.Blue * 255);
                }

                // The color is skipped only when the PDF object is a loaded free text and the
                // viewer annotation is free text not edited through the appearance. Every other
                // combination gets the color.
                if (!(pdfAnnotation is PdfLoadedFreeTextAnnotation) || !(annotation is FreeTextAnnotation && !((FreeTextAnnotation)annotation).IsEditedFromAppearance))
                {
                    pdfAnnotation.Color = new PdfColor(alpha, red, green, blue);
                }

                // For text markup, TextMarkupColor is set to the color just assigned.
                if (pdfAnnotation is PdfTextMarkupAnnotation)
                {
                    ((PdfTextMarkupAnnotation)pdfAnnotation).TextMarkupColor = pdfAnnotation.Color;
                }

                // A popup loaded from the file is updated here rather than in the switch. It takes
                // the sticky note's text and icon, then author, date and rebuilt replies.
                PdfLoadedPopupAnnotation? pdfPopupAnnotation = pdfAnnotation as PdfLoadedPopupAnnotation;
                if (pdfPopupAnnotation != null)
                {
                    StickyNoteAnnotation note = (StickyNoteAnnotation)annotation;
                    if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                    {
                        pdfPopupAnnotation.Flatten = true;
                    }

                    pdfPopupAnnotation.Text = note.Text;
                    pdfPopupAnnotation.Icon = note.Icon;
                    ClearAllComments(pdfPopupAnnotation.Comments);
                    if (!string.IsNullOrEmpty(annotation.Author))
                    {
                        pdfPopupAnnotation.Author = annotation.Author;
                    }

                    if (!string.IsNullOrEmpty(annotation.Text))
                    {
                        pdfPopupAnnotation.Text = annotation.Text;
                    }

                    pdfPopupAnnotation.ModifiedDate = annotation.ModifiedDate;
                    if (annotation.Comments?.Count > 0)
                    {
                        foreach (Comment comment in annotation.Comments)
                        {
                            pdfPopupAnnotation.Comments.Add(SaveComments(comment));
                        }
                    }

                    pdfAnnotation = pdfPopupAnnotation;
                }

                // The same byte variables are reused for the fill color, so from here on alpha
                // means the fill alpha. The free text branch below tests that value.
                alpha = (byte)(annotation.FillColor.Alpha * 255);
                red = (byte)(annotation.FillColor.Red * 255);
                green = (byte)(annotation.FillColor.Green * 255);
                blue = (byte)(annotation.FillColor.Blue * 255);

                // The fill color follows the same skip rule as the main color above.
                if (!(pdfAnnotation is PdfLoadedFreeTextAnnotation) || !(annotation is FreeTextAnnotation && !((FreeTextAnnotation)annotation).IsEditedFromAppearance))
                {
                    pdfAnnotation.InnerColor = new PdfColor(alpha, red, green, blue);
                }

                // New free text gets the border color, a Helvetica font at the viewer's font size,
                // and the page's rotation.
                if (pdfAnnotation is PdfFreeTextAnnotation)
                {
                    var textAnnotation = (PdfFreeTextAnnotation)pdfAnnotation;
                    textAnnotation.BorderColor = new PdfColor(borderAlpha, borderRed, borderGreen, borderBlue);
                    var annot = (FreeTextAnnotation)annotation;
                    textAnnotation.Font = new PdfStandardFont(PdfFontFamily.Helvetica, (float)annot.FontSize);
                    textAnnotation.Rotate = loadedPage.Rotation;
                    textAnnotation.TextMarkupColor = pdfAnnotation.Color;
                    // A fully transparent fill (alpha 0) gives a transparent Color. Otherwise the
                    // free text's Color is set to InnerColor, which is the fill.
                    if (alpha == 0)
                    {
                        textAnnotation.Color = new PdfColor(Syncfusion.Drawing.Color.Transparent);
                    }
                    else
                    {
                        textAnnotation.Color = pdfAnnotation.InnerColor;
                    }
                }
                else if (pdfAnnotation is PdfLoadedFreeTextAnnotation loadedTextMarkup)
                {
                    // A loaded free text that was edited through the appearance gets font, border
                    // width, colors, flattening, author, text and rebuilt replies.
                    if (annotation is FreeTextAnnotation textAnnot && textAnnot.IsEditedFromAppearance)
                    {
                        FreeTextAnnotation editedAnnot = (FreeTextAnnotation)annotation;
                        if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                        {
                            loadedTextMarkup.Flatten = true;
                        }

                        loadedTextMarkup.Font = new PdfStandardFont(PdfFontFamily.Helvetica, (float)editedAnnot.FontSize);
                        loadedTextMarkup.Border.Width = editedAnnot.BorderWidth;
                        loadedTextMarkup.TextMarkupColor = pdfAnnotation.Color;
                        loadedTextMarkup.Color = pdfAnnotation.InnerColor;
                        loadedTextMarkup.BorderColor = new PdfColor(borderAlpha, borderRed, borderGreen, borderBlue);
                        ClearAllComments(loadedTextMarkup.Comments);
                        if (!string.IsNullOrEmpty(annotation.Author))
                        {
                            loadedTextMarkup.Author = annotation.Author;
                        }

                        if (!string.IsNullOrEmpty(annotation.Text))
                        {
                            loadedTextMarkup.Text = annotation.Text;
                        }

                        loadedTextMarkup.ModifiedDate = annotation.ModifiedDate;
                        if (annotation.Comments?.Count > 0)
                        {
                            foreach (Comment comment in annotation.Comments)
                            {
                                loadedTextMarkup.Comments.Add(SaveComments(comment));
                            }
                        }
                    }
                }

                // Opacity is applied only when it lies between 0 and 1. A value outside that range
                // leaves the PDF annotation's current opacity.
                if (annotation.Opacity >= 0 && annotation.Opacity <= 1)
                {
                    pdfAnnotation.Opacity = annotation.Opacity;
                }

                // The flags are set before the annotation is added to the page, and they replace
                // any flags it already had.
                SetAnnotationFlag(pdfAnnotation, annotation, settings);
                // Annotations read from the file are already on the page, and a rebuilt stamp was
                // inserted at its old index, so only other new objects are added here.
                if (pdfAnnotation is not PdfLoadedAnnotation && !(pdfAnnotation is PdfRubberStampAnnotation && isStampAnnotation))
                {
                    loadedPage.Annotations.Add(pdfAnnotation);
                }

                // A loaded stamp that was not rebuilt is still flattened here when saving or
                // printing, unless it is hidden.
                if (pdfAnnotation is PdfLoadedRubberStampAnnotation loadedStampPdfAnnotation)
                {
                    if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                    {
                        loadedStampPdfAnnotation.Flatten = true;
                    }
                }

                // The appearance is regenerated by default for everything except loaded stamps,
                // popups and text markup of either kind. The next two checks turn it back on for
                // popups and loaded text markup when flattening or printing.
                bool isDrawAppearence = pdfAnnotation is not PdfLoadedRubberStampAnnotation && pdfAnnotation is not PdfPopupAnnotation && pdfAnnotation is not PdfTextMarkupAnnotation && pdfAnnotation is not PdfLoadedTextMarkupAnnotation;
                var pdfPopup = pdfAnnotation as PdfPopupAnnotation;
                if (pdfPopup != null)
                {
                    if (annotation.FlattenOnSave || isPrinting)
                    {
                        // As in the sticky case, a flattened or printed popup switches to the Help
                        // icon.
                        pdfPopup.Icon = PdfPopupIcon.Help;
                        isDrawAppearence = true;
                    }
                }

                if (pdfAnnotation is PdfLoadedTextMarkupAnnotation && (annotation.FlattenOnSave || isPrinting))
                {
                    isDrawAppearence = true;
                }

                FreeTextAnnotation? freeTextAnnot = annotation as FreeTextAnnotation;
                var loadedAnnot = pdfAnnotation as PdfLoadedFreeTextAnnotation;
                // A loaded free text that was not edited through the appearance keeps its stored
                // look. When the viewer holds a dictionary, it is written back as the PDF AP
                // entry, and SetAppearance is not called.
                if (freeTextAnnot != null && loadedAnnot != null && !freeTextAnnot.IsEditedFromAppearance && freeTextAnnot.loadedAnnotation != null)
                {
                    ClearAllComments(loadedAnnot.Comments);
                    if (!string.IsNullOrEmpty(annotation.Author))
                    {
                        loadedAnnot.Author = annotation.Author;
                    }

                    loadedAnnot.ModifiedDate = annotation.ModifiedDate;
                    if (annotation.Comments?.Count > 0)
                    {
                        foreach (Comment comment in annotation.Comments)
                        {
                            loadedAnnot.Comments.Add(SaveComments(comment));
                        }
                    }

                    if (freeTextAnnot.pdfDictionary != null)
                    {
                        loadedAnnot.Dictionary["AP"] = freeTextAnnot.pdfDictionary;
                    }

                    // The flags are set again on this path, and Flatten is set explicitly both
                    // ways, so an earlier true can be turned off.
                    SetAnnotationFlag(pdfAnnotation, annotation, settings);
                    if ((annotation.FlattenOnSave || isPrinting) && !annotation.Hidden)
                    {
                        loadedAnnot.Flatten = true;
                    }
                    else
                    {
                        loadedAnnot.Flatten = false;
                    }
                }
                else if (isDrawAppearence)
                {
                    // All other annotations marked above get a freshly generated appearance.
                    pdfAnnotation.SetAppearance(true);
                }
            }

            // This can be a new object, a replacement stamp, or the one passed in.
            return pdfAnnotation;
        }

        /// <summary>
        /// Removes the first reply again and again until none remain, which works even as the
        /// indices shift after each removal. An empty collection is left unchanged. This overload
        /// takes the reply collection of annotations loaded from the file.
        /// </summary>
        private static void ClearAllComments(PdfLoadedPopupAnnotationCollection comments)
        {
            while (comments.Count > 0)
            {
                comments.Remove(comments[0]);
            }
        }

        /// <summary>
        /// Chooses the flags by precedence: not editable under settings gives Print and Locked,
        /// otherwise hidden gives Hidden, otherwise Print. A null settings skips the lock test.
        /// Sticky notes also get NoZoom and NoRotate in every case, and each call replaces all
        /// flags.
        /// </summary>
        private static void SetAnnotationFlag(PdfAnnotation pdfAnnotation, Annotation annotation, AnnotationSettings settings)
        {
            if (annotation is StickyNoteAnnotation)
            {
                if (settings != null && !settings.CanEdit(annotation))
                {
                    pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Print | PdfAnnotationFlags.NoZoom | PdfAnnotationFlags.NoRotate | PdfAnnotationFlags.Locked;
                }
                else if (annotation.Hidden)
                {
                    pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Hidden | PdfAnnotationFlags.NoZoom | PdfAnnotationFlags.NoRotate;
                }
                else
                {
                    pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Print | PdfAnnotationFlags.NoZoom | PdfAnnotationFlags.NoRotate;
                }
            }
            else if (settings != null && !settings.CanEdit(annotation))
            {
                pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Print | PdfAnnotationFlags.Locked;
            }
            else if (annotation.Hidden)
            {
                pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Hidden;
            }
            else
            {
                pdfAnnotation.AnnotationFlags = PdfAnnotationFlags.Print;
            }
        }

        /// <summary>
        /// This overload does the same first-item removal for the reply collection of annotations
        /// created in code, such as unsaved rubber stamps.
        /// </summary>
        private static void ClearAllComments(PdfPopupAnnotationCollection comments)
        {
            while (comments.Count > 0)
            {
                comments.Remove(comments[0]);
            }
        }
    }
}
