namespace MelmeZo.Services;

/// <summary>
/// Drives the device's Wi-Fi; it works through the NetworkEvent of the device context.
/// </summary>
public interface INetworkManagerService
{
}
