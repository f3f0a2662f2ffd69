using Microsoft.Maui.Handlers;

namespace Toolbar.Tests;

/// <summary>
/// What the platform does for the views: a handler that measures cross-platform layouts themselves and other views by
/// their size requests (or their text), and gives every view added to a layout a handler too.
/// </summary>
sealed class TestHandler : ViewHandler<IView, object>
{
    static readonly CommandMapper<IView, TestHandler> Commands = new(ViewCommandMapper)
    {
        [nameof(ILayoutHandler.Add)] = (h, v, a) => Attach((a as LayoutHandlerUpdate)?.View),
        [nameof(ILayoutHandler.Insert)] = (h, v, a) => Attach((a as LayoutHandlerUpdate)?.View),
    };

    public TestHandler() : base(ViewMapper, Commands) { }

    public static void Attach(IView? view)
    {
        if (view is VisualElement element && element.Handler == null)
            element.Handler = new TestHandler();
        foreach (var child in (view as IVisualTreeElement)?.GetVisualChildren() ?? [])
            Attach(child as IView);
    }

    /// <summary>Measures and arranges the view at (0, 0) in the given size.</summary>
    public static void Layout(IView view, double width, double height)
    {
        view.Measure(width, height);
        view.Arrange(new Rect(0, 0, width, height));
    }

    protected override object CreatePlatformView() => new();

    public override Size GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        if (VirtualView is ICrossPlatformLayout layout)
            return layout.CrossPlatformMeasure(widthConstraint, heightConstraint);
        var text = (VirtualView as IText)?.Text ?? "";
        return new Size(VirtualView.Width >= 0 ? VirtualView.Width : 8 * text.Length + 16, VirtualView.Height >= 0 ? VirtualView.Height : 24);
    }

    public override void PlatformArrange(Rect frame)
    {
        if (VirtualView is ICrossPlatformLayout layout)
            layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
    }
}
