/*
 * Asks the platform to close the running app.
 */
namespace Pelrevel.Helpers
{
    public interface ITerminateApp
    {
        void CloseApp();
    }
}
