/*
 * Carries a network action with an optional network, password and remember flag; unset ones stay
 * null.
 */
using MelmeZo.Config;
using MelmeZo.Models;

namespace MelmeZo.Events.EventArgs
{
    public class NetworkEventArgs
    {
        public Network? Network { get; set; }
        public bool? Remember { get; set; }
        public string? Password { get; set; }
        public NetworkAction Action { get; set; }
    }
}
