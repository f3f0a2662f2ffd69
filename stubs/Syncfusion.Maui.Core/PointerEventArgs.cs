// Stands in for Syncfusion.Maui.Core.Internals' pointer input (PointerEventArgs, PointerActions, PointerDeviceType,
// LongPressEventArgs).
namespace Syncfusion.Maui.Core.Internals
{
    public enum PointerActions
    {
        Pressed,
        Moved,
        Released,
        Cancelled,
        Entered,
        Exited,
        Hover,
    }

    public enum PointerDeviceType
    {
        Touch,
        Mouse,
        Stylus,
    }

    /// <summary>
    /// One pointer event at a point of the view it was delivered to.
    /// </summary>
    public class PointerEventArgs : EventArgs
    {
        public PointerEventArgs(PointerActions action, Point touchPoint, PointerDeviceType pointerDeviceType = PointerDeviceType.Touch)
        {
            this.Action = action;
            this.TouchPoint = touchPoint;
            this.PointerDeviceType = pointerDeviceType;
        }

        public PointerActions Action { get; }

        public Point TouchPoint { get; }

        public PointerDeviceType PointerDeviceType { get; }
    }

    /// <summary>
    /// A long press at a point of the view it was delivered to.
    /// </summary>
    public class LongPressEventArgs : EventArgs
    {
        public LongPressEventArgs(Point touchPoint)
        {
            this.TouchPoint = touchPoint;
        }

        public Point TouchPoint { get; }
    }
}
