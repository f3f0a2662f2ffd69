// Stands in for Syncfusion.Pdf.Security.PdfSignatureValidationResult and SignatureStatus: what checking a signature
// found: its signer's certificates, its algorithms, whether the signed bytes are intact and the document unchanged
// since, and whether the signer is trusted.
using System.Security.Cryptography.X509Certificates;

namespace Syncfusion.Pdf.Security
{
    public enum SignatureStatus
    {
        /// <summary>
        /// The signed bytes are intact, but the signer is not trusted.
        /// </summary>
        Unknown,

        /// <summary>
        /// The signed bytes are intact and the signer is trusted.
        /// </summary>
        Valid,

        /// <summary>
        /// The signed bytes were changed, or the signature cannot be read.
        /// </summary>
        Invalid,
    }

    public class PdfSignatureValidationResult
    {
        internal PdfSignatureValidationResult(SignatureStatus status, bool isDocumentModified, X509Certificate2Collection certificates, string signatureAlgorithm, string digestAlgorithm)
        {
            this.SignatureStatus = status;
            this.IsDocumentModified = isDocumentModified;
            this.Certificates = certificates;
            this.SignatureAlgorithm = signatureAlgorithm;
            this.DigestAlgorithm = digestAlgorithm;
        }

        public SignatureStatus SignatureStatus { get; }

        /// <summary>
        /// True when the signed bytes were changed or bytes were added to the document after it was signed.
        /// </summary>
        public bool IsDocumentModified { get; }

        /// <summary>
        /// The certificates the signature carries, the signer's first.
        /// </summary>
        public X509Certificate2Collection Certificates { get; }

        /// <summary>
        /// The algorithm of the signer's key, e.g. RSA.
        /// </summary>
        public string SignatureAlgorithm { get; }

        /// <summary>
        /// The digest algorithm of the signature, e.g. SHA256.
        /// </summary>
        public string DigestAlgorithm { get; }
    }
}
