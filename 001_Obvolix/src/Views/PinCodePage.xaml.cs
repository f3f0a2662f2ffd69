/*
 * Locks the app behind a PIN keypad, with an optional fingerprint prompt. When the page appears,
 * it checks the stored fingerprint setting and whether the device has a sensor available. If both
 * hold, it shows the fingerprint button and starts the prompt automatically. Each digit press is
 * added to a shared buffer, compared with the PIN in secure storage, and reflected in the dots.
 * Both a matching PIN and a successful fingerprint end in UnlockApp.
 */
using CommunityToolkit.Maui.Storage;

namespace Obvolix.Views;

public partial class PinCodePage : ContentPage
{
    readonly System.Text.StringBuilder _enteredPin = new();
    readonly Services.IBiometricService _biometricService = new Services.BiometricService();
    /// <summary>
    /// Runs on a successful unlock. It is null when the parameterless constructor is used, and
    /// UnlockApp then replaces the main page itself.
    /// </summary>
    readonly Action _onSuccess;

    public PinCodePage() : this(null)
    {
    }

    public PinCodePage(Action onSuccess)
    {
        InitializeComponent();
        _onSuccess = onSuccess;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // The setting defaults to off when it has never been stored, so the fingerprint button
        // stays hidden.
        bool isFingerprintEnabled = Preferences.Get(AppLockPage.KeyFingerprintEnabled, false);
        bool isAvailable = await _biometricService.IsFingerprintAvailableAsync();

        FingerprintBtn.IsVisible = isFingerprintEnabled && isAvailable;

        // Automatically trigger system prompt if biometric is enabled
        if (isFingerprintEnabled && isAvailable)
        {
            await Task.Delay(300); // let transition animation settle
            await PromptFingerprintAsync();
        }
    }

    private async void OnFingerprintClicked(object sender, EventArgs e)
    {
        await PromptFingerprintAsync();
    }

    private async Task PromptFingerprintAsync()
    {
        bool success = await _biometricService.AuthenticateAsync(
            "دليل الأستاذ - فتح التطبيق",
            "المس مستشعر البصمة للمتابعة");

        if (success)
        {
            UnlockApp();
        }
    }

    private async void OnNumberClicked(object sender, EventArgs e)
    {
        // Entry is capped at six digits. Further presses do nothing until a digit is removed or
        // the entry is cleared.
        if (sender is Button btn && _enteredPin.Length < 6)
        {
            _enteredPin.Append(btn.Text);
            ErrorLabel.IsVisible = false;
            UpdateDots();

            // The saved PIN is read again on every press. A missing value becomes an empty string.
            string savedPin = await SecureStorage.GetAsync(AppLockPage.KeyLockPin) ?? "";

            // Check if entered matches saved PIN
            if (_enteredPin.Length == savedPin.Length || _enteredPin.Length >= 4)
            {
                // Comparison starts at four digits or when the length equals the saved PIN's. For
                // a saved "123456", a wrong four- or five-digit entry is still shorter, so typing
                // continues; at six digits a mismatch clears.
                if (_enteredPin.ToString() == savedPin)
                {
                    UnlockApp();
                }
                else if (_enteredPin.Length >= savedPin.Length)
                {
                    ErrorLabel.IsVisible = true;
                    _enteredPin.Clear();
                    UpdateDots();
                }
            }
        }
    }

    private void OnBackspaceClicked(object sender, EventArgs e)
    {
        if (_enteredPin.Length > 0)
        {
            _enteredPin.Remove(_enteredPin.Length - 1, 1);
            ErrorLabel.IsVisible = false;
            UpdateDots();
        }
    }

    private void OnClearClicked(object sender, EventArgs e)
    {
        _enteredPin.Clear();
        ErrorLabel.IsVisible = false;
        UpdateDots();
    }

    private void UpdateDots()
    {
        var primary = Color.FromArgb("#3B82F6");
        var muted = Color.FromArgb("#94A3B8");

        int len = _enteredPin.Length;
        // There are only four dots, so the fifth and sixth digits do not change the display.
        Dot1.BackgroundColor = len >= 1 ? primary : muted;
        Dot2.BackgroundColor = len >= 2 ? primary : muted;
        Dot3.BackgroundColor = len >= 3 ? primary : muted;
        Dot4.BackgroundColor = len >= 4 ? primary : muted;
    }

    private void UnlockApp()
    {
        if (_onSuccess != null)
        {
            _onSuccess();
        }
        else
        {
            // Without a callback, this page is dropped by making the app shell the new main page.
            Application.Current.MainPage = new AppShell();
        }
    }
}
