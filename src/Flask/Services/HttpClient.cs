/*
 * Hands out HTTP clients that share one static cookie container, so cookies received by any client
 * go out on later requests from all of them.
 */
using System.Net;
using System.Net.Http;

namespace MelmeZo.Flask.Services;

public static class HttpClient
{
    private static CookieContainer cookieContainer;

    static HttpClient()
    {
        cookieContainer = new CookieContainer();
    }

    public static System.Net.Http.HttpClient GetHttpClient()
    {
        // Each call builds a new client and handler around the shared container.
        return new System.Net.Http.HttpClient(new HttpClientHandler() { CookieContainer = cookieContainer });
    }

    public static CookieContainer GetCookieContainer()
    {
        return cookieContainer;
    }
}
