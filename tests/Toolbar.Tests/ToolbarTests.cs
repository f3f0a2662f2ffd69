/*
 * Tests SfToolbar with views measured by TestHandler, so a BoxView takes exactly its size requests
 * and item positions can be worked out by hand. Toolbar builds a toolbar and attaches handlers,
 * and Layout measures and arranges it at a given size. The tests read item frames through X, raise
 * pointer events through Touch and Tap, and press Enter on icon buttons found by automation id.
 * With a padding of 10 and ItemSpacing 0, an item's x in a row is 10 plus the widths of the items
 * before it.
 */
using Syncfusion.Maui.Core.Internals;
using Xunit;
using Syncfusion.Maui.Toolbar;
using static Toolbar.Tests.TestHandler;

namespace Toolbar.Tests;

public class ToolbarTests
{
    /// <summary>
    /// Each item's view is a BoxView of fixed width and 40 high, which TestHandler measures at
    /// exactly those sizes.
    /// </summary>
    static SfToolbarItem Item(string name, double width, ToolbarItemAlignment alignment = ToolbarItemAlignment.Center) =>
        new() { Name = name, Alignment = alignment, View = new BoxView { WidthRequest = width, HeightRequest = 40 } };

    static SfToolbar Toolbar(ToolbarItemOverflowMode mode, params BaseToolbarItem[] items)
    {
        var toolbar = new SfToolbar { OverflowMode = mode, ItemSpacing = 0 };
        foreach (var item in items)
            toolbar.Items.Add(item);
        // Attach runs after the items are added, so the toolbar and every view already in its tree
        // get a TestHandler before the first Layout.
        Attach(toolbar);
        return toolbar;
    }

    /// <summary>
    /// Items with a custom View are placed by that view; the rest, such as a separator, are placed
    /// by the view the toolbar made for them.
    /// </summary>
    static double X(BaseToolbarItem item) => (item is SfToolbarItem i ? i.View! : item.DefaultView!).Frame.X;

    /// <summary>
    /// Every pointer event is sent at y 20, inside the 40-high item views, so only x chooses the
    /// item.
    /// </summary>
    static void Touch(IView view, PointerActions action, double x, PointerDeviceType device = PointerDeviceType.Touch) =>
        view.RaiseTouch(new PointerEventArgs(action, new Point(x, 20), device));

    static void Tap(SfToolbar toolbar, double x)
    {
        Touch(toolbar.ToolbarLayout, PointerActions.Pressed, x);
        Touch(toolbar.ToolbarLayout, PointerActions.Released, x);
    }

    /// <summary>
    /// Single fails the test if no icon button, or more than one, carries that automation id.
    /// </summary>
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
        // a sits at the padding, 10; the separator comes right after a's 80, at 90; and c ends at
        // the right padding, at 400 minus 10 minus 80, which is 310.
        Assert.Equal(new[] { 10d, 90, 150, 310 }, new[] { X(a), X(separator), X(b), X(c) });

        // Right-to-left mirrors the sides: leading from the right edge, trailing from the left.
        toolbar.FlowDirection = FlowDirection.RightToLeft;
        Layout(toolbar, 400, 56);
        // a now ends at the right padding, at 310, with the separator just left of it at 300, and
        // c starts at the left padding, 10.
        Assert.Equal(new[] { 310d, 300, 135, 10 }, new[] { X(a), X(separator), X(b), X(c) });
    }

    /// <summary>
    /// The widths total 320, or 340 with the padding on both sides, which is more than the 200 or
    /// 300 the tests give.
    /// </summary>
    static SfToolbarItem[] FourItems() => [Item("a", 100), Item("b", 100), Item("c", 60), Item("d", 60)];

    [Fact]
    public void More_button_lists_the_items_that_do_not_fit_and_picking_one_taps_it()
    {
        // The worked figures of AddRemoveChildren: available 300, widths 100, 100, 60, 60 give totals 120, 220,
        // 280, 340 from the 20 of padding; the third fails beside the more button, and the fourth follows it.
        var items = FourItems();
        var toolbar = Toolbar(ToolbarItemOverflowMode.MoreButton, items);
        SfToolbarItem? tapped = null;
        toolbar.Tapped += (s, e) => tapped = e.NewToolbarItem;
        Layout(toolbar, 300, 56);
        // The third and fourth items go to the more list, in their order.
        Assert.Equal(new BaseToolbarItem[] { items[2], items[3] }, toolbar.MoreItems);
        // An item in the more list has its view taken out of the row, while a fitting item keeps
        // the row layout as parent.
        Assert.Null(items[2].View!.Parent);
        Assert.Same(toolbar.ToolbarLayout, items[1].View!.Parent);

        Enter(toolbar, "MoreItems");
        // Opening the list makes views only for the overflowing items.
        Assert.Null(items[1].MoreItemView);
        ((MoreItemView)items[3].MoreItemView!).OnTapped();
        Assert.Same(items[3], tapped);
        Assert.Same(items[3], toolbar.SelectedItem);

        // Room again brings the items back into the row.
        Layout(toolbar, 500, 56);
        // At 500 all 340 fit, so the list empties and the views return to the row.
        Assert.Empty(toolbar.MoreItems!);
        Assert.Same(toolbar.ToolbarLayout, items[3].View!.Parent);
    }

    [Fact]
    public void Extended_button_opens_a_row_with_the_items_that_do_not_fit()
    {
        var items = FourItems();
        var toolbar = Toolbar(ToolbarItemOverflowMode.Extended, items);
        // An infinite height lets the toolbar's desired height show how many rows it needs.
        Layout(toolbar, 300, double.PositiveInfinity);
        // The items that do not fit are moved into the extended row even while it is closed, and
        // the toolbar stays 56 high.
        Assert.Same(toolbar.MultiRowLayout, items[2].View!.Parent);
        Assert.Equal(56, toolbar.DesiredSize.Height);
        Assert.True(((Syncfusion.Maui.Toolbar.IToolbar)toolbar).IsExtendedIconVisible);

        Enter(toolbar, "ExtendedItems");
        // After Enter opens the row, laying out again grows the toolbar by one 48-high row at y
        // 56, with its items at 10 and at 10 plus 60.
        Layout(toolbar, 300, double.PositiveInfinity);
        Assert.Equal(56 + 48, toolbar.DesiredSize.Height);
        Assert.Equal(new[] { 10d, 70 }, new[] { X(items[2]), X(items[3]) });
        Assert.Equal(56, toolbar.MultiRowLayout!.Frame.Y);
    }

    [Fact]
    public void Multi_row_wraps_the_items_into_rows()
    {
        var items = FourItems();
        var toolbar = Toolbar(ToolbarItemOverflowMode.MultiRow, items);
        Layout(toolbar, 200, double.PositiveInfinity);
        // At width 200, a goes at 10; b would end at 210, past 200, so it starts row two at 10; c
        // follows it at 110 and ends at 170; d would end at 230, so it starts row three. Three
        // rows of 48 make 144.
        Assert.Equal(3 * 48, toolbar.DesiredSize.Height);
        Assert.Equal(new[] { 10d, 10, 110, 10 }, items.Select(X));
        Assert.Equal(96 + 4, items[3].View!.Frame.Y); // third row, the 40 high view centred in 48
    }

    [Fact]
    public void Scroll_and_none_keep_every_item_in_the_row()
    {
        var items = FourItems();
        var toolbar = Toolbar(ToolbarItemOverflowMode.Scroll, items);
        Layout(toolbar, 200, 56);
        // In scroll mode the content keeps its full width: 10 plus 320 plus 10.
        Assert.Equal(340, toolbar.ScrollView.ContentSize.Width);
        toolbar.ScrollView.ScrollTo(1000, 0);
        Layout(toolbar, 200, 56);
        // The scroll to 1000 is clamped to the furthest the content can move, 340 minus 200.
        Assert.Equal(140, toolbar.ScrollView.ScrollX);
        // The row's frame is shifted left by the scroll offset.
        Assert.Equal(-140, toolbar.ToolbarLayout.Frame.X);
        toolbar.FlowDirection = FlowDirection.RightToLeft; // the offset now counts from the right, where items start
        Layout(toolbar, 200, 56);
        Assert.Equal(0, toolbar.ToolbarLayout.Frame.X);

        items = FourItems();
        toolbar = Toolbar(ToolbarItemOverflowMode.None, items);
        Layout(toolbar, 200, 56);
        // With None the items keep their places past the 200 width, so d spans 270 to 330.
        Assert.Equal(new[] { 10d, 110, 210, 270 }, items.Select(X));
    }

    [Fact]
    public void Enter_on_the_navigation_buttons_scrolls_a_page_and_updates_the_buttons()
    {
        var toolbar = Toolbar(ToolbarItemOverflowMode.NavigationButtons, FourItems());
        Layout(toolbar, 200, 56);
        var buttons = toolbar.Children.OfType<ToolbarIconButton>().ToList();
        // The first button is the backward one: at offset 0 only forward shows.
        Assert.Equal(new[] { false, true }, buttons.Select(b => b.IsVisible));

        Enter(toolbar, "ForwardButton");
        // One forward press reaches 140, the end of the content, so forward hides and backward
        // shows.
        Assert.Equal(140, toolbar.ScrollView.ScrollX);
        Assert.Equal(new[] { true, false }, buttons.Select(b => b.IsVisible));

        Enter(toolbar, "BackwardButton");
        Assert.Equal(0, toolbar.ScrollView.ScrollX);
        Assert.Equal(new[] { false, true }, buttons.Select(b => b.IsVisible));
    }

    static (SfToolbar Toolbar, SfToolbarItem[] Items) Row(ToolbarSelectionMode mode)
    {
        SfToolbarItem[] items = [Item("a", 100), Item("b", 100), Item("c", 100)];
        var toolbar = Toolbar(ToolbarItemOverflowMode.None, items);
        toolbar.SelectionMode = mode;
        Layout(toolbar, 400, 56); // a at 10, b at 110, c at 210
        return (toolbar, items);
    }

    [Fact]
    public void Taps_select_in_each_mode_and_raise_tapped_and_selection_changed()
    {
        var (toolbar, items) = Row(ToolbarSelectionMode.Single);
        var taps = new List<(SfToolbarItem?, SfToolbarItem?)>();
        var changes = new List<(IList<SfToolbarItem>?, IList<SfToolbarItem>?)>();
        toolbar.Tapped += (s, e) => taps.Add((e.NewToolbarItem, e.PreviousToolbarItem));
        toolbar.SelectionChanged += (s, e) => changes.Add((e.OldToolbarItems, e.NewToolbarItems));
        // a spans 10 to 110 and b spans 110 to 210, while 390 lies past c, which ends at 310.
        Tap(toolbar, 50);
        Tap(toolbar, 150);
        Tap(toolbar, 150); // tapping the selected item keeps it
        Tap(toolbar, 390); // no item there
        // Tapping b again raises Tapped with b as both the new and the previous item; the tap on
        // empty space raises nothing.
        Assert.Equal(new (SfToolbarItem?, SfToolbarItem?)[] { (items[0], null), (items[1], items[0]), (items[1], items[1]) }, taps);
        Assert.Same(items[1], toolbar.SelectedItem);
        Assert.Equal(3, changes.Count);
        // The second change moves the selection from a to b.
        Assert.Equal(new[] { items[0] }, changes[1].Item1);
        Assert.Equal(new[] { items[1] }, changes[1].Item2);

        (toolbar, items) = Row(ToolbarSelectionMode.SingleDeselect);
        Tap(toolbar, 50);
        Assert.Same(items[0], toolbar.SelectedItem);
        Tap(toolbar, 50);
        // In SingleDeselect, tapping the selected item clears the selection.
        Assert.Null(toolbar.SelectedItem);

        // Commands run when no event handler is set.
        (toolbar, items) = Row(ToolbarSelectionMode.Multiple);
        object? tappedArgs = null;
        var selections = new List<int>();
        toolbar.TappedCommand = new Command(p => tappedArgs = p);
        toolbar.SelectionChangedCommand = new Command(p => selections.Add(((ToolbarSelectionChangedEventArgs)p!).NewToolbarItems!.Count));
        Tap(toolbar, 50);
        Tap(toolbar, 250);
        Tap(toolbar, 50);
        // In Multiple each tap toggles its item: a on, c on, a off, leaving c; the command saw
        // counts of 1, 2 and 1.
        Assert.Equal(new[] { items[2] }, toolbar.SelectedItems);
        Assert.Equal(new[] { 1, 2, 1 }, selections);
        // The last tap was on a, so the command's argument names a.
        Assert.Same(items[0], ((ToolbarTappedEventArgs)tappedArgs!).NewToolbarItem);
    }

    [Fact]
    public void Touch_reports_pointer_actions_and_long_press_reports_the_item_except_when_disabled()
    {
        var (toolbar, items) = Row(ToolbarSelectionMode.Single);
        var actions = new List<(string?, ToolbarItemPointerActions)>();
        var longPressed = new List<string?>();
        toolbar.ItemTouchInteraction += (s, e) => actions.Add((e.ToolbarItem?.Name, e.PointerActions));
        toolbar.ItemLongPressed += (s, e) => longPressed.Add(e.ToolbarItem?.Name);
        var layout = toolbar.ToolbarLayout;
        // Mouse moves report Entered and Exited as the pointer crosses items; touches report
        // Pressed and Released.
        Touch(layout, PointerActions.Moved, 50, PointerDeviceType.Mouse);
        Touch(layout, PointerActions.Pressed, 50);
        Touch(layout, PointerActions.Released, 50);
        Touch(layout, PointerActions.Moved, 150, PointerDeviceType.Mouse);
        // Moving to 390 leaves b for empty space, which reports b Exited and no Entered.
        Touch(layout, PointerActions.Moved, 390, PointerDeviceType.Mouse);
        // The long press at 250 falls on c.
        layout.RaiseLongPress(new LongPressEventArgs(new Point(250, 20)));

        items[1].IsEnabled = false;
        // On the disabled b, the press and release are reported without an item, and its long
        // press is not reported at all.
        Touch(layout, PointerActions.Pressed, 150);
        Touch(layout, PointerActions.Released, 150);
        layout.RaiseLongPress(new LongPressEventArgs(new Point(150, 20)));
        Assert.Equal(new (string?, ToolbarItemPointerActions)[]
        {
            ("a", ToolbarItemPointerActions.Entered), ("a", ToolbarItemPointerActions.Pressed), ("a", ToolbarItemPointerActions.Released),
            ("b", ToolbarItemPointerActions.Entered), ("b", ToolbarItemPointerActions.Exited),
            (null, ToolbarItemPointerActions.Pressed), (null, ToolbarItemPointerActions.Released),
        }, actions);
        Assert.Equal(new[] { "c" }, longPressed);
        // The tap on the disabled b does not take the selection from a.
        Assert.Same(items[0], toolbar.SelectedItem);
    }

    [Fact]
    public void Mouse_over_an_item_shows_its_tooltip_centred_below_it()
    {
        var (toolbar, items) = Row(ToolbarSelectionMode.Single);
        items[0].ToolTipText = "Alpha";
        // The tooltip is a non-public field of the layout, read by reflection, so renaming that
        // field breaks this test.
        var tooltip = (ToolbarTooltip)typeof(SfToolbarLayout).GetField("toolbarTooltip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(toolbar.ToolbarLayout)!;
        // Its views get handlers too, so TestHandler measures the label by its text.
        Attach(tooltip.Tooltip);
        Touch(toolbar.ToolbarLayout, PointerActions.Moved, 50, PointerDeviceType.Mouse);
        var popup = tooltip.Popup!;
        Assert.True(popup.IsOpen);
        Assert.Equal("Alpha", tooltip.TooltipView!.Text);
        // The popup is anchored to a's view, so its offset is relative to it: (100 minus 56) / 2
        // is 22.
        Assert.Same(items[0].View, popup.RelativeView);
        // The label is 8 * 5 + 16 = 56 wide, centred on the 100 wide item; 7 above it leaves room for the arrow.
        Assert.Equal(new Point(22, 0), popup.Offset);
        // The height 31 is the label's 24 from TestHandler plus the 7 of room.
        Assert.Equal(new Size(56, 31), new Size(popup.WidthRequest, popup.HeightRequest));

        Touch(toolbar.ToolbarLayout, PointerActions.Moved, 150, PointerDeviceType.Mouse);
        // Moving onto b, which has no tooltip text, closes the popup.
        Assert.False(popup.IsOpen);
    }

    [Fact]
    public void Tapping_an_item_with_an_overlay_toolbar_shows_it_with_a_back_button_that_returns()
    {
        var overlay = new SfOverlayToolbar { BackIconToolTipText = "Back" };
        overlay.Items.Add(Item("x", 100));
        var (toolbar, items) = Row(ToolbarSelectionMode.Single);
        items[0].OverlayToolbar = overlay;
        // Tapping a shows its overlay in place of the row, and the next layout pass arranges the
        // overlay.
        Tap(toolbar, 50);
        Layout(toolbar, 400, 56);
        Assert.True(overlay.IsVisible);
        Assert.False(toolbar.ToolbarLayout.IsVisible);
        var back = (ToolbarIconButton)toolbar.BackIcon;
        Assert.True(back.IsVisible);
        // ToolBarBase's figures: the overlay starts past the 56 of the back button and the divider of 1.
        Assert.Equal(57, overlay.Frame.X);
        // The back button ends inside the 56 set aside for it.
        Assert.InRange(back.Frame.Right, 40, 56);

        ((ILongPressGestureListener)back).OnLongPress(new LongPressEventArgs(Point.Zero));
        Assert.True(overlay.IsTooltipOpen);

        // A press on the back button that leaves it is a tap.
        var point = back.Frame.Center.X;
        Touch(toolbar, PointerActions.Pressed, point);
        Touch(toolbar, PointerActions.Exited, point);
        Assert.False(overlay.IsVisible);
        Assert.False(back.IsVisible);
        Assert.False(overlay.IsTooltipOpen);
        Assert.True(toolbar.ToolbarLayout.IsVisible);

        // Enter on the back button returns too.
        Tap(toolbar, 50);
        Assert.True(overlay.IsVisible);
        back.RaiseKeyDown(new KeyEventArgs(KeyboardKey.Enter));
        Assert.False(overlay.IsVisible);
        Assert.True(toolbar.ToolbarLayout.IsVisible);
    }

    [Fact]
    public void Selection_set_in_code_is_mirrored_duplicates_kept_and_replayed_once_the_layout_exists()
    {
        var (toolbar, items) = Row(ToolbarSelectionMode.Multiple);
        var changes = new List<string>();
        toolbar.SelectionChanged += (s, e) => changes.Add(string.Join(",", e.OldToolbarItems!.Select(i => i.Name)) + ">" + string.Join(",", e.NewToolbarItems!.Select(i => i.Name)));
        // Adding a twice keeps both copies, and only the first add changes the selection.
        toolbar.SelectedItems.Add(items[0]);
        toolbar.SelectedItems.Add(items[0]);
        toolbar.SelectedItems.Remove(items[0]); // a copy remains, so a stays selected
        Assert.Equal(new[] { items[0] }, toolbar.InternalSelectedItems);
        // Replacing the copy at index 0 with b is reported as a to b, and setting the list to null
        // is reported as b to nothing.
        toolbar.SelectedItems[0] = items[1];
        toolbar.SelectedItems = null!;
        Assert.Equal(new[] { ">a", "a>b", "b>" }, changes);

        // A built-in item view made after SelectedItem was set shows the selection.
        var item = new SfToolbarItem { Text = "Bold" };
        var single = new SfToolbar { SelectedItem = item };
        single.Items.Add(item);
        Attach(single);
        Assert.True(((DefaultToolbarItemView)item.DefaultView!).IsSelected);
    }
}
