/*
 * Holds a link element's target data: a URI, a destination point and a destination page number.
 */
using System;

namespace Syncfusion.Maui.PdfViewer
{
    internal class LinkView : InteractiveElement
    {
        internal string? Uri {  get; set; }

        internal Point? Destination { get; set; }

        internal int DestinationPageNumber { get; set; }
    }
}
