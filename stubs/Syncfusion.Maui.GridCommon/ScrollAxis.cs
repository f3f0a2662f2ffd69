// Stands in for Syncfusion.Maui.GridCommon's scroll axis (ScrollAxisBase and its ScrollInfo): the rows of a
// scrolled list seen as an axis whose scroll bar value is how far the list is scrolled. Also the namespace
// Syncfusion_Maui_GridCommon, which the PDF viewer imports but takes nothing from (a marker only).
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    /// <summary>
    /// A scroll bar whose value is read from the scrolled view each time it is asked.
    /// </summary>
    public class ScrollInfo
    {
        private readonly Func<double> value;

        public ScrollInfo(Func<double> value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets how far the axis is scrolled.
        /// </summary>
        public double Value => this.value();
    }

    /// <summary>
    /// One scrolled axis of a list: its rows and their scroll bar.
    /// </summary>
    public class ScrollAxisBase
    {
        public ScrollAxisBase(ScrollInfo scrollBar)
        {
            this.ScrollBar = scrollBar;
        }

        public ScrollInfo ScrollBar { get; }
    }
}

namespace Syncfusion_Maui_GridCommon
{
    public static class NamespaceMarker
    {
    }
}
