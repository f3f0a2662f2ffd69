// Stands in for Syncfusion.Pdf.Parsing.PdfLoadedSignatureField and PdfLoadedSignatureItem: a signature field of a loaded
// form. Signed when its value is a signature dictionary; a new signature set on it is written when the document is
// saved; validating recomputes the digest of the signed byte range (SignedCms) and checks the signer against the trusted
// certificates.
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.Pdf.Security;
using UglyToad.PdfPig.AcroForms.Fields;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedSignatureField : PdfLoadedStyledField
    {
        private PdfSignature? m_signature;

        internal PdfLoadedSignatureField(PdfLoadedForm form, string name, AcroFieldBase field)
            : base(form, name, field)
        {
            this.SignatureDictionary = GetInherited(form, field.Dictionary, "V") as DictionaryToken;
            this.Items = PdfLoadedFieldItemCollection<PdfLoadedSignatureItem>.Create(this, widget => new PdfLoadedSignatureItem(this, widget));
        }

        public bool IsSigned => this.SignatureDictionary != null;

        /// <summary>
        /// The field's signature: the one it holds when signed, or the one to be made when the document is next saved.
        /// </summary>
        public PdfSignature? Signature
        {
            get => this.m_signature ??= this.SignatureDictionary is DictionaryToken dictionary ? new PdfSignature(this, dictionary) : null;
            set
            {
                this.IsChanged |= !ReferenceEquals(this.m_signature, value);
                this.m_signature = value;
            }
        }

        public PdfLoadedFieldItemCollection<PdfLoadedSignatureItem> Items { get; }

        internal DictionaryToken? SignatureDictionary { get; }

        /// <summary>
        /// A new signature, not yet written.
        /// </summary>
        private PdfSignature? NewSignature => this.m_signature is PdfSignature signature && signature.Dictionary == null ? signature : null;

        /// <summary>
        /// Checks the signature: its CMS signature against the bytes its byte range covers, whether bytes follow that
        /// range, and whether the signer's certificate is, or is issued by, one of the trusted certificates.
        /// </summary>
        public PdfSignatureValidationResult ValidateSignature(X509CertificateCollection trustedCertificates)
        {
            var form = this.Form;
            byte[] bytes = form.Document.Bytes;
            long[] range = Get(form, this.SignatureDictionary, "ByteRange") is ArrayToken array
                ? array.Data.Select(item => Resolve(form, item) is NumericToken number ? number.Long : -1).ToArray()
                : Array.Empty<long>();
            byte[] contents = Get(form, this.SignatureDictionary, "Contents") switch
            {
                HexToken hex => hex.Bytes.ToArray(),
                StringToken text => text.GetBytes(),
                _ => Array.Empty<byte>(),
            };
            var none = new X509Certificate2Collection();
            if (range.Length != 4 || range.Any(value => value < 0) || range[0] + range[1] > range[2] || range[2] + range[3] > bytes.Length || contents.Length == 0)
            {
                return new PdfSignatureValidationResult(SignatureStatus.Invalid, true, none, string.Empty, string.Empty);
            }

            byte[] signed = new byte[range[1] + range[3]];
            Array.Copy(bytes, range[0], signed, 0, range[1]);
            Array.Copy(bytes, range[2], signed, range[1], range[3]);
            var cms = new SignedCms(new ContentInfo(signed), detached: true);
            try
            {
                AsnDecoder.ReadEncodedValue(contents, AsnEncodingRules.BER, out _, out _, out int length);
                cms.Decode(contents.AsSpan(0, length));
            }
            catch (Exception exception) when (exception is CryptographicException or AsnContentException)
            {
                return new PdfSignatureValidationResult(SignatureStatus.Invalid, true, none, string.Empty, string.Empty);
            }

            SignerInfo signer = cms.SignerInfos[0];
            X509Certificate2? certificate = signer.Certificate;
            var certificates = new X509Certificate2Collection();
            if (certificate != null)
            {
                certificates.Add(certificate);
            }

            certificates.AddRange(cms.Certificates.Where(other => other.Thumbprint != certificate?.Thumbprint).ToArray());
            bool intact;
            try
            {
                signer.CheckSignature(verifySignatureOnly: true);
                intact = true;
            }
            catch (CryptographicException)
            {
                intact = false;
            }

            bool trusted = certificate != null && IsTrusted(certificate, trustedCertificates, cms.Certificates);
            var status = !intact ? SignatureStatus.Invalid : trusted ? SignatureStatus.Valid : SignatureStatus.Unknown;
            string digest = (signer.DigestAlgorithm.FriendlyName ?? signer.DigestAlgorithm.Value ?? string.Empty).ToUpperInvariant();
            string algorithm = certificate?.PublicKey.Oid.FriendlyName ?? signer.SignatureAlgorithm.FriendlyName ?? string.Empty;
            return new PdfSignatureValidationResult(status, !intact || range[2] + range[3] < bytes.Length, certificates, algorithm, digest);
        }

        internal override void WriteValue(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            this.NewSignature?.WriteDictionary(document, field, widgets);
        }

        internal override void WriteAppearance(PdfSharpDocument document, PdfSharpDictionary widget, int index, double width, double height)
        {
            if (this.NewSignature is PdfSignature signature)
            {
                SetNormalAppearance(document, widget, signature.Appearance.Normal.CreateForm(document));
            }
            else if (!this.IsSigned)
            {
                SetNormalAppearance(document, widget, this.CreateAppearance(document, width, height, null));
            }
        }

        /// <summary>
        /// A certificate is trusted when it is one of the trusted certificates or its chain, built with the signature's
        /// certificates, ends at one of them.
        /// </summary>
        private static bool IsTrusted(X509Certificate2 certificate, X509CertificateCollection trustedCertificates, X509Certificate2Collection extra)
        {
            var trusted = trustedCertificates.OfType<X509Certificate2>().ToList();
            if (trusted.Any(other => string.Equals(other.Thumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.CustomTrustStore.AddRange(trusted.ToArray());
            chain.ChainPolicy.ExtraStore.AddRange(extra);
            return trusted.Count > 0 && chain.Build(certificate);
        }
    }

    public class PdfLoadedSignatureItem : PdfLoadedFieldItem
    {
        internal PdfLoadedSignatureItem(PdfLoadedStyledField field, PdfLoadedField.FieldWidget widget)
            : base(field, widget)
        {
        }
    }
}
