using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a command for editing a property value of an annotation in the PDF viewer.
    /// </summary>
    internal class AnnotationEditCommand : IChangeCommand
    {
        #region Fields

        /// <summary>
        /// Name of the property that is being edited.
        /// </summary>
        string? propertyName;

        /// <summary>
        /// Current annotation.
        /// </summary>
        Annotation? annotation;

        /// <summary>
        /// The old value of the property before the edit.
        /// </summary>
        object? oldValue;

        /// <summary>
        /// The new value of the property after the edit.
        /// </summary>
        object? newValue;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationEditCommand"/> class.
        /// </summary>
        /// <param name="annotation">The annotation associated with the command.</param>
        /// <param name="propertyName">The name of the property to edit.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        public AnnotationEditCommand(Annotation? annotation, string propertyName, object? oldValue, object? newValue)
        {
            // The annotation may be null, in which case Undo and Redo change nothing.
            this.annotation = annotation;
            this.propertyName = propertyName;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
        #endregion

        #region IChangeCommand

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Redo()
        {
            // A null new value is skipped, so a change to null cannot be redone. Likewise, Undo
            // cannot restore a null old value.
            if (this.newValue != null)
            {
                this.SetPropertyValue(this.newValue);
            }
        }

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Undo()
        {
            if (this.oldValue != null)
            {
                this.SetPropertyValue(this.oldValue);
            }
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// Sets the value of a property on the associated annotation using reflection.
        /// </summary>
        /// <param name="propertyValue">The value to set.</param>
        [RequiresUnreferencedCode("The SetPropertyValue method is not trim compatible")]
        internal void SetPropertyValue(object propertyValue)
        {
            if (this.annotation != null)
            {
                // Each named branch unboxes to the exact property type: Bounds needs a boxed RectF
                // and BorderWidth a boxed float. Any other boxed type throws InvalidCastException.
                if (this.propertyName == "Bounds")
                {
                    // Explicitly cast the boxed value back to RectF
                    RectF rect = (RectF)propertyValue;
                    // An annotation type that is not listed here ignores a Bounds change. It does
                    // not fall through to the reflection path.
                    if (this.annotation is InkAnnotation ink)
                    {
                        ink.Bounds = rect;
                    }
                    else if (this.annotation is ShapeAnnotation shape)
                    {
                        shape.Bounds = rect;
                    }
                    else if (this.annotation is StampAnnotation stamp)
                    {
                        stamp.Bounds = rect;
                    }
                    else if (this.annotation is StickyNoteAnnotation note)
                    {
                        note.Bounds = rect;
                    }
                    else if (this.annotation is FreeTextAnnotation freeText)
                    {
                        freeText.Bounds = rect;
                    }
                }
                else if (this.propertyName == "FillColor")
                {
                    if (this.annotation is ShapeAnnotation shape)
                    {
                        shape.FillColor = (Color)propertyValue;
                    }
                    else if (this.annotation is FreeTextAnnotation freeText)
                    {
                        freeText.FillColor = (Color)propertyValue;
                    }
                }
                else if (this.propertyName == "BorderWidth")
                {
                    if (this.annotation is ShapeAnnotation shape)
                    {
                        shape.BorderWidth = (float)propertyValue;
                    }
                    else if (this.annotation is InkAnnotation ink)
                    {
                        ink.BorderWidth = (float)propertyValue;
                    }
                    else if (this.annotation is FreeTextAnnotation freeText)
                    {
                        freeText.BorderWidth = (float)propertyValue;
                    }
                }
                else if (this.propertyName == "Text")
                {
                    if (this.annotation is FreeTextAnnotation freeText)
                    {
                        freeText.Text = (string)propertyValue;
                    }
                    else if (this.annotation is StickyNoteAnnotation sticky)
                    {
                        sticky.Text = (string)propertyValue;
                    }
                }
                else if (this.propertyName == "FontSize")
                {
                    // FontSize is applied only when the value is a boxed double. A boxed float or
                    // int is silently ignored.
                    if (this.annotation is FreeTextAnnotation freeText && propertyValue is double)
                    {
                        double size = (double)propertyValue;
                        freeText.FontSize = (float)size;
                    }
                }
                else if (this.propertyName == "BorderColor")
                {
                    if (this.annotation is FreeTextAnnotation freeText)
                    {
                        freeText.BorderColor = (Color)propertyValue;
                    }
                }
                else
                {
                    // Any other name is set by reflection on the runtime type. An unknown property
                    // name is silently ignored, while a value of the wrong type makes SetValue
                    // throw.
                    if (!string.IsNullOrEmpty(this.propertyName))
                    {
                        this.annotation?.GetType()?.GetProperty(this.propertyName!)?.SetValue(this.annotation, propertyValue);
                    }
                }
            }
        }
        #endregion
    }
}
