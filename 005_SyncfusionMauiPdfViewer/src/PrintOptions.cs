namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the quality used when printing.
    /// </summary>
    public enum PrintQuality
    {
        /// <summary>
        /// Low quality.
        /// </summary>
        Low,

        /// <summary>
        /// Default quality.
        /// </summary>
        Default,

        /// <summary>
        /// Medium quality.
        /// </summary>
        Medium,

        /// <summary>
        /// High quality.
        /// </summary>
        High,

        /// <summary>
        /// Ultra quality.
        /// </summary>
        Ultra,
    }

    /// <summary>
    /// Specifies the outcome of a print operation.
    /// </summary>
    public enum PrintStatus
    {
        /// <summary>
        /// The document was printed.
        /// </summary>
        Success,

        /// <summary>
        /// The printing was cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The state <see cref="Success"/>: the document was printed.
        /// </summary>
        Printed = Success,
    }
}
