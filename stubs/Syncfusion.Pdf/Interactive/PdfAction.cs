// Stands in for Syncfusion.Pdf.Interactive.PdfAction and PdfGoToAction: what a link or button does; a go-to action
// goes to a place of the document.
namespace Syncfusion.Pdf.Interactive
{
    public abstract class PdfAction
    {
    }

    public class PdfGoToAction : PdfAction
    {
        public PdfGoToAction(PdfDestination destination)
        {
            this.Destination = destination;
        }

        public PdfDestination? Destination { get; }
    }
}
