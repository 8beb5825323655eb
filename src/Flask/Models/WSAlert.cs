/*
 * One alert pushed over the socket: a numeric code that SocketIOService.Alert dispatches on, a
 * timestamp string and a message.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace MelmeZo.Flask.Models
{
    internal class WSAlert
    {
        [JsonPropertyName("code")]
        public int Code {  get; set; }

        [JsonPropertyName("timestamp")]
        public string Timestamp { get; set; } = string.Empty;

        [JsonPropertyName("message")]
        public string Message { get; set; } = string.Empty;
    }
}
