namespace Obvolix.Tests;

/// <summary>Account and sync (job 3) against the server stand-in, which OBVOLIX_SERVER points the app at.</summary>
public class ServerTests : AppTestHost
{
    public ServerTests() => StartServer();

    /// <summary>A new device: a fresh data folder, the app started up to its wizard, no sync done yet.</summary>
    void Device()
    {
        StopApp();
        host = Launch(NewDataDir());
        Assert.True(host.WaitFor(() => host.CurrentPage is FirstLunchWizard));
        NeverSynced();
    }

    /// <summary>Runs app code on the main thread and waits for its result and for the syncs it started.</summary>
    T Synced<T>(Func<Task<T>> work)
    {
        var result = Run(work);
        WaitForSyncs();
        return result;
    }

    [Fact]
    public void LoginViewModelSignsInStoresTheTokenAndSyncs()
    {
        Device();
        var vm = host.Invoke(() => new LoginViewModel { Username = "amina", Password = "secret" });
        host.Invoke(() => { vm.LoginCommand.Execute(null); return 0; });
        Assert.True(host.WaitFor(() => vm.IsLoggedIn));
        Assert.Equal("amina", vm.CurrentUserProfile.Username);
        Assert.False(vm.HasError);
        Assert.Equal(ApiRouterService.Instance.AuthToken, Synced(() => SecureStorage.GetAsync("auth_token")));
        Assert.Equal("Token", App.Client.DefaultRequestHeaders.Authorization?.Scheme);
    }

    [Fact]
    public void PushedRowsComeBackOnAnotherDeviceOfTheSameUserOnly()
    {
        Device();
        SignIn("amina");
        var classe = new Classe { Niveau = 3, Num = 2 };
        Synced(classe.InsertAsync);
        Assert.True(Synced(() => SyncService.Instance.SyncDataAsync()));
        Assert.Empty(Synced(App.Database.GetUnsyncedItemsAsync<Classe>));

        Device();
        SignIn("amina");
        Assert.True(Synced(() => SyncService.Instance.SyncDataAsync()));
        var pulled = Synced(() => BaseModel<Classe>.GetAsync(classe.Id));
        Assert.Equal((3, 2, SyncStatus.Synced), (pulled.Niveau, pulled.Num, pulled.SyncStatus));

        Device();
        SignIn("karim");
        Assert.True(Synced(() => SyncService.Instance.SyncDataAsync()));
        Assert.Null(Synced(() => BaseModel<Classe>.GetAsync(classe.Id)));
    }

    [Fact]
    public void WrongOrAbsentTokenIsRefused()
    {
        Device();
        Synced(new Classe().InsertAsync);
        // No token: the app does not sync at all; the server refuses a request without one.
        Assert.False(Synced(() => SyncService.Instance.SyncDataAsync()));
        Assert.Equal(401, (int)Synced(() => App.Client.GetAsync("/api/sync/pull/")).StatusCode);
        // A token the server never gave: the push is refused, so the row stays to be pushed.
        ApiRouterService.Instance.AuthToken = "not-a-token";
        Synced(() => SyncService.Instance.SyncDataAsync());
        Assert.Single(Synced(App.Database.GetUnsyncedItemsAsync<Classe>));
    }
}
