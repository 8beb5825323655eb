namespace MelmeZo.Flask.Config
{
    public class ApiPaths
    {
        /// <summary>
        /// Base address of the device's REST API. The relative paths below are appended to it.
        /// </summary>
        public const string DeviceURI = @"http://192.168.61.1/api/v1";
        public const string WebSocketURI = @"http://192.168.61.1/ws";
        /// <summary>
        /// Login and Logout share one path, so they differ only by HTTP method.
        /// </summary>
        public const string Login = "sessions/";
        public const string Logout = "sessions/";
        public const string FetchNetworks = "networks/";
        /// <summary>
        /// PHP script endpoints are paths relative to the base as well.
        /// </summary>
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
