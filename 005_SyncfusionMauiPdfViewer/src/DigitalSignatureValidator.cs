/*
 * Validates the signed fields of a loaded PDF and copies each outcome back onto the viewer's
 * SignatureFormField objects. The document is saved into memory and reopened, and a background
 * task then visits each signed field, finds the reopened field with the same name and validates it
 * against a duplicate-free trusted certificate collection. The validation result, signing
 * certificate, dates and descriptive strings are then written onto that field.
 * ComputeDocumentStatus then reduces the per-field results to one document status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Handles digital signature validation for loaded PDF documents.
    /// </summary>
    internal sealed class DigitalSignatureValidator
    {
        /// <summary>
        /// Validates signatures in the supplied document using the provided trusted certificates.
        /// Returns a list of tuples containing the original <see cref="SignatureFormField"/>
        /// and the corresponding <see cref="PdfSignatureValidationResult"/>.
        /// </summary>
        /// <param name="document">The loaded PDF document.</param>
        /// <param name="signatureFields">The collection of signature fields found on the document.</param>
        /// <param name="trustedCertificateCollection">Optional user-configured trusted certificate collection.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>List of validation tuples for the provided fields.</returns>
        internal async Task<List<(SignatureFormField Field, PdfSignatureValidationResult Result)>> ValidateAllSignaturesAsync(
            PdfLoadedDocument document,
            IList<SignatureFormField> signatureFields,
            IList<X509Certificate2> trustedCertificateCollection,
            CancellationToken cancellationToken = default)
        {
            // Returned unchanged, and empty, when the inputs are null or cancellation was already
            // requested.
            List<(SignatureFormField, PdfSignatureValidationResult)> results = new List<(SignatureFormField, PdfSignatureValidationResult)>();

            if (document == null || signatureFields == null)
            {
                return results;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return results;
            }

            // Build trusted certificate collection from the configured certificates
            X509CertificateCollection trustedCertificates = CreateTrustedCertificateCollection(trustedCertificateCollection);

            // Saving the live document into a stream and reopening it means validation reads a
            // separate copy, so the caller's document object is not walked from the background
            // task.
            MemoryStream validationStream = new MemoryStream();

            document.Save(validationStream);
            // The stream must be rewound after saving, or the reopening constructor would start
            // reading at the end of the written data.
            validationStream.Position = 0;

            PdfLoadedDocument validationDocument = new PdfLoadedDocument(validationStream);

            // A cancellation seen inside the loop stops it early, and the fields already validated
            // are still returned as a partial list.
            results = await Task.Run(() =>
            {
                List<(SignatureFormField, PdfSignatureValidationResult)> validationResults =
                    new List<(SignatureFormField, PdfSignatureValidationResult)>();

                foreach (SignatureFormField field in signatureFields)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // Unsigned fields are skipped, so the result list can be shorter than
                    // signatureFields and has no entry for them.
                    if (field == null || !field.IsSigned)
                    {
                        continue;
                    }

                    // Fields are matched to the reopened copy only by name, so a field with a
                    // blank name or no counterpart in the copy gets no result.
                    PdfLoadedSignatureField? loadedField = FindLoadedSignatureField(validationDocument, field.Name);
                    if (loadedField == null)
                    {
                        continue;
                    }

                    PdfSignatureValidationResult result = ValidateSingleSignature(
                        validationDocument,
                        loadedField,
                        field,
                        trustedCertificates);

                    // Null results are dropped, so each tuple in the list has a non-null
                    // validation result.
                    if (result != null)
                    {
                        validationResults.Add((field, result));
                    }
                }

                return validationResults;
            }, cancellationToken);
            
            return results;
        }

        /// <summary>
        /// Returns null when validation yields nothing, and in that case the form field's metadata
        /// is left untouched.
        /// </summary>
        private static PdfSignatureValidationResult ValidateSingleSignature(
            PdfLoadedDocument validationDocument,
            PdfLoadedSignatureField loadedField,
            SignatureFormField field,
            X509CertificateCollection trustedCertificates)
        {
            // trustedCertificates is never null when this is called from
            // ValidateAllSignaturesAsync, because an empty collection is built when none are
            // configured.
            if (loadedField == null || field == null || trustedCertificates == null)
            {
                return null;
            }

            PdfSignatureValidationResult result = loadedField.ValidateSignature(trustedCertificates);
            if (result == null)
            {
                return null;
            }

            // Metadata is written only after a non-null result, so a field's properties change
            // only when it has actually been validated.
            PopulateSignatureFormFieldMetadata(validationDocument, loadedField, field, result);

            return result;
        }

        /// <summary>
        /// Builds the collection passed to signature validation, keeping the configured order but
        /// dropping null entries and repeated thumbprints.
        /// </summary>
        private static X509CertificateCollection CreateTrustedCertificateCollection(IList<X509Certificate2> configuredCertificates)
        {
            X509CertificateCollection trustedCertificates = new X509CertificateCollection();

            if (configuredCertificates == null)
            {
                return trustedCertificates;
            }

            foreach (X509Certificate2 certificate in configuredCertificates)
            {
                AddCertificateIfMissing(trustedCertificates, certificate);
            }

            return trustedCertificates;
        }

        private static void AddCertificateIfMissing(X509CertificateCollection certificates, X509Certificate2 certificate)
        {
            if (certificates == null || certificate == null)
            {
                return;
            }

            // A linear scan makes adding n certificates take quadratic time overall, which is
            // acceptable for small trust lists.
            for (int i = 0; i < certificates.Count; i++)
            {
                X509Certificate2 existingCertificate = certificates[i] as X509Certificate2;
                if (existingCertificate != null && CertificatesMatch(existingCertificate, certificate))
                {
                    return;
                }
            }

            // Reached only when no existing entry has the same thumbprint, so the first occurrence
            // of a certificate wins.
            certificates.Add(certificate);
        }

        private static void PopulateSignatureFormFieldMetadata(
            PdfLoadedDocument validationDocument,
            PdfLoadedSignatureField loadedField,
            SignatureFormField field,
            PdfSignatureValidationResult pdfResult)
        {
            if (loadedField == null || field == null || pdfResult == null)
            {
                return;
            }

            DateTime? signedDate = GetSignedDate(loadedField);
            field.SignedDate = signedDate;

            PdfSignature signature = loadedField.Signature;
            if (signature != null)
            {
                // Blank or whitespace-only values become null, so consumers test for null rather
                // than for empty text.
                field.ContactInfo = string.IsNullOrWhiteSpace(signature.ContactInfo) ? null : signature.ContactInfo;
                field.LocationInfo = string.IsNullOrWhiteSpace(signature.LocationInfo) ? null : signature.LocationInfo;
                field.Reason = string.IsNullOrWhiteSpace(signature.Reason) ? null : signature.Reason;
            }

            // Certificate is reassigned on every validation, so a stale certificate from an
            // earlier run is cleared when the new result has none.
            X509Certificate2 signingCertificate = GetSigningCertificate(pdfResult);
            if (signingCertificate != null)
            {
                field.Certificate = signingCertificate;
            }
            else
            {
                field.Certificate = null;
            }

            field.ValidationResult = pdfResult;

            // An existing signer name is kept, and the certificate's common name is used only as a
            // fallback.
            if (string.IsNullOrWhiteSpace(field.SignerName) && field.Certificate != null)
            {
                field.SignerName = GetCommonName(field.Certificate);
            }
        }

        /// <summary>
        /// Takes the first CN component of the subject, for example "CN=Signer, O=Example" gives
        /// "Signer", and returns an empty string when there is no CN.
        /// </summary>
        private static string GetCommonName(X509Certificate2 cert)
        {
            foreach (string part in cert.Subject.Split(','))
            {
                string trimmed = part.Trim();
                // The match ignores case, so "cn=" is also accepted, and Substring(3) strips
                // exactly the three characters of the prefix.
                if (trimmed.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(3);
            }
            return string.Empty;
        }

        private static X509Certificate2 GetSigningCertificate(PdfSignatureValidationResult pdfResult)
        {
            if (pdfResult == null || pdfResult.Certificates == null || pdfResult.Certificates.Count == 0)
            {
                return null;
            }

            // The first certificate in the result is treated as the signer's, and null is returned
            // if that entry is not an X509Certificate2.
            return pdfResult.Certificates[0] as X509Certificate2;
        }

        private static DateTime? GetSignedDate(PdfLoadedSignatureField loadedField)
        {
            if (loadedField == null)
            {
                return null;
            }

            PdfSignature signature = loadedField.Signature;
            if (signature != null)
            {
                return signature.SignedDate;
            }

            return null;
        }

        private static bool CertificatesMatch(X509Certificate2 first, X509Certificate2 second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            // Thumbprints are hex strings, so the comparison ignores case to treat upper-case and
            // lower-case forms as the same certificate.
            return string.Equals(first.Thumbprint, second.Thumbprint, StringComparison.OrdinalIgnoreCase);
        }

        private static PdfLoadedSignatureField FindLoadedSignatureField(PdfLoadedDocument document, string fieldName)
        {
            if (document == null || string.IsNullOrWhiteSpace(fieldName) || document.Form?.Fields == null)
            {
                return null;
            }

            foreach (PdfLoadedField field in document.Form.Fields)
            {
                // The name comparison is ordinal and case-sensitive, and the first matching
                // signature field is returned.
                if (field is PdfLoadedSignatureField signature && string.Equals(signature.Name, fieldName, StringComparison.Ordinal))
                {
                    return signature;
                }
            }

            return null;
        }

        /// <summary>
        /// Computes the overall document signature status from individual results.
        /// </summary>
        /// <param name="results">Collection of validation results.</param>
        /// <returns>The aggregated <see cref="SignatureStatus"/> for the document.</returns>
        internal SignatureStatus ComputeDocumentStatus(IEnumerable<PdfSignatureValidationResult> results)
        {
            // A null sequence counts as Valid, the same outcome as a sequence with no non-null
            // results.
            if (results == null)
            {
                return SignatureStatus.Valid;
            }

            bool sawResult = false;
            bool sawValid = false;

            foreach (PdfSignatureValidationResult result in results)
            {
                if (result == null)
                {
                    continue;
                }

                sawResult = true;

                // Any single Invalid result decides the whole document at once, and the remaining
                // results are not examined.
                if (result.SignatureStatus == SignatureStatus.Invalid)
                {
                    return SignatureStatus.Invalid;
                }

                if (result.SignatureStatus == SignatureStatus.Valid)
                {
                    sawValid = true;
                }
            }

            if (!sawResult)
            {
                return SignatureStatus.Valid;
            }

            // With results but none Valid or Invalid, for example a single Unknown, the document
            // is Unknown, while a mix such as Valid and Unknown gives Valid.
            if (!sawValid)
            {
                return SignatureStatus.Unknown;
            }

            return SignatureStatus.Valid;
        }
    }
}
