/*
 * Runs the app's startup sequence once this page appears. It opens the local database and creates
 * its tables, then loads the current year and the subject data through Tools. It builds the shared
 * HttpClient, restores the API token, and starts a sync when the user is authenticated. It then
 * checks storage permissions and, if both are granted, writes a timestamped copy of the main
 * database. Finally, on the main thread, it swaps the application's main page for the first-launch
 * wizard, the PIN page or the shell; any exception is shown as an alert instead.
 */
using Obvolix.Models;
using Obvolix.Services;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.TabView;

namespace Obvolix;

public partial class LoadingPage : ContentPage
{

    public LoadingPage()
    {
        InitializeComponent();
       
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // OnAppearing is async void, so errors cannot reach a caller; InitializeAsync catches them
        // itself.
        await Task.Delay(100);
        await InitializeAsync();

    }

    async Task InitializeAsync()
    {
        try
        {
            // تهيئة قاعدة البيانات
            await App.Connect();
            await App.Database.InitializeTables();
            await Tools.InitializeAsync();
            Annee annee = await Tools.GetAnneeAsync();
            await Tools.getMatieres();
            // The client has to exist before SyncService.Initialize and the auth header below use
            // it. The base address comes from the OBVOLIX_SERVER environment variable, or the
            // fixed default when that is unset. The ten-minute timeout applies to every request
            // made through it.
            App.Client = new HttpClient
            {
                BaseAddress = new Uri(Environment.GetEnvironmentVariable("OBVOLIX_SERVER") ?? "https://api.notes-sync.example/"),
                Timeout = TimeSpan.FromMinutes(10)
            };

            await ApiRouterService.Instance.InitializeTokenAsync();
            SyncService.Instance.Initialize(App.Client);
            if (ApiRouterService.Instance.IsAuthenticated())
            {
                // The stored token is sent with the "Token" scheme on every later request made
                // through the shared client.
                App.Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Token", ApiRouterService.Instance.AuthToken);
                SyncService.Instance.SyncDataAsync(false);
            }
            var statusWrite = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            var statusRead = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if(statusRead != PermissionStatus.Granted)
                 statusRead = await Permissions.RequestAsync<Permissions.StorageRead>();
            
            if (statusWrite != PermissionStatus.Granted)
                statusWrite = await Permissions.RequestAsync<Permissions.StorageWrite>();

            if (statusRead == PermissionStatus.Granted && statusWrite == PermissionStatus.Granted)
            {
                string path = Path.Combine(FileService.GetDocumentDirectory(), "ObvolixSaves");
                // The timestamp is formatted in the current culture, so colons become dashes and
                // slashes or backslashes become spaces to give a usable file name.
                string filename = DateTime.Now.ToString().Replace(':','-').Replace('/', ' ').Replace('\\', ' ');
                try
                {
                    if (!File.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // Any failure while creating the folder or copying is swallowed, so a failed
                    // backup never stops startup.
                    await App.Database._database.BackupAsync(Path.Combine(path,filename), "main");
                }
                catch { }
            }
            // بعد اكتمال تحميل البيانات النهائية
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // With no year loaded, or with the first-launch flag not yet set, the wizard is
                // shown instead of the main app.
                await Task.Delay(100);
                // التوجه إلى الصفحة المناسبة
                if (annee==null || !Preferences.Get("IsFirstLaunchDone", false))
                {
                    // أول استخدام: الذهاب إلى صفحة إعداد التطبيق
                    Application.Current.MainPage = new Obvolix.Views.FirstLunchWizard();
                }
                else
                {
                    await Tools.EnsureAnneeAsync();
                    // التطبيق جاهز: الذهاب إلى التطبيق الرئيسي مع تحميل البيانات الكاملة
                    // A PIN kept in the preferences by an earlier version moves to the secure storage.
                    if (Preferences.ContainsKey(AppLockPage.KeyLockPin))
                    {
                        await SecureStorage.SetAsync(AppLockPage.KeyLockPin, Preferences.Get(AppLockPage.KeyLockPin, ""));
                        Preferences.Remove(AppLockPage.KeyLockPin);
                    }
                    // The lock screen is used only when the lock is enabled and a non-empty PIN
                    // exists in secure storage. PinCodePage receives a callback that replaces the
                    // main page with AppShell.
                    if (Preferences.Get(AppLockPage.KeyLockEnabled, false) && !string.IsNullOrEmpty(await SecureStorage.GetAsync(AppLockPage.KeyLockPin)))
                    {
                        Application.Current.MainPage = new Obvolix.Views.PinCodePage(() =>
                        {
                            Application.Current.MainPage = new AppShell();
                        });
                    }
                    else
                    {
                        Application.Current.MainPage = new AppShell();
                    }
                }
            });
        }
        catch (Exception ex)
        {
            // The alert is marshalled to the main thread; no navigation happened, so this page
            // stays visible.
            await MainThread.InvokeOnMainThreadAsync(() => DisplayAlert("Error", ex.Message, "OK"));
           
        }
    }

    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
        
    }
}
