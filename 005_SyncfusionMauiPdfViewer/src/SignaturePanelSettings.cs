namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Configures the behavior of the built‑in Signatures panel.
    /// </summary>
    public class SignaturePanelSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether signed signatures are listed in the panel.
        /// </summary>
        public bool ShowSignedSignatures { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether unsigned signature fields are listed in the panel.
        /// </summary>
        public bool ShowUnsignedSignatures { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the Certificate Information button is shown in the panel footer.
        /// </summary>
        public bool ShowCertificateDetailsAction { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether item selection should navigate the document to the signature.
        /// </summary>
        public bool EnableNavigation { get; set; } = true;
    }
}
