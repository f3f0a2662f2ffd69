using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the event arguments for the SignatureCreated event in 
    /// the PDF Viewer.
    /// </summary>
    /// <remarks>
    /// Provides access to the signature image object when a signature is successfully created.
    /// </remarks>
    public class SignatureCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the signature image object. 
        /// </summary>
        public object? Signature { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureCreatedEventArgs"/> class.
        /// </summary>
        /// <param name="signature">The signatures image object.</param>
        internal SignatureCreatedEventArgs(object? signature)
        {
            // The signature is stored as a plain object and may be null. The private setter means
            // only this constructor assigns it.
            this.Signature = signature;
        }
    }
}
