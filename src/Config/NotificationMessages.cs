/*
 * Fixed user-facing status texts for signing in and out, registration, license activation, device
 * detection and autoconnect, plus four methods that build connection-status texts around a network
 * name.
 */
namespace MelmeZo.Config
{
    public static class NotificationMessages
    {
        public const string Authenticated = "Signed in successfully.";
        public const string Authenticating = "Signing in...";

        public const string Deauthenticated = "Signed out successfully.";
        public const string Deauthenticating = "Signing out...";

        public const string FailedAuthentication = "Unable to sign in. Ensure your credentials are correct.";
        public const string FailedDeauthentication = "Failed to sign out of your Draridex device.";
        public const string FailedAuthenticationWithCreds = "Sign in was not successful.";

        public const string UserRegistered = "Successfuly signed in to your Draridex Device";
        public const string FailedRegistration = "Unable to sign in to this Draridex device. Make sure your token is entered correctly.";

        public const string LicenseActivated = "Your Draridex device has been successfully activated.";
        public const string FailedLicenseActivation = "Activation has failed. Make sure your token is entered correctly.";

        public const string FailedCommunication = "Could not find a connected Draridex device.";
        public const string FailedAutoconnect = "Could not autoconnect to a known network.";

        /// <summary>
        /// The SSID is inserted exactly as given, with no quoting or escaping; for example
        /// Connecting("Home") yields "Device is trying to connect to Home." and a null SSID leaves
        /// an empty gap before the period.
        /// </summary>
        public static string Connecting(string ssid) => @$"Device is trying to connect to {ssid}.";
        public static string ConnectionFailed(string ssid) => @$"Device failed to connect to {ssid}.";
        public static string Disconnected(string ssid) => @$"Device has been disconnected from {ssid}.";
        public static string Connected(string ssid) => @$"Device has been connected to {ssid}.";

    }
}
