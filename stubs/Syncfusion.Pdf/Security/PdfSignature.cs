// Stands in for Syncfusion.Pdf.Security.PdfSignature: a digital signature of a signature field. A new one is written as
// a real signature dictionary when the document is saved (/ByteRange and /Contents kept free), then, once the document's
// bytes are written, its CMS signature (.NET's SignedCms, System.Security.Cryptography.Pkcs) is computed over the byte
// range and put into /Contents. A signature read from a signed field gives its dictionary's entries.
using System.Formats.Asn1;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Tokens;
using PdfSharpDictionary = PdfSharp.Pdf.PdfDictionary;
using PdfSharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Pdf.Security
{
    public class PdfSignature
    {
        private readonly string m_byteRangePlaceholder;

        private readonly string m_contentsMarker;

        /// <summary>
        /// A new signature of the field, made with the certificate (or an external signer added later), dated now when
        /// no date is given.
        /// </summary>
        public PdfSignature(PdfLoadedDocument document, PdfPageBase page, PdfCertificate? certificate, string signatureName, PdfLoadedSignatureField loadedField, DateTime? signedDate)
        {
            this.Document = document;
            this.Page = page;
            this.Certificate = certificate;
            this.Name = signatureName;
            this.Field = loadedField;
            this.SignedDate = signedDate ?? DateTime.Now;
            this.Appearance = new PdfAppearance(new PdfTemplate(loadedField.Bounds.Width, loadedField.Bounds.Height));
            long marker = RandomNumberGenerator.GetInt32(100000, 999999) * 10000L + RandomNumberGenerator.GetInt32(0, 9999);
            this.m_byteRangePlaceholder = $"[0 {marker:D10} {marker:D10} {marker:D10}]";
            this.m_contentsMarker = "<" + marker.ToString("X10", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The signature a signed field holds, read from its signature dictionary.
        /// </summary>
        internal PdfSignature(PdfLoadedSignatureField field, DictionaryToken dictionary)
        {
            var form = field.Form;
            this.Document = form.Document;
            this.Page = field.Page;
            this.Field = field;
            this.Name = field.Name ?? string.Empty;
            this.Dictionary = dictionary;
            this.Appearance = new PdfAppearance(new PdfTemplate(field.Bounds.Width, field.Bounds.Height));
            this.SignedName = PdfLoadedField.GetText(form, dictionary, "Name");
            this.Reason = PdfLoadedField.GetText(form, dictionary, "Reason");
            this.LocationInfo = PdfLoadedField.GetText(form, dictionary, "Location");
            this.ContactInfo = PdfLoadedField.GetText(form, dictionary, "ContactInfo");
            this.SignedDate = ParseDate(PdfLoadedField.GetText(form, dictionary, "M"));
            this.Settings.CryptographicStandard = PdfLoadedField.GetText(form, dictionary, "SubFilter") == "ETSI.CAdES.detached" ? CryptographicStandard.CADES : CryptographicStandard.CMS;
            this.m_byteRangePlaceholder = string.Empty;
            this.m_contentsMarker = string.Empty;
        }

        public PdfAppearance Appearance { get; }

        public string? SignedName { get; set; }

        public string? Reason { get; set; }

        public string? LocationInfo { get; set; }

        public string? ContactInfo { get; set; }

        public PdfSignatureSettings Settings { get; } = new PdfSignatureSettings();

        public DateTime? SignedDate { get; }

        internal PdfLoadedDocument Document { get; }

        internal PdfPageBase Page { get; }

        internal PdfLoadedSignatureField Field { get; }

        internal string Name { get; }

        internal PdfCertificate? Certificate { get; }

        /// <summary>
        /// The signature dictionary the signature was read from; null for a new signature.
        /// </summary>
        internal DictionaryToken? Dictionary { get; }

        internal IPdfExternalSigner? ExternalSigner { get; private set; }

        internal List<X509Certificate2> ExternalCertificates { get; private set; } = new List<X509Certificate2>();

        internal byte[]? Ocsp { get; private set; }

        /// <summary>
        /// Has the signature made by a signer whose key lives elsewhere; the first certificate is the signer's, the
        /// others its chain. An OCSP response given is signed along, as Adobe's revocation information attribute.
        /// </summary>
        public void AddExternalSigner(IPdfExternalSigner signer, List<X509Certificate2> publicCertificates, byte[]? ocsp)
        {
            this.ExternalSigner = signer;
            this.ExternalCertificates = publicCertificates;
            this.Ocsp = ocsp;
        }

        /// <summary>
        /// Writes the signature dictionary as the field's value, with room kept for the byte range and the signature,
        /// and the signature's appearance as the widget's.
        /// </summary>
        internal void WriteDictionary(PdfSharpDocument document, PdfSharpDictionary field, List<PdfSharpDictionary> widgets)
        {
            var signature = new PdfSharpDictionary(document);
            signature.Elements.SetName("/Type", "/Sig");
            signature.Elements.SetName("/Filter", "/Adobe.PPKLite");
            signature.Elements.SetName("/SubFilter", this.Settings.CryptographicStandard == CryptographicStandard.CADES ? "/ETSI.CAdES.detached" : "/adbe.pkcs7.detached");
            signature.Elements["/ByteRange"] = new PdfSharp.Pdf.PdfLiteral(this.m_byteRangePlaceholder);
            signature.Elements["/Contents"] = new PdfSharp.Pdf.PdfLiteral(this.m_contentsMarker + new string('0', (2 * this.EstimateSize()) - (this.m_contentsMarker.Length - 1)) + ">");
            signature.Elements.SetString("/M", FormatDate(this.SignedDate ?? DateTime.Now));
            SetText(signature, "/Name", this.SignedName);
            SetText(signature, "/Reason", this.Reason);
            SetText(signature, "/Location", this.LocationInfo);
            SetText(signature, "/ContactInfo", this.ContactInfo);
            document.Internals.AddObject(signature);
            field.Elements["/V"] = signature.Reference;
            if (document.Internals.Catalog.Elements.GetDictionary("/AcroForm") is PdfSharpDictionary form)
            {
                form.Elements.SetInteger("/SigFlags", 3);
            }

            this.Document.SignaturesToComplete.Add(this);
        }

        /// <summary>
        /// Writes the byte range into the saved bytes, and the CMS signature of those ranges into /Contents.
        /// </summary>
        internal void Complete(byte[] bytes)
        {
            int byteRange = IndexOf(bytes, this.m_byteRangePlaceholder);
            int contents = IndexOf(bytes, this.m_contentsMarker);
            int end = contents < 0 ? -1 : Array.IndexOf(bytes, (byte)'>', contents) + 1;
            if (byteRange < 0 || end <= 0)
            {
                throw new InvalidOperationException("The signature dictionary of the field " + this.Name + " was not written.");
            }

            string range = $"[0 {contents} {end} {bytes.Length - end}";
            Encoding.ASCII.GetBytes(range.PadRight(this.m_byteRangePlaceholder.Length - 1) + "]").CopyTo(bytes, byteRange);
            byte[] signed = new byte[contents + bytes.Length - end];
            Array.Copy(bytes, signed, contents);
            Array.Copy(bytes, end, signed, contents, bytes.Length - end);
            string value = Convert.ToHexString(this.CreateCms(signed));
            if (value.Length > end - contents - 2)
            {
                throw new InvalidOperationException("The signature is larger than the room kept for it.");
            }

            Encoding.ASCII.GetBytes("<" + value.PadRight(end - contents - 2, '0') + ">").CopyTo(bytes, contents);
        }

        /// <summary>
        /// The detached CMS signature of the data, with the signer's certificate; a CAdES signature also signs the
        /// certificate's digest (signing-certificate-v2), a CMS one the signing time.
        /// </summary>
        internal byte[] CreateCms(byte[] data)
        {
            X509Certificate2 certificate = this.ExternalSigner != null ? this.ExternalCertificates[0] : this.Certificate?.Certificate ?? throw new InvalidOperationException("The signature has no certificate.");
            HashAlgorithmName digest = this.ExternalSigner?.HashAlgorithm switch
            {
                "SHA384" => HashAlgorithmName.SHA384,
                "SHA512" => HashAlgorithmName.SHA512,
                "SHA256" => HashAlgorithmName.SHA256,
                _ => this.Settings.DigestAlgorithm switch
                {
                    DigestAlgorithm.SHA384 => HashAlgorithmName.SHA384,
                    DigestAlgorithm.SHA512 => HashAlgorithmName.SHA512,
                    _ => HashAlgorithmName.SHA256,
                },
            };
            var external = this.ExternalSigner != null ? new ExternalRsa(this.ExternalSigner, certificate) : null;
            var signer = external != null
                ? new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate, external)
                : new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
            signer.DigestAlgorithm = new Oid(GetDigestOid(digest));
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            foreach (X509Certificate2 chain in this.ExternalCertificates.Skip(1))
            {
                signer.Certificates.Add(chain);
            }

            if (this.Settings.CryptographicStandard == CryptographicStandard.CADES)
            {
                signer.SignedAttributes.Add(new AsnEncodedData("1.2.840.113549.1.9.16.2.47", EncodeSigningCertificate(certificate, digest)));
            }
            else
            {
                signer.SignedAttributes.Add(new Pkcs9SigningTime(this.SignedDate ?? DateTime.Now));
            }

            if (this.Ocsp != null)
            {
                signer.SignedAttributes.Add(new AsnEncodedData("1.2.840.113583.1.1.8", EncodeRevocationInformation(this.Ocsp)));
            }

            var cms = new SignedCms(new ContentInfo(data), detached: true);
            cms.ComputeSignature(signer, silent: true);
            if (external?.TimeStamp is byte[] timeStamp)
            {
                cms.SignerInfos[0].AddUnsignedAttribute(new AsnEncodedData("1.2.840.113549.1.9.16.2.14", timeStamp));
            }

            return cms.Encode();
        }

        /// <summary>
        /// Room for the signature: its certificates and as much again for the signed attributes and the signature value.
        /// </summary>
        private int EstimateSize()
        {
            int certificates = this.ExternalSigner != null ? this.ExternalCertificates.Sum(certificate => certificate.RawData.Length) : this.Certificate?.Certificate.RawData.Length ?? 0;
            return certificates + (this.Ocsp?.Length ?? 0) + 8192;
        }

        private static string GetDigestOid(HashAlgorithmName digest)
        {
            return digest == HashAlgorithmName.SHA512 ? "2.16.840.1.101.3.4.2.3" : digest == HashAlgorithmName.SHA384 ? "2.16.840.1.101.3.4.2.2" : "2.16.840.1.101.3.4.2.1";
        }

        /// <summary>
        /// SigningCertificateV2 ::= SEQUENCE { certs SEQUENCE OF ESSCertIDv2 }, ESSCertIDv2 ::= SEQUENCE {
        /// hashAlgorithm AlgorithmIdentifier, certHash OCTET STRING }.
        /// </summary>
        private static byte[] EncodeSigningCertificate(X509Certificate2 certificate, HashAlgorithmName digest)
        {
            byte[] hash = digest == HashAlgorithmName.SHA512 ? SHA512.HashData(certificate.RawData) : digest == HashAlgorithmName.SHA384 ? SHA384.HashData(certificate.RawData) : SHA256.HashData(certificate.RawData);
            var writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence())
            using (writer.PushSequence())
            using (writer.PushSequence())
            {
                using (writer.PushSequence())
                {
                    writer.WriteObjectIdentifier(GetDigestOid(digest));
                }

                writer.WriteOctetString(hash);
            }

            return writer.Encode();
        }

        /// <summary>
        /// RevocationInfoArchival ::= SEQUENCE { ocsp [1] EXPLICIT SEQUENCE OF OCSPResponse }.
        /// </summary>
        private static byte[] EncodeRevocationInformation(byte[] ocsp)
        {
            var writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence())
            using (writer.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 1)))
            using (writer.PushSequence())
            {
                writer.WriteEncodedValue(ocsp);
            }

            return writer.Encode();
        }

        private static void SetText(PdfSharpDictionary dictionary, string key, string? value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                dictionary.Elements.SetString(key, value);
            }
        }

        private static string FormatDate(DateTime date)
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
            return "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh", CultureInfo.InvariantCulture) + "'" + offset.ToString("mm", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// A PDF date (D:YYYYMMDDHHmmSS with an offset, O'' or Z), as local time.
        /// </summary>
        private static DateTime? ParseDate(string? text)
        {
            var match = Regex.Match(text ?? string.Empty, @"^(?:D:)?(\d{4})(\d{2})?(\d{2})?(\d{2})?(\d{2})?(\d{2})?([+\-Z])?(\d{2})?'?(\d{2})?");
            if (!match.Success)
            {
                return null;
            }

            int Part(int group, int fallback) => match.Groups[group].Success ? int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture) : fallback;
            var local = new DateTime(Part(1, 1), Part(2, 1), Part(3, 1), Part(4, 0), Part(5, 0), Part(6, 0));
            if (!match.Groups[7].Success)
            {
                return local;
            }

            var offset = new TimeSpan(Part(8, 0), Part(9, 0), 0);
            return new DateTimeOffset(local, match.Groups[7].Value == "-" ? -offset : offset).LocalDateTime;
        }

        private static int IndexOf(byte[] bytes, string text)
        {
            return bytes.AsSpan().IndexOf(Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// An RSA key whose private operation is the external signer's: the CMS signer hands it the digest to sign.
        /// </summary>
        private sealed class ExternalRsa : RSA
        {
            private readonly IPdfExternalSigner m_signer;

            private readonly RSA m_publicKey;

            internal ExternalRsa(IPdfExternalSigner signer, X509Certificate2 certificate)
            {
                this.m_signer = signer;
                this.m_publicKey = certificate.GetRSAPublicKey() ?? throw new CryptographicException("The external signer's certificate has no RSA key.");
                this.KeySizeValue = this.m_publicKey.KeySize;
                this.LegalKeySizesValue = this.m_publicKey.LegalKeySizes;
            }

            internal byte[]? TimeStamp { get; private set; }

            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                return includePrivateParameters ? throw new CryptographicException("The private key is the external signer's.") : this.m_publicKey.ExportParameters(false);
            }

            public override void ImportParameters(RSAParameters parameters)
            {
                throw new NotSupportedException("The external signer's key cannot be replaced.");
            }

            public override byte[] SignHash(byte[] hash, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
            {
                byte[] signature = this.m_signer.Sign(hash, out byte[] timeStamp);
                this.TimeStamp = timeStamp;
                return signature;
            }

            public override bool VerifyHash(byte[] hash, byte[] signature, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
            {
                return this.m_publicKey.VerifyHash(hash, signature, hashAlgorithm, padding);
            }
        }
    }
}
