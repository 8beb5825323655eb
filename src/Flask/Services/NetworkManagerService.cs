/*
 * Manages Wi-Fi connections on a separate device through its HTTP API and keeps the results in the
 * shared device context: the current network, the known networks, the scan list and the Wi-Fi
 * status. Each method that talks to the device opens its own short-lived HTTP client and wraps it
 * in a generated Client aimed at ApiPaths.DeviceURI. Most requests arrive as network events, which
 * OnNetworkEvent sends to the public methods. A connect attempt turns off the local Wi-Fi radio,
 * drops any current connection, and either registers a new saved network or reuses a known one. It
 * then polls the context for up to twenty seconds and forgets a newly added network if no
 * connection appears.
 */
using MelmeZo.Config;
using MelmeZo.Flask.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.Models;
using MelmeZo.Services;
using DRARIDEXFlaskClient;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Radios;

namespace MelmeZo.Flask.Services
{
    using Models = MelmeZo.Models;

    public class NetworkManagerService : INetworkManagerService
    {
        #region Construction

        /// <summary>
        /// Shared state store: most methods write their results here instead of returning them, so
        /// other code reads the outcome from this context.
        /// </summary>
        private readonly IDeviceContextService deviceContextService;

        public NetworkManagerService(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            // Without this subscription, network events raised through the context never reach
            // this service.
            this.deviceContextService.NetworkEvent.NetworkEventHandler += OnNetworkEvent;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Always returns false and never calls the device; with no await it completes
        /// synchronously.
        /// </summary>
        public async Task<bool> Autoconnect()
        {
            Log.Information("Attempted to hit autoconnect endpoint, which is not supported.");
            return false;
        }


        public void ClearNetworks()
        {
            Log.Information("Clearing saved networks");
            // Null is tolerated later because GetKnownNetworks reaches this list only through a
            // null-conditional ForEach.
            deviceContextService.Networks = null;
        }

        /// <summary>
        /// Same path as a normal connect but with hidden set to true, which is copied into the
        /// NewNetwork request when the network is new.
        /// </summary>
        public async Task<bool> ConnectToHiddenNetwork(Models.Network network, string password, bool remember)
            => await ConnectToNetwork(network, password, remember, true);

        public async Task<bool> ConnectToNetwork(Models.Network network, string password, bool remember, bool hidden)
        {
            Log.Information("Attempting to connect to network " + network.SSID + ". Hidden = " + hidden.ToString());

            // The local radio is switched off before the device is asked to connect. Errors are
            // swallowed inside DisableSystemWifi, so a radio failure does not stop the attempt.
            await DisableSystemWifi();

            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                deviceContextService.WifiStatus = WifiStatusEnum.Connecting;
                if (deviceContextService.CurrentNetwork != null)
                {
                    Log.Information("Already connected to a network. Disconnecting....");
                    // A successful disconnect clears CurrentNetwork. The polling loop below relies
                    // on that, because an old network still set in the context would end the loop
                    // after its first second.
                    await DisconnectFromNetwork();
                }

                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                if (!network.Known)
                {
                    Log.Information("Connecting to a new network with SSID: " + network.SSID + "...");
                    // The request pins the network to its known address through the BSSID
                    // whitelist and uses priority 0. A password of length 0 or 1 is sent as null:
                    // "a" becomes null, while "ab" is sent as given.
                    NewNetwork newNetwork = new NewNetwork
                    {
                        Bssid_whitelist = network.Address,
                        Password = password.Count() > 1 ? password : null,
                        Priority = 0,
                        Ssid = network.SSID,
                        Hidden = hidden
                    };
                    DRARIDEXFlaskClient.Network createdNetwork = await client.NetworksPUTAsync(newNetwork);
                    Log.Information("Successfully PUT network.");
                    // The ID assigned by the device is written onto the caller's Network object,
                    // so later calls that use this object see it.
                    network.ID = createdNetwork.Network_id;

                    Log.Information("PUTing connection...");
                    // The PUT only asks the device to connect. Whether it worked is decided by the
                    // polling that follows.
                    await client.ConnectionPUTAsync(new ConnectionRequest { Network_id = createdNetwork.Network_id });
                    Log.Information("Successfully PUT connection. This does not necessarily mean the connection was successful.");
                }
                else
                {
                    Log.Information("Connecting to a known network with SSID: " + network.SSID + "...");
                    Log.Information("PUTing connection...");
                    await client.ConnectionPUTAsync(new ConnectionRequest { Network_id = network.ID });
                    Log.Information("Successfully PUT connection. This does not necessarily mean the connection was successful.");
                }

                // Checks the context once a second for 20 iterations, about 20 seconds at most. At
                // i == 8 and i == 16, roughly 9 and 17 seconds in, it asks the device directly
                // through GetCurrentNetwork, which sets CurrentNetwork or clears it. A network set
                // in any other way is also noticed on the next tick and ends the loop early.
                await Task.Run(async () =>
                {
                    var check = Enumerable.Range(0, 20);
                    foreach (int i in check)
                    {
                        await Task.Delay(1000).ConfigureAwait(false);
                        if (i == 8 || i == 16)
                        {
                            Log.Information("Getting current network to check status of connection attempt.");
                            await this.GetCurrentNetwork().ConfigureAwait(false);
                        }
                        if (deviceContextService.CurrentNetwork != null)
                        {
                            Log.Information("A connection has been found. Exiting connection loop");
                            return;
                        }
                    }
                }).ConfigureAwait(false);

                if (deviceContextService.CurrentNetwork == null)
                {
                    Log.Information("No successful connecting detected, forgetting network...");
                    // Only a network created by this attempt is removed; a network that was
                    // already saved stays saved after a failed connect.
                    if (!network.Known)
                    {
                        // This looks the network up by SSID through a fresh known-networks
                        // request, not by the ID assigned above.
                        await ForgetKnownNetwork(network.SSID);
                    }
                    deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Failed to connect to " + network.SSID);
                    deviceContextService.WifiStatus = WifiStatusEnum.Disconnected;
                    deviceContextService.CurrentNetwork = null;
                    return false;
                }
                Log.Information("Connection was successful.");
                deviceContextService.WifiStatus = WifiStatusEnum.Connected;
                return true;
            }
            catch (Exception e)
            {
                // Any exception ends here, including ApiException from the PUT calls. The state is
                // reset so the status does not stay at Connecting.
                Log.Error("There was a strange and unexpected error when attempting to connect to a network: " + e.ToString());
                deviceContextService.CurrentNetwork = null;
                deviceContextService.WifiStatus = WifiStatusEnum.Disconnected;
                return false;
            }
        }

        public async Task<bool> DisconnectFromNetwork()
        {
            Log.Information("Attempting to disconnect from network...");
            // Only the local context is checked. With nothing recorded, no request is sent and the
            // call counts as success, since the disconnected state already holds.
            if (deviceContextService.CurrentNetwork == null)
            {
                Log.Error("Could not disconnect, there was no connection to begin with.");
                return true;
            }
            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                await client.ConnectionDELETEAsync();
                deviceContextService.CurrentNetwork = null;
                Log.Information("Successfully disconnected");
                return true;
            }
            catch (ApiException e)
            {
                // CurrentNetwork is left unchanged when the DELETE fails.
                Log.Error("There was a mysterious error while disconnecting. Learn more here: " + e.ToString());
                return false;
            }
        }

        public async Task EnableSystemWifi()
        {
            try
            {
                Log.Information("Enabling system Wi-Fi...");

                // The result of the access request is not checked; a refusal that causes a throw
                // is swallowed by the bare catch below. Every radio of kind Wi-Fi is switched on,
                // not just the first one.
                await Radio.RequestAccessAsync();
                var radios = await Radio.GetRadiosAsync();

                foreach (var radio in radios)
                {
                    if (radio.Kind == RadioKind.WiFi)
                    {
                        await radio.SetStateAsync(RadioState.On);
                    }
                }
            }
            catch
            {
                Serilog.Log.Error("Error enabling system Wi-Fi. This is strange. Please investigate.");
            }
        }

        public async Task DisableSystemWifi()
        {
            try
            {
                Log.Information("Disabling system Wi-Fi...");

                // Mirrors EnableSystemWifi but switches each Wi-Fi radio off and logs its name.
                await Radio.RequestAccessAsync();
                var radios = await Radio.GetRadiosAsync();

                foreach (var radio in radios)
                {
                    if (radio.Kind == RadioKind.WiFi)
                    {
                        Log.Information("Found Wi-Fi radio: " + radio.Name);
                        await radio.SetStateAsync(RadioState.Off);
                    }
                }
            }
            catch
            {
                Serilog.Log.Error("Error disabling system Wi-Fi. This is strange. Please investigate.");
            }
        }

        public async Task GetCurrentNetwork()
        {
            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                Log.Information("Attempting to get current network...");
                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                // Any ApiException from this call is read as "no current network" in the catch
                // below.
                Connection connection = await client.ConnectionGETAsync();
                Log.Information("Successfully got current network with SSID: " + connection.Network.Ssid);
                deviceContextService.CurrentNetwork = Models.Network.Map(connection);
                // Status is set to Connected only on success; the failure path clears
                // CurrentNetwork but leaves WifiStatus as it was.
                deviceContextService.WifiStatus = WifiStatusEnum.Connected;
                return;
            }
            catch (ApiException e)
            {
                Log.Error("Failed to get current network with error: " + e.ToString());
                deviceContextService.CurrentNetwork = null;
                return;
            }
        }

        public async Task<bool> ForgetKnownNetwork(string SSID)
        {
            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                Log.Information("Getting known networks in order to forget " + SSID);
                // GetKnownNetworks refreshes the context and returns the context's own list. On an
                // API error it returns an empty list, so no match is found, "not found" is logged
                // and true is still returned.
                var knownNetworks = await GetKnownNetworks();
                // The first saved network with a matching SSID wins. An ID below zero is treated
                // as "not saved", matching the -1 that an unsaved network carries.
                var network = knownNetworks?.Where(net => net.SSID == SSID).FirstOrDefault();
                if (network != null && network.ID >= 0)
                {
                    await client.NetworksDELETEAsync(network.ID);
                    Log.Information("Successfully forgot network.");
                    // This entry belongs to deviceContextService.KnownNetworks, so the context
                    // list is updated in place. Entries in the scan list are not touched, which is
                    // why the Forget event handler refreshes the known networks afterwards.
                    network.Known = false;
                    network.ID = -1;
                }
                else
                {
                    Log.Error("Could not find the network requested to be forgotten.");
                }
                // True means no API error occurred, not that a network was removed; false comes
                // only from the catch.
                return true;
            }
            catch (ApiException e)
            {
                Log.Error("Failed to forget network with error: " + e.ToString());
                deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "There was an unexpected error forgetting " + SSID + ". Please try again later.");
                return false;
            }
        }

        public async Task<List<Models.Network>> GetKnownNetworks()
        {
            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                Log.Information("Attempting to request list of known networks...");
                var networks = await client.NetworksAllAsync();
                // A null mapping result is replaced with an empty list, so the Any and Where calls
                // below always have a list to work on.
                deviceContextService.KnownNetworks = Models.Network.Map(networks.ToList()) ?? new List<Models.Network>();
                // Each scanned network is marked known when a saved network has the same SSID, and
                // it takes the ID of the first such match. An entry with no match has Known set to
                // false but keeps whatever ID it already had.
                deviceContextService.Networks?.ForEach(net =>
                {
                    net.Known = deviceContextService.KnownNetworks.Any(knownNet => knownNet.SSID == net.SSID);
                    if (net.Known)
                    {
                        net.ID = (deviceContextService.KnownNetworks.Where(knownNet => knownNet.SSID == net.SSID).FirstOrDefault())?.ID ?? -1;
                    }
                });
                Log.Information("Successfully retrieved known networks: " + networks.ToString());
                return deviceContextService.KnownNetworks;
            }
            catch (ApiException e)
            {
                Log.Error("Failed to request known networks with error: " + e.ToString());
                return new List<Models.Network>();
            }
        }

        public async Task<List<Models.Network>> GetNetworks()
        {
            try
            {
                using var httpClient = HttpClient.GetHttpClient();
                List<Models.Network> aps = new List<Models.Network>();
                Client client = new Client(ApiPaths.DeviceURI, httpClient);
                // Scan results are not read here: the returned list is always empty, and this flag
                // is set to true but never cleared in this class.
                deviceContextService.NetworkScanInProgress = true;
                Log.Information("Attempting to request a network scan...");
                await client.ActionsAsync(new DRARIDEXFlaskClient.Action { Action1 = "scan" });
                Log.Information("Requested network scan.");
                return aps;
            }
            catch (ApiException e)
            {
                Log.Error("Failed to request network scan with error: " + e.ToString());
                return new List<Models.Network>();
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// This is async void because it is an event handler. The catch-all keeps any exception
        /// from escaping onto the thread that raised the event, and logs it.
        /// </summary>
        private async void OnNetworkEvent(object? sender, NetworkEventArgs args)
        {
            try
            {
                switch (args.Action)
                {
                    // The scan is requested first. The known-networks refresh then marks the Known
                    // flags on whatever the context's Networks list holds at that moment.
                    case NetworkAction.List:
                        await GetNetworks();
                        await GetKnownNetworks();
                        break;
                    case NetworkAction.ListKnown:
                        await GetKnownNetworks();
                        break;
                    case NetworkAction.GetCurrent:
                        await GetCurrentNetwork();
                        break;
                    case NetworkAction.Connect:
                        // Without a network there is nothing to connect to, so the user is
                        // notified and no attempt is made; after this guard the fallback to new()
                        // is never used.
                        if (args.Network == null)
                        {
                            deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Tried to connect to unknown network.");
                            break;
                        }
                        // A missing password becomes an empty string, which the connect request
                        // then sends as null; a missing remember flag becomes false.
                        await ConnectToNetwork(args.Network ?? new(), args.Password ?? string.Empty, args.Remember ?? false, false);
                        break;
                    case NetworkAction.ConnectHidden:
                        if (args.Network == null)
                        {
                            deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Tried to connect to unknown network.");
                            break;
                        }
                        await ConnectToHiddenNetwork(args.Network ?? new(), args.Password ?? string.Empty, args.Remember ?? false);
                        break;
                    case NetworkAction.Disconnect:
                        await DisconnectFromNetwork();
                        break;
                    case NetworkAction.Forget:
                        // With no network in the event, an empty SSID is looked up; it normally
                        // matches nothing and only logs "not found" before the refresh.
                        await ForgetKnownNetwork(args.Network?.SSID ?? string.Empty);
                        await GetKnownNetworks();
                        break;
                    case NetworkAction.Autoconnect:
                        await Autoconnect();
                        break;
                    case NetworkAction.EnableSystemWifi:
                        await EnableSystemWifi();
                        break;
                    case NetworkAction.DisableSystemWifi:
                        await DisableSystemWifi();
                        break;
                    // Actions not listed here are ignored without logging.
                    default: break;
                }
            }
            catch (Exception e)
            {
                Log.Error("Handling the network event " + args.Action + " has failed: " + e.ToString());
            }
        }

        #endregion
    }
}
