/*
 * Lets the user turn an app lock on or off, set a PIN, and choose fingerprint unlock when the
 * device reports it as available. The on/off flag and the fingerprint choice are kept in
 * Preferences, while the PIN is kept in SecureStorage under KeyLockPin. The PIN and fingerprint
 * sections are shown or hidden when the page loads and again whenever the lock switch changes.
 * Saving checks the input, stores the settings and pops the page.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Obvolix.Services;

namespace Obvolix.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppLockPage : ContentPage
{
    /// <summary>
    /// Renaming these keys would orphan values that were saved earlier under the old names.
    /// </summary>
    public const string KeyLockEnabled = "AppLockEnabled";
    public const string KeyLockPin = "AppLockPin";
    public const string KeyFingerprintEnabled = "AppLockFingerprintEnabled";

    private readonly IBiometricService _biometricService = new Services.BiometricService();

    public AppLockPage()
    {
        InitializeComponent();
        LoadSettings();
    }

    private async void LoadSettings()
    {
        bool isEnabled = Preferences.Get(KeyLockEnabled, false);
        LockSwitch.IsToggled = isEnabled;
        PinSection.IsVisible = isEnabled;

        bool isFingerprintAvailable = await _biometricService.IsFingerprintAvailableAsync();
        FingerprintSection.IsVisible = isEnabled && isFingerprintAvailable;
        // The saved fingerprint choice is restored even when its section stays hidden.
        FingerprintSwitch.IsToggled = Preferences.Get(KeyFingerprintEnabled, false);
    }

    private async void OnLockSwitchToggled(object sender, ToggledEventArgs e)
    {
        PinSection.IsVisible = e.Value;
        bool isFingerprintAvailable = await _biometricService.IsFingerprintAvailableAsync();
        FingerprintSection.IsVisible = e.Value && isFingerprintAvailable;
    }

    private async void OnSaveClicked(object sender, EventArgs e)
    {
        if (LockSwitch.IsToggled)
        {
            string pin = PinEntry.Text?.Trim() ?? string.Empty;
            string confirmPin = ConfirmPinEntry.Text?.Trim() ?? string.Empty;

            // If the PIN field is empty and a PIN is already stored, the stored PIN is kept and
            // only the flags are updated, so the fingerprint choice can change without retyping
            // the PIN.
            if (string.IsNullOrEmpty(pin) && await SecureStorage.GetAsync(KeyLockPin) != null)
            {
                Preferences.Set(KeyLockEnabled, true);
                // The fingerprint choice is written only while its section is visible, meaning the
                // lock is on and fingerprint is available; otherwise the previous value stays.
                if (FingerprintSection.IsVisible)
                {
                    Preferences.Set(KeyFingerprintEnabled, FingerprintSwitch.IsToggled);
                }
                await Toast.Make("تم حفظ إعدادات قفل التطبيق", ToastDuration.Short).Show();
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            // The length is counted after trimming, and non-digits pass this check; for example,
            // "ab12" has length 4 and is accepted.
            if (pin.Length < 4)
            {
                await DisplayAlert("تنبيه", "يجب أن يتكون الرمز السري من 4 أرقام على الأقل.", "موافق");
                return;
            }

            if (pin != confirmPin)
            {
                await DisplayAlert("تنبيه", "الرمز السري وتأكيده غير متطابقين.", "موافق");
                return;
            }

            Preferences.Set(KeyLockEnabled, true);
            await SecureStorage.SetAsync(KeyLockPin, pin);
            if (FingerprintSection.IsVisible)
            {
                Preferences.Set(KeyFingerprintEnabled, FingerprintSwitch.IsToggled);
            }
            await Toast.Make("تم حفظ الرمز السري وإعدادات القفل", ToastDuration.Short).Show();
        }
        else
        {
            // Turning the lock off clears both flags but leaves the stored PIN, which the
            // empty-PIN path above reuses if the lock is turned back on.
            Preferences.Set(KeyLockEnabled, false);
            Preferences.Set(KeyFingerprintEnabled, false);
            await Toast.Make("تم إلغاء تفعيل قفل التطبيق", ToastDuration.Short).Show();
        }

        await Shell.Current.Navigation.PopAsync();
    }
}
