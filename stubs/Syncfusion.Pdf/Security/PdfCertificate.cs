// Stands in for Syncfusion.Pdf.Security.PdfCertificate: the certificate, with its private key, a signature is made with.
using System.Security.Cryptography.X509Certificates;

namespace Syncfusion.Pdf.Security
{
    public class PdfCertificate
    {
        public PdfCertificate(X509Certificate2 certificate)
        {
            this.Certificate = certificate;
        }

        internal X509Certificate2 Certificate { get; }
    }
}
