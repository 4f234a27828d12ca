/*
 * Builds an HttpClient around the given TimeoutHandler.
 */
using Pelrevel.WebServiceLayer;
using System.Net.Http;

namespace pelrevel.mobile.Web
{
    public interface IHttpClientFactory
    {
        HttpClient CreateHttpClient(TimeoutHandler handler);
    }
}
