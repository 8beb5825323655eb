/*
 * Carries an authentication action with an optional user and password, either of which may be
 * null.
 */
using MelmeZo.Models;
using static MelmeZo.Models.User;

namespace MelmeZo.Events.EventArgs
{
    public class AuthenticationEventArgs
    {
        public User? User { get; set; }
        public string? Password { get; set; }
        public Config.AuthenticationAction Action { get; set; }
    }
}
