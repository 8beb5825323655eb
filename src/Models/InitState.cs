/*
 * Holds a registration flag and a token string that defaults to empty.
 */
namespace MelmeZo.Models;
    public class InitState
    {
        public bool Registered { get; set; }
        public string Token { get; set; } = string.Empty;
    }
