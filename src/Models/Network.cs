/*
 * Defines the application's network record and the static Map overloads that build it from
 * client-library networks, visible access points and the current connection. Saved networks come
 * out with an ID and their whitelisted addresses, scanned access points with their strongest
 * signal and a security label, and connections with a "forwarding" metadata entry. The overload
 * that takes a connection and a list looks the current BSSID up in networks that have already been
 * mapped, so that list has to be built first.
 */
using System.Collections.Generic;
using System.Linq;

using DRARIDEXFlaskClient;

using MelmeZo.Flask.Models;

namespace MelmeZo.Models;
public class Network
{
    /// <summary>
    /// The defaults of -1 here and -100 for strength remain whenever a Map overload does not set
    /// them.
    /// </summary>
    public int ID { get; set; } = -1;
    public string Name { get; set; } = string.Empty;
    public string SSID { get; set; } = string.Empty;
    public int SingalStrength { get; set; } = -100;
    public List<string> Address { get; set; } = new();
    public string SecurityType { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public Dictionary<string, string> Metadata { get; set; } = new();
    public bool Known { get; set; }

    public static Network Map(DRARIDEXFlaskClient.Network flaskNetwork)
    {
        return new Network
        {
            SSID = flaskNetwork.Ssid,
            ID = flaskNetwork.Network_id,
            Known = true,
            Address = flaskNetwork.Bssid_whitelist.ToList()
        };
    }

    public static List<Network> Map(List<AccessPoint> aps)
    {
        List<Network> networks = new();
        aps.ForEach(ap =>
        {
            // Takes the highest strength among the access point's BSSIDs; with strengths of -70
            // and -50 the network gets -50.
            var strengths = ap.Bssid_strengths.Select(kv => new Tuple<string, int>(kv.Key, kv.Value)).ToList().OrderByDescending(x => x.Item2).First();
            Network network = new() {
                SSID = ap.Ssid,
                Address = ap.Bssid_strengths.Select(kv => kv.Key).ToList(),
                SingalStrength = strengths.Item2,
            };
            
            // Only the Passkey mode is labelled "WPA2/PSK"; every other mode is reported as
            // "None".
            if(ap.SecurityType == VisibleAPSecurity_mode.Passkey)
            {
                network.SecurityType = "WPA2/PSK";
            }
            else
            {
                network.SecurityType = "None";
            }

            networks.Add(network);
        });
        return networks;
    }

    public static Network Map(Connection conn, List<Network> aps)
    {
        if(conn == null || conn.Bss == null)
        {
            return null;
        }

        // Matches on any address in a network's list, and when several networks share the BSSID
        // the first in list order wins; the returned copy reuses the matched network's Address
        // list instance instead of copying it.
        var net = aps.Where(ap => ap.Address.Contains(conn.Bss.Bssid)).FirstOrDefault();

        if(net == null)
        {
            return null;
        }

        else return new Network()
        {
            ID = net.ID,
            SSID = net.SSID,
            Address = net.Address,
            Known = net.Known,
            SecurityType = net.SecurityType,
            Name = net.SSID,
            SingalStrength = net.SingalStrength,
            Metadata = new()
            {
                { "forwarding", conn.Forwarding ? "true" : "false" }
            }
        };
    }

    /// <summary>
    /// Unlike the overload that takes a list, this reads the SSID and whitelist from the
    /// connection's own network and the strength from its BSS, with no lookup.
    /// </summary>
    public static Network Map(Connection conn)
    {
        return new Network() 
        {
            ID = conn.Network.Network_id,
            SSID = conn.Network.Ssid,
            Address = conn.Network.Bssid_whitelist.ToList(),
            Known = true,
            Name = conn.Network.Ssid,
            SingalStrength = conn.Bss.Signal_strength,
            Metadata = new()
            {
                { "forwarding", conn.Forwarding ? "true" : "false" }
            }
        }; 
    }

    /// <summary>
    /// Works like the single-network overload but leaves Known false and Name empty; a null list
    /// gives null.
    /// </summary>
    public static List<Network> Map(List<DRARIDEXFlaskClient.Network> networks)
    {
        if(networks == null)
        {
            return null;
        }

        List<Network> networksList = new();
        networks.ForEach(net =>
        {
            var network = new Network
            {
                ID = net.Network_id,
                SSID = net.Ssid,
                Address = net.Bssid_whitelist.ToList()
            };
            networksList.Add(network);
        });
        return networksList;
    }
}
