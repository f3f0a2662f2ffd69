// Stands in for Syncfusion.Pdf.Security.PdfSignatureSettings, DigestAlgorithm and CryptographicStandard: how a signature
// is made, its digest algorithm and whether it is a plain CMS signature (adbe.pkcs7.detached) or a CAdES one
// (ETSI.CAdES.detached, with the signing certificate among its signed attributes).
namespace Syncfusion.Pdf.Security
{
    public enum DigestAlgorithm
    {
        SHA256,
        SHA384,
        SHA512,
    }

    public enum CryptographicStandard
    {
        CMS,
        CADES,
    }

    public class PdfSignatureSettings
    {
        internal PdfSignatureSettings()
        {
        }

        public DigestAlgorithm DigestAlgorithm { get; set; } = DigestAlgorithm.SHA256;

        public CryptographicStandard CryptographicStandard { get; set; } = CryptographicStandard.CMS;
    }
}
