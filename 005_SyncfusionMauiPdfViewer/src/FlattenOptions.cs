using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the flattening behavior when exporting.
    /// </summary>
    public enum FlattenOptions
    {
        /// <summary>
        /// Annotations remain editable.
        /// </summary>
        None,

        /// <summary>
        /// Unsupported annotations are rendered in the exported file as static content.
        /// </summary>
        Unsupported,
    }
}
