// Stands in for the MAUI platform (the host this machine lacks): the handlers that join the app's elements to a
// platform. There are no native views here, so one fallback handler serves every view; it measures cross-platform
// layouts themselves and other views by an estimate of their text, runs the drawing of drawn views when they are
// invalidated or resized, and finishes navigation and script requests.
// The services the window's handlers see answer the alert hooks and hand out these handlers.
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace MauiPlatform;

sealed class FallbackHandler : ViewHandler<IView, object>
{
    static readonly CommandMapper<IView, FallbackHandler> Commands = new(ViewCommandMapper)
    {
        // A drawn view is drawn again on the next frame.
        ["Invalidate"] = (handler, view, request) => handler.RequestDraw(),
        // A navigation page waits for the platform to finish each push and pop.
        ["RequestNavigation"] = (handler, view, request) =>
            ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request!).NavigationStack),
        // There is no web engine: a web view's script (print() among them) is shown, and gives no result.
        ["EvaluateJavaScriptAsync"] = (handler, view, request) =>
        {
            var script = (EvaluateJavaScriptAsyncRequest)request!;
            var text = Regex.Match(script.Script, @"^try\{JSON\.stringify\(eval\('(.*)'\)\)\}") is { Success: true } wrapped ? wrapped.Groups[1].Value : script.Script;
            (handler.MauiContext?.Services.GetService(typeof(PlatformHost)) as PlatformHost)?.Notice("webview: " + text);
            script.TrySetResult(null!);
        },
        // A visible, enabled view takes the focus when asked, and gives it up.
        ["Focus"] = (handler, view, request) =>
        {
            var takes = view.Visibility == Visibility.Visible && view.IsEnabled;
            if (takes) Focus(view, true);
            ((FocusRequest)request!).TrySetResult(takes);
        },
        ["Unfocus"] = (handler, view, request) => Focus(view, false),
    };

    /// <summary>The view that has the keyboard focus: one at a time in a window, as on a device.</summary>
    static WeakReference<IView>? focused;

    static void Focus(IView view, bool focus)
    {
        if (focus && focused != null && focused.TryGetTarget(out var previous) && previous != view
            && previous.Handler?.MauiContext == view.Handler?.MauiContext) previous.IsFocused = false;
        if (focus) focused = new(view);
        view.IsFocused = focus;
    }

    public FallbackHandler() : base(ViewMapper, Commands) { }

    protected override object CreatePlatformView() => new();

    public override Size GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        // A view's explicit size (WidthRequest, HeightRequest) is its measure, as MAUI's handlers measure a platform view.
        double? width = VirtualView.Width >= 0 ? VirtualView.Width : null, height = VirtualView.Height >= 0 ? VirtualView.Height : null;
        if (VirtualView is ICrossPlatformLayout layout)
        {
            var measured = layout.CrossPlatformMeasure(width ?? widthConstraint, height ?? heightConstraint);
            return new Size(width ?? measured.Width, height ?? measured.Height);
        }
        var text = (VirtualView as IText)?.Text ?? "";
        return new Size(width ?? Math.Min(widthConstraint, 8 * text.Length + 16), height ?? 24);
    }

    public override void PlatformArrange(Rect frame)
    {
        if (frame.Size != drawnSize && VirtualView is IDrawable or IGraphicsView) RequestDraw();
        if (VirtualView is ICrossPlatformLayout layout)
            layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
    }

    bool drawPending;
    Size drawnSize;

    void RequestDraw()
    {
        if (drawPending) return;
        drawPending = true;
        Dispatcher.GetForCurrentThread()?.Dispatch(Draw);
    }

    /// <summary>Runs a drawn view's drawing (one with a drawable, or a graphics view) on a canvas no screen shows.</summary>
    void Draw()
    {
        drawPending = false;
        // A view that let go of its handler before its drawing came up is not drawn.
        if (((IElementHandler)this).VirtualView == null) return;
        var drawable = VirtualView as IDrawable ?? (VirtualView as IGraphicsView)?.Drawable;
        var frame = new RectF(0, 0, (float)(VirtualView?.Frame.Width ?? 0), (float)(VirtualView?.Frame.Height ?? 0));
        drawnSize = frame.Size;
        if (drawable != null && frame.Width > 0 && frame.Height > 0)
            drawable.Draw(new PictureCanvas(0, 0, frame.Width, frame.Height), frame);
    }
}

sealed class PlainElementHandler<T>() : ElementHandler<T, object>(ElementMapper) where T : class, IElement
{
    protected override object CreatePlatformElement() => new();
}

sealed class HandlersFactory : IMauiHandlersFactory
{
    public IElementHandler? GetHandler(Type type) =>
        typeof(IWindow).IsAssignableFrom(type) ? new PlainElementHandler<IWindow>()
        : typeof(IApplication).IsAssignableFrom(type) ? new PlainElementHandler<IApplication>()
        : typeof(IView).IsAssignableFrom(type) ? new FallbackHandler() : null;

    public IElementHandler? GetHandler<T>() where T : IElement => GetHandler(typeof(T));

    public Type? GetHandlerType(Type iview) => GetHandler(iview)?.GetType();

    public IMauiHandlersCollection GetCollection() => throw new NotSupportedException();

    public object? GetService(Type serviceType) => GetHandler(serviceType);
}

/// <summary>The app's services, with the platform's handlers and its alert, action sheet and prompt hooks.</summary>
sealed class PlatformServices(IServiceProvider app, PlatformHost host) : IServiceProvider, IKeyedServiceProvider
{
    readonly HandlersFactory handlers = new();

    public object? GetService(Type serviceType) =>
        serviceType == typeof(IMauiHandlersFactory) ? handlers : serviceType == typeof(PlatformHost) ? host : app.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(host.Alert),
        "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(host.ActionSheet),
        "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>(host.Prompt),
        _ => (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
    };

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType);
}
