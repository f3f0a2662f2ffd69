using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Internal modal surface that hosts the Draw and Text tabs.
    /// </summary>
    internal interface ISignatureCreateView
    {
        /// <summary>
        /// Resets the signature create view to its initial state.
        /// </summary>
        internal void Reset();

        /// <summary>
        /// Returns the signature item.
        /// </summary>
        /// <returns>A <see cref="SignatureItem"/> containing the signature appearance and metadata, or null if no signature was created.</returns>
        internal SignatureItem GetSignatureItem();
    }
}
