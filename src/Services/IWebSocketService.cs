namespace MelmeZo.Services;

public interface IWebSocketService
{
    /// <summary>
    /// Opens the connection to the device's events unless it is already open.
    /// </summary>
    void Connect();
}
