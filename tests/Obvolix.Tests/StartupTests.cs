// The app keeps its state in statics (Application.Current, App.Database, the Essentials): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvolix.Tests;

/// <summary>Start-up (job 1): MauiProgram.CreateMauiApp -> LoadingPage -> wizard, PIN page or shell.</summary>
public class StartupTests : AppTestHost
{
    [Fact]
    public void FirstRunOpensTheDatabaseAndShowsTheWizard()
    {
        host = Launch(NewDataDir());
        Assert.IsType<LoadingPage>(host.CurrentPage);
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        Assert.True(File.Exists(Path.Combine(host.DataDir, ".local", "share", "obvolix.db")));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void SetUpAppShowsTheShellAndBacksUpTheDatabase()
    {
        host = Launch(SetUpDataDir());
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage));
        Assert.IsType<AppShell>(host.Invoke(() => Application.Current!.Windows[0].Page));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(host.DataDir, "Documents", "ObvolixSaves")));
        // A navigation to the page shown goes nowhere, and the next one still goes.
        Do("go //AboutPage");
        Do("tap الدروس");
        Assert.True(host.WaitFor(() => host.CurrentPage is not AboutPage));
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void OfflineStartWithAStoredTokenStillShowsTheShell()
    {
        var dir = SetUpDataDir(() => SecureStorage.SetAsync("auth_token", "token"));
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", "http://127.0.0.1:9/"); // nothing listens there
        host = Launch(dir);
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage && !SyncService.Instance.IsSyncing));
        Assert.Equal("token", ApiRouterService.Instance.AuthToken);
        Assert.Empty(host.Errors);
    }

    [Fact]
    public void AppLockShowsThePinPageFirst()
    {
        var dir = SetUpDataDir(() =>
        {
            Preferences.Set("AppLockEnabled", true);
            Preferences.Set("AppLockPin", "1234");
            return Task.CompletedTask;
        });
        host = Launch(dir);
        Assert.True(host.WaitFor(() => host.CurrentPage is PinCodePage));
        // The PIN an earlier version kept in the preferences has moved to the secure storage, and opens the app.
        Assert.False(Preferences.ContainsKey("AppLockPin"));
        foreach (var digit in "9999") Do("tap " + digit);
        Shows("الرمز السري غير صحيح");
        foreach (var digit in "1234") Do("tap " + digit);
        Assert.True(host.WaitFor(() => host.CurrentPage is AboutPage));
        // A new PIN is saved in the secure storage too.
        Do("tap ⚙");
        Do("tap قفل التطبيق", "الرمز السري");
        Do("fill الرمز السري (4 أرقام على الأقل)=5678");
        Do("fill تأكيد الرمز السري=5678");
        Do("tap حفظ");
        Assert.True(host.WaitFor(() => host.CurrentPage is NewSettingsPage));
        Assert.Equal("5678", Run(() => SecureStorage.GetAsync("AppLockPin")));
        Assert.False(Preferences.ContainsKey("AppLockPin"));
        Assert.Empty(host.Errors);
    }
}
