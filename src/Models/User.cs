/*
 * Holds a user name, an auth token and a device name, each empty by default.
 */
namespace MelmeZo.Models;

    public class User
    {
        public string UserName { get; set; } = string.Empty;
        public string AuthToken { get; set; } = string.Empty;
        public string DeviceName { get; set; } = string.Empty;
    }
