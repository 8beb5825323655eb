/*
 * Collapses scanned access point entries into one record per SSID, keeping each BSSID's signal
 * strength.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MelmeZo.Flask.Models
{
    public partial class AccessPoint
    {
        public string Ssid { get; set; } = string.Empty;

        public Dictionary<string, int> Bssid_strengths { get; set; } = new Dictionary<string, int>();
        public DRARIDEXFlaskClient.VisibleAPSecurity_mode SecurityType { get; set; }
    }

    public partial class AccessPoint
    {
        /// <summary>
        /// Null input gives an empty list. The first entry seen for an SSID creates its record and
        /// fixes its security type; later entries only add their BSSID and strength. Example:
        /// (Cafe, b1, -50) and (Cafe, b2, -70) give one Cafe with {b1: -50, b2: -70}. A repeated
        /// BSSID under one SSID makes Dictionary.Add throw.
        /// </summary>
        public static List<AccessPoint> Map(List<VisibleAP> visibleAPs)
        {
            if (visibleAPs == null)
            {
                return new List<AccessPoint>();
            }
            //Group visible aps by SSID
            Dictionary<String, AccessPoint> retAPs = new Dictionary<String, AccessPoint>();

            visibleAPs.ForEach(ap =>
            {
                if (retAPs.TryGetValue(ap.Ssid, out AccessPoint? retAP))
                {
                    retAP.Bssid_strengths.Add(ap.Bssid, ap.SignalStrength);
                }
                else
                {
                    AccessPoint access = new AccessPoint()
                    {
                        Ssid = ap.Ssid,
                        Bssid_strengths = new Dictionary<string, int> { { ap.Bssid, ap.SignalStrength } },
                        SecurityType = ap.SecurityMode == "passkey" ? DRARIDEXFlaskClient.VisibleAPSecurity_mode.Passkey : DRARIDEXFlaskClient.VisibleAPSecurity_mode.Open,
                    };
                    retAPs.Add(ap.Ssid, access);
                }
            });


            return retAPs.Values.ToList();
        }
    }
}
