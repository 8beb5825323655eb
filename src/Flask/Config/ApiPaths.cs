/*
 * Holds the device's base address and the relative endpoint paths used to reach it.
 */
namespace MelmeZo.Flask.Config
{
    public class ApiPaths
    {
        /// <summary>
        /// The device's address: the environment variable DRARIDEX_DEVICE, or the device's own.
        /// </summary>
        public static readonly string Device = Environment.GetEnvironmentVariable("DRARIDEX_DEVICE") ?? @"http://192.168.61.1";
        /// <summary>
        /// Both URIs are built once, when the type is first initialized, from Device; changing the
        /// environment variable later does not change them. A Device value X gives X/api/v1 and
        /// X/ws.
        /// </summary>
        public static readonly string DeviceURI = Device + "/api/v1";
        public static readonly string WebSocketURI = Device + "/ws";
        /// <summary>
        /// Login and Logout hold the same path value, and all paths here are relative, with no
        /// leading slash.
        /// </summary>
        public const string Login = "sessions/";
        public const string Logout = "sessions/";
        public const string FetchNetworks = "networks/";
        public const string KnownNetworks = "data/wifiKnownlistdata.php";
        public const string ForgetNetwork = "data/wififorget.php";
        public const string ConnectToNetwork = "data/wificonnect.php";
        public const string ConnectToHiddenNetwork = "data/hidwificonnect.php";
        public const string Autoconnect = "data/wifiautoconnect.php";
        public const string DisconnectFromNetwork = "data/wifidisconnect.php";
        public const string UserConfig = "ajxUserConfig.php";
        public const string Info = "health/";
        public const string UserOK = "data/userok.php";
        public const string WebSocket = "ws";
        public const string ActivateLicense = "license/";
        public const string DeleteLicense = "data/deleteLicense.php";
        public const string FactoryReset = "ajxFacReset.php";
    }
}
