namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the action performed when a signature field is tapped.
    /// </summary>
    public enum SignatureFieldTapAction
    {
        /// <summary>
        /// The action is determined automatically.
        /// </summary>
        Auto,

        /// <summary>
        /// An electronic signature is applied.
        /// </summary>
        ESignature,

        /// <summary>
        /// The document is signed digitally, whether or not it is already signed.
        /// </summary>
        Sign,
    }

    /// <summary>
    /// Specifies the kind of error that occurred while signing.
    /// </summary>
    public enum SigningErrorType
    {
        /// <summary>
        /// The signing target is invalid.
        /// </summary>
        InvalidTarget,

        /// <summary>
        /// The field is already signed.
        /// </summary>
        FieldAlreadySigned,

        /// <summary>
        /// Neither a certificate nor a signature provider was supplied.
        /// </summary>
        MissingCertificateOrProvider,

        /// <summary>
        /// The certificate is invalid.
        /// </summary>
        InvalidCertificate,

        /// <summary>
        /// The signature provider failed to sign.
        /// </summary>
        ProviderSigningFailed,

        /// <summary>
        /// The signature appearance is invalid.
        /// </summary>
        InvalidAppearance,

        /// <summary>
        /// The signing was cancelled.
        /// </summary>
        Cancelled,
    }
}
