/*
 * Request codes that tell biometric enrollment apart from device credential enrollment.
 */
namespace Pelrevel.Droid
{
    public enum enrolldevice
    {
        RC_BIOMETRICS_ENROLL = 10,
        RC_DEVICE_CREDENTIAL_ENROLL = 18
    }
}
