namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a record of changes made to a form field, including old and new values.
    /// </summary>
    /// <remarks>
    /// This class is used to capture the state of a form field before and after modification.
    /// It is typically utilized in scenarios such as undo/redo operations or tracking field history.
    /// </remarks>
    internal class FormFieldChangeRecord
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldChangeRecord"/> class.
        /// </summary>
        /// <param name="formField">The form field being changed.</param>
        /// <param name="oldValue">The old value of the form field.</param>
        /// <param name="newValue">The new value of the form field.</param>
        internal FormFieldChangeRecord(FormField formField, object? oldValue, object? newValue)
        {
            // PropertyName stays null, which FormFieldEditCommand treats as a change to the
            // field's own value.
            this.FormField = formField;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldChangeRecord"/> class.
        /// </summary>
        /// <param name="formField">The form field being changed.</param>
        /// <param name="oldValue">The old value of the form field.</param>
        /// <param name="newValue">The new value of the form field.</param>
        /// <param name="propertyName">The property name of the form field that is changed.</param>
        internal FormFieldChangeRecord(FormField formField, object? oldValue, object? newValue, string propertyName)
        {
            this.FormField = formField;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            // FormFieldEditCommand gives special meaning only to "IsHidden". Other names are
            // applied as ordinary value changes, chosen by field type.
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormFieldChangeRecord"/> class.
        /// </summary>
        /// <param name="formField">The form field being changed.</param>
        internal FormFieldChangeRecord(FormField formField)
        {
            // The old and new values stay null, and FormFieldEditCommand skips null values. This
            // record has no effect until they are assigned.
            this.FormField = formField;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the form field associated with the change record.
        /// </summary>
        /// <value>The <see cref="FormField"/> that was changed.</value>
        internal FormField FormField { get; }

        /// <summary>
        /// Gets or sets the old value of the form field before the change.
        /// </summary>
        /// <value>The previous value of the <see cref="FormField"/> before modification.</value>
        internal object? OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of the form field after the change.
        /// </summary>
        /// <value>The updated value of the <see cref="FormField"/> after modification.</value>
        internal object? NewValue { get; set; }

        /// <summary>
        /// Gets or sets the name of the changed property in the form field.
        /// </summary>
        internal string? PropertyName { get; set; }
        #endregion
    }
}
