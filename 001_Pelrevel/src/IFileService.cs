/*
 * Checks whether a file exists at the given path.
 */
namespace Pelrevel
{
    public interface IFileService
    {
        bool FileExists(string filePath);
    }
}
