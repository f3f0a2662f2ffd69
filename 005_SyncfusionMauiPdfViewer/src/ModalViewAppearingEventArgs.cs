using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the modal view appearing event.
    /// </summary>
    public class ModalViewAppearingEventArgs
    {
        /// <summary>
        /// Gets the cancellation state of the modal view appearing event.
        /// </summary>
        public bool Cancel { get; set; } = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModalViewAppearingEventArgs"/> class.
        /// </summary>
        internal ModalViewAppearingEventArgs()
        {
        }
    }
}
