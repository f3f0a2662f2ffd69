/*
 * Async fingerprint availability check and a titled authentication prompt, each reporting its
 * result as a bool.
 */
namespace Obvolix.Services
{
    public interface IBiometricService
    {
        Task<bool> IsFingerprintAvailableAsync();
        Task<bool> AuthenticateAsync(string title, string subtitle);
    }
}
