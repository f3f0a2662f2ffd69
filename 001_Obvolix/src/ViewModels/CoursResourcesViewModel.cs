/*
 * Lists the teaching resources for one lesson, identified by subject, level, lesson title and
 * stream passed as Shell query parameters, and opens a chosen resource from a local copy.
 * LoadResourcesAsync runs on every appearance and on refresh. It requires a login, asks
 * ApiRouterService for the list, and sets HasError, ErrorStatus, SubscriptionRequired and IsEmpty
 * for the view. OpenResourceAsync turns the resource link into an absolute URL, reuses a cached
 * file under the app data folder or downloads it once, then hands the file to the system launcher.
 */
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using System.Collections.ObjectModel;

namespace Obvolix.ViewModels;

[QueryProperty(nameof(matiere), nameof(matiere))]
[QueryProperty(nameof(niveau), nameof(niveau))]
[QueryProperty(nameof(coursTitle), nameof(coursTitle))]
[QueryProperty(nameof(filiere), nameof(filiere))]
public class CoursResourcesViewModel : BaseViewModel
{
    private string _matiere = string.Empty;
    public string matiere
    {
        get => _matiere;
        // Query values are URI-unescaped here, and a null value becomes an empty string, so these
        // four fields are never null when passed to the API.
        set { _matiere = Uri.UnescapeDataString(value ?? ""); OnPropertyChanged(); }
    }

    private string _niveau = string.Empty;
    public string niveau
    {
        get => _niveau;
        set { _niveau = Uri.UnescapeDataString(value ?? ""); OnPropertyChanged(); }
    }

    private string _coursTitle = string.Empty;
    public string coursTitle
    {
        get => _coursTitle;
        set { _coursTitle = Uri.UnescapeDataString(value ?? ""); OnPropertyChanged(); }
    }

    private string _filiere = string.Empty;
    public string filiere
    {
        get => _filiere;
        set { _filiere = Uri.UnescapeDataString(value ?? ""); OnPropertyChanged(); }
    }

    private string _errorStatus = string.Empty;
    public string ErrorStatus
    {
        get => _errorStatus;
        set { _errorStatus = value; OnPropertyChanged(); }
    }

    private bool _hasError;
    public bool HasError
    {
        get => _hasError;
        set { _hasError = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Set true only after a successful load that returned nothing, so the view can tell an empty
    /// result from an error.
    /// </summary>
    private bool _isEmpty;
    public bool IsEmpty
    {
        get => _isEmpty;
        set { _isEmpty = value; OnPropertyChanged(); }
    }

    public ObservableCollection<CoursResourceDto> Resources { get; set; } = new();

    private bool _subscriptionRequired;
    public bool SubscriptionRequired
    {
        get => _subscriptionRequired;
        set { _subscriptionRequired = value; OnPropertyChanged(); }
    }

    public Command RefreshCommand { get; }
    public Command<CoursResourceDto> OpenResourceCommand { get; }
    public Command LoginCommand { get; }

    public CoursResourcesViewModel()
    {
        Title = "الموارد التعليمية للدرس";

        RefreshCommand = new Command(async () => await LoadResourcesAsync());
        OpenResourceCommand = new Command<CoursResourceDto>(async (item) => await OpenResourceAsync(item));
        LoginCommand = new Command(async () =>
        {
            // Pushes the login view as a page onto the navigation stack rather than going through
            // a Shell route.
            await Shell.Current.Navigation.PushAsync(Tools.GeneratePageFromView(new LoginView(), "تسجيل الدخول"));
        });
    }

    public override async Task OnAppearing()
    {
        await base.OnAppearing();
        await LoadResourcesAsync();
    }

    public async Task LoadResourcesAsync()
    {
        // IsBusy serves as the re-entry guard, so a refresh requested while loading is ignored.
        if (IsBusy) return;
        IsBusy = true;
        // All status flags are reset first, so an earlier error or empty state does not stay
        // visible during a new attempt.
        HasError = false;
        ErrorStatus = string.Empty;
        SubscriptionRequired = false;
        IsEmpty = false;

        try
        {
            bool loggedIn = await Tools.EnsureUserLoggedInAsync();
            // When the user is not logged in, previously loaded Resources are left in place and
            // only the error text changes.
            if (!loggedIn)
            {
                IsBusy = false;
                HasError = true;
                ErrorStatus = "يجب تسجيل الدخول للوصول إلى الموارد التعليمية.";
                return;
            }

            var (list, err, requiresSub) = await ApiRouterService.Instance.GetCoursResourcesAsync(matiere, niveau, coursTitle, filiere);

            // The subscription case is checked before the plain error, so it wins when the API
            // reports both. The API's message becomes the error text.
            if (requiresSub)
            {
                SubscriptionRequired = true;
                HasError = true;
                ErrorStatus = err;
                Resources.Clear();
                return;
            }

            if (!string.IsNullOrEmpty(err))
            {
                HasError = true;
                ErrorStatus = err;
                Resources.Clear();
                return;
            }

            Resources.Clear();
            foreach (var item in list)
            {
                Resources.Add(item);
            }

            IsEmpty = Resources.Count == 0;
        }
        catch (Exception ex)
        {
            HasError = true;
            // Unexpected failures show the exception message after a fixed prefix; Resources is
            // not cleared on this path.
            ErrorStatus = "خطأ: " + ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task OpenResourceAsync(CoursResourceDto item)
    {
        if (item == null) return;

        // File_Url is preferred; File is used only when File_Url is null or empty.
        string targetUrl = !string.IsNullOrEmpty(item.File_Url) ? item.File_Url : item.File;
        if (string.IsNullOrEmpty(targetUrl))
        {
            await CommunityToolkit.Maui.Alerts.Toast.Make("رابط الملف غير متاح").Show();
            return;
        }

        try
        {
            // Ensure absolute URL
            if (!targetUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !targetUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // The base comes from App.Client, then an environment variable, then a built-in
                // default, with trailing slashes trimmed so exactly one slash joins it to the
                // path. Example: base 'X/api/' and target 'media/a.pdf' become
                // 'X/api/media/a.pdf'.
                var baseUrl = App.Client?.BaseAddress?.ToString()?.TrimEnd('/') ?? (Environment.GetEnvironmentVariable("OBVOLIX_SERVER") ?? "https://notes-server.example/").TrimEnd('/');
                if (!targetUrl.StartsWith("/"))
                    targetUrl = "/" + targetUrl;
                targetUrl = baseUrl + targetUrl;
            }

            // Cache file locally
            string localDir = Path.Combine(FileSystem.AppDataDirectory, "saved_cours_resources");
            if (!Directory.Exists(localDir)) Directory.CreateDirectory(localDir);

            // The cache name is the last segment of the URL path, so a query string does not
            // affect it. A path ending in a slash has no last segment and falls back to a name
            // built from the resource Id.
            string fileName = Path.GetFileName(new Uri(targetUrl).AbsolutePath);
            if (string.IsNullOrWhiteSpace(fileName))
                fileName = $"resource_{item.Id}.bin";

            string localFilePath = Path.Combine(localDir, fileName);

            // If we already have the file locally and it's non-empty, open it directly
            if (File.Exists(localFilePath) && new FileInfo(localFilePath).Length > 0)
            {
                await Launcher.Default.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(localFilePath)
                });
                return;
            }

            // Otherwise, download and save it to make it available offline afterwards
            await CommunityToolkit.Maui.Alerts.Toast.Make("جاري تحميل وحفظ المورد للاستخدام بدون إنترنت...").Show();

            // A separate client is used with the absolute URL, copying App.Client's Authorization
            // header only when the URL is on the API's own scheme and host, so the server accepts the request.
            using var httpClient = new HttpClient();
            var apiBase = App.Client?.BaseAddress;
            if (App.Client?.DefaultRequestHeaders?.Authorization != null && apiBase != null &&
                Uri.Compare(new Uri(targetUrl), apiBase, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0)
            {
                httpClient.DefaultRequestHeaders.Authorization = App.Client.DefaultRequestHeaders.Authorization;
            }

            // GetByteArrayAsync holds the whole file in memory and throws on a non-success status,
            // which the catch below reports as a toast. Nothing is written in that case, so the
            // next attempt downloads again; a zero-length cached file is also downloaded again.
            var bytes = await httpClient.GetByteArrayAsync(targetUrl);
            await File.WriteAllBytesAsync(localFilePath, bytes);

            await CommunityToolkit.Maui.Alerts.Toast.Make("تم حفظ الملف محلياً بنجاح!").Show();

            await Launcher.Default.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(localFilePath)
            });

            OnPropertyChanged(nameof(Resources));
        }
        catch (Exception ex)
        {
            await CommunityToolkit.Maui.Alerts.Toast.Make("تعذر فتح أو حفظ الملف: " + ex.Message).Show();
        }
    }
}
