using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the signature appearance type used when signing a signature field.
    /// </summary>
    public enum SignatureAppearanceMode
    {
        /// <summary>
        /// Signature appearance is generated from typed text.
        /// </summary>
        Text,

        /// <summary>
        /// Signature appearance is generated from a hand-drawn signature.
        /// </summary>
        Draw,

        /// <summary>
        /// Signature appearance uses an image.
        /// </summary>
        Image,

        /// <summary>
        /// No visible signature appearance is applied.
        /// </summary>
        None,
    }
}
