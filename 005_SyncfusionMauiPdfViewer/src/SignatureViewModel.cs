namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The state of the signature views: whether the signatures created are kept in the signature list (as long as the
    /// toolbars are shown).
    /// </summary>
    internal class SignatureViewModel
    {
        internal bool ShowSaveSignature { get; set; } = true;
    }
}
