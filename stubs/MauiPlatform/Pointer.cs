// Stands in for the MAUI platform's pointer input (the host this machine lacks): a touch or a drag at a point of the
// screen goes to the topmost view there that takes input, and bubbles to its ancestors, as a platform's pointer
// events do; each of them that listens (a PointerGestureRecognizer) gets the press, the moves and the release, with
// the point in its own coordinates (position, translation, scale and anchor of it and its ancestors applied). A
// point on a page of a document (a view with a PageNumber, as the PDF viewer's pages) is given in the page's own
// coordinates (its size at zoom 1, with the origin at its top left).
using System.Reflection;

namespace MauiPlatform;

static class Pointer
{
    /// <summary>The moves a drag is made of, between its press and its release.</summary>
    const int DragSteps = 10;

    /// <summary>The point given in the element's own coordinates, on the screen.</summary>
    public static Point ToScreen(VisualElement element, Point point)
    {
        foreach (var v in Chain(element))
        {
            double ax = v.AnchorX * v.Width, ay = v.AnchorY * v.Height;
            point = new Point(v.Bounds.X + v.TranslationX + ax + (point.X - ax) * v.Scale * v.ScaleX,
                v.Bounds.Y + v.TranslationY + ay + (point.Y - ay) * v.Scale * v.ScaleY);
        }
        return point;
    }

    /// <summary>The point of the screen, in the element's own coordinates.</summary>
    public static Point FromScreen(VisualElement element, Point point)
    {
        foreach (var v in Chain(element).Reverse())
        {
            double ax = v.AnchorX * v.Width, ay = v.AnchorY * v.Height;
            point = new Point((point.X - v.Bounds.X - v.TranslationX - ax) / (v.Scale * v.ScaleX) + ax,
                (point.Y - v.Bounds.Y - v.TranslationY - ay) / (v.Scale * v.ScaleY) + ay);
        }
        return point;
    }

    /// <summary>Where the element is on the screen; empty while it is not laid out.</summary>
    public static Rect ScreenBounds(VisualElement element)
    {
        if (element.Width < 0 || element.Height < 0) return Rect.Zero;
        var a = ToScreen(element, Point.Zero);
        var b = ToScreen(element, new Point(element.Width, element.Height));
        return new Rect(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
    }

    /// <summary>
    /// Scrolls each view holding the element that scrolls what it holds (one with ScrollX, ScrollY and ScrollTo(x, y), as
    /// a toolbar's or a list's) so that the element is within its view. False when none had to scroll.
    /// </summary>
    public static bool Reveal(VisualElement element)
    {
        var scrolled = false;
        foreach (var holder in Chain(element).Skip(1))
        {
            var type = holder.GetType();
            if (type.GetMethod("ScrollTo", [typeof(double), typeof(double)]) is not { } scrollTo
                || type.GetProperty("ScrollX")?.GetValue(holder) is not double x || type.GetProperty("ScrollY")?.GetValue(holder) is not double y)
                continue;
            Rect view = ScreenBounds(holder), target = ScreenBounds(element);
            double dx = target.Left < view.Left ? target.Left - view.Left : Math.Max(0, target.Right - view.Right);
            double dy = target.Top < view.Top ? target.Top - view.Top : Math.Max(0, target.Bottom - view.Bottom);
            if (dx == 0 && dy == 0) continue;
            // Right-to-left, a horizontal offset counts from the right end.
            if (((IVisualElementController)holder).EffectiveFlowDirection.HasFlag(EffectiveFlowDirection.RightToLeft)) dx = -dx;
            scrollTo.Invoke(holder, [x + dx, y + dy]);
            scrolled = true;
        }
        return scrolled;
    }

    /// <summary>
    /// The number of the page a view shows, else null: a view with a PageNumber, not within another such view, that is
    /// no document (a document has a PageCount too, see <see cref="Document"/>).
    /// </summary>
    public static int? PageNumber(Element element) =>
        element is View && Number(element, "PageNumber") is int number && Number(element, "PageCount") == null
        && (element.Parent == null || PageNumber(element.Parent) == null) ? number : null;

    /// <summary>The page shown and the page count of a view that shows a document, else null.</summary>
    public static (int Page, int Count)? Document(Element element) =>
        element is View && Number(element, "PageNumber") is int page && Number(element, "PageCount") is int count ? (page, count) : null;

    static readonly System.Collections.Concurrent.ConcurrentDictionary<(Type, string), PropertyInfo?> properties = new();

    static int? Number(Element element, string name) => properties.GetOrAdd((element.GetType(), name),
        key => key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))?.GetValue(element) as int?;

    /// <summary>A touch, or a drag from the first point to the second, on page `page` of the document shown, in its coordinates.</summary>
    public static string? OnPage(Page screen, int page, Point from, Point to)
    {
        var view = Views(screen).FirstOrDefault(v => PageNumber(v) == page && ScreenBounds(v).Width > 0);
        if (view == null) return $"page {page} is not shown";
        var start = ToScreen(view, from);
        if (!new Rect(Point.Zero, PlatformHost.ScreenSize).Contains(start)) return $"that point of page {page} is off the screen";
        return Drag(screen, start, ToScreen(view, to));
    }

    /// <summary>A touch or a drag on the shown view of that AutomationId, in its own coordinates.</summary>
    public static string? OnView(Page screen, string name, Point from, Point to)
    {
        var view = Views(screen).FirstOrDefault(v => v.AutomationId == name && ScreenBounds(v).Width > 0);
        return view == null ? $"no view {name} is shown" : Drag(screen, ToScreen(view, from), ToScreen(view, to));
    }

    /// <summary>
    /// Presses at the first point of the screen, moves to the second and releases there; when a target is given, the
    /// press must land on it (not on what covers or clips it).
    /// </summary>
    public static string? Drag(Page screen, Point from, Point to, VisualElement? target = null)
    {
        var hit = Views(screen).LastOrDefault(v => !v.InputTransparent && Shown(v, from));
        if (hit == null) return "nothing there";
        if (target != null && !Chain(hit).Contains(target)) return "it is hidden";
        // The views that got the press get the moves and the release too (the pointer is captured).
        var listeners = new List<View>();
        for (Element? e = hit; e != null; e = e is Page ? null : e.Parent)
            if (e is View view && view.GestureRecognizers.OfType<PointerGestureRecognizer>().Any())
                listeners.Add(view);
        if (listeners.Count == 0) return "nothing there takes a touch";
        Send(listeners, "SendPointerPressed", from);
        if (from != to)
            for (int i = 1; i <= DragSteps; i++)
                Send(listeners, "SendPointerMoved", new Point(from.X + (to.X - from.X) * i / DragSteps, from.Y + (to.Y - from.Y) * i / DragSteps));
        Send(listeners, "SendPointerReleased", to);
        return null;
    }

    static void Send(List<View> listeners, string method, Point point)
    {
        var send = typeof(PointerGestureRecognizer).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!;
        Func<IElement?, Point?> position = e => e is VisualElement v ? FromScreen(v, point) : point;
        foreach (var view in listeners)
            foreach (var recognizer in view.GestureRecognizers.OfType<PointerGestureRecognizer>().ToList())
                send.Invoke(recognizer, [view, position, null, ButtonsMask.Primary]);
    }

    /// <summary>Whether the point is on the view and on each of its ancestors (which clip what they hold).</summary>
    static bool Shown(VisualElement view, Point point) => Chain(view).All(v => ScreenBounds(v).Contains(point));

    /// <summary>The visible views of the page, each before what it holds and before the views drawn over it.</summary>
    static IEnumerable<VisualElement> Views(Element element)
    {
        if (element is VisualElement { IsVisible: false }) yield break;
        if (element is VisualElement visual) yield return visual;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList())
            foreach (var view in Views(child))
                yield return view;
    }

    /// <summary>The element and its ancestors up to its page.</summary>
    static IEnumerable<VisualElement> Chain(VisualElement element)
    {
        for (Element? e = element; e is VisualElement v; e = e is Page ? null : e.Parent)
            yield return v;
    }
}
