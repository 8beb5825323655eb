/*
 * Shows one Wi‑Fi network as a card and turns clicks and context‑menu choices into network events
 * on the device context service. The constructor stores the network and the service and then runs
 * Setup. Setup picks the icon from signal strength and highlights the card when its SSID matches
 * the current network. It also builds a menu: Forget for known networks, plus Disconnect or
 * Connect. Connecting sends the event directly for known or non‑WPA networks; other WPA networks
 * first ask for a password. Most actions then hide any open MenuWindow.
 */
using System.Windows;
using System.Windows.Controls;
using MelmeZo.Components;
using MelmeZo.Config;
using MelmeZo.Helpers;
using MelmeZo.Models;
using MelmeZo.Services;
using WPFUI.Common;

namespace MelmeZo.Components;

public partial class NetworkItem : UserControl
{
    /// <summary>
    /// The network this card stands for; Setup and every click handler read it at the time they
    /// run.
    /// </summary>
    public Network network;
    readonly IDeviceContextService deviceContextService;
    
    public NetworkItem(IDeviceContextService deviceContextService, Network network)
    {
        this.network = network;
        this.deviceContextService = deviceContextService;
        // InitializeComponent must run before Setup, because Setup writes to NetworkCard, which
        // exists only after the XAML is loaded.
        InitializeComponent();
        Setup();
    }

    public void Setup()
    {
        NetworkCard.Icon = GetWifiSymbol();
        NetworkCard.Content = network.SSID;
        // The current network is matched by SSID alone, so any entry sharing that SSID is also
        // treated as current.
        if (deviceContextService.CurrentNetwork is not null && 
            deviceContextService.CurrentNetwork.SSID == network.SSID)
        {
            NetworkCard.IconForeground = (System.Windows.Media.Brush)FindResource("DRARIDEXBrush");
        }
        else
        {
            // The theme is read once, so the icon color stays as it was when Setup ran.
            NetworkCard.IconForeground = WPFUI.Appearance.Theme.GetAppTheme() == WPFUI.Appearance.ThemeType.Dark
                ? System.Windows.Media.Brushes.White
                : System.Windows.Media.Brushes.Black;
        }
        NetworkCard.Padding = new System.Windows.Thickness(8);
        NetworkCard.Margin = new System.Windows.Thickness(0, 4, 0, 4);
        NetworkCard.Height = 40;

        ContextMenu networkContextMenu = new();

        MenuItem forgetItem = new();
        forgetItem.Header = "Forget";
        forgetItem.Icon = SymbolRegular.Delete24;
        forgetItem.Click += (sender, e) =>
        {
            deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Forget, network);
            // The null check skips hiding when no MenuWindow is returned.
            var menuWindow = WindowHelpers.IsWindowOpen<MenuWindow>();
            if (menuWindow is not null)
            {
                menuWindow.Hide();
            }
        };
        
        MenuItem disconnectItem = new();
        disconnectItem.Header = "Disconnect";
        disconnectItem.Icon = SymbolRegular.DismissCircle24;
        // Unlike the card click's Disconnect path, this menu item leaves the menu window open.
        disconnectItem.Click += (sender, e) =>
        {
            deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Disconnect, network);
        };

        MenuItem connectItem = new();
        connectItem.Header = "Connect";
        connectItem.Icon = SymbolRegular.Wifi124;
        connectItem.Click += (sender, e) =>
        {
            // Known is tested first, so a saved WPA network connects without a password prompt.
            // Contains is a case‑sensitive ordinal match, so only the exact text "WPA" selects the
            // password path.
            if (network.Known)
            {
                ConnectKnownOrInsecureNetwork();
            }
            else if (network.SecurityType.Contains("WPA"))
            {
                ConnectNewSecureNetwork();
            }
            else if (!network.SecurityType.Contains("WPA"))
            {
                ConnectKnownOrInsecureNetwork();
            }
        };

        // The menu holds at most two items: Forget for known networks, then either Disconnect or
        // Connect.
        if (network.Known)
        {
            networkContextMenu.Items.Add(forgetItem);
        }

        if (deviceContextService.CurrentNetwork is not null &&
            deviceContextService.CurrentNetwork.SSID == network.SSID)
        {
            networkContextMenu.Items.Add(disconnectItem);
        }
        else
        {
            networkContextMenu.Items.Add(connectItem);
        }

        NetworkCard.ContextMenu = networkContextMenu;

        // A click on the current network disconnects it; otherwise it takes the same three connect
        // branches as the Connect menu item.
        this.NetworkCard.Click += (sender, e) =>
        {   
            if (deviceContextService.CurrentNetwork is not null &&
                deviceContextService.CurrentNetwork.SSID == network.SSID)
            {
                this.Disconnect();
            }
            else if (network.Known)
            {
                ConnectKnownOrInsecureNetwork();
            }
            else if (network.SecurityType.Contains("WPA"))
            {
                ConnectNewSecureNetwork();
            }
            else if (!network.SecurityType.Contains("WPA"))
            {
                ConnectKnownOrInsecureNetwork();
            }
        };
    }


    /// <summary>
    /// The comparisons are strict and run from the strongest band down, for example -60 gives
    /// Wifi124, -70 gives Wifi224, -80 gives Wifi324 and -90 gives Wifi424. Exactly -65 falls to
    /// Wifi224.
    /// </summary>
    SymbolRegular GetWifiSymbol()
    {
        var signalStrength = network.SingalStrength;

        if (signalStrength > -65)
        {
            return SymbolRegular.Wifi124;
        }
        else if (signalStrength > -75)
        {
            return SymbolRegular.Wifi224;
        }
        else if (signalStrength > -85)
        {
            return SymbolRegular.Wifi324;
        }
        else
        {
            return SymbolRegular.Wifi424;
        }
    }

    /// <summary>
    /// The modal dialog blocks until it closes. Only a true result sends Connect with the typed
    /// password and false as the last argument. A false or null result sends nothing.
    /// </summary>
    public void ConnectNewSecureNetwork()
    {
        var dialog = new ConnectWifi(network);
        bool? result = dialog.ShowDialog();

        if (result == true)
        {
            deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Connect, network, dialog.PasswordControl.Password, false);
            var menuWindow = WindowHelpers.IsWindowOpen<MenuWindow>();
            if (menuWindow is not null)
            {
                menuWindow.Hide();
            }
        }
    }

    /// <summary>
    /// Sends Connect with no password, relying on the network being saved or open.
    /// </summary>
    public void ConnectKnownOrInsecureNetwork()
    {
        deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Connect, network);
            var menuWindow = WindowHelpers.IsWindowOpen<MenuWindow>();
            if (menuWindow is not null)
            {
                menuWindow.Hide();
            }
    }

    public void Disconnect()
    {
        deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Disconnect, network);
        var menuWindow = WindowHelpers.IsWindowOpen<MenuWindow>();
        if (menuWindow is not null)
        {
            menuWindow.Hide();
        }
    }
}
