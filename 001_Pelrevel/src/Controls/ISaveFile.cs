/*
 * Saves a byte array under a file name asynchronously and returns a string.
 */
using System.Threading.Tasks;

namespace Pelrevel.Controls
{
    public interface ISaveFile
    {
        Task<string> SaveFiles(string filename, byte[] bytes);

    }
}
