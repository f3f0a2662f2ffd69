using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Security;
using System.Security.Cryptography.X509Certificates;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the signature validated event.
    /// </summary>
    public sealed class SignatureValidatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the signatue form fields object which is associated with the validated signature.
        /// </summary>
        public SignatureFormField SignatureField { get; }

        /// <summary>
        /// Gets the signature validation result for the validated signature form field.
        /// </summary>
        public PdfSignatureValidationResult Result { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureValidatedEventArgs"/> class.
        /// </summary>
        /// <param name="signatureFormField ">The signatue form fields object which is associated with the validated signature.</param>
        /// <param name="validationResult">The validation result.</param>
        internal SignatureValidatedEventArgs(SignatureFormField signatureFormField, PdfSignatureValidationResult validationResult)
        {
            // Both values are get-only and set once here. The result is the library's validation
            // result for this one field, passed through as given rather than summarized.
            SignatureField = signatureFormField;
            Result = validationResult;
        }
    }
}
