using MauiPlatform;
using Xunit;
using Obvolix.Services;
using Obvolix.Views;

// The app keeps its state in statics (Application.Current, App.Database, the Essentials): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvolix.Tests;

/// <summary>Start-up (job 1): MauiProgram.CreateMauiApp -> LoadingPage -> wizard, PIN page or shell.</summary>
public class StartupTests
{
    static string NewDataDir() => Path.Combine(Path.GetTempPath(), "obvolix-tests", Guid.NewGuid().ToString("N"));

    static PlatformHost Start(string dataDir)
    {
        var host = new PlatformHost(dataDir);
        host.Start(MauiProgram.CreateMauiApp);
        return host;
    }

    /// <summary>A data folder the app has already been set up in: its database holds a school year.</summary>
    static string SetUpDataDir(Action? more = null)
    {
        var dir = NewDataDir();
        using var host = Start(dir);
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        var year = host.Invoke(Tools.EnsureAnneeAsync);
        Assert.True(host.WaitFor(() => year.IsCompleted));
        Preferences.Set("IsFirstLaunchDone", true);
        more?.Invoke();
        return dir;
    }

    [Fact]
    public void FirstRunOpensTheDatabaseAndShowsTheWizard()
    {
        using var host = Start(NewDataDir());
        Assert.IsType<LoadingPage>(host.CurrentPage);
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        Assert.True(File.Exists(Path.Combine(host.DataDir, ".local", "share", "obvolix.db")));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void SetUpAppShowsTheShellAndBacksUpTheDatabase()
    {
        using var host = Start(SetUpDataDir());
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage));
        Assert.IsType<AppShell>(host.Invoke(() => Application.Current!.Windows[0].Page));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(host.DataDir, "Documents", "ObvolixSaves")));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void OfflineStartWithAStoredTokenStillShowsTheShell()
    {
        var dir = SetUpDataDir(() => SecureStorage.SetAsync("auth_token", "token").Wait());
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", "http://127.0.0.1:9/"); // nothing listens there
        try
        {
            using var host = Start(dir);
            Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage && !SyncService.Instance.IsSyncing));
            Assert.Equal("token", ApiRouterService.Instance.AuthToken);
            Assert.Empty(host.Errors);
        }
        finally { Environment.SetEnvironmentVariable("OBVOLIX_SERVER", null); }
    }

    [Fact]
    public void AppLockShowsThePinPageFirst()
    {
        var dir = SetUpDataDir(() =>
        {
            Preferences.Set("AppLockEnabled", true);
            Preferences.Set("AppLockPin", "1234");
        });
        using var host = Start(dir);
        Assert.True(host.WaitFor(() => host.CurrentPage is PinCodePage));
        Assert.Empty(host.Errors);
    }
}
