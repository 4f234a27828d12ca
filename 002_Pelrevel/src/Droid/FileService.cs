/*
 * Tells shared code through DependencyService whether a file exists at a path, using System.IO on
 * the device file system.
 */
using System.IO;
using Xamarin.Forms;
using Pelrevel.Droid;

[assembly: Dependency(typeof(FileService))]
namespace Pelrevel.Droid
{
    public class FileService : IFileService
    {
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

    }
}
