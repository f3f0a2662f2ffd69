/*
 * Event data holding one redaction mark, which may be null, for mark events.
 */
namespace Syncfusion.Maui.PdfViewer
{
    internal class RedactionEventArgs : EventArgs
    {
        internal RedactionMark? RedactionMark { get; }

        internal RedactionEventArgs(RedactionMark? redactionMark)
        {
            this.RedactionMark = redactionMark;
        }
    }
}
