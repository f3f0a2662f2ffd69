using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data when a signature was created in the signature views: the signature, and whether to tell the user to
    /// tap where it goes (it is not yet on a page).
    /// </summary>
    internal class SignatureCreationCompletedEventArgs : EventArgs
    {
        internal SignatureCreationCompletedEventArgs(object? signature, bool canShowToast)
        {
            this.Signature = signature;
            this.CanShowToast = canShowToast;
        }

        internal object? Signature { get; }

        internal bool CanShowToast { get; }
    }
}
