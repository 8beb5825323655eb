/*
 * One scanned access point as sent by the device, bound to snake_case JSON names through
 * System.Text.Json attributes.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace MelmeZo.Flask.Models
{
    public partial class VisibleAP
    {
        [JsonPropertyName("ssid")]
        public string Ssid { get; set; } = string.Empty;

        [JsonPropertyName("bssid")]
        public string Bssid { get; set; } = string.Empty;

        /// <summary>
        /// A missing signal_strength keeps the default of -90.
        /// </summary>
        [JsonPropertyName("signal_strength")]
        public int SignalStrength { get; set; } = -90;

        [JsonPropertyName("security_mode")]
        public string SecurityMode { get; set; } = string.Empty;
    }
}
