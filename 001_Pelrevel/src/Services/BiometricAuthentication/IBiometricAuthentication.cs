/*
 * Starts a biometric prompt from a title, a description and cancel text, and checks availability;
 * neither call returns a value.
 */
namespace Pelrevel.Services.BiometricAuthentication
{
    public interface IBiometricAuthentication
    {
        void Authenticate(string Title, string Description, string CancelButtonText);
        void CheckBiometricAvailability();
    }
}
