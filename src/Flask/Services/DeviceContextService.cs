/*
 * Holds the session state of an attached device (presence, scanned and known networks, current
 * connection, user, license, activation, wifi status and network warnings) and announces changes
 * through four event objects built on the constructor's dispatcher. Most setters store the value
 * first and then raise a StateChangeEvent naming the field, so listeners read the new value back
 * from the property. Some setters chain into others: losing the device clears networks, nulls
 * CurrentNetwork and removes warnings, and setting User to null also removes warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Models;
using MelmeZo.Services;

namespace MelmeZo.Flask.Services;

public class DeviceContextService : IDeviceContextService
{
    private List<Network> networks = new List<Network>();
    private List<Network> knownNetworks = new List<Network>();

    private List<UserInfo> allUsers = new List<UserInfo>();
    private List<NetworkWarning> networkWarnings = new List<NetworkWarning>();

    private Network currentConnection;
    private User user;
    private WifiStatusEnum wifiStatus;
    private ActivatedEnum activated;
    private License license;
    private bool devicePresent;
    private bool networkScanInProgress;

    public Network CurrentNetwork
    {
        get => currentConnection;
        set
        {
            // Decides the transition by comparing the stored old value with the new one. Null to
            // non-null may notify, but only when present, activated and authenticated, and it
            // always requests that system wifi be disabled. Otherwise, unless WifiStatus is
            // Connecting, clearing to null sets Disconnected. Switching between two non-null
            // networks only stores and raises the event.
            if (currentConnection == null && value != null)
            {
                if (DevicePresent && IsActivated() && IsAuthenticated())
                {
                    NotificationEvent.Notify(NotificationLevel.Application, "Connected securely to " + value.SSID);
                }

                NetworkEvent.CreateEvent(NetworkAction.DisableSystemWifi);
            }
            else if (WifiStatus != WifiStatusEnum.Connecting)
            {
                if (DevicePresent && currentConnection != null && value == null)
                {
                    NotificationEvent.Notify(NotificationLevel.Application,
                        "Disconnected from " + currentConnection.SSID);
                    WifiStatus = WifiStatusEnum.Disconnected;
                }
                else if (value == null)
                {
                    WifiStatus = WifiStatusEnum.Disconnected;
                }
            }

            // Stored only after the checks, because they read the old connection, including its
            // SSID for the disconnect message.
            currentConnection = value;
            StateChangeEvent.ChangeState(StateUpdate.CurrentNetwork);
        }
    }

    public License License
    {
        get => license;
        set
        {
            license = value;
            StateChangeEvent.ChangeState(StateUpdate.License);
        }
    }

    public User User
    {
        get => user;
        set
        {
            if (value == null)
            {
                RemoveAllNetworkWarnings();
            }

            user = value;
            StateChangeEvent.ChangeState(StateUpdate.User);
        }
    }

    public List<Network> Networks
    {
        get => networks;
        set
        {
            // Drops entries whose SSID contains either sequence. Value and every SSID must be
            // non-null, or the filter throws.
            networks = value.Where(net => !net.SSID.Contains("%00%00"))
                .Where(net => !net.SSID.Contains("\0\0\0")).ToList();
            if (knownNetworks != null)
            {
                // Each kept entry gets Known set by exact, case-sensitive SSID match against
                // knownNetworks. Only known entries have their ID overwritten; unknown ones keep
                // theirs.
                networks.ForEach(net =>
                {
                    net.Known = knownNetworks.Any(knownNet => knownNet.SSID == net.SSID);
                    if (net.Known)
                    {
                        net.ID = knownNetworks.FirstOrDefault(knownNet => knownNet.SSID == net.SSID)?.ID ?? -1;
                    }
                });
            }


            StateChangeEvent.ChangeState(StateUpdate.Networks);
        }
    }

    public List<NetworkWarning> NetworkWarnings => networkWarnings;

    public WifiStatusEnum WifiStatus
    {
        get => wifiStatus;
        set
        {
            wifiStatus = value;
            StateChangeEvent.ChangeState(StateUpdate.WifiStatus);
        }
    }

    public ActivatedEnum ActivatedState
    {
        get => activated;
        set
        {
            activated = value;
            StateChangeEvent.ChangeState(StateUpdate.IsActivated);
        }
    }

    public bool DevicePresent
    {
        get => devicePresent;
        set
        {
            // Acts only on a real true-to-false or false-to-true change, so repeating the same
            // value just re-raises DevicePresent.
            if (devicePresent && !value)
            {
                NotificationEvent.Notify(NotificationLevel.Application, "Your Draridex device is now disconnected.");
                // Clears the list in place rather than through the setter, so no Networks state
                // change is raised here.
                Networks.Clear();
                // devicePresent is still true at this point, so if a connection existed the setter
                // sends the disconnect message and sets Disconnected, unless WifiStatus is
                // Connecting.
                CurrentNetwork = null;
                NetworkEvent.CreateEvent(NetworkAction.EnableSystemWifi);
                RemoveAllNetworkWarnings();
            }
            else if (!devicePresent && value)
            {
                NotificationEvent.Notify(NotificationLevel.Application, "Draridex device detected...");
            }

            devicePresent = value;
            StateChangeEvent.ChangeState(StateUpdate.DevicePresent);
        }
    }

    public List<Network> KnownNetworks
    {
        get => knownNetworks;
        set
        {
            knownNetworks = value;
            StateChangeEvent.ChangeState(StateUpdate.KnownNetworks);
        }
    }

    public List<UserInfo> AllUsers
    {
        get => allUsers;
        set
        {
            allUsers = value;
            StateChangeEvent.ChangeState(StateUpdate.AllUsers);
        }
    }

    public bool NetworkScanInProgress
    {
        get => networkScanInProgress;
        set
        {
            networkScanInProgress = value;
            // Only a start raises an event. Setting false changes the field silently.
            if (value)
            {
                StateChangeEvent.ChangeState(StateUpdate.Networks);
            }
        }
    }

    public NetworkEvent NetworkEvent { get; private set; }
    public AuthenticationEvent AuthenticationEvent { get; private set; }
    public NotificationEvent NotificationEvent { get; private set; }
    public StateChangeEvent StateChangeEvent { get; private set; }

    public DeviceContextService(Dispatcher dispatcher)
    {
        NetworkEvent = new NetworkEvent(dispatcher);
        AuthenticationEvent = new AuthenticationEvent(dispatcher);
        NotificationEvent = new NotificationEvent(dispatcher);
        StateChangeEvent = new StateChangeEvent(dispatcher);
    }

    public void AddNetworkWarning(NetworkWarning warning)
    {
        NotificationEvent.Notify(NotificationLevel.Application, warning.Description);
        // Duplicates are detected by Title alone. The notification above is sent even when the
        // warning is a duplicate and not stored.
        if (networkWarnings.Where(warn => warn.Title == warning.Title).Count() == 0)
        {
            networkWarnings.Add(warning);
            StateChangeEvent.ChangeState(StateUpdate.NetworkWarnings);
        }
    }

    public void RemoveNetworkWarning(NetworkWarning warning)
    {
        // Matches with the list's own equality rather than by Title, unlike AddNetworkWarning.
        // Nothing is raised when the warning is absent.
        int index = networkWarnings.IndexOf(warning);
        if (index > -1)
        {
            networkWarnings.RemoveAt(index);
            StateChangeEvent.ChangeState(StateUpdate.NetworkWarnings);
        }
    }

    public void RemoveAllNetworkWarnings()
    {
        // Raises the change even when the list was already empty.
        networkWarnings.RemoveAll(el => true);
        StateChangeEvent.ChangeState(StateUpdate.NetworkWarnings);
    }

    public bool IsAuthenticated()
    {
        return User != null;
    }

    public bool IsLicensed()
    {
        // True only when a license exists and its Details hold the key "licensed" with exactly the
        // string "true" (case-sensitive).
        bool flag = license != null && license.Details.TryGetValue("licensed", out string val) && val == "true";
        return flag;
    }

    public bool IsConnected()
    {
        return currentConnection != null;
    }

    public bool HasInternet()
    {
        // Returns the same result as IsAuthenticated: a non-null User.
        return IsAuthenticated();
    }

    public bool IsActivated()
    {
        return activated == ActivatedEnum.True;
    }
}
