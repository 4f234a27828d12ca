/*
 * Asks the platform to launch an app by URI and returns a bool.
 */
namespace Pelrevel.Helpers
{
    public interface IAppHandler
    {
        bool LaunchApp(string uri);
    }
}
