/*
 * Describes a warning by title, description and severity, and offers three ready-made warnings as
 * static instances, each with severity 1.
 */
namespace MelmeZo.Models
{
    public class NetworkWarning
    {
        /// <summary>
        /// Public fields with defaults, all three of which the constructor overwrites.
        /// </summary>
        public string Title = string.Empty;
        public string Description = string.Empty;
        public int Severity = 1;
        /// <summary>
        /// Values are stored as given, with no check on the severity's range.
        /// </summary>
        public NetworkWarning(string title, string description, int severity)
        {
            Title = title;
            Description = description;
            Severity = severity;
        }

        /// <summary>
        /// Each predefined warning is one shared object, so a change to its fields is seen by every
        /// reader.
        /// </summary>
        public static NetworkWarning CountryIPBlocked = new NetworkWarning(
            title: "Country IP Blocked",
            description: "You attempted to connect to an IP address that was blocked by your organization's security policy. Draridex has stopped this request.",
            severity: 1);

        public static NetworkWarning UnsupportedCaptivePortal = new NetworkWarning(
            title: "Unsupported Captive Portal",
            description: "The network you tried to connect to requires a captive portal which is not supported by your Draridex device. You will be unable to connect.",
            severity: 1);

        public static NetworkWarning InternetDeniedByPolicy = new NetworkWarning(
            title: "Internet Access Denied By Policy",
            description: "Internet access has been denied by a policy. If you believe this is in error, contact your administrator.",
            severity: 1);
    }
}
