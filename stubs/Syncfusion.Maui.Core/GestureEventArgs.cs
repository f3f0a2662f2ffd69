// Stands in for Syncfusion.Maui.Core.Internals' gesture arguments and pan modes (TapEventArgs, PanEventArgs,
// ZoomEventArgs, PanMode): what a tap, a pan step or the end of a zoom reports to its listeners.
namespace Syncfusion.Maui.Core.Internals
{
    /// <summary>
    /// Which pans a pan-and-zoom listener follows.
    /// </summary>
    public enum PanMode
    {
        DefaultPan,
        Pan,
        TwoFingerPanOnly,
        None,
    }

    /// <summary>
    /// A tap at a point of the view it was delivered to, and how many taps it ended.
    /// </summary>
    public class TapEventArgs : EventArgs
    {
        public TapEventArgs(Point tapPoint, int noOfTapCount)
        {
            this.TapPoint = tapPoint;
            this.NoOfTapCount = noOfTapCount;
        }

        public Point TapPoint { get; }

        public int NoOfTapCount { get; }
    }

    /// <summary>
    /// One step of a pan: where it stands and whether it starts, runs or ends.
    /// </summary>
    public class PanEventArgs : EventArgs
    {
        public PanEventArgs(GestureStatus status, Point touchPoint)
        {
            this.Status = status;
            this.TouchPoint = touchPoint;
        }

        public GestureStatus Status { get; }

        public Point TouchPoint { get; }
    }

    /// <summary>
    /// The zoom factor a zoom ended at.
    /// </summary>
    public class ZoomEventArgs : EventArgs
    {
        public ZoomEventArgs(double zoomFactor)
        {
            this.ZoomFactor = zoomFactor;
        }

        public double ZoomFactor { get; }
    }
}
