// Stands in for Syncfusion.Pdf.Parsing.MatchedItem: a text match and its bounds on the page.
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Parsing
{
    public class MatchedItem
    {
        internal MatchedItem(RectangleF bounds)
        {
            this.Bounds = bounds;
        }

        public RectangleF Bounds { get; }
    }
}
