namespace Syncfusion.Maui.PdfViewer
{
#if NET10_0
    using Syncfusion.Maui.Core.Annotations;

    /// <summary>
    /// Represents the settings for annotations associated with the Pdf viewer.
    /// </summary>
    public class AnnotationSettings : BaseAnnotationSettings
    {
        /// <summary>
        /// Determines whether the specified annotation can be edited.
        /// </summary>
        internal bool CanEdit(Annotation annotation)
        {
            bool isTypeLocked = false;
            if (annotation is SquareAnnotation)
            {
                isTypeLocked = this.Square.IsLocked;
            }
            else if (annotation is CircleAnnotation)
            {
                isTypeLocked = this.Circle.IsLocked;
            }
            else if (annotation is LineAnnotation lineAnnotation)
            {
                if (lineAnnotation.LineEndingStyle == LineEndingStyle.None)
                {
                    isTypeLocked = this.Line.IsLocked;
                }
                else if (lineAnnotation.LineEndingStyle == LineEndingStyle.Open)
                {
                    isTypeLocked = this.Arrow.IsLocked;
                }
            }
            else if (annotation is InkAnnotation)
            {
                isTypeLocked = this.Ink.IsLocked;
            }
            else if (annotation is StampAnnotation)
            {
                isTypeLocked = this.Stamp.IsLocked;
            }
            else if (annotation is HighlightAnnotation)
            {
                isTypeLocked = this.Highlight.IsLocked;
            }
            else if (annotation is StrikeOutAnnotation)
            {
                isTypeLocked = this.StrikeOut.IsLocked;
            }
            else if (annotation is UnderlineAnnotation)
            {
                isTypeLocked = this.Underline.IsLocked;
            }
            else if (annotation is SquigglyAnnotation)
            {
                isTypeLocked = Squiggly.IsLocked;
            }
            else if (annotation is PolylineAnnotation)
            {
                isTypeLocked = this.Polyline.IsLocked;
            }
            else if (annotation is PolygonAnnotation)
            {
                isTypeLocked = this.Polygon.IsLocked;
            }
            else if (annotation is StickyNoteAnnotation)
            {
                isTypeLocked = this.StickyNote.IsLocked;
            }
            else if (annotation is FreeTextAnnotation)
            {
                isTypeLocked = this.FreeText.IsLocked;
            }

            bool isAnnotationLocked = false;
            if (annotation != null)
            {
                isAnnotationLocked = annotation.IsLocked;
            }

            bool isEditable = !(this.IsLocked || isTypeLocked || isAnnotationLocked);
            return isEditable;
        }

        /// <summary>
        /// Gets or sets the annotation of the author.
        /// </summary>
        public string? Author { get; set; }

        /// <summary>
        /// Gets or sets the settings for the square annotation.
        /// </summary>
        public ShapeAnnotationSettings Square { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the circle annotation settings.
        /// </summary>
        public ShapeAnnotationSettings Circle { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the line annotation settings.
        /// </summary>
        public ShapeAnnotationSettings Line { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the settings for the arrow annotation.
        /// </summary>
        public ShapeAnnotationSettings Arrow { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the settings for the polyline annotation.
        /// </summary>
        public ShapeAnnotationSettings Polyline { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the settings for the polygon annotation.
        /// </summary>
        public ShapeAnnotationSettings Polygon { get; set; } = new ShapeAnnotationSettings();

        /// <summary>
        /// Gets or sets the Ink annotation settings.
        /// </summary>
        public InkAnnotationSettings Ink { get; set; } = new InkAnnotationSettings();

        /// <summary>
        /// Gets or sets the settings for the stamp annotation.
        /// </summary>
        public StampAnnotationSettings Stamp { get; set; } = new StampAnnotationSettings();

        /// <summary>
        /// Gets or sets a value that specifies settings for text markup annotations, specifically for the Highlight mode.
        /// </summary>
        public TextMarkupAnnotationSettings Highlight { get; set; } = new TextMarkupAnnotationSettings() { Color = Microsoft.Maui.Graphics.Color.FromArgb("#FFF3F500"), };

        /// <summary>
        /// Gets or sets a value that specifies settings for text markup annotations, specifically for the StrikeOut mode.
        /// </summary>
        public TextMarkupAnnotationSettings StrikeOut { get; set; } = new TextMarkupAnnotationSettings() { Color = Microsoft.Maui.Graphics.Colors.Red };

        /// <summary>
        /// Gets or sets a value that specifies settings for text markup annotations, specifically for the Underline mode.
        /// </summary>
        public TextMarkupAnnotationSettings Underline { get; set; } = new TextMarkupAnnotationSettings() { Color = Microsoft.Maui.Graphics.Colors.Red };

        /// <summary>
        /// Gets or sets a value that specifies settings for text markup annotations, specifically for the Squiggly mode.
        /// </summary>
        public TextMarkupAnnotationSettings Squiggly { get; set; } = new TextMarkupAnnotationSettings() { Color = Microsoft.Maui.Graphics.Colors.Green };

        /// <summary>
        /// Gets or sets the StickyNote annotation settings.
        /// </summary>
        public StickyNoteAnnotationSettings StickyNote { get; set; } = new StickyNoteAnnotationSettings() { Color = Microsoft.Maui.Graphics.Colors.Yellow };

        /// <summary>
        /// Gets or sets the InkEraser annotation settings.
        /// </summary>
        public InkEraserSettings InkEraser { get; set; } = new InkEraserSettings() { Thickness = 40 };

        /// <summary>
        /// Gets or sets the settings related to free text annotations.
        /// </summary>
        public FreeTextAnnotationSettings FreeText { get; set; } = new FreeTextAnnotationSettings();

        /// <summary>
        /// Gets or sets the settings of the selector shown around the selected annotation.
        /// </summary>
        public AnnotationSelectorSettings Selector { get; set; } = new AnnotationSelectorSettings();
    }
#endif
}
