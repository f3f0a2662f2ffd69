// Stands in for Syncfusion.Maui.Core.Internals' input listeners (ITouchListener, IGestureListener,
// ILongPressGestureListener, IDoubleTapGestureListener, IKeyboardListener) and the extension methods that attach them
// to views (InputListenerExtensions, KeyboardListenerExtension). Pointer input reaches the touch listeners through a
// MAUI PointerGestureRecognizer; the platform delivers long presses, double taps and keys through the Raise* methods.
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

    public interface IDoubleTapGestureListener : IGestureListener
    {
        void OnDoubleTap(TapEventArgs e);
    }

    public interface IKeyboardListener
    {
        /// <summary>
        /// Sees a key before <see cref="OnKeyDown"/>; marking it handled there keeps it from OnKeyDown.
        /// </summary>
        void OnPreviewKeyDown(KeyEventArgs args)
        {
        }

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
                // A pointer that moves while pressed is a finger dragging; one that moves unpressed is a mouse hovering.
                bool pressed = false;
                recognizer.PointerEntered += (s, e) => RaiseTouch(view, e, PointerActions.Entered, PointerDeviceType.Mouse);
                recognizer.PointerMoved += (s, e) => RaiseTouch(view, e, PointerActions.Moved, pressed ? PointerDeviceType.Touch : PointerDeviceType.Mouse);
                recognizer.PointerExited += (s, e) => RaiseTouch(view, e, PointerActions.Exited, PointerDeviceType.Mouse);
                recognizer.PointerPressed += (s, e) => { pressed = true; RaiseTouch(view, e, PointerActions.Pressed, PointerDeviceType.Touch); };
                recognizer.PointerReleased += (s, e) => { pressed = false; RaiseTouch(view, e, PointerActions.Released, PointerDeviceType.Touch); };
                mauiView.GestureRecognizers.Add(recognizer);
            }
        }

        public static void RemoveTouchListener(this IView view, ITouchListener listener) => Remove(view, listener);

        public static void AddGestureListener(this IView view, IGestureListener listener) => Add(view, listener);

        public static void RemoveGestureListener(this IView view, IGestureListener listener) => Remove(view, listener);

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

        public static void RaiseDoubleTap(this IView view, TapEventArgs e)
        {
            foreach (var listener in Get<IDoubleTapGestureListener>(view))
            {
                listener.OnDoubleTap(e);
            }
        }

        private static void RaiseTouch(IView view, Microsoft.Maui.Controls.PointerEventArgs e, PointerActions action, PointerDeviceType deviceType)
        {
            var point = e.GetPosition(view as Element) ?? Point.Zero;
            view.RaiseTouch(new PointerEventArgs(action, point, deviceType));
        }

        internal static bool Add(IView view, object listener)
        {
            var list = Listeners.GetOrCreateValue(view);
            if (list.Contains(listener))
            {
                return false;
            }

            list.Add(listener);
            return true;
        }

        internal static void Remove(IView view, object listener)
        {
            if (Listeners.TryGetValue(view, out var list))
            {
                list.Remove(listener);
            }
        }

        internal static List<T> Get<T>(IView view)
        {
            return Listeners.TryGetValue(view, out var list) ? list.OfType<T>().ToList() : new List<T>();
        }
    }

    /// <summary>
    /// Attaches keyboard listeners to views and hands them the keys the platform delivers.
    /// </summary>
    public static class KeyboardListenerExtension
    {
        public static void AddKeyboardListener(this IView view, IKeyboardListener listener) => InputListenerExtensions.Add(view, listener);

        public static void RemoveKeyboardListener(this IView view, IKeyboardListener listener) => InputListenerExtensions.Remove(view, listener);

        /// <summary>
        /// Hands a key going down to the view's listeners: each previews it, then those it is not yet handled for
        /// get it.
        /// </summary>
        public static void RaiseKeyDown(this IView view, KeyEventArgs e)
        {
            var listeners = InputListenerExtensions.Get<IKeyboardListener>(view);
            foreach (var listener in listeners)
            {
                listener.OnPreviewKeyDown(e);
            }

            foreach (var listener in listeners)
            {
                if (!e.Handled)
                {
                    listener.OnKeyDown(e);
                }
            }
        }

        public static void RaiseKeyUp(this IView view, KeyEventArgs e)
        {
            foreach (var listener in InputListenerExtensions.Get<IKeyboardListener>(view))
            {
                listener.OnKeyUp(e);
            }
        }
    }
}
