// Stands in for Syncfusion.Maui.Core.Internals' input listeners (ITouchListener, IGestureListener,
// ILongPressGestureListener, IKeyboardListener) and the extension methods that attach them to views. Pointer input
// reaches the touch listeners through a MAUI PointerGestureRecognizer; the platform delivers long presses and keys
// through the Raise* methods.
using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.Core.Internals
{
    public interface ITouchListener
    {
        void OnTouch(PointerEventArgs e);
    }

    public interface IGestureListener
    {
    }

    public interface ILongPressGestureListener : IGestureListener
    {
        void OnLongPress(LongPressEventArgs e);
    }

    public interface IKeyboardListener
    {
        void OnKeyDown(KeyEventArgs args);

        void OnKeyUp(KeyEventArgs args);
    }

    /// <summary>
    /// Attaches listeners to views and hands input to them.
    /// </summary>
    public static class InputListenerExtensions
    {
        private static readonly ConditionalWeakTable<IView, List<object>> Listeners = new();

        public static void AddTouchListener(this IView view, ITouchListener listener)
        {
            if (Add(view, listener) && view is View mauiView && !mauiView.GestureRecognizers.OfType<PointerGestureRecognizer>().Any())
            {
                var recognizer = new PointerGestureRecognizer();
                recognizer.PointerEntered += (s, e) => RaiseTouch(view, e, PointerActions.Entered, PointerDeviceType.Mouse);
                recognizer.PointerMoved += (s, e) => RaiseTouch(view, e, PointerActions.Moved, PointerDeviceType.Mouse);
                recognizer.PointerExited += (s, e) => RaiseTouch(view, e, PointerActions.Exited, PointerDeviceType.Mouse);
                recognizer.PointerPressed += (s, e) => RaiseTouch(view, e, PointerActions.Pressed, PointerDeviceType.Touch);
                recognizer.PointerReleased += (s, e) => RaiseTouch(view, e, PointerActions.Released, PointerDeviceType.Touch);
                mauiView.GestureRecognizers.Add(recognizer);
            }
        }

        public static void RemoveTouchListener(this IView view, ITouchListener listener) => Remove(view, listener);

        public static void AddGestureListener(this IView view, IGestureListener listener) => Add(view, listener);

        public static void RemoveGestureListener(this IView view, IGestureListener listener) => Remove(view, listener);

        public static void AddKeyboardListener(this IView view, IKeyboardListener listener) => Add(view, listener);

        public static void RemoveKeyboardListener(this IView view, IKeyboardListener listener) => Remove(view, listener);

        /// <summary>
        /// Hands a pointer event to the view's touch listeners.
        /// </summary>
        public static void RaiseTouch(this IView view, PointerEventArgs e)
        {
            foreach (var listener in Get<ITouchListener>(view))
            {
                listener.OnTouch(e);
            }
        }

        public static void RaiseLongPress(this IView view, LongPressEventArgs e)
        {
            foreach (var listener in Get<ILongPressGestureListener>(view))
            {
                listener.OnLongPress(e);
            }
        }

        public static void RaiseKeyDown(this IView view, KeyEventArgs e)
        {
            foreach (var listener in Get<IKeyboardListener>(view))
            {
                listener.OnKeyDown(e);
            }
        }

        public static void RaiseKeyUp(this IView view, KeyEventArgs e)
        {
            foreach (var listener in Get<IKeyboardListener>(view))
            {
                listener.OnKeyUp(e);
            }
        }

        private static void RaiseTouch(IView view, Microsoft.Maui.Controls.PointerEventArgs e, PointerActions action, PointerDeviceType deviceType)
        {
            var point = e.GetPosition(view as Element) ?? Point.Zero;
            view.RaiseTouch(new PointerEventArgs(action, point, deviceType));
        }

        private static bool Add(IView view, object listener)
        {
            var list = Listeners.GetOrCreateValue(view);
            if (list.Contains(listener))
            {
                return false;
            }

            list.Add(listener);
            return true;
        }

        private static void Remove(IView view, object listener)
        {
            if (Listeners.TryGetValue(view, out var list))
            {
                list.Remove(listener);
            }
        }

        private static List<T> Get<T>(IView view)
        {
            return Listeners.TryGetValue(view, out var list) ? list.OfType<T>().ToList() : new List<T>();
        }
    }
}
