using MelmeZo.Flask.Config;
using SocketIOClient.Transport;

namespace MelmeZo.Flask.WebSocket;

/// <summary>
/// The socket that the device's socket.io session upgrades to. It carries the session cookie that
/// the REST client holds, since a web socket does not share the HTTP clients' cookie store.
/// </summary>
public class WebSocketClient : SystemNetWebSocketsClientWebSocket
{
    public WebSocketClient(int eio) : base(eio)
    {
        string cookies = Services.HttpClient.GetCookieContainer().GetCookieHeader(new Uri(ApiPaths.Device));
        if (cookies.Length > 0)
        {
            AddHeader("Cookie", cookies);
        }
    }
}
