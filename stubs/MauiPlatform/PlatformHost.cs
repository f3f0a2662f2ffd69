// Stands in for the MAUI platform (the host this machine lacks): builds the app through its MauiApp, creates its
// Application and Window, drives the window's lifecycle, shows the current page as indented text and carries out
// typed commands (tap, fill, answer, back, go). Usable in-process (tests) and from the console program.
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Platform;

namespace MauiPlatform;

public sealed class PlatformHost : IDisposable
{
    sealed record Question(string Text, bool FreeText, string?[] Choices, TaskCompletionSource<string?> Answer);

    readonly QueueContext context = new();
    readonly List<Question> questions = [];
    readonly List<string> notices = [];
    readonly ConditionalWeakTable<ItemsView, List<(object? Item, View View)>> itemViews = new();
    readonly TextWriter output = Console.Out;
    readonly Dictionary<string, string?> environment = [];
    Thread? thread;
    MauiContext? mauiContext;
    Window? window;
    Printer? printer;
    string lastScreen = "";

    /// <summary>The size of the window's page on the screen.</summary>
    public static readonly Size ScreenSize = new(1280, 800);

    /// <summary>The folder that holds all the app's files: HOME, Documents, local app data, preferences.</summary>
    public string DataDir { get; }

    /// <summary>Exceptions that reached the main thread's queue (a device would have closed the app).</summary>
    public List<Exception> Errors { get; } = [];

    /// <summary>Raised on the main thread with the screen text each time it changes.</summary>
    public event Action<string>? Changed;

    public PlatformHost(string dataDir)
    {
        DataDir = Directory.CreateDirectory(dataDir).FullName;
    }

    public void Start(Func<MauiApp> createApp)
    {
        // Environment.GetFolderPath reads these (and gives "" for a missing folder): the app's database
        // (LocalApplicationData) and its backups (MyDocuments) land in the data folder.
        foreach (var (name, folder) in new[] { ("HOME", ""), ("XDG_DATA_HOME", ".local/share"), ("XDG_CONFIG_HOME", ".config") })
        {
            environment[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(DataDir, folder)).FullName);
        }
        Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
        Console.SetOut(new NoticeWriter(this, output));
        context.Idle = OnIdle;
        context.Error = ex => { Errors.Add(ex); output.WriteLine("error: " + ex); };
        thread = new Thread(context.Run) { IsBackground = true, Name = "main" };
        thread.Start();
        Invoke(() =>
        {
            Essentials.Install(this);
            printer = new Printer(this, FileSystem.Current.CacheDirectory);
            DispatcherProvider.SetCurrent(new QueueDispatcherProvider(new QueueDispatcher(context), context));
            var mauiApp = createApp();
            mauiContext = new MauiContext(new PlatformServices(mauiApp.Services, this));
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            ElementExtensions.SetApplicationHandler(new object(), app, mauiContext);
            window = (Window)app.CreateWindow(new ActivationState(mauiContext));
            ElementExtensions.SetWindowHandler(new object(), window, mauiContext);
            window.DescendantAdded += (_, e) => AttachHandlers(e.Element);
            AttachHandlers(window.Page);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            return 0;
        });
    }

    public void Dispose()
    {
        if (window != null)
            Invoke(() =>
            {
                ((IWindow)window).Deactivated();
                ((IWindow)window).Stopped();
                ((IWindow)window).Destroying();
                // The closed window's views let go of their handlers, as when a page is left.
                foreach (var page in window.Page?.Navigation.ModalStack.Concat(window.Page.Navigation.NavigationStack) ?? [])
                    page?.DisconnectHandlers();
                window.Page?.DisconnectHandlers();
                return 0;
            });
        printer?.Dispose();
        context.Stop();
        thread?.Join(TimeSpan.FromSeconds(5));
        Console.SetOut(output);
        foreach (var (name, value) in environment)
            Environment.SetEnvironmentVariable(name, value);
    }

    /// <summary>Runs on the main thread and waits for the result.</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (Environment.CurrentManagedThreadId == context.ThreadId)
            return func();
        T result = default!;
        Exception? error = null;
        context.Send(_ => { try { result = func(); } catch (Exception ex) { error = ex; } }, null);
        if (error != null)
            throw new InvalidOperationException(error.Message, error);
        return result;
    }

    /// <summary>Waits (pumping goes on on the main thread) until the condition, checked there, holds.</summary>
    public bool WaitFor(Func<bool> condition, int seconds = 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!Invoke(condition))
        {
            if (DateTime.UtcNow > end) return false;
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>The page on screen: the top modal page, else the shell's, navigation page's or tab's current page.</summary>
    public Page? CurrentPage => Invoke(() =>
    {
        var page = window?.Page;
        if (page?.Navigation.ModalStack.LastOrDefault() is { } modal) page = modal;
        while (true)
        {
            switch (page)
            {
                case Shell shell: page = shell.CurrentPage; break;
                case NavigationPage navigation: page = navigation.CurrentPage; break;
                case TabbedPage tabs: page = tabs.CurrentPage; break;
                case FlyoutPage flyout: page = flyout.Detail; break;
                default: return page;
            }
            if (page == null) return null;
        }
    });

    public string Dump() => Invoke(DumpScreen);

    /// <summary>Carries out one typed command; returns null, or what went wrong.</summary>
    public string? Execute(string command) => Invoke(() =>
    {
        var space = command.Trim().IndexOf(' ');
        var verb = space < 0 ? command.Trim() : command.Trim()[..space];
        var rest = space < 0 ? "" : command.Trim()[(space + 1)..].Trim();
        lock (notices) notices.Clear();
        switch (verb)
        {
            case "tap": return Tap(rest);
            case "fill" or "enter":
                var equals = rest.IndexOf('=');
                return equals < 0 ? verb + " NAME=VALUE" : Fill(rest[..equals].Trim(), rest[(equals + 1)..].Trim(), verb == "enter");
            case "answer":
                if (questions.Count == 0) return "nothing to answer";
                var question = questions[^1];
                if (!question.FreeText && !question.Choices.Contains(rest))
                    return "answer one of:" + string.Concat(question.Choices.Where(c => c != null).Select(c => " " + c));
                questions.Remove(question);
                question.Answer.SetResult(rest.Length == 0 ? null : rest);
                return null;
            case "back":
                // The device's back button: a modal page that does not handle it is closed.
                var navigation = window!.Page!.Navigation;
                if (navigation.ModalStack.LastOrDefault() is { } modal)
                {
                    if (!modal.SendBackButtonPressed()) _ = navigation.PopModalAsync();
                    return null;
                }
                // A back with nothing to pop starts no navigation (a device would close the app).
                if (CurrentPage is { } page && page.SendBackButtonPressed()) return null;
                var stack = (window.Page as Shell)?.CurrentItem?.CurrentItem?.Stack ?? (window.Page as NavigationPage)?.Navigation.NavigationStack;
                return stack?.Count > 1 && ((IWindow)window).BackButtonClicked() ? null : "nothing to go back to";
            case "go":
                _ = GoAsync(rest);
                return null;
            case "touch" or "drag":
                var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var numbers = words.Select(n => double.TryParse(n, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
                if (numbers.Length != (verb == "touch" ? 3 : 5) || numbers.Skip(1).Any(double.IsNaN) || CurrentPage is not { } shown) return "touch PAGE X Y | drag PAGE X1 Y1 X2 Y2 | drag NAME X1 Y1 X2 Y2";
                var from = new Point(numbers[1], numbers[2]);
                var to = verb == "touch" ? from : new Point(numbers[3], numbers[4]);
                // A drag on a named view (its AutomationId, as drawing on a pad) is in the view's own coordinates.
                if (double.IsNaN(numbers[0]))
                    return Pointer.OnView(shown, words[0], from, to);
                return Pointer.OnPage(shown, (int)numbers[0], from, to);
            case "":
                lastScreen = "";
                return null;
            default: return "commands: tap TEXT | fill NAME=VALUE | enter NAME=VALUE | answer [TEXT] | touch PAGE X Y | drag PAGE|NAME X1 Y1 X2 Y2 | back | go ROUTE | quit";
        }
    });

    async Task GoAsync(string route)
    {
        try { await Shell.Current.GoToAsync(route); }
        catch (Exception ex) { Notice("error: " + ex.Message); }
    }

    internal void Notice(string line)
    {
        lock (notices) notices.Add(line);
        context.Post(_ => { }, null);
    }

    internal Task<string?> Ask(string text, bool freeText, params string?[] choices)
    {
        var question = new Question(text, freeText, choices, new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously));
        context.Post(_ => questions.Add(question), null);
        return question.Answer.Task;
    }

    internal async Task<bool> Alert(Page page, AlertArguments args) =>
        await Ask($"alert \"{args.Title}\" \"{args.Message}\"", false, args.Accept, args.Cancel) is { } answer && answer == args.Accept;

    internal async Task<string> ActionSheet(Page page, ActionSheetArguments args) =>
        await Ask($"choose \"{args.Title}\"", false, [args.Destruction, .. args.Buttons, args.Cancel]) ?? args.Cancel;

    internal async Task<string> Prompt(Page page, PromptArguments args) =>
        (await Ask($"prompt \"{args.Title}\" \"{args.Message}\" ({args.Placeholder}) = {args.InitialValue}: answer with the text, or nothing to cancel", true))!;

    void AttachHandlers(Element? element)
    {
        if (element is IView view and not BaseShellItem && view.Handler == null)
            view.ToHandler(mauiContext!);
        foreach (var child in (element as IVisualTreeElement)?.GetVisualChildren() ?? [])
            AttachHandlers(child as Element);
    }

    void OnIdle()
    {
        // The platform creates a shell's root page from its ContentTemplate when the section is shown.
        if (window?.Page is Shell { CurrentPage: null, CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
            content.GetOrCreateContent();
        LayOut();
        var screen = DumpScreen();
        if (screen == lastScreen) return;
        lastScreen = screen;
        Changed?.Invoke(screen);
    }

    /// <summary>Lays out the window's page, and the page on screen within it (a shell or navigation page leaves that to the platform).</summary>
    void LayOut()
    {
        foreach (var page in new[] { window?.Page, CurrentPage }.OfType<IView>().Distinct())
        {
            page.Measure(ScreenSize.Width, ScreenSize.Height);
            page.Arrange(new Rect(Point.Zero, ScreenSize));
        }
    }

    // ---- screen text ----

    string DumpScreen()
    {
        var text = new StringBuilder();
        foreach (var (element, depth) in Screen())
            if (Describe(element) is { } line)
                text.Append(' ', 2 * depth).AppendLine(line);
        foreach (var question in questions)
            text.AppendLine("? " + question.Text + string.Concat(question.Choices.Where(c => c != null).Select(c => " [" + c + "]")));
        lock (notices)
            foreach (var notice in notices)
                text.AppendLine(notice);
        return text.ToString();
    }

    /// <summary>What the screen shows, in order, with each element's depth.</summary>
    IEnumerable<(Element, int)> Screen()
    {
        var page = CurrentPage;
        if (page == null) yield break;
        var section = page.Parent as ShellSection ?? page.Parent?.Parent as ShellSection;
        if (section?.Parent is ShellItem tabs && Shell.GetTabBarIsVisible(page))
            foreach (var tab in tabs.Items)
                yield return (tab, 0);
        for (Element? e = page; section != null && e != null; e = e.Parent)
            if (Shell.GetTitleView(e) is { } titleView)
            {
                foreach (var shown in Walk(titleView, 0)) yield return shown;
                break;
            }
        yield return (page, 0);
        foreach (var item in page.ToolbarItems)
            yield return (item, 1);
        foreach (var child in ((IVisualTreeElement)page).GetVisualChildren())
            foreach (var e in Walk((Element)child, 1)) yield return e;
    }

    IEnumerable<(Element, int)> Walk(Element element, int depth)
    {
        if (element is VisualElement { IsVisible: false }) yield break;
        // A document's pages are shown while they are on the screen.
        if (Pointer.PageNumber(element) != null && !Pointer.ScreenBounds((VisualElement)element).IntersectsWith(new Rect(Point.Zero, ScreenSize))) yield break;
        var shown = Describe(element) != null;
        yield return (element, depth);
        var inner = shown ? depth + 1 : depth;
        IEnumerable<Element> children = element is ItemsView items
            ? Items(items)
            : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
        foreach (var child in children.ToList())
            foreach (var e in Walk(child, inner)) yield return e;
    }

    /// <summary>A collection view's items made from its template (the platform realizes them).</summary>
    IEnumerable<Element> Items(ItemsView view)
    {
        var source = view.ItemsSource?.Cast<object?>().ToList() ?? [];
        var made = itemViews.GetOrCreateValue(view);
        if (!made.Select(m => m.Item).SequenceEqual(source, ReferenceEqualityComparer.Instance))
        {
            foreach (var (_, old) in made) view.RemoveLogicalChild(old);
            made.Clear();
            foreach (var item in source)
            {
                var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                var content = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                content.BindingContext = item;
                view.AddLogicalChild(content);
                made.Add((item, content));
            }
        }
        var header = Extra(view, (view as StructuredItemsView)?.Header, (view as StructuredItemsView)?.HeaderTemplate);
        var footer = Extra(view, (view as StructuredItemsView)?.Footer, (view as StructuredItemsView)?.FooterTemplate);
        if (made.Count == 0 && view.EmptyView is View empty)
        {
            if (empty.Parent == null) view.AddLogicalChild(empty);
            return [.. header, empty, .. footer];
        }
        if (made.Count == 0 && view.EmptyView is string emptyText)
            return [.. header, new Label { Text = emptyText }, .. footer];
        return [.. header, .. made.Select(m => m.View), .. footer];
    }

    /// <summary>A list's header or footer: a view, a text, or made from its template.</summary>
    static Element[] Extra(ItemsView view, object? content, DataTemplate? template)
    {
        if (content == null && template == null) return [];
        if (content is not View shown)
        {
            shown = template?.CreateContent() as View ?? new Label { Text = content?.ToString() };
            shown.BindingContext = content ?? view.BindingContext;
        }
        if (shown.Parent == null) view.AddLogicalChild(shown);
        return [shown];
    }

    static string? Describe(Element element)
    {
        string? text = element switch
        {
            Label label when Glyph(label.Text) => null,
            Label { TextType: TextType.Html } label => HtmlText(label.Text ?? ""),
            Label label => label.FormattedText?.ToString() ?? label.Text,
            RadioButton radio => radio.Content?.ToString(),
            ImageButton button => Glyph(button.Source),
            Button { Text: null or "" } button => Glyph(button.ImageSource),
            Entry { IsPassword: true } entry => new string('•', entry.Text?.Length ?? 0),
            _ => Property(element, "Text") as string,
        };
        var title = Property(element, "Title") as string;
        var placeholder = Property(element, "Placeholder") as string;
        string? value = element switch
        {
            Switch s => s.IsToggled ? "on" : "off",
            CheckBox box => box.IsChecked ? "checked" : "unchecked",
            RadioButton radio => radio.IsChecked ? "checked" : "unchecked",
            Picker picker => (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "") + " {" + string.Join("|", picker.Items) + "}",
            DatePicker date => date.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            TimePicker time => time.Time?.ToString(@"hh\:mm", CultureInfo.InvariantCulture),
            Slider slider => slider.Value.ToString(CultureInfo.InvariantCulture),
            Stepper stepper => stepper.Value.ToString(CultureInfo.InvariantCulture),
            ProgressBar bar => bar.Progress.ToString("P0", CultureInfo.InvariantCulture),
            ActivityIndicator { IsRunning: true } => "running",
            Image image => (image.Source as FileImageSource)?.File ?? Glyph(image.Source) ?? Pixels(image.Source as StreamImageSource),
            // A colour laid over a page (a highlight), at its place on the page.
            Microsoft.Maui.Controls.Shapes.Shape shape when shape.Parent is Element on && Pointer.PageNumber(on) != null
                && ((shape.Fill as SolidColorBrush)?.Color ?? shape.BackgroundColor) is { } color =>
                FormattableString.Invariant($"highlight {color.ToArgbHex(true)} {shape.Width:0}x{shape.Height:0} at {shape.X:0},{shape.Y:0}"),
            View when Pointer.PageNumber(element) != null && Pointer.ScreenBounds((VisualElement)element) is var shown =>
                FormattableString.Invariant($"{shown.Width:0}x{shown.Height:0} at {shown.X:0},{shown.Y:0}"),
            View when Pointer.Document(element) != null && Property(element, "ZoomFactor") is double zoom => "zoom " + zoom.ToString("0.###", CultureInfo.InvariantCulture),
            WebView web => web.Source switch { UrlWebViewSource url => url.Url, HtmlWebViewSource html => HtmlText(html.Html ?? ""), _ => null },
            _ => Property(element, "Date") is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null,
        };
        var name = Pointer.PageNumber(element) is { } page ? "page " + page
            : Pointer.Document(element) is { } document ? $"page {document.Page} of {document.Count}" : (element as VisualElement)?.AutomationId;
        var input = element is InputView or Button or ImageButton or Picker or DatePicker or TimePicker or ItemsView or Page or ToolbarItem or BaseShellItem;
        if (!input && string.IsNullOrEmpty(name) && string.IsNullOrEmpty(text) && string.IsNullOrEmpty(title) && string.IsNullOrEmpty(placeholder) && value == null)
            return null;
        var line = new StringBuilder(element.GetType().Name);
        if (!string.IsNullOrEmpty(name)) line.Append(" {").Append(name).Append('}');
        if (!string.IsNullOrEmpty(text)) line.Append(" \"").Append(OneLine(text)).Append('"');
        if (!string.IsNullOrEmpty(title)) line.Append(" [").Append(OneLine(title)).Append(']');
        if (!string.IsNullOrEmpty(placeholder)) line.Append(" (").Append(OneLine(placeholder)).Append(')');
        if (value != null) line.Append(" = ").Append(value);
        if (element is VisualElement { IsEnabled: false }) line.Append(" (disabled)");
        if (element is BaseShellItem { Parent: ShellItem tabs } tab && tabs.CurrentItem == tab) line.Append(" (current)");
        return line.ToString();
    }

    /// <summary>The text a web page shows (no scripts or styles), on one line, at most 1000 characters.</summary>
    static string HtmlText(string html)
    {
        var text = Regex.Replace(html, @"<(script|style)\b.*?</\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
        return text.Length > 1000 ? text[..1000] + "…" : text;
    }

    static string? Glyph(ImageSource? source) => (source as FontImageSource)?.Glyph;

    /// <summary>Whether the text is only an icon font's glyphs (Unicode's private use area), which no reader shows.</summary>
    static bool Glyph(string? text) => !string.IsNullOrEmpty(text) && text.All(c => c is >= '\uE000' and <= '\uF8FF');

    static readonly ConditionalWeakTable<StreamImageSource, string> pixels = new();

    /// <summary>The size in pixels of an image read from a stream (read once; the stream is left open to its owner).</summary>
    static string? Pixels(StreamImageSource? source) => source?.Stream == null ? null : pixels.GetValue(source, s =>
    {
        using var copy = new MemoryStream();
        s.Stream(CancellationToken.None).Result.CopyTo(copy);
        var info = SkiaSharp.SKBitmap.DecodeBounds(copy.ToArray());
        return info.Width > 0 ? $"image {info.Width}x{info.Height}" : "image (unreadable)";
    });

    static string OneLine(string text) => text.ReplaceLineEndings(" / ");

    static object? Property(object target, string name)
    {
        var property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        return property?.GetIndexParameters().Length == 0 ? property.GetValue(target) : null;
    }

    // ---- commands ----

    /// <summary>Elements on screen whose text, title, placeholder or glyph is the given text (exactly, else containing it).</summary>
    /// A text ending in " #N" picks the N-th of the elements showing it; an element with no name is named by its type.
    List<Element> Find(string text, Func<Element, string?[]> names)
    {
        var nth = Regex.Match(text, @"^(.*\S)\s+#(\d+)$");
        if (nth.Success) text = nth.Groups[1].Value;
        var all = Screen().Select(e => e.Item1).Where(e => Describe(e) != null).ToList();
        var exact = all.Where(e => names(e).Any(n => n?.Trim() == text)).ToList();
        if (exact.Count == 0) exact = all.Where(e => names(e).Any(n => n != null && n.Contains(text, StringComparison.OrdinalIgnoreCase))).ToList();
        if (exact.Count == 0) exact = all.Where(e => e.GetType().Name == text).ToList();
        return !nth.Success ? exact : int.Parse(nth.Groups[2].Value) is var n && n >= 1 && n <= exact.Count ? [exact[n - 1]] : [];
    }

    string? Tap(string text)
    {
        var found = Find(text, e => [e is Label l ? l.FormattedText?.ToString() ?? l.Text : e is RadioButton r ? r.Content?.ToString() : Property(e, "Text") as string,
            Property(e, "Title") as string, e is ImageButton b ? Glyph(b.Source) : e is Button { Text: null or "" } g ? Glyph(g.ImageSource) : null, (e as VisualElement)?.AutomationId]);
        if (found.Count == 0) return $"nothing shows \"{text}\"";
        // A label beside one check box or switch (a row of a list) stands for it.
        if (found[0] is Label { Parent: Layout row } && row.Children.Where(c => c is CheckBox or Switch).ToList() is [Element beside])
            found[0] = beside;
        for (Element? e = found[0]; e != null; e = e is Page ? null : e.Parent)
        {
            if (e is VisualElement { IsEnabled: false }) return $"\"{text}\" is disabled";
            // A view that lets input through leaves the tap to those under it.
            if (e is VisualElement { InputTransparent: true }) continue;
            switch (e)
            {
                case Button button: ((IButtonController)button).SendClicked(); return null;
                case ImageButton button: ((IButtonController)button).SendClicked(); return null;
                case RadioButton radio: radio.IsChecked = true; return null;
                case CheckBox box: box.IsChecked = !box.IsChecked; return null;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return null;
                case MenuItem item: ((IMenuItemController)item).Activate(); return null;
                case ShellSection tab when tab.Parent is ShellItem tabs:
                    tabs.CurrentItem = tab;
                    return null;
            }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(tap, [view, null]);
                return null;
            }
            if (e.Parent is SelectableItemsView { SelectionMode: not SelectionMode.None } list && itemViews.TryGetValue(list, out var made)
                && made.FindIndex(m => m.View == e) is var index and >= 0)
            {
                if (list.SelectionMode == SelectionMode.Single) list.SelectedItem = made[index].Item;
                else if (!list.SelectedItems.Remove(made[index].Item!)) list.SelectedItems.Add(made[index].Item!);
                return null;
            }
        }
        // Else a finger touches it (a bar or list that has it out of its view is scrolled to it first, as a user
        // scrolls): the views under its centre that listen to the pointer get the touch.
        if (found[0] is VisualElement { Width: > 0 } touched)
        {
            if (Pointer.Reveal(touched)) LayOut();
            var bounds = Pointer.ScreenBounds(touched);
            return Pointer.Drag(CurrentPage!, bounds.Center, bounds.Center, touched) is { } problem ? $"\"{text}\": {problem}" : null;
        }
        return $"\"{text}\" does nothing when tapped";
    }

    /// <summary>
    /// Fills the input whose placeholder or title is the name, or the first input after a label showing it or a view
    /// named so; `enter` then presses its Enter key.
    /// </summary>
    string? Fill(string name, string value, bool enter = false)
    {
        var screen = Screen().Select(e => e.Item1).Where(e => Describe(e) != null).ToList();
        foreach (var found in Find(name, e => [Property(e, "Placeholder") as string, Property(e, "Title") as string, (e as Label)?.Text, (e as VisualElement)?.AutomationId]))
        {
            var e = found is Label || !Fillable(found) && (found as VisualElement)?.AutomationId == name ? screen.Skip(screen.IndexOf(found) + 1).FirstOrDefault(Fillable) : found;
            switch (e)
            {
                case Picker picker:
                    var index = picker.Items.IndexOf(value);
                    if (index < 0) index = picker.Items.ToList().FindIndex(i => i.Contains(value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0) return $"\"{name}\" has no choice \"{value}\"";
                    picker.SelectedIndex = index;
                    return null;
                case DatePicker date: date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture); return null;
                case TimePicker time: time.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture); return null;
                case Slider slider: slider.Value = double.Parse(value, CultureInfo.InvariantCulture); return null;
                case Stepper stepper: stepper.Value = double.Parse(value, CultureInfo.InvariantCulture); return null;
            }
            if (e != null && Fillable(e))
            {
                if (e is InputView { IsReadOnly: true }) return $"\"{name}\" is read-only";
                // Typing goes to the focused view: the input takes the focus first.
                (e as InputView)?.Focus();
                var text = e.GetType().GetProperty("Text");
                if (text?.CanWrite == true) text.SetValue(e, value);
                else e.GetType().GetProperty("Date")!.SetValue(e, DateTime.Parse(value, CultureInfo.InvariantCulture));
                // A search bar's text is searched for as its search key is pressed.
                (e as ISearchBarController)?.OnSearchButtonPressed();
                if (enter) (e as Entry)?.SendCompleted();
                return null;
            }
        }
        return $"no entry \"{name}\"";
    }

    /// <summary>Inputs, and other views (the UI libraries' fields) with a settable Text or Date, but no labels or buttons.</summary>
    static bool Fillable(Element e) => e is InputView or Picker or DatePicker or TimePicker or Slider or Stepper
        || e is View and not (Label or Button or ImageButton or RadioButton) && new[] { "Text", "Date" }.Any(n => e.GetType().GetProperty(n)?.CanWrite == true);

    /// <summary>Lines the app writes that start with "toast: " (the toast stand-in's) are shown on the screen text.</summary>
    sealed class NoticeWriter(PlatformHost host, TextWriter inner) : TextWriter
    {
        readonly StringBuilder line = new();
        public override Encoding Encoding => inner.Encoding;

        public override void Write(char value)
        {
            lock (line)
            {
                if (value != '\n') { line.Append(value); return; }
                var text = line.ToString().TrimEnd('\r');
                line.Clear();
                if (text.StartsWith("toast: ")) host.Notice(text);
                else inner.WriteLine(text);
            }
        }
    }
}
