/*
 * Adapts an asynchronous ISignatureProvider to the synchronous IPdfExternalSigner interface. Sign
 * blocks on SignHashAsync with the stored cancellation token, returns the resulting bytes, and
 * always reports a null timestamp response.
 */
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Pdf.Security;

namespace Syncfusion.Maui.PdfViewer
{
    internal sealed class ExternalSignerAdapter : IPdfExternalSigner
    {
        private readonly ISignatureProvider _provider;
        private readonly CancellationToken _ct;
        private readonly string _hashAlgorithm;

        public ExternalSignerAdapter(ISignatureProvider provider, string hashAlgorithm, CancellationToken ct)
        {
            _provider = provider;
            _hashAlgorithm = hashAlgorithm;
            _ct = ct;
        }

        public string HashAlgorithm => _hashAlgorithm;

        public byte[] Sign(byte[] message, out byte[] timeStampResponse)
        {
            timeStampResponse = null;
            // Blocks the calling thread until the task completes; GetResult rethrows the task's
            // exception directly rather than wrapping it, and a cancelled token surfaces as a
            // cancellation exception here.
            return _provider.SignHashAsync(message, _ct).GetAwaiter().GetResult();
        }
    }
}
