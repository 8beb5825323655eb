/*
 * One scan_result socket payload: a timestamp string and the list of visible access points, empty
 * when absent.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace MelmeZo.Flask.Models
{
    public class WSVisibleAp
    {
        [JsonPropertyName("timestamp")]
        public string Timestamp { get; set; } = string.Empty;

        [JsonPropertyName("visible_aps")]
        public List<VisibleAP> VisibleAps { get; set; } = new List<VisibleAP>();
    }
}
