// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider: it takes the key the app registers and keeps
// it; no key is ever made valid here.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    private static string? _licenseKey;

    public static void RegisterLicense(string licenseKey) => _licenseKey = licenseKey;
}
