using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a command for adding or removing an annotation from the PDF viewer adapter.
    /// </summary>
    internal class AnnotationAddRemoveCommand : IChangeCommand
    {
        #region Fields

        /// <summary>
        /// Current annotation.
        /// </summary>
        Annotation? annotation;

        /// <summary>
        /// Annotations collection.
        /// </summary>
        List<Annotation>? annotations;

        /// <summary>
        /// The undo callback action to invoke when undoing the add or remove operation.
        /// </summary>
        System.Action<Annotation>? annotationUndoCallBack;

        /// <summary>
        /// The redo callback action to invoke when redoing the add or remove operation.
        /// </summary>
        System.Action<Annotation>? annotationRedoCallBack;

        /// <summary>
        /// The callback action to invoke when undoing the add or remove operation.
        /// </summary>
        System.Action<List<Annotation>>? annotationsUndoCallBack;

        /// <summary>
        /// The callback action to invoke when redoing the add or remove operation.
        /// </summary>
        System.Action<List<Annotation>>? annotationsRedoCallBack;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationAddRemoveCommand"/> class.
        /// </summary>
        /// <param name="annotation">The annotation associated with the command.</param>
        /// <param name="undoCallBack">The undo callback action to perform the add or remove operation.</param>
        /// <param name="redoCallBack">The redo callback action to perform the add or remove operation.</param>
        internal AnnotationAddRemoveCommand(Annotation? annotation, Action<Annotation>? undoCallBack, Action<Annotation>? redoCallBack)
        {
            // This constructor fills only the single-annotation fields, so Undo and Redo take
            // their first branch.
            this.annotation = annotation;
            this.annotationUndoCallBack = undoCallBack;
            this.annotationRedoCallBack = redoCallBack;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationAddRemoveCommand"/> class.
        /// </summary>
        /// <param name="annotations">List of annotation associated with the command.</param>
        /// <param name="undoCallBack">The undo callback action to perform the add or remove operation.</param>
        /// <param name="redoCallBack">The redo callback action to perform the add or remove operation.</param>
        internal AnnotationAddRemoveCommand(List<Annotation>? annotations, Action<List<Annotation>>? undoCallBack, Action<List<Annotation>>? redoCallBack)
        {
            // This constructor fills only the list fields. The callbacks receive the whole list in
            // one call.
            this.annotations = annotations;
            this.annotationsUndoCallBack = undoCallBack;
            this.annotationsRedoCallBack = redoCallBack;
        }

        #endregion

        #region IChangeCommand

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        public void Redo()
        {
            // The single-annotation form is tried first. If the annotation or its matching
            // callback is null, the command does nothing. The callbacks perform the actual add or
            // remove, so whoever builds the command decides the direction.
            if (this.annotation != null && this.annotationRedoCallBack != null)
            {
                this.annotationRedoCallBack!.Invoke(this.annotation);
            }
            else if (this.annotations != null && this.annotationsRedoCallBack != null)
            {
                this.annotationsRedoCallBack.Invoke(annotations!);
            }
        }

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Undo()
        {
            // Mirrors Redo: the single-annotation undo callback is tried first, then the list
            // callback. Missing pieces make this a no-op.
            if (this.annotation != null && this.annotationUndoCallBack != null)
            {
                this.annotationUndoCallBack.Invoke(this.annotation);
            }
            else if (this.annotations != null && this.annotationsUndoCallBack != null)
            {
                this.annotationsUndoCallBack(this.annotations!);
            }
        }

        #endregion
    }
}
