using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.PdfViewer.Annotations;
using Syncfusion.Maui.Core.Annotations;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a custom view for text markup annotations (e.g., highlight, underline, strikeout, squiggly) in the PDF Viewer.
    /// Handles rendering and interaction for text markup annotations, supporting zoom-aware updates.
    /// </summary>
    internal class TextMarkupAnnotationView : TextMarkupView, IAnnotationView
    {
        #region Fields
        /// <summary>
        /// Null when no settings are supplied. SelectorColor then returns transparent, and the
        /// page-size multiplier falls back to AnnotationConstants.
        /// </summary>
        AnnotationSettings? annotationSettings;
        /// <summary>
        /// When null, ZoomFactor falls back to the base class value.
        /// </summary>
        ViewportManager? viewportManager;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the annotation object associated with this view.
        /// </summary>
        /// <value>The <see cref="Annotation"/> object representing the text markup annotation.</value>
        public Annotation? Annotation { get; set; }

        /// <summary>
        /// Gets the current zoom factor for the annotation view.
        /// Overrides the base <see cref="TextMarkupView.ZoomFactor"/> property to provide zoom functionality.
        /// This property determines the scaling level applied to the annotation and its graphical elements.
        /// </summary>
        /// <value>A <see cref="double"/> representing the zoom factor.</value>
        /// <remarks>
        /// - If there is no active <see cref="ViewportManager"/> (i.e., viewportManager is null), the value from the base class is returned.
        /// - The zoom factor is typically set by user interactions (such as zooming in/out in the annotation layer).
        /// - This property is used by various drawing/rendering methods to ensure all annotation visuals are scaled properly.
        /// </remarks>
        internal override double ZoomFactor { get => this.viewportManager == null ? base.ZoomFactor : viewportManager.ZoomFactor; }

        /// <inheritdoc/>
        internal override Color SelectorColor => this.annotationSettings == null ? Colors.Transparent : (this.annotationSettings.CanEdit(Annotation!) ? this.annotationSettings.Selector.Color : this.annotationSettings.Selector.LockedColor);

        /// <inheritdoc/>
        internal override int OriginalZIndex => this.Annotation!.ZOrder;

        /// <inheritdoc/>
        internal override float Opacity => this.Annotation!.Opacity;

        /// <summary>
        /// Gets or sets the list of bounding rectangles for each child element in the annotation view.
        /// These rectangles correspond to the locations and dimensions where each child (such as a highlight rectangle, underline, or squiggly path) is drawn.
        /// </summary>
        /// <value>
        /// A list of <see cref="Rect"/> objects, each representing the layout bounds (position and size) of a child element in the annotation's layout.
        /// </value>
        internal List<Rect> ChildPlacedPageBounds { get; set; } = new List<Rect>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TextMarkupAnnotationView"/> class.
        /// </summary>
        /// <param name="textMarkupAnnotation">The annotation object associated with this view.</param>
        /// <param name="annotationSettings">The annotation style settings.</param>
        /// <param name="manager">An instance of the <see cref="ViewportManager"/> for handling zoom operations on the annotation view.</param>
        internal TextMarkupAnnotationView(Annotation textMarkupAnnotation, AnnotationSettings? annotationSettings, ViewportManager? manager)
        {
            // Set before DrawMarkupAnnotations, which reads ZoomFactor through this manager.
            // Assigning it later would lay out the children at the base zoom.
            this.viewportManager = manager;
            // Anchored at the top-left so that scaling and rotation of this view pivot on its
            // layout origin, not its centre.
            this.AnchorX = 0;
            this.AnchorY = 0;
            // Must be assigned before SetAutomationId, which dereferences Annotation.
            Annotation = textMarkupAnnotation;
            this.SetAutomationId();
            // Must be assigned before drawing, because DrawMarkupAnnotations reads
            // PageSizeMultiplier from it.
            this.annotationSettings = annotationSettings;
            DrawMarkupAnnotations(textMarkupAnnotation);
        }
        #endregion

        #region Public methods
        /// <inheritdoc/>
        public void SetAutomationId()
        {
            // An id that is already assigned is kept. Only an empty one is derived from the
            // annotation type.
            if (string.IsNullOrEmpty(this.AutomationId))
            {
                // The type name loses its namespace prefix, e.g.
                // Syncfusion.Maui.PdfViewer.HighlightAnnotation becomes HighlightAnnotation.
                this.AutomationId = this.Annotation!.GetType().ToString().Replace("Syncfusion.Maui.PdfViewer.", string.Empty);
            }
        }

        /// <summary>
        /// Preserves the visual clarity and sharpness of squiggly annotations when zooming in the PDF Viewer.
        /// This method adjusts the stroke thickness of the graphical elements (Path shapes) within the current annotation view,
        /// ensuring that the squiggly markings remain smooth and visually consistent regardless of the zoom factor.
        /// </summary>
        internal void PreserveSquigglyQualityOnZoom()
        {
            // Below 2x zoom the paths are left as drawn.
            if (ZoomFactor < 2)
            {
                return;
            }

            // Only squiggly paths are adjusted. Highlights, underlines and strikeouts are
            // untouched.
            if (Annotation is SquigglyAnnotation)
            {
                foreach (var children in this.Children)
                {
                    if (children is Path path)
                    {
                        ViewUtils.PreserveQualityOnZoom(path, ZoomFactor);
                    }
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Draws the graphical representation of text markup annotations, including highlight, underline, strikeout, or squiggly effects.
        /// Calculates the bounding box and text bounds for the annotation, accounts for page rotation and zoom level,
        /// and creates the appropriate visual elements (Path or Line) to display the annotation on the canvas.
        /// Newly created annotation visuals are added to the layout, and their placement coordinates are stored for hit testing and overlay positioning.
        /// </summary>
        /// <param name="textMarkupAnnotation">An instance of the annotation (highlight, underline, strikeout, or squiggly) to draw.</param>
        /// <remarks>
        /// The method determines the annotation type and extracts the corresponding text bounds and rotation for accurate rendering.
        /// It applies stroke thickness and color settings based on the annotation type, and ensures correct placement by translating and scaling coordinates according to the current zoom factor and rotation.
        /// All created visuals are added as children to the layout and their placement rectangles are stored in <c>ChildPlacedPageBounds</c> for subsequent interactions (like editing, tapping, or overlay positioning).
        /// </remarks>
        internal void DrawMarkupAnnotations(Annotation textMarkupAnnotation)
        {
            // A zoom at or below 1 is clamped to 1, so coordinates are enlarged when zoomed in but
            // never shrunk when zoomed out.
            double magnificationFactor = 1;
            if (ZoomFactor > 1)
            {
                magnificationFactor = ZoomFactor;
            }

            // Define bounding rectangle for the markup annotation.
            Rect rect = textMarkupAnnotation.BoundingBox;
            // Scales PDF units to view units. It comes from the settings when they exist,
            // otherwise from the shared constant.
            double multiplyber = annotationSettings != null ? annotationSettings.PageSizeMultiplier : AnnotationConstants.PageSizeMultiplier;

            // The X/Y margin is divided and then multiplied by the zoom, so it stays a fixed
            // offset in view units. The width/height margins grow with the zoom. E.g. X = 100,
            // multiplier 1, zoom 2, margin 4: X = (100 - 2) * 2 = 196 and Width = (W + 8) * 2.
            Rect pageBounds = new((((rect.X * multiplyber) - (AnnotationConstants.SelectionBorderMargin / magnificationFactor)) * magnificationFactor),
                                    ((rect.Y * multiplyber) - (AnnotationConstants.SelectionBorderMargin / magnificationFactor)) * magnificationFactor,
                                    ((rect.Width * multiplyber) + 2 * AnnotationConstants.SelectionBorderMargin) * magnificationFactor,
                                    ((rect.Height * multiplyber) + 2 * AnnotationConstants.SelectionBorderMargin) * magnificationFactor);

            // Retrieve color, opacity and annotation type.
            var color = textMarkupAnnotation.Color;
            var opacity = textMarkupAnnotation.Opacity;
            // This default is kept when the annotation is none of the four markup types. The
            // bounds collection then stays empty and nothing is drawn.
            TextMarkupAnnotationType annotationType = TextMarkupAnnotationType.Highlight;

            // Fetch unrotated text bounds collection and current annotation rotation.
            List<RectF> textBoundsCollection = new List<RectF>();
            Syncfusion.Pdf.PdfPageRotateAngle rotation = Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle0;

            // Identify annotation type and extract appropriate text bounds and rotation.
            if (textMarkupAnnotation as HighlightAnnotation is HighlightAnnotation highlightAnnotation)
            {
                textBoundsCollection = highlightAnnotation.TextBoundsCollection;
                rotation = highlightAnnotation.Rotation;
                annotationType = TextMarkupAnnotationType.Highlight;
            }
            else if (textMarkupAnnotation as UnderlineAnnotation is UnderlineAnnotation underline)
            {
                textBoundsCollection = underline.TextBoundsCollection;
                rotation = underline.Rotation;
                annotationType = TextMarkupAnnotationType.Underline;
            }
            else if (textMarkupAnnotation as StrikeOutAnnotation is StrikeOutAnnotation strikeOutAnnotation)
            {
                textBoundsCollection = strikeOutAnnotation.TextBoundsCollection;
                rotation = strikeOutAnnotation.Rotation;
                annotationType = TextMarkupAnnotationType.StrikeOut;
            }
            else if (textMarkupAnnotation as SquigglyAnnotation is SquigglyAnnotation squigglyAnnotation)
            {
                textBoundsCollection = squigglyAnnotation.TextBoundsCollection;
                rotation = squigglyAnnotation.Rotation;
                annotationType = TextMarkupAnnotationType.Squiggly;
            }

            // Each text bound adds exactly one child and one ChildPlacedPageBounds entry, so the
            // two lists stay index-aligned. Existing entries are not cleared, so calling this
            // again appends duplicates.
            for (int i = 0; i < textBoundsCollection.Count; i++)
            {
                // Determine annotation stroke thickness based on rotation (vertical or horizontal element).
                double annotationStrokeThickness = 0;
                RectF lineBounds = textBoundsCollection[i];

                // Scaling of the text bounds by multiplyber and magnificationFactor
                lineBounds = (RectF)new Rect(lineBounds.X * multiplyber * magnificationFactor,
                lineBounds.Y * multiplyber * magnificationFactor,
                lineBounds.Width * multiplyber * magnificationFactor,
                lineBounds.Height * multiplyber * magnificationFactor);

                // The stroke is 5% of the line's thickness across its reading direction: height
                // for 0/180, width for 90/270. lineBounds already includes the multiplier, and it
                // is applied again here. E.g. a scaled height of 20 with multiplier 1 gives 1.0.
                if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle0 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle180)
                {
                    annotationStrokeThickness = lineBounds.Height * multiplyber * 0.05;
                }
                else
                {
                    annotationStrokeThickness = lineBounds.Width * multiplyber * 0.05;
                }

                // Transform the text bounds collection to account for annotation shape and rotation.
                Rect transformedLineBounds = GetTransformedBounds(lineBounds, pageBounds, annotationType, rotation, annotationStrokeThickness);
                if (annotationType == TextMarkupAnnotationType.Highlight)
                {
                    // Create and position a highlight path.
                    Path highlightAnnotationView = CreateHighlightPath(color, opacity);

                    // Assign the calculated position to the highlight annotation view.
                    SetLayoutBounds(highlightAnnotationView, transformedLineBounds);

                    // Add the highlight annotation view to the children collection within the custom view.
                    Children.Add(highlightAnnotationView);
                }
                else if (annotationType == TextMarkupAnnotationType.Underline)
                {
                    // Adjust bounds to account for the underline stroke thickness.
                    if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270)
                    {
                        // Extends the line along its length by half a stroke. Lines at 90/270 run
                        // vertically, so their height grows instead of their width.
                        transformedLineBounds.Height += annotationStrokeThickness / 2;
                    }
                    else
                    {
                        transformedLineBounds.Width += annotationStrokeThickness / 2;
                    }

                    Line underline = CreateUnderline(color, opacity, annotationStrokeThickness, transformedLineBounds, rotation);

                    // Assign the calculated position to the underline annotation view.
                    SetLayoutBounds(underline, transformedLineBounds);

                    // Add the underline to the children collection.
                    Children.Add(underline);
                }
                else if (annotationType == TextMarkupAnnotationType.StrikeOut)
                {
                    // Uses the same half-stroke extension as the underline.
                    if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270)
                    {
                        transformedLineBounds.Height += annotationStrokeThickness / 2;
                    }
                    else
                    {
                        transformedLineBounds.Width += annotationStrokeThickness / 2;
                    }

                    // Create and position a strikeout line.
                    Line strikeOut = CreateStrikeoutLine(color, opacity, annotationStrokeThickness, transformedLineBounds, rotation);

                    // Assign the calculated position to the strikeout annotation view.
                    SetLayoutBounds(strikeOut, transformedLineBounds);

                    // Add the strikeout line to the children collection.
                    Children.Add(strikeOut);
                }
                else if (annotationType == TextMarkupAnnotationType.Squiggly)
                {
                    // Create and position a squiggly path.
                    Path squiggly = CreateSquigglyPath(color, opacity, transformedLineBounds, rotation);

                    // Assign the calculated position to the squiggly annotation view.
                    SetLayoutBounds(squiggly, transformedLineBounds);

                    // Add the squiggly line to the children collection.
                    Children.Add(squiggly);
                }

                // Stored without zoom but still scaled by the multiplier, so hit tests must
                // compare in this unzoomed space. E.g. a scaled X of 200 at zoom 2 is stored as
                // 100.
                lineBounds = (RectF)new Rect(lineBounds.X / magnificationFactor,
                lineBounds.Y / magnificationFactor,
                lineBounds.Width / magnificationFactor,
                lineBounds.Height / magnificationFactor);
                ChildPlacedPageBounds.Add(lineBounds);
            }
        }

        /// <summary>
        /// Computes the transformed bounds of the annotation based on its rotation, annotation type, and stroke thickness.
        /// The returned rectangle is rotated according to the annotation's rotation, ensuring its position matches the rendered text area.
        /// </summary>
        /// <param name="lineBounds">Bounds of the line or shape used before transformation.</param>
        /// <param name="annotationBounds">Bounding rectangle of the parent annotation.</param>
        /// <param name="annotationType">Type of the text markup annotation (highlight, underline, etc.).</param>
        /// <param name="rotation">The rotation angle applied to the PDF page or annotation.</param>
        /// <param name="annotationStrokeThickness">Stroke thickness of the annotation, used to offset positions for underline, strikeout, or squiggly types.</param>
        /// <returns>The transformed <see cref="Rect"/> representing the final position and size of the annotation.</returns>
        private Rect GetTransformedBounds(Rect lineBounds, Rect annotationBounds, TextMarkupAnnotationType annotationType,
            Syncfusion.Pdf.PdfPageRotateAngle rotation, double annotationStrokeThickness)
        {
            // Makes the line bounds relative to pageBounds, whose origin already includes the
            // selection margin, so children are placed inside this view's layout.
            Rect markupLineBounds = new(lineBounds.X - annotationBounds.X, lineBounds.Y - annotationBounds.Y, lineBounds.Width, lineBounds.Height);
            if (annotationType == TextMarkupAnnotationType.Squiggly)
            {
                // Squiggly paths are built horizontally and rotated afterwards, so their 90/270
                // bounds are first swapped to the unrotated shape.
                markupLineBounds = GetZeroDegreeSquigglyPosition(markupLineBounds, rotation);
            }

            return GetRotatedTextMarkUpPosition(markupLineBounds, annotationType, rotation, annotationStrokeThickness);
        }

        /// <summary>
        /// Creates a Path object representing a highlight annotation.
        /// This method applies the specified color and opacity
        /// to the Path to simulate a highlight effect.
        /// </summary>
        /// <param name="color">The color used to fill the highlight annotation.</param>
        /// <param name="opacity">The opacity level (0.0 to 1.0) applied to the highlight effect.</param>
        /// <returns>
        /// A <see cref="Path"/> instance representing the highlight annotation, filled with the specified color and opacity.
        /// </returns>
        private Path CreateHighlightPath(Microsoft.Maui.Graphics.Color color, double opacity)
        {
            Path highlightAnnotationView = new();

            // Set the fill color and opacity for the highlight annotation view.
            Microsoft.Maui.Graphics.Color annotationColor = color.MultiplyAlpha((float)opacity * 0.3f);
            // Alpha is opacity times 0.3, applied on top of the color's own alpha. E.g. opacity
            // 0.5 gives 15% of the color's alpha.
            highlightAnnotationView.Fill = annotationColor;
            // The path has no geometry, so BackgroundColor paints the layout rectangle. Fill alone
            // would show nothing.
            highlightAnnotationView.BackgroundColor = annotationColor;

            return highlightAnnotationView;
        }

        /// <summary>
        /// Creates a Line object representing an underline annotation.
        /// This method draws a horizontal or vertical line based on the provided position and rotation to simulate an underline effect for annotations.
        /// </summary>
        /// <param name="color">The color to apply to the underline.</param>
        /// <param name="opacity">The opacity level (0.0 to 1.0) to apply to the underline.</param>
        /// <param name="strokeThickness">The stroke thickness of the underline.</param>
        /// <param name="bounds">The bounds within which the underline should be drawn.</param>
        /// <param name="rotation">The rotation value (in degrees) to apply to the underline.</param>
        /// <returns>
        /// A <see cref="Line"/> instance representing the underline annotation, filled with the specified color and rotation.
        /// </returns>
        private Line CreateUnderline(Microsoft.Maui.Graphics.Color color, double opacity, double strokeThickness, Rect bounds, Syncfusion.Pdf.PdfPageRotateAngle rotation)
        {
            Line underline = new Line();

            // Set the underline options
            if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle0)
            {
                // At 0° the underline sits at the bottom of its bounds. 180° moves it to the top,
                // 90° to the left and 270° to the right.
                underline.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.End;
            }
            else if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle180)
            {
                underline.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
            }
            else if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90)
            {
                underline.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
            }
            else
            {
                underline.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End;
            }

            // Set the fill color and opacity for the underline annotation view.
            Microsoft.Maui.Graphics.Color annotationColor = color.MultiplyAlpha((float)opacity);
            underline.BackgroundColor = annotationColor;

            underline.Fill = annotationColor;
            underline.Stroke = annotationColor;
            // Clamped to at least 0.5 so that thin lines still show a visible stroke.
            underline.StrokeThickness = Math.Max(0.5, strokeThickness);

            return underline;
        }

        /// <summary>
        /// Creates a Line object representing a strikeout annotation.
        /// This method draws a strikeout line for text annotations so the specified bounds to visually indicate deleted or revised text.
        /// </summary>
        /// <param name="color">The color to apply to the strikeout line.</param>
        /// <param name="opacity">The opacity level (0.0 to 1.0) to apply to the strikeout line.</param>
        /// <param name="strokeThickness">The stroke thickness of the strikeout line.</param>
        /// <param name="bounds">The bounds within which the strikeout line should be drawn.</param>
        /// <param name="rotation">The rotation value (in degrees) to apply to the strikeout line.</param>
        /// <returns>
        /// A <see cref="Line"/> instance representing the strikeout annotation, filled with the specified color and rotation.
        /// </returns>
        private Line CreateStrikeoutLine(Microsoft.Maui.Graphics.Color color, double opacity, double strokeThickness, Rect bounds, Syncfusion.Pdf.PdfPageRotateAngle rotation)
        {
            Line strikeOut = new Line();

            // Set the strikeout options
            if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle0 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle180)
            {
                // The strikeout is centred across the line: vertically for 0/180, horizontally for
                // 90/270.
                strikeOut.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            }
            else
            {
                strikeOut.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            }

            // Set the fill color and opacity for the strikeout annotation view.
            Microsoft.Maui.Graphics.Color annotationColor = color.MultiplyAlpha((float)opacity);
            strikeOut.BackgroundColor = annotationColor;
            strikeOut.Fill = annotationColor;
            strikeOut.Stroke = annotationColor;
            // Uses the same 0.5 minimum as the underline.
            strikeOut.StrokeThickness = Math.Max(0.5, strokeThickness);
            return strikeOut;
        }

        /// <summary>
        /// Creates a Path object representing a squiggly annotation.
        /// This method draws a zigzag pattern for squiggly annotations so the specified bounds to visually indicate document changes.
        /// </summary>
        /// <param name="color">The color to apply to the squiggly annotation.</param>
        /// <param name="opacity">The opacity level (0.0 to 1.0) to apply to the squiggly annotation.</param>
        /// <param name="bounds">The bounds within which the squiggly path should be drawn.</param>
        /// <param name="rotation">The rotation value (in degrees) to apply to the squiggly path.</param>
        /// <returns>
        /// A <see cref="Path"/> instance representing the squiggly annotation, filled with the specified color and rotation.
        /// </returns>
        internal Path CreateSquigglyPath(Microsoft.Maui.Graphics.Color color, double opacity, Rect bounds, Syncfusion.Pdf.PdfPageRotateAngle rotation)
        {
            // Same clamp as in DrawMarkupAnnotations: a zoom below 1 uses 1.
            double magnificationFactor = 1;
            if (ZoomFactor >= 1)
            {
                magnificationFactor = ZoomFactor;
            }
            else
            {
                magnificationFactor = 1;
            }

            // The wave starts 0.13·height in from the left and the top, so its peaks reach y = 0
            // instead of going negative. GetRotatedTextMarkUpPosition subtracts the same offset.
            var squiggly = this.GetSquigglyGeometry(new Point((bounds.Height * 0.13), (bounds.Height * 0.13)), new Point((bounds.Height * 0.13) + bounds.Width, bounds.Height * 0.13), bounds.Height);
            squiggly.Stroke = color.MultiplyAlpha((float)opacity);
            // Scales the Path's stroke width with the zoom, e.g. the default 1 becomes 3 at zoom
            // 3.
            squiggly.StrokeThickness *= magnificationFactor;

            // Update the rotation.
            if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270)
            {
                // Rotation pivots on the top-left corner. GetRotatedTextMarkUpPosition moves that
                // corner so the rotated wave lands on the text.
                squiggly.AnchorX = 0;
                squiggly.AnchorY = 0;
                // Paths at 0 and 180 are not rotated. For 180 only the position differs.
                squiggly.Rotation = ConversionUtil.ConvertPdfRotateAngleToDouble(rotation);
            }

            return squiggly;
        }

        /// <summary>
        /// Sets the layout bounds for the specified view within its parent container.
        /// </summary>
        /// <param name="view">The view element whose bounds are to be set.</param>
        /// <param name="bounds">The rectangle describing the desired bounds for the view. Coordinates are relative to the parent container.</param>
        private void SetLayoutBounds(View view, in Rect bounds)
        {
            AbsoluteLayout.SetLayoutBounds(view, bounds);
        }

        /// <summary>
        /// Adjusts the bounding rectangle of a squiggly annotation depending on the rotation of the PDF page to ensure it is correctly rendered at zero degrees.
        /// </summary>
        /// <param name="squigglyRect">The   original bounding rectangle of the squiggly annotation, based on rotated valued as per markup rotation.</param>
        /// <param name="rotation">The rotation angle of the PDF page, which indicates how the annotation should be transformed.</param>
        /// <returns>
        /// A new <see cref="Rect"/> instance representing the adjusted bounds for the squiggly annotation,
        /// ready for rendering at 0 degree rotation.
        /// </returns>
        private Rect GetZeroDegreeSquigglyPosition(Rect squigglyRect, Syncfusion.Pdf.PdfPageRotateAngle rotation)
        {
            Rect rect = squigglyRect;
            // For 90/270 the vertical line is swapped to its horizontal equivalent. E.g. (x 10, y
            // 40, w 12, h 300) becomes (x 40, y 10, w 300, h 12).
            if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270 || rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90)
            {
                rect.X = squigglyRect.Y;
                rect.Y = squigglyRect.X;
                rect.Width = squigglyRect.Height;
                rect.Height = squigglyRect.Width;
            }

            return rect;
        }

        /// <summary>
        /// Adjusts the position of an annotation rectangle to reflect the correct layout after rotation in the PDF viewer.
        /// This method recalculates the bounds of the annotation (e.g., highlight, underline, strikeout, squiggly) based on its type and the rotation of the PDF page.
        /// </summary>
        /// <param name="annotationPosition">The original rectangle representing the annotation's position and size.</param>
        /// <param name="annotationType">The type of the text markup annotation (highlight, underline, strikeout, or squiggly).</param>
        /// <param name="rotation">The rotation angle of the PDF page, which determines how the annotation should be repositioned.</param>
        /// <param name="annotationStrokeThickness">The stroke thickness of the annotation, which can be used to fine-tune positioning.</param>
        /// <returns>
        /// A new <see cref="Rect"/> instance representing the repositioned bounds of the annotation, adjusted according to the rotation.
        /// </returns>
        private Rect GetRotatedTextMarkUpPosition(Rect annotationPosition, TextMarkupAnnotationType annotationType, Syncfusion.Pdf.PdfPageRotateAngle rotation, double annotationStrokeThickness)
        {
            // Only squiggly bounds are moved. Other types are returned unchanged.
            if (annotationType == TextMarkupAnnotationType.Squiggly)
            {
                if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle0)
                {
                    // 0.13·height is the path's own start offset and wave amplitude. Shifting by
                    // it aligns the wave with the text's left edge and puts its baseline on the
                    // line's bottom edge.
                    annotationPosition.X = annotationPosition.X - (annotationPosition.Height * 0.13);
                    annotationPosition.Y = annotationPosition.Bottom - (annotationPosition.Height * 0.13);
                }
                else if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle180)
                {
                    // At 180 the line is upside down, so Y keeps the top edge and only X is
                    // corrected.
                    annotationPosition.X = annotationPosition.X - (annotationPosition.Height * 0.13);
                }
                else if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90)
                {
                    double oldPosX = annotationPosition.X;
                    // The rotated path's top-left anchor is placed from the swapped coordinates.
                    // The 0.13·height offsets keep the wave against the text edge.
                    annotationPosition.X = annotationPosition.Y + (annotationPosition.Height * 0.13);
                    annotationPosition.Y = oldPosX - (annotationPosition.Height * 0.13);
                }
                else if (rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270)
                {
                    double oldPosX = annotationPosition.X;
                    // At 270 the anchor lands on the far corner, so the line's height and width
                    // are added before the 0.13·height offset.
                    annotationPosition.X = annotationPosition.Y + annotationPosition.Height - (annotationPosition.Height * 0.13);
                    annotationPosition.Y = oldPosX + annotationPosition.Width + (annotationPosition.Height * 0.13);
                }

                return annotationPosition;
            }
            else
            {
                return annotationPosition;
            }
        }

        /// <summary>
        /// Creates a squiggly line geometry between two points with a specified height.
        /// </summary>
        /// <param name="startPoint">The starting point of the squiggly line.</param>
        /// <param name="endPoint">The ending point of the squiggly line.</param>
        /// <param name="height">The height of the squiggle.</param>
        /// <returns>Path geometry representing the squiggly line.</returns>
        private Path GetSquigglyGeometry(Point startPoint, Point endPoint, double height)
        {
            // Calculate the length of the straight portion of the squiggly line
            double deltaX = startPoint.X - endPoint.X;
            double deltaY = startPoint.Y - endPoint.Y;
            // Callers pass a horizontal pair of points, so the length equals the bounds width.
            double length = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));

            // Calculate the starting point of the squiggly line
            double x = startPoint.X;
            double y = startPoint.Y;

            // Create the squiggly line geometry
            var sqr = new Microsoft.Maui.Controls.Shapes.PathGeometry();
            PathFigure pf = new PathFigure();
            pf.StartPoint = startPoint;
            // Left open so the zigzag is only stroked and its ends are not joined.
            pf.IsClosed = false;

            LineSegment ls;
            bool isUp = false;
            // The step and the amplitude are both 0.13·height, which gives 45° zigzags. E.g. a
            // height of 10 gives steps of 1.3.
            double segment = height * 0.13;
            var path = new Path();
            // The loop alternates points between y - step and y, starting upward. A final partial
            // step is dropped, so the wave can end up to one step short. E.g. a width of 50 with a
            // step of 1.3 gives 38 segments ending at x + 49.4.
            List<Point> points = new List<Point>();
            // Draw the squiggly line
            for (double i = 0; i + segment < length; i += segment)
            {
                if (isUp)
                {
                    ls = new LineSegment();
                    ls.Point = new Point(x + i + segment, y);
                }
                else
                {
                    ls = new LineSegment();
                    ls.Point = new Point(x + i + segment, y - segment);
                }

                points.Add(new Point(ls.Point.X, ls.Point.Y));
                isUp = !isUp;
                pf.Segments.Add(ls);
            }

            sqr.Figures.Add(pf);
            path.Data = sqr;
            return path;
        }

        #endregion
    }
}
