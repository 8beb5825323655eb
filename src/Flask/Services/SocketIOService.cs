/*
 * Keeps a Socket.IO connection to the device and turns its pushed messages into updates on the
 * shared device context. The constructor builds the client and wires connection, ping, pong and
 * error handlers; Connect starts the connection, and OnConnected then subscribes to the
 * current_connection, scan_result and alert messages. Those handlers deserialize the first payload
 * element and write the current network, scanned networks, wifi status, warnings or notifications
 * into the context. A connected flag, set by connect and pong and cleared by disconnect, decides
 * after a five-second wait whether the device is marked absent.
 */
using MelmeZo.Config;
using MelmeZo.Flask.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.Flask.Models;
using MelmeZo.Flask.WebSocket;
using MelmeZo.Models;
using MelmeZo.Services;
using MelmeZo.ViewModels;
using DRARIDEXFlaskClient;
using SocketIOClient;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Security.Policy;
using System.Text.Json;
using System.Text.Json.Serialization;
using Network = MelmeZo.Models.Network;

namespace MelmeZo.Flask.Services
{
    public class SocketIOService : IWebSocketService
    {
        private readonly IDeviceContextService deviceContextService;

        /// <summary>
        /// Latest pong latencies, trimmed to the 30 most recent on each pong.
        /// </summary>
        private List<TimeSpan> pingPongs = new List<TimeSpan>();
        /// <summary>
        /// True after a connect or any pong and false after a disconnect; Connect and
        /// WaitForDisconnect read it.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Time of the last ping, the start point for the next pong's latency.
        /// </summary>
        private DateTimeOffset lastPing;
        private SocketIO socketIO;


        public SocketIOService(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;

            // If building the client throws, the error is logged and socketIO stays null, which
            // Connect and the finalizer both allow for; a throw in a later step leaves a partly
            // configured client.
            try
            {
                // Starts on HTTP long-polling at /socket.io; AutoUpgrade lets the client move to a
                // websocket once the server offers it.
                socketIO = new SocketIO(ApiPaths.Device, new SocketIOOptions
                {
                    Transport = SocketIOClient.Transport.TransportProtocol.Polling,
                    AutoUpgrade = true,
                    Path = "/socket.io",
                });
                socketIO.HttpClient = HttpClient.GetHttpClient();
                socketIO.ClientWebSocketProvider = () => new WebSocketClient(socketIO.Options.EIO);

                // The t query value is encoded once from the construction time in Unix seconds, so
                // every later connect attempt sends that same value.
                socketIO.Options.Query = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("t", Yeast.Yeast.Encode(DateTimeOffset.Now.ToUnixTimeSeconds()))
                };

                socketIO.OnConnected += OnConnected;
                socketIO.OnDisconnected += OnDisconnected;
                socketIO.OnPong += SocketIO_OnPong;
                socketIO.OnPing += SocketIO_OnPing;
                socketIO.OnError += OnError;

            }
            catch (Exception e)
            {
                Serilog.Log.Error("Failed to set up the device's socket: " + e.ToString());
                return;
            }

        }

        /// <summary>
        /// Runs only when the finalizer does. If the constructor threw before assignment, socketIO
        /// is still null here and nothing is disposed.
        /// </summary>
        ~SocketIOService()
        {
            socketIO?.Dispose();
        }

        private void SocketIO_OnPing(object? sender, EventArgs e)
        {
            lastPing = DateTimeOffset.Now;
        }

        /// <summary>
        /// Latency is the time since the last ping; a pong also sets connected, so one arriving
        /// within five seconds of a disconnect stops WaitForDisconnect from marking the device
        /// absent.
        /// </summary>
        private async void SocketIO_OnPong(object? sender, TimeSpan e)
        {
            TimeSpan latency = (DateTime.Now - lastPing);

            // Running average over last 30 pong latency times
            pingPongs.Add(latency);
            // Example: with 30 stored latencies, the 31st is appended and the oldest dropped,
            // keeping the count at 30.
            pingPongs = pingPongs.TakeLast(30).ToList();
            double pingAverage = pingPongs.Sum(span => span.TotalSeconds) / pingPongs.Count;
            connected = true;
        }

        private void AnyHandler(string eventName, SocketIOResponse response)
        {
            Object? v = response.GetValue();
        }

        private void OnDisconnected(object? sender, string e)
        {
            Serilog.Log.Information("The socket is now disconnected");
            connected = false;
            WaitForDisconnect();
        }

        /// <summary>
        /// Grace period: after 5000 ms the device is marked absent only if neither a reconnect nor
        /// a pong set connected back to true. Example: a disconnect at 0 s followed by a reconnect
        /// at 3 s changes nothing.
        /// </summary>
        private async void WaitForDisconnect()
        {
            await Task.Delay(5000);
            if (!connected)
            {
                deviceContextService.DevicePresent = false;
            }
        }

        private void OnError(object? sender, string e)
        {

        }

        /// <summary>
        /// The message handlers are registered on each connect. After five seconds, if the context
        /// still reports no device present, a CheckSetup authentication event is raised.
        /// </summary>
        public async void OnConnected(Object? sender, System.EventArgs e)
        {
            connected = true;
            socketIO.On("current_connection", CurrentConnection);
            socketIO.On("scan_result", ScanResults);
            socketIO.On("alert", Alert);

            Serilog.Log.Information("The socket is now connected");
            
            await Task.Delay(5000);

            if(!deviceContextService.DevicePresent)
            {
                deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.CheckSetup);
            }
        }



        /// <summary>
        /// Takes the first Connection of the deserialized array; a null result from Network.Map
        /// leaves the current network unchanged, and an empty list stands in when the context has
        /// no Networks.
        /// </summary>
        public void CurrentConnection(SocketIOResponse response)
        {
            

            Connection? con = JsonSerializer.Deserialize<List<DRARIDEXFlaskClient.Connection>>(response.ToString()).FirstOrDefault();

            Network? n = Network.Map(con, deviceContextService.Networks ?? new List<Network>());

            if(n != null)
            {
                deviceContextService.CurrentNetwork = n;
            }
            
            Serilog.Log.Information($"Recieved connection from socket: {response.ToString()}");

        }

        /// <summary>
        /// Each scan payload produces a fresh network list: every SSID group becomes one Network
        /// with ID -1, the strongest BSSID's value as its strength and all BSSIDs as addresses.
        /// Example: BSSIDs at -50 and -70 give strength -50. A missing first element or list maps
        /// to an empty list.
        /// </summary>
        public void ScanResults(SocketIOResponse response)
        {
            string responseString = response.ToString();

            var visibleAp = JsonSerializer.Deserialize<List<WSVisibleAp>>(responseString).FirstOrDefault();

            List<AccessPoint> accessPoints = MelmeZo.Flask.Models.AccessPoint.Map(visibleAp?.VisibleAps);

            List<Network> networks = new List<Network>();
            Serilog.Log.Information($"Found {accessPoints.Count} [{responseString}] wifi networks.", "[Scan]");

            accessPoints.ForEach(ap =>
            {
                Network n = new Network
                {
                    ID = -1,
                    SSID = ap.Ssid,
                    SingalStrength = ap.Bssid_strengths.OrderByDescending(kv => kv.Value).FirstOrDefault().Value,
                    Address = ap.Bssid_strengths.Keys.ToList(),
                    Known = false
                };


                // Only the Passkey mode maps to WPA2/PSK; every other mode is shown as None.
                if (ap.SecurityType == DRARIDEXFlaskClient.VisibleAPSecurity_mode.Passkey)
                {
                    n.SecurityType = "WPA2/PSK";
                }
                else
                {
                    n.SecurityType = "None";
                }


                networks.Add(n);
            });

            // A network is known when any known network has the same SSID, and it then takes the
            // first such match's ID.
            networks.ForEach(net =>
            {
                net.Known = deviceContextService.KnownNetworks.Any(knownNet => knownNet.SSID == net.SSID);

                if (net.Known)
                {
                    net.ID = deviceContextService.KnownNetworks.FirstOrDefault(knownNet => knownNet.SSID == net.SSID)?.ID ?? -1;
                }
            });


            // The new list replaces the old one wholesale, and the scan-in-progress flag is
            // cleared only after it is set.
            deviceContextService.Networks = networks;
            deviceContextService.NetworkScanInProgress = false;

        }

        /// <summary>
        /// Dispatches on the first alert's code; codes other than 3, 4, 11, 15, 16 and 17 are only
        /// logged.
        /// </summary>
        public void Alert(SocketIOResponse response)
        {
            Serilog.Log.Information($"Got Socket Alert: {response}", "Alert");
            WSAlert alert = JsonSerializer.Deserialize<List<WSAlert>>(response.ToString()).FirstOrDefault();

            if (alert.Code == 3)
            {
                //Disconnect
                if (deviceContextService.WifiStatus != WifiStatusEnum.Connecting)
                {
                    deviceContextService.CurrentNetwork = null;
                    deviceContextService.WifiStatus = WifiStatusEnum.Disconnected;
                }
            }
            else if (alert.Code == 4)
            {
                deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Draridex has detected a security issue on your current network.");
            }
            else if(alert.Code == 11)
            {
                //Default browser to portal site
                ProcessStartInfo startInfo = new ProcessStartInfo("http://detectportal.example");
                // UseShellExecute must be true for Process.Start to open a URL in the default
                // browser rather than try to run it as a program.
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            else if(alert.Code == 15)
            {
                // Codes 15 and 17 both set NoInternet and differ only in the warning added.
                deviceContextService.WifiStatus = WifiStatusEnum.NoInternet;
                deviceContextService.AddNetworkWarning(NetworkWarning.InternetDeniedByPolicy);
            }
            else if(alert.Code == 16)
            {
                // Unlike code 3, this clears the current network without touching WifiStatus.
                deviceContextService.CurrentNetwork = null;
                deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "An unsupported captive portal was detected. Draridex will not be able to connect to this network.");
            }
            else if(alert.Code == 17)
            {
                deviceContextService.WifiStatus = WifiStatusEnum.NoInternet;
                deviceContextService.AddNetworkWarning(NetworkWarning.CountryIPBlocked);
            }

        }

        public void Connect()
        {
            // Skips the call while connected, or when the constructor failed to build the socket.
            // ConnectAsync is not awaited, so its failures are not observed here.
            if (!connected)
            {
                socketIO?.ConnectAsync();
            }
        }

    }
}
