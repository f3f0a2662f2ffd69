namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a view that displays an annotation.
    /// </summary>
    internal interface IAnnotationView
    {
        /// <summary>
        /// Gets or sets the annotation shown by the view.
        /// </summary>
        Annotation Annotation { get; set; }

        /// <summary>
        /// Sets the automation id of the view.
        /// </summary>
        void SetAutomationId();
    }
}
