/*
 * Marks whether an HTTP message is a request or a response.
 */
namespace Pelrevel.Models
{
    public enum HttpType
    {
        Request,
        Response
    }
}
