// Stands in for the MAUI platform (the host this machine lacks): the device services of Microsoft.Maui.Essentials
// that the app calls. Preferences and secure storage are kept in files of the data folder, pickers are answered
// with a path typed on the input, the launcher and speech show what they would open or say, the network is up,
// the screen is the window's size, the built-in permissions are granted as a desktop grants them, and picked files
// open from their paths.
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MauiPlatform;

static class Essentials
{
    static bool permissionsPatched;

    /// <summary>Sets the platform implementations through the internal SetDefault/SetCurrent of each class.</summary>
    public static void Install(PlatformHost host)
    {
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(host.DataDir, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new FileSecureStorage(Path.Combine(host.DataDir, "secure-storage.json")));
        Set(typeof(FilePicker), "SetDefault", new TypedFilePicker(host));
        Set(typeof(MediaPicker), "SetDefault", new TypedMediaPicker(host));
        Set(typeof(Launcher), "SetDefault", new NoticeLauncher(host));
        Set(typeof(Clipboard), "SetDefault", new KeptClipboard(host));
        Set(typeof(TextToSpeech), "SetDefault", new NoticeTextToSpeech(host));
        Set(typeof(Connectivity), "SetCurrent", new LoopbackConnectivity());
        Set(typeof(FileSystem), "SetCurrent", new DataFileSystem(host.DataDir));
        Set(typeof(Microsoft.Maui.Devices.DeviceDisplay), "SetCurrent", new ScreenDisplay());
        DependencyService.RegisterSingleton<Obvolix.ISpeechToTextService>(new TypedSpeechToText(host));
        if (!permissionsPatched)
        {
            // Permissions.CheckStatusAsync<T>() is `new T().CheckStatusAsync()`: no setter exists, so the platform
            // part of BasePlatformPermission is supplied in place.
            var harmony = new Harmony("MauiPlatform.Permissions");
            var type = typeof(Permissions.BasePlatformPermission);
            harmony.Patch(AccessTools.Method(type, "CheckStatusAsync"), new HarmonyMethod(typeof(Essentials), nameof(Granted)));
            harmony.Patch(AccessTools.Method(type, "RequestAsync"), new HarmonyMethod(typeof(Essentials), nameof(Granted)));
            harmony.Patch(AccessTools.Method(type, "EnsureDeclared"), new HarmonyMethod(typeof(Essentials), nameof(Declared)));
            // A picked file is opened as the platform opens it: the file at its path.
            harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), new HarmonyMethod(typeof(Essentials), nameof(OpenRead)));
            Images.Patch(harmony);
            permissionsPatched = true;
        }
    }

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }

    /// <summary>
    /// Skipping EnsureDeclared means a permission missing from the app's manifest raises no
    /// PermissionException, as it does on Android.
    /// </summary>
    static bool Declared() => false;

    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    static void Set(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}

/// <summary>Values kept as JSON text in one file, per shared name.</summary>
class JsonFileStore(string path)
{
    protected readonly object gate = new();

    protected Dictionary<string, string> Load() =>
        File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? [] : [];

    protected void Save(Dictionary<string, string> values) => File.WriteAllText(path, JsonSerializer.Serialize(values));
}

sealed class FilePreferences(string path) : JsonFileStore(path), IPreferences
{
    static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (gate) return Load().ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (gate) { var values = Load(); values.Remove(Key(key, sharedName)); Save(values); }
    }

    public void Clear(string? sharedName = null)
    {
        lock (gate)
        {
            var values = Load();
            foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                values.Remove(key);
            Save(values);
        }
    }

    /// <summary>
    /// Any type that System.Text.Json can write is stored, whereas MAUI's Preferences throws
    /// NotSupportedException for types other than its supported primitives, strings and dates.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (gate) { var values = Load(); values[Key(key, sharedName)] = JsonSerializer.Serialize(value); Save(values); }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (gate)
            return Load().TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
    }
}

/// <summary>
/// Values are kept as plain JSON text in the data folder, not encrypted the way the platform's
/// keychain or keystore storage is.
/// </summary>
sealed class FileSecureStorage(string path) : JsonFileStore(path), ISecureStorage
{
    public Task<string?> GetAsync(string key)
    {
        lock (gate) return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
    }

    public Task SetAsync(string key, string value)
    {
        lock (gate) { var values = Load(); values[key] = value; Save(values); }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (gate) { var values = Load(); var removed = values.Remove(key); Save(values); return removed; }
    }

    public void RemoveAll()
    {
        lock (gate) Save([]);
    }
}

sealed class TypedFilePicker(PlatformHost host) : IFilePicker
{
    public async Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var path = await host.Ask("file picker" + (options?.PickerTitle is { } title ? " \"" + title + "\"" : "") + ": answer with a path", true);
        return string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path));
    }

    /// <summary>
    /// At most one file comes back, whereas the platform picker lets several be chosen.
    /// </summary>
    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
        await PickAsync(options) is { } file ? [file] : [];
}

sealed class TypedMediaPicker(PlatformHost host) : IMediaPicker
{
    /// <summary>
    /// Capture is reported as supported even with no camera, and a capture is answered with a typed
    /// path just like a pick.
    /// </summary>
    public bool IsCaptureSupported => true;

    async Task<FileResult?> Ask(string what, MediaPickerOptions? options)
    {
        var path = await host.Ask(what + (options?.Title is { } title ? " \"" + title + "\"" : "") + ": answer with a path", true);
        return string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path));
    }

    async Task<List<FileResult>> AskMany(string what, MediaPickerOptions? options) =>
        await Ask(what, options) is { } file ? [file] : [];

    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Ask("photo picker", options);
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => AskMany("photo picker", options);
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Ask("camera", options);
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Ask("video picker", options);
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => AskMany("video picker", options);
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Ask("video camera", options);
}

sealed class NoticeLauncher(PlatformHost host) : ILauncher
{
    /// <summary>
    /// Every URI is reported as openable, whether or not any app handles its scheme.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        host.Notice("launcher: " + uri);
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        host.Notice("launcher: " + request.File?.FullPath);
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>The clipboard: the text copied last is kept, and shown, until another replaces it.</summary>
sealed class KeptClipboard(PlatformHost host) : IClipboard
{
    string? text;

    public bool HasText => !string.IsNullOrEmpty(text);

    public event EventHandler<EventArgs>? ClipboardContentChanged;

    public Task SetTextAsync(string? value)
    {
        text = value;
        host.Notice("clipboard: " + value);
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only text set through this object is seen, because the system clipboard is neither read nor
    /// written.
    /// </summary>
    public Task<string?> GetTextAsync() => Task.FromResult(text);
}

sealed class NoticeTextToSpeech(PlatformHost host) : ITextToSpeech
{
    /// <summary>
    /// No voices are listed, and SpeakAsync completes at once rather than when the speech ends.
    /// </summary>
    public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult(Enumerable.Empty<Locale>());

    public Task SpeakAsync(string text, SpeechOptions? options = null, CancellationToken cancelToken = default)
    {
        host.Notice("speech: " + text);
        return Task.CompletedTask;
    }
}

sealed class LoopbackConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    /// <summary>
    /// Handlers added to ConnectivityChanged are dropped, so the event is never raised.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

/// <summary>The screen the window's page is laid out on, one pixel a device-independent unit.</summary>
sealed class ScreenDisplay : Microsoft.Maui.Devices.IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// Density is 1 and orientation is landscape whatever the window, and MainDisplayInfoChanged is
    /// never raised.
    /// </summary>
    public Microsoft.Maui.Devices.DisplayInfo MainDisplayInfo => new(PlatformHost.ScreenSize.Width, PlatformHost.ScreenSize.Height, 1,
        Microsoft.Maui.Devices.DisplayOrientation.Landscape, Microsoft.Maui.Devices.DisplayRotation.Rotation0);
    public event EventHandler<Microsoft.Maui.Devices.DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

sealed class DataFileSystem(string dataDir) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, ".cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, ".local", "share", "app")).FullName;

    /// <summary>The app's raw assets are copied beside its assembly.</summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}
