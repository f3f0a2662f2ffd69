using Syncfusion.Maui.Core.Internals;
using Xunit;
using Syncfusion.Maui.Toolbar;
using static Toolbar.Tests.TestHandler;

namespace Toolbar.Tests;

public class ToolbarTests
{
    static SfToolbarItem Item(string name, double width, ToolbarItemAlignment alignment = ToolbarItemAlignment.Center) =>
        new() { Name = name, Alignment = alignment, View = new BoxView { WidthRequest = width, HeightRequest = 40 } };

    static SfToolbar Toolbar(ToolbarItemOverflowMode mode, params BaseToolbarItem[] items)
    {
        var toolbar = new SfToolbar { OverflowMode = mode, ItemSpacing = 0 };
        foreach (var item in items)
            toolbar.Items.Add(item);
        Attach(toolbar);
        return toolbar;
    }

    static double X(BaseToolbarItem item) => (item is SfToolbarItem i ? i.View! : item.DefaultView!).Frame.X;

    static void Touch(IView view, PointerActions action, double x, PointerDeviceType device = PointerDeviceType.Touch) =>
        view.RaiseTouch(new PointerEventArgs(action, new Point(x, 20), device));

    static void Tap(SfToolbar toolbar, double x)
    {
        Touch(toolbar.ToolbarLayout, PointerActions.Pressed, x);
        Touch(toolbar.ToolbarLayout, PointerActions.Released, x);
    }

    static void Enter(SfToolbar toolbar, string button) =>
        toolbar.Children.OfType<ToolbarIconButton>().Single(b => b.AutomationId == button).RaiseKeyDown(new KeyEventArgs(KeyboardKey.Enter));

    [Fact]
    public void Items_are_laid_out_leading_centre_trailing_with_separators_and_right_to_left()
    {
        // The worked figures of ArrangeCenterItems: width 400, leading 100 (10 padding, 80, separator 10),
        // trailing 80 and centre 120 put the centre block at 100 + (220 - 120) / 2 = 150.
        var a = Item("a", 80, ToolbarItemAlignment.Start);
        var separator = new SeparatorToolbarItem { Alignment = ToolbarItemAlignment.Start };
        var b = Item("b", 120);
        var c = Item("c", 80, ToolbarItemAlignment.End);
        var toolbar = Toolbar(ToolbarItemOverflowMode.None, a, separator, b, c);
        Layout(toolbar, 400, 56);
        Assert.Equal(new[] { 10d, 90, 150, 310 }, new[] { X(a), X(separator), X(b), X(c) });

        // Right-to-left mirrors the sides: leading from the right edge, trailing from the left.
        toolbar.FlowDirection = FlowDirection.RightToLeft;
        Layout(toolbar, 400, 56);
        Assert.Equal(new[] { 310d, 300, 135, 10 }, new[] { X(a), X(separator), X(b), X(c) });
    }
}
