using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Models;

namespace MelmeZo.Services;

/// <summary>
/// The shared device, sign-in, licence and network state, and the events that carry requests and
/// changes between the services and the views.
/// </summary>
public interface IDeviceContextService
{
    Network CurrentNetwork { get; set; }
    License License { get; set; }
    User User { get; set; }
    List<Network> Networks { get; set; }
    List<NetworkWarning> NetworkWarnings { get; }
    WifiStatusEnum WifiStatus { get; set; }
    ActivatedEnum ActivatedState { get; set; }
    bool DevicePresent { get; set; }
    List<Network> KnownNetworks { get; set; }
    List<UserInfo> AllUsers { get; set; }
    bool NetworkScanInProgress { get; set; }

    NetworkEvent NetworkEvent { get; }
    AuthenticationEvent AuthenticationEvent { get; }
    NotificationEvent NotificationEvent { get; }
    StateChangeEvent StateChangeEvent { get; }

    void AddNetworkWarning(NetworkWarning warning);
    bool IsAuthenticated();
    bool IsActivated();
    bool IsLicensed();
}
