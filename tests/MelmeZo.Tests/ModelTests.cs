/*
 * Checks the app's own Network and AccessPoint models built from the client's contract objects,
 * the socket payload shapes as plain System.Text.Json reads them, and a LastCheckConverter round
 * trip. In this file Network means the app's model, and the client's contract is written in full.
 * Network.Map has three forms: one connection, a list of saved networks, and a connection matched
 * against scanned networks by BSSID.
 */
using System.Text.Json;
using DRARIDEXFlaskClient;
using MelmeZo.Flask.Models;
using Network = MelmeZo.Models.Network;

namespace MelmeZo.Tests;

/// <summary>
/// The models as the services fill them from the device's answers and socket payloads.
/// </summary>
public class ModelTests
{
    /// <summary>
    /// Builds a connection to saved network 3, "Home", whose current BSS is the given BSSID, with
    /// signal -61 and forwarding on.
    /// </summary>
    private static Connection ConnectionTo(string bssid) => new Connection
    {
        Network = new DRARIDEXFlaskClient.Network { Network_id = 3, Ssid = "Home", Bssid_whitelist = new List<string> { "aa:bb" } },
        Bss = new Bss { Bssid = bssid, Signal_strength = -61 },
        Forwarding = true,
    };

    [Fact]
    public void MapsTheDevicesConnection()
    {
        Network network = Network.Map(ConnectionTo("aa:bb"));

        // Map copies the SSID into Name as well, marks the network Known and records forwarding in
        // Metadata as the string "true".
        Assert.Equal((3, "Home", "Home", -61, true, "true"), (network.ID, network.SSID, network.Name, network.SingalStrength, network.Known, network.Metadata["forwarding"]));
        Assert.Equal(new List<string> { "aa:bb" }, network.Address);
    }

    [Fact]
    public void MapsSavedNetworksAndNullToNull()
    {
        var saved = Network.Map(new List<DRARIDEXFlaskClient.Network> { new() { Network_id = 5, Ssid = "Office", Bssid_whitelist = new List<string> { "cc:dd" } } });

        var network = Assert.Single(saved);
        Assert.Equal((5, "Office", "cc:dd"), (network.ID, network.SSID, string.Join(" ", network.Address)));
        // A null list maps to null, not to an empty list.
        Assert.Null(Network.Map((List<DRARIDEXFlaskClient.Network>)null!));
    }

    [Fact]
    public void MatchesAConnectionToScannedNetworksByBssid()
    {
        var scanned = new List<Network>
        {
            new() { ID = -1, SSID = "Cafe", Address = new() { "11:11" }, SecurityType = "None" },
            new() { ID = 3, SSID = "Home", Address = new() { "aa:bb", "aa:bc" }, SecurityType = "WPA2/PSK", Known = true, SingalStrength = -55 },
        };

        // "aa:bc" is the second address of the scanned "Home", so the match returns that scanned
        // entry. Its security type and its -55 signal win over the connection's -61, while
        // forwarding still comes from the connection.
        Network matched = Network.Map(ConnectionTo("aa:bc"), scanned);

        Assert.Equal((3, "Home", "Home", "WPA2/PSK", -55, "true"), (matched.ID, matched.SSID, matched.Name, matched.SecurityType, matched.SingalStrength, matched.Metadata["forwarding"]));
        // An unknown BSSID, or a connection with no Bss, gives null instead of throwing.
        Assert.Null(Network.Map(ConnectionTo("ff:ff"), scanned));
        Assert.Null(Network.Map(new Connection { Bss = null }, scanned));
    }

    [Fact]
    public void GroupsAccessPointsBySsid()
    {
        var rows = new List<VisibleAP>
        {
            new() { Ssid = "Home", Bssid = "aa:bb", SignalStrength = -70, SecurityMode = "passkey" },
            new() { Ssid = "Cafe", Bssid = "11:11", SignalStrength = -80, SecurityMode = "open" },
            new() { Ssid = "Home", Bssid = "aa:bc", SignalStrength = -50, SecurityMode = "passkey" },
        };

        var aps = AccessPoint.Map(rows);

        // Groups keep the order in which each SSID first appears, so Home comes before Cafe even
        // though Cafe's row sits between Home's two rows.
        Assert.Equal(new[] { "Home", "Cafe" }, aps.Select(ap => ap.Ssid));
        // Each BSSID keeps its own reading in Bssid_strengths, so Home's -70 and -50 are not
        // merged.
        Assert.Equal(new Dictionary<string, int> { { "aa:bb", -70 }, { "aa:bc", -50 } }, aps[0].Bssid_strengths);
        Assert.Equal((VisibleAPSecurity_mode.Passkey, VisibleAPSecurity_mode.Open), (aps[0].SecurityType, aps[1].SecurityType));
        // A null list gives an empty result here, unlike Network.Map, which gives null.
        Assert.Empty(AccessPoint.Map(null!));
    }

    [Fact]
    public void ReadsTheSocketPayloadsAsSocketIOServiceDoes()
    {
        // Socket payloads arrive as JSON arrays, so each is read as a list and its first element
        // taken.
        var connection = JsonSerializer.Deserialize<List<Connection>>("""[{"network":{"network_id":3,"ssid":"Home","bssid_whitelist":["aa:bb"]},"bss":{"bssid":"aa:bb","signal_strength":-61},"forwarding":false}]""")!.First();
        Assert.Equal((3, "aa:bb", false), (connection.Network.Network_id, connection.Bss!.Bssid, connection.Forwarding));

        var scan = JsonSerializer.Deserialize<List<WSVisibleAp>>("""[{"timestamp":"2026-12-14T10:00:00","visible_aps":[{"ssid":"Home","bssid":"aa:bb","signal_strength":-58,"security_mode":"passkey"}]}]""")!.First();
        var ap = Assert.Single(scan.VisibleAps);
        Assert.Equal(("Home", "aa:bb", -58, "passkey"), (ap.Ssid, ap.Bssid, ap.SignalStrength, ap.SecurityMode));

        var alert = JsonSerializer.Deserialize<List<WSAlert>>("""[{"code":15,"timestamp":"2026-12-14T10:00:00","message":"denied"}]""")!.First();
        Assert.Equal((15, "denied"), (alert.Code, alert.Message));
    }

    [Fact]
    public void LastCheckConverterReadsBackWhatItWrites()
    {
        var options = new JsonSerializerOptions { Converters = { new MelmeZo.Helpers.LastCheckConverter() } };

        // Serializing and then deserializing must return the same value; what the number stands
        // for is not checked.
        Assert.Equal(1734170400u, JsonSerializer.Deserialize<uint>(JsonSerializer.Serialize(1734170400u, options), options));
    }
}
