/*
 * Returns the app's version and version name as strings.
 */
namespace Pelrevel
{
    public interface VersionManager
    {
        string GetVersion();
        string GetVersionName();
    }
}
