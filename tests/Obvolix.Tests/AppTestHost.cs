global using Obvolix.Models;
global using Obvolix.Services;
global using Obvolix.ViewModels;
global using Obvolix.Views;
global using Xunit;
using System.Reflection;
using MauiPlatform;
using Microsoft.AspNetCore.Builder;

namespace Obvolix.Tests;

/// <summary>
/// What the teacher's app tests share: set-up data folders, the app started at its home page on the platform stand-in,
/// the server stand-in that OBVOLIX_SERVER points the app at, signing in, and typed commands on the screens.
/// </summary>
public abstract class AppTestHost : IDisposable
{
    protected PlatformHost host = null!;
    /// <summary>A pause after each command (milliseconds), where a test reads at once what the app stores after the command.</summary>
    protected int settle;
    WebApplication? server;

    public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "obvolix-tests", Guid.NewGuid().ToString("N"));

    public static PlatformHost Launch(string dataDir)
    {
        var app = new PlatformHost(dataDir);
        app.Start(MauiProgram.CreateMauiApp);
        return app;
    }

    /// <summary>A new data folder the app has been set up in as the wizard leaves it: a school year, what <paramref name="data"/> stores.</summary>
    public static string SetUpDataDir(Func<Task>? data = null)
    {
        var dir = NewDataDir();
        using var first = Launch(dir);
        Assert.True(first.WaitFor(() => first.CurrentPage is FirstLunchWizard));
        var done = first.Invoke(async () =>
        {
            await Tools.EnsureAnneeAsync();
            if (data != null) await data();
        });
        Assert.True(first.WaitFor(() => done.IsCompleted));
        Assert.True(done.IsCompletedSuccessfully, done.Exception?.ToString());
        Preferences.Set("IsFirstLaunchDone", true);
        return dir;
    }

    public static Task TeachMathematics() => Settings.SetInfoAsync(Settings.InfoType.Matiere, "الرياضيات");

    /// <summary>A data folder set up once: a school year, mathematics taught.</summary>
    protected static readonly Lazy<string> SetUp = new(() => SetUpDataDir(TeachMathematics));

    /// <summary>A new data folder holding a copy of the set-up one, so that each test starts from the same data.</summary>
    protected static string CopyOf(string setUp)
    {
        var dir = NewDataDir();
        foreach (var file in Directory.GetFiles(setUp, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(dir, Path.GetRelativePath(setUp, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        return dir;
    }

    /// <summary>Starts the app in the data folder and waits until its home page has loaded; it has never synced.</summary>
    protected void StartAtHome(string dataDir)
    {
        host = Launch(dataDir);
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage { BindingContext: AboutViewModel { IsBusy: false } home }
            && home.LastLoad > DateTime.MinValue && !Navigating() && !SyncService.Instance.IsSyncing));
        NeverSynced();
    }

    /// <summary>SyncService is one per process: a new device has never synced.</summary>
    protected void NeverSynced() => host.Invoke(() => { SyncService.Instance.ResetLastSync(); return 0; });

    /// <summary>Starts the server (the stand-in unless another is given) and points the app at it; Dispose stops it.</summary>
    protected WebApplication StartServer(WebApplication? app = null)
    {
        server = app ?? ObvolixServer.Server.Create("http://127.0.0.1:0");
        server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", server.Urls.First() + "/");
        return server;
    }

    /// <summary>A US letter page added to the document, with Helvetica as its font /F1 and the content given.</summary>
    protected static PdfSharp.Pdf.PdfPage TextPage(PdfSharp.Pdf.PdfDocument document, string content)
    {
        var page = document.AddPage();
        page.Width = PdfSharp.Drawing.XUnit.FromPoint(612);
        page.Height = PdfSharp.Drawing.XUnit.FromPoint(792);
        var font = new PdfSharp.Pdf.PdfDictionary(document);
        font.Elements.SetName("/Type", "/Font");
        font.Elements.SetName("/Subtype", "/Type1");
        font.Elements.SetName("/BaseFont", "/Helvetica");
        page.Resources.Elements["/Font"] = new PdfSharp.Pdf.PdfDictionary(document) { Elements = { ["/F1"] = font } };
        page.Contents.AppendContent().CreateStream(System.Text.Encoding.ASCII.GetBytes(content));
        return page;
    }

    /// <summary>Puts the PDF, as NAME.pdf, in a new resource library of the first level's mathematics, and opens it there.</summary>
    protected Syncfusion.Maui.PdfViewer.SfPdfViewer OpenFromLibrary(string name, byte[] pdf)
    {
        var library = NewDataDir();
        File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(library, "الرياضيات", "1")).FullName, name + ".pdf"), pdf);
        return OpenFromLibrary(library, name);
    }

    /// <summary>
    /// Starts the server with the folder as its resource library and the app at home, then opens the named PDF from the
    /// library in the PDF page (the first tap downloads it, taps meanwhile are ignored, the next one opens it).
    /// </summary>
    protected Syncfusion.Maui.PdfViewer.SfPdfViewer OpenFromLibrary(string library, string name)
    {
        StartServer(ObvolixServer.Server.Create("http://127.0.0.1:0", ["--ressources", library]));
        StartAtHome(CopyOf(SetUp.Value));
        Do("tap الموارد التعليمية", name);
        Assert.True(host.WaitFor(() =>
        {
            if (host.CurrentPage is PDFViewPage) return true;
            host.Execute("tap " + name);
            return false;
        }));
        return host.Invoke(() => host.CurrentPage!.GetVisualTreeDescendants().OfType<Syncfusion.Maui.PdfViewer.SfPdfViewer>().First());
    }

    protected void SignIn(string user = "amina")
    {
        Assert.True(Run(() => ApiRouterService.Instance.LoginAsync(user, "secret")));
        WaitForSyncs();
    }

    protected void WaitForSyncs() => Assert.True(host.WaitFor(() => !SyncService.Instance.IsSyncing));

    /// <summary>Runs app code on the main thread and waits for its result.</summary>
    protected T Run<T>(Func<Task<T>> work)
    {
        var task = host.Invoke(work);
        Assert.True(host.WaitFor(() => task.IsCompleted));
        return task.Result;
    }

    /// <summary>The shell drops a navigation asked for while another one is still going on (AppShell.OnNavigating).</summary>
    static readonly FieldInfo navigating = typeof(AppShell).GetField("isNavigating", BindingFlags.NonPublic | BindingFlags.Instance)!;

    static bool Navigating() => Shell.Current is AppShell shell && (bool)navigating.GetValue(shell)!;

    /// <summary>
    /// Carries out a typed command as soon as the screen takes it, once the shell has finished navigating (a teacher
    /// waits for the page to settle), then waits until the screen shows each text (or, with "!", no longer shows it).
    /// </summary>
    protected void Do(string command, params string[] until)
    {
        string? complaint = null;
        Assert.True(host.WaitFor(() => !Navigating() && (complaint = host.Execute(command)) == null), $"{command}: {complaint}\n{host.Dump()}");
        Assert.True(host.WaitFor(() => !Navigating() && host.Dump() is var screen && until.All(t => screen.Contains(t.TrimStart('!')) != t.StartsWith('!'))),
            $"after \"{command}\" not {string.Join(", ", until)} in:\n{host.Dump()}");
        Thread.Sleep(settle);
    }

    protected void Shows(string text, int seconds = 30) => Assert.True(host.WaitFor(() => host.Dump().Contains(text), seconds), text + "\n" + host.Dump());

    /// <summary>A session of the class today, and the home page shown again, so that it lists the session.</summary>
    protected void AddSessionToday(Classe classe)
    {
        // The timetable numbers the days from Sunday = 1 to Thursday = 5; the home page looks up 0 on the weekend.
        var today = DateTime.Today.DayOfWeek;
        Run(new Emploie { idclace = classe.Id, jour = today > DayOfWeek.Thursday ? 0 : (int)today + 1, heure = 1 }.InsertAsync);
        Do("tap الدروس");
        Do("back");
    }

    /// <summary>Ends the app once no sync is running: the sync service is one per process.</summary>
    protected void StopApp()
    {
        if (host == null) return;
        host.WaitFor(() => !SyncService.Instance.IsSyncing);
        host.Dispose();
    }

    public void Dispose()
    {
        // No sync is left running, nor any user signed in, nor the server pointed at, for the next test.
        StopApp();
        ApiRouterService.Instance.AuthToken = string.Empty;
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", null);
        server?.StopAsync().Wait();
    }
}
