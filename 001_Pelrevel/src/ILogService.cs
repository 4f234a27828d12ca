/*
 * Writes log messages at five levels, each call taking a tag and the message text.
 */
namespace Pelrevel
{
    public interface ILogService
    {
        void Verbose(string tag, string message);
        void Info(string tag, string message);
        void Debug(string tag, string message);
        void Error(string tag, string message);
        void Warn(string tag, string message);
    }
}
