using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
#if IOS
using Foundation;
#elif ANDROID
using Android.Content;
using Java.Security;
using Org.Bouncycastle.Jce.Provider;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a signature provider.
    /// </summary>
    public interface ISignatureProvider
    {
        /// <summary>
        /// Gets a value indicating the certificates.
        /// </summary>
        IReadOnlyList<X509Certificate2> Certificates { get; }

        /// <summary>
        /// Sign the digest.
        /// </summary>
        /// <param name="data">Specifies the data to sign.</param>
        /// <param name="token">Specifies the cancellation token.</param>
        Task<byte[]> SignHashAsync(byte[] data, CancellationToken token);
    }
}
