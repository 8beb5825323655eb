/*
 * String constants naming two state attributes as snake_case keys.
 */
namespace MelmeZo.Config
{
    public class StateAttributes
    {
        public const string ConnectingSSID = "connecting_ssid";
        public const string ConnectedStrength = "connected_strength";
    }
}
