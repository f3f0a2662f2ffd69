// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider: it takes the key the app registers and keeps
// it; no key is ever made valid here: asked whether the registered key is valid, it always refuses and says why.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    private static string? _licenseKey;

    public static void RegisterLicense(string licenseKey) => _licenseKey = licenseKey;

    /// <summary>
    /// Says whether the registered key licenses the product on the platform. This stand-in holds no valid keys, so
    /// the answer is always no, with the reason.
    /// </summary>
    public static bool ValidateLicense(string platform, out string message)
    {
        message = string.IsNullOrEmpty(_licenseKey)
            ? $"No Syncfusion license key is registered for {platform}."
            : $"The registered Syncfusion license key is not valid for {platform}.";
        return false;
    }
}
