/*
 * Signs a one-field PDF with a self-signed RSA certificate through Syncfusion's signing API and
 * checks the result by reloading and validating. SignedForm builds the form, lets each test create
 * the PdfSignature for the loaded field, and returns the saved bytes. The first test signs with
 * the certificate itself; the second signs through an IPdfExternalSigner that holds the key.
 * Validation is given the certificates to trust, and KeySigner counts how often it was called.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using Xunit;

namespace SyncfusionPdfForms.Tests
{
    public class SignatureTests
    {
        private static X509Certificate2 CreateCertificate(RSA key)
        {
            // The certificate is bound to the given key, so a signature made with the same key
            // outside the certificate still matches it.
            var request = new CertificateRequest("CN=Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Valid from a day before to a day after now, so the signing time falls inside its
            // validity.
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        }

        private static PdfLoadedSignatureField LoadField(PdfLoadedDocument document)
        {
            // Single throws unless the form holds exactly one signature field.
            return document.Form!.Fields.OfType<PdfLoadedSignatureField>().Single();
        }

        private static MemoryStream SignedForm(Func<PdfLoadedDocument, PdfLoadedSignatureField, PdfSignature> sign)
        {
            var pdf = new FormPdf("BT /F1 12 Tf 72 760 Td (Signed text) Tj ET");
            // A /Sig field with its own widget at x 300 to 450 and PDF y 400 to 450.
            pdf.Field("approval", "/Sig", new double[] { 300, 400, 450, 450 });
            using var document = new PdfLoadedDocument(pdf.Save());
            PdfLoadedSignatureField field = LoadField(document);
            field.Signature = sign(document, field);
            var signed = new MemoryStream();
            // The stream is returned without rewinding; callers either load it or copy its bytes
            // with ToArray.
            document.Save(signed);
            return signed;
        }

        /// <summary>
        /// A signature made with a certificate is valid while the signed bytes are as they were, keeps so when the
        /// unchanged document is saved again, is only of unknown validity to whom does not trust the signer, and is
        /// invalid once a signed byte is changed.
        /// </summary>
        [Fact]
        public void SignatureIsValidUntilTheSignedBytesChange()
        {
            using RSA key = RSA.Create(2048);
            using X509Certificate2 certificate = CreateCertificate(key);
            MemoryStream signed = SignedForm((document, field) => new PdfSignature(document, field.Page, new PdfCertificate(certificate), "approval", field, null) { Reason = "Approved" });

            using (var document = new PdfLoadedDocument(signed))
            {
                PdfLoadedSignatureField field = LoadField(document);
                // Trusting the certificate makes the status Valid, while the empty collection
                // below yields Unknown rather than Invalid.
                PdfSignatureValidationResult result = field.ValidateSignature(new X509CertificateCollection { certificate });
                Assert.Equal((true, SignatureStatus.Valid, false, "Approved"), (field.IsSigned, result.SignatureStatus, result.IsDocumentModified, field.Signature!.Reason));
                Assert.Equal(certificate.Thumbprint, result.Certificates[0].Thumbprint);
                Assert.Equal(SignatureStatus.Unknown, field.ValidateSignature(new X509CertificateCollection()).SignatureStatus);

                var again = new MemoryStream();
                document.Save(again);
                // Saving an unchanged signed document must reproduce the exact bytes, so the
                // signature still covers the file.
                Assert.Equal(signed.ToArray(), again.ToArray());
            }

            byte[] bytes = signed.ToArray();
            // The text is searched in the raw bytes; if the content stream is stored compressed it
            // is not found, and a byte of the /Producer entry is changed instead.
            int text = bytes.AsSpan().IndexOf("Signed text"u8);
            if (text < 0)
            {
                text = bytes.AsSpan().IndexOf("/Producer"u8);
            }

            // XOR with 1 flips one bit, which keeps the file length and every offset the same, so
            // only the content of that byte differs.
            bytes[text + 1] ^= 0x01;
            using var changed = new PdfLoadedDocument(new MemoryStream(bytes));
            PdfSignatureValidationResult broken = LoadField(changed).ValidateSignature(new X509CertificateCollection { certificate });
            // The changed byte makes the signature Invalid and the document reported as modified.
            Assert.Equal((SignatureStatus.Invalid, true), (broken.SignatureStatus, broken.IsDocumentModified));
        }

        /// <summary>
        /// A signer whose key lives elsewhere is handed the digest; the signature it returns validates.
        /// </summary>
        [Fact]
        public void ExternalSignerSignsTheDigest()
        {
            using RSA key = RSA.Create(2048);
            using X509Certificate2 certificate = CreateCertificate(key);
            var signer = new KeySigner(key);
            MemoryStream signed = SignedForm((document, field) =>
            {
                var signature = new PdfSignature(document, field.Page, null, "approval", field, null);
                signature.Settings.CryptographicStandard = CryptographicStandard.CADES;
                // A certificate rebuilt from RawData carries no private key, so the signature
                // value can only come from KeySigner.
                signature.AddExternalSigner(signer, new List<X509Certificate2> { new X509Certificate2(certificate.RawData) }, null);
                return signature;
            });

            using var document = new PdfLoadedDocument(signed);
            PdfSignatureValidationResult result = LoadField(document).ValidateSignature(new X509CertificateCollection { certificate });
            // Calls shows the signer ran exactly once, and the validator reports the signer's
            // SHA384 as the digest algorithm.
            Assert.Equal((1, SignatureStatus.Valid, "SHA384"), (signer.Calls, result.SignatureStatus, result.DigestAlgorithm));
        }

        /// <summary>
        /// Signs with an RSA key held outside the PDF API, counting its calls.
        /// </summary>
        private sealed class KeySigner : IPdfExternalSigner
        {
            private readonly RSA m_key;

            internal KeySigner(RSA key)
            {
                this.m_key = key;
            }

            /// <summary>
            /// Must name the same algorithm that Sign passes to SignHash, since message arrives as
            /// a digest made with this algorithm.
            /// </summary>
            public string HashAlgorithm => "SHA384";

            internal int Calls { get; private set; }

            public byte[] Sign(byte[] message, out byte[] timeStampResponse)
            {
                this.Calls++;
                // No time-stamp response is returned.
                timeStampResponse = null!;
                // SignHash treats message as an already computed SHA384 digest, signed with the
                // same PKCS#1 padding as the certificate.
                return this.m_key.SignHash(message, HashAlgorithmName.SHA384, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
