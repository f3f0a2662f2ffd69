/*
 * Implements IBiometricService with both members always completing with false, so fingerprint is
 * never reported available and authentication never succeeds.
 */
namespace Obvolix.Services
{
    public class BiometricService : IBiometricService
    {
        public Task<bool> IsFingerprintAvailableAsync() => Task.FromResult(false);

        public Task<bool> AuthenticateAsync(string title, string subtitle) => Task.FromResult(false);
    }
}
