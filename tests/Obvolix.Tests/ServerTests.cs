using MauiPlatform;
using Microsoft.AspNetCore.Builder;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.ViewModels;
using Obvolix.Views;
using Xunit;

namespace Obvolix.Tests;

/// <summary>Account and sync (job 3) against the server stand-in, which OBVOLIX_SERVER points the app at.</summary>
public class ServerTests : IDisposable
{
    readonly WebApplication server = ObvolixServer.Server.Create("http://127.0.0.1:0");
    readonly List<PlatformHost> hosts = [];

    public ServerTests()
    {
        server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", server.Urls.First() + "/");
    }

    public void Dispose()
    {
        hosts.ForEach(h => h.Dispose());
        Environment.SetEnvironmentVariable("OBVOLIX_SERVER", null);
        server.StopAsync().Wait();
    }

    /// <summary>A new device: a fresh data folder, the app started up to its wizard, no sync done yet.</summary>
    PlatformHost Device()
    {
        hosts.ForEach(h => h.Dispose());
        hosts.Clear();
        var host = new PlatformHost(Path.Combine(Path.GetTempPath(), "obvolix-tests", Guid.NewGuid().ToString("N")));
        hosts.Add(host);
        host.Start(MauiProgram.CreateMauiApp);
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        // SyncService is one per process: a new device has never synced.
        host.Invoke(() => { SyncService.Instance.ResetLastSync(); return 0; });
        return host;
    }

    /// <summary>Runs app code on the main thread and waits for its result.</summary>
    static T Run<T>(PlatformHost host, Func<Task<T>> work)
    {
        var task = host.Invoke(work);
        Assert.True(host.WaitFor(() => task.IsCompleted && !SyncService.Instance.IsSyncing));
        return task.Result;
    }

    static bool SignIn(PlatformHost host, string user) => Run(host, () => ApiRouterService.Instance.LoginAsync(user, "secret"));

    [Fact]
    public void LoginViewModelSignsInStoresTheTokenAndSyncs()
    {
        var host = Device();
        var vm = host.Invoke(() => new LoginViewModel { Username = "amina", Password = "secret" });
        host.Invoke(() => { vm.LoginCommand.Execute(null); return 0; });
        Assert.True(host.WaitFor(() => vm.IsLoggedIn));
        Assert.Equal("amina", vm.CurrentUserProfile.Username);
        Assert.False(vm.HasError);
        Assert.Equal(ApiRouterService.Instance.AuthToken, Run(host, () => SecureStorage.GetAsync("auth_token")));
        Assert.Equal("Token", App.Client.DefaultRequestHeaders.Authorization?.Scheme);
    }

    [Fact]
    public void PushedRowsComeBackOnAnotherDeviceOfTheSameUserOnly()
    {
        var host = Device();
        Assert.True(SignIn(host, "amina"));
        var classe = new Classe { Niveau = 3, Num = 2 };
        Run(host, classe.InsertAsync);
        Assert.True(Run(host, () => SyncService.Instance.SyncDataAsync()));
        Assert.Empty(Run(host, App.Database.GetUnsyncedItemsAsync<Classe>));

        host = Device();
        Assert.True(SignIn(host, "amina"));
        Assert.True(Run(host, () => SyncService.Instance.SyncDataAsync()));
        var pulled = Run(host, () => BaseModel<Classe>.GetAsync(classe.Id));
        Assert.Equal((3, 2, SyncStatus.Synced), (pulled.Niveau, pulled.Num, pulled.SyncStatus));

        host = Device();
        Assert.True(SignIn(host, "karim"));
        Assert.True(Run(host, () => SyncService.Instance.SyncDataAsync()));
        Assert.Null(Run(host, () => BaseModel<Classe>.GetAsync(classe.Id)));
    }

    [Fact]
    public void WrongOrAbsentTokenIsRefused()
    {
        var host = Device();
        Run(host, new Classe().InsertAsync);
        // No token: the app does not sync at all; the server refuses a request without one.
        Assert.False(Run(host, () => SyncService.Instance.SyncDataAsync()));
        Assert.Equal(401, (int)Run(host, () => App.Client.GetAsync("/api/sync/pull/")).StatusCode);
        // A token the server never gave: the push is refused, so the row stays to be pushed.
        ApiRouterService.Instance.AuthToken = "not-a-token";
        Run(host, () => SyncService.Instance.SyncDataAsync());
        Assert.Single(Run(host, App.Database.GetUnsyncedItemsAsync<Classe>));
    }
}
