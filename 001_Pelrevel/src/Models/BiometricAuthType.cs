/*
 * Outcomes of a biometric check: success, failure, or two kinds of cancellation.
 */
namespace Pelrevel.Models
{
    public enum BiometricAuthType
    {
        Success,
        Failed,
        CancelledByUser,
        Cancelled
    }
}
