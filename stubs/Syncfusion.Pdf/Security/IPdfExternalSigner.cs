// Stands in for Syncfusion.Pdf.Security.IPdfExternalSigner: a signer whose private key lives elsewhere (a device, a
// service); it is handed the digest of what is signed and returns the signature value.
namespace Syncfusion.Pdf.Security
{
    public interface IPdfExternalSigner
    {
        /// <summary>
        /// The digest algorithm the signer signs with: SHA256, SHA384 or SHA512.
        /// </summary>
        string HashAlgorithm { get; }

        /// <summary>
        /// Signs the digest; the signer may also return a time-stamp token of the signature, else null.
        /// </summary>
        byte[] Sign(byte[] message, out byte[] timeStampResponse);
    }
}
