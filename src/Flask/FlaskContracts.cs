/*
 * Declares the JSON shapes exchanged with the device's API. Each property is pinned to its wire
 * name with JsonPropertyName, so the C# name can differ, as Action1 does for "action". Request
 * classes default their strings to empty, so an unset field is sent as "" rather than null. Answer
 * classes keep these defaults for any key the JSON lacks. Password, Last_login and Bss are the
 * members declared nullable.
 */
using System.Text.Json.Serialization;

namespace DRARIDEXFlaskClient;

public class LicenseRegisterRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = string.Empty;
    [JsonPropertyName("token")] public string Token { get; set; } = string.Empty;
    [JsonPropertyName("operating_system")] public string Operating_system { get; set; } = string.Empty;
    [JsonPropertyName("friendly_name")] public string Friendly_name { get; set; } = string.Empty;
    [JsonPropertyName("machine_name")] public string Machine_name { get; set; } = string.Empty;
    [JsonPropertyName("custom")] public string Custom { get; set; } = string.Empty;
}

public class LicenseEmailRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = string.Empty;
}

/// <summary>
/// A user's credentials: the answer to creating a user, and the body of signing in.
/// </summary>
public class Login
{
    /// <summary>
    /// A Guid serializes in the hyphenated 36-character form, the same shape the sign-in window
    /// requires before it enables its button.
    /// </summary>
    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("password")] public string Password { get; set; } = string.Empty;
}

public class Health
{
    [JsonPropertyName("licensed")] public bool Licensed { get; set; }
}

public class License
{
    [JsonPropertyName("licensed")] public bool Licensed { get; set; }
    [JsonPropertyName("trusted_name")] public string TrustedName { get; set; } = string.Empty;
    [JsonPropertyName("friendly_name")] public string FriendlyName { get; set; } = string.Empty;
}

public class User
{
    [JsonPropertyName("id")] public Guid Id { get; set; }
    [JsonPropertyName("machine_name")] public string Machine_name { get; set; } = string.Empty;
    [JsonPropertyName("operating_system")] public string Operating_system { get; set; } = string.Empty;
    /// <summary>
    /// System.Text.Json reads ISO 8601 text here; a value without an offset gives a DateTime of
    /// Kind Unspecified.
    /// </summary>
    [JsonPropertyName("created")] public DateTime Created { get; set; }
    /// <summary>
    /// JSON null reads as no value, as the session answer in the tests shows.
    /// </summary>
    [JsonPropertyName("last_login")] public DateTime? Last_login { get; set; }
}

public class UserCreation
{
    [JsonPropertyName("token")] public string Token { get; set; } = string.Empty;
    [JsonPropertyName("token_id")] public Guid Token_id { get; set; }
    [JsonPropertyName("machine_name")] public string Machine_name { get; set; } = string.Empty;
    [JsonPropertyName("operating_system")] public string Operating_system { get; set; } = string.Empty;
    [JsonPropertyName("custom")] public string Custom { get; set; } = string.Empty;
}

public class ManualPurgeRequest
{
    [JsonPropertyName("token")] public string Token { get; set; } = string.Empty;
}

public class Network
{
    [JsonPropertyName("network_id")] public int Network_id { get; set; }
    [JsonPropertyName("ssid")] public string Ssid { get; set; } = string.Empty;
    /// <summary>
    /// Starting with an empty list means a whitelist that is never set is sent as [] and read as
    /// empty when the key is absent.
    /// </summary>
    [JsonPropertyName("bssid_whitelist")] public ICollection<string> Bssid_whitelist { get; set; } = new List<string>();
}

public class NewNetwork
{
    [JsonPropertyName("ssid")] public string Ssid { get; set; } = string.Empty;
    /// <summary>
    /// Left null, this sends "password":null, unlike the other request strings, which default to
    /// empty.
    /// </summary>
    [JsonPropertyName("password")] public string? Password { get; set; }
    [JsonPropertyName("bssid_whitelist")] public ICollection<string> Bssid_whitelist { get; set; } = new List<string>();
    [JsonPropertyName("priority")] public int Priority { get; set; }
    [JsonPropertyName("hidden")] public bool Hidden { get; set; }
}

public class Connection
{
    /// <summary>
    /// Defaults to a new Network so the property is not null when the key is absent. Bss has no
    /// such default and stays null.
    /// </summary>
    [JsonPropertyName("network")] public Network Network { get; set; } = new();
    [JsonPropertyName("bss")] public Bss? Bss { get; set; }
    [JsonPropertyName("forwarding")] public bool Forwarding { get; set; }
}

public class Bss
{
    [JsonPropertyName("bssid")] public string Bssid { get; set; } = string.Empty;
    [JsonPropertyName("signal_strength")] public int Signal_strength { get; set; }
}

public class ConnectionRequest
{
    [JsonPropertyName("network_id")] public int Network_id { get; set; }
}

/// <summary>
/// A request for the device to act, such as "scan".
/// </summary>
public class Action
{
    /// <summary>
    /// C# forbids a member named like its enclosing class, so the property is Action1 while the
    /// attribute keeps the wire name "action".
    /// </summary>
    [JsonPropertyName("action")] public string Action1 { get; set; } = string.Empty;
}

/// <summary>
/// ModelTests expect AccessPoint.Map to turn the strings "passkey" and "open" into these values.
/// </summary>
public enum VisibleAPSecurity_mode
{
    Open,
    Passkey
}
