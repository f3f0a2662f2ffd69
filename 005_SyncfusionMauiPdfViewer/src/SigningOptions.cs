using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;
using System.IO;
using Syncfusion.Pdf.Security;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Options used to sign an existing signature field.
    /// </summary>
    public class SigningOptions
    {
        /// <summary>
        /// Gets or sets the signature field to be signed.
        /// </summary>
        public SignatureFormField SignatureField { get; set; }

        /// <summary>
        /// Gets or sets the signer name.
        /// </summary>
        public string SignerName { get; set; }

        /// <summary>
        /// Gets or sets the reason for signing.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets the location information.
        /// </summary>
        public string LocationInfo { get; set; }

            /// <summary>
            /// Gets or sets contact information that is written to the PDF signature dictionary.
            /// </summary>
            public string ContactInfo { get; set; }

        /// <summary>
        /// Gets or sets the signing standard for the PDF signature dictionary.
        /// </summary>
        public CryptographicStandard CryptographicStandard { get; set; }

        /// <summary>
        /// Gets or sets the digest algorithm used for signing. Default is <see cref="DigestAlgorithm.SHA256"/>.
        /// </summary>
        public DigestAlgorithm DigestAlgorithm { get; set; } = DigestAlgorithm.SHA256;

        /// <summary>
        /// Gets or sets the PKCS#12/PFX certificate stream.
        /// </summary>
        public Stream CertificateStream { get; set; }

        /// <summary>
        /// Gets or sets the password for the certificate.
        /// </summary>
        public string CertificatePassword { get; set; }

        /// <summary>
        /// Gets or sets the visible appearance of the signature.
        /// </summary>
        public SignatureAppearanceSettings Appearance { get; set; }
    }
}
