namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Holds the signature chosen to be added: a tap on a page that selects nothing adds it there.
    /// </summary>
    internal static class SignatureHelper
    {
        internal static SignatureItem? CurrentSignatureItem { get; set; }
    }
}
