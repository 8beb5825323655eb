/*
 * Runs a small Mica-styled window pinned to the bottom-right of the work area that shows device,
 * sign-in and Wi-Fi state, and hides whenever it loses focus. All state comes from the injected
 * IDeviceContextService. Configure picks which of the Activate, Sign In, Sign Out and Settings
 * buttons are visible, and UpdateNetworks rebuilds the WifiAPs list. Both are driven by the
 * service's state change event, which is subscribed at the end of the constructor once the
 * controls exist. Button handlers either open or reuse another window, or hand actions back to the
 * service by raising its authentication and network events.
 */
using CredentialManagement;

using Hardcodet.Wpf.TaskbarNotification;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WPFUI.Appearance;
using WPFUI.Controls;

using MelmeZo.Components;
using MelmeZo.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.Models;
using MelmeZo.Services;
using MelmeZo.Flask;

using MelmeZo.Helpers;

namespace MelmeZo
{
    public partial class MenuWindow : Window
    {
        /// <summary>
        /// Every button rule and list entry is read from this service; the window keeps no copy of
        /// the device state.
        /// </summary>
        private readonly IDeviceContextService deviceContextService;

        public MenuWindow(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            
            WPFUI.Appearance.Background.Apply(
                    this,
                    WPFUI.Appearance.BackgroundType.Mica,
                    true
                );

            InitializeComponent();
            InitializeUi();
            AdjustWindowPosition();
            // Configure runs before the state change handler is attached, so the buttons reflect
            // the state at construction; later changes reach the window only through
            // OnStateChanged.
            Configure();
            this.deviceContextService.StateChangeEvent.StateChangeHandler += OnStateChanged;
        }
        
        private void InitializeUi()
        {
            // The appearance watcher is started on Loaded, once the window has been shown, rather
            // than during construction.
            this.Loaded += (_sender, _args) =>
                WPFUI.Appearance.Watcher.Watch(
                    this,
                    WPFUI.Appearance.BackgroundType.Mica,
                    true,
                    true
                );
            
            this.VersionLabel.Text = $"Draridex Client {StringHelpers.GetApplicationVersion()}";
        }

        /// <summary>
        /// Hiding on deactivation makes clicking anywhere else dismiss the window; it is hidden
        /// rather than closed, so the same instance can be shown again.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Window.GetWindow(this).Hide();
        }

        private void Configure()
        {
            // Activation is checked first, so an unactivated device shows only the Activate button
            // even if a user object is present.
            if (!deviceContextService.IsActivated())
            {
                ConfigureNotActivated();
                return;
            }
            
            if (deviceContextService.User == null)
            {
                ConfigureSignedOut();
            }

            else
            {
                ConfigureSignedIn();
            }

        }

        private void ConfigureSignedIn()
        {
            SignInButton.Visibility = Visibility.Hidden;
            ActivateButton.Visibility = Visibility.Hidden;
            SignOutButton.Visibility = Visibility.Visible;
            SettingsButton.Visibility = Visibility.Visible;
        }

        private void ConfigureSignedOut()
        {
            SignInButton.Visibility = Visibility.Visible;
            // Signing in needs both a current network and a Connected Wi-Fi status; the same test
            // picks the label, so a disabled button also says why it is disabled.
            SignInButton.IsEnabled = deviceContextService.CurrentNetwork != null && deviceContextService.WifiStatus == WifiStatusEnum.Connected;
            SignInButton.Content = deviceContextService.CurrentNetwork != null && deviceContextService.WifiStatus == WifiStatusEnum.Connected ? "Sign In" : "Connect to a network to sign in";
            SignOutButton.Visibility = Visibility.Hidden;
            SettingsButton.Visibility = Visibility.Hidden;
            ActivateButton.Visibility = Visibility.Hidden;
        }

        private void ConfigureNotActivated()
        {
            ActivateButton.Visibility = Visibility.Visible;
            ActivateButton.IsEnabled = deviceContextService.CurrentNetwork != null && deviceContextService.WifiStatus == WifiStatusEnum.Connected;
            ActivateButton.Content = deviceContextService.CurrentNetwork != null && deviceContextService.WifiStatus == WifiStatusEnum.Connected ? "Activate Device" : "Connect to a network to activate";
            SignInButton.Visibility = Visibility.Hidden;
            SignOutButton.Visibility = Visibility.Hidden;
            SettingsButton.Visibility = Visibility.Hidden;
        }

        private void AdjustWindowPosition()
        {
            var screenArea = SystemParameters.WorkArea;
            // Places the window 12 units in from the bottom-right corner of the work area, which
            // excludes the taskbar. Example: a work area with Right 1920 and Bottom 1040 and a 360
            // by 600 window gives Left 1920 - 360 - 12 = 1548 and Top 1040 - 600 - 12 = 428. This
            // relies on Width and Height being explicit numbers at this point.
            double bottom = screenArea.Bottom - Height - 12;
            double right = screenArea.Right - Width - 12;

            Top = bottom;
            Left = right;
        }

        private void UpdateNetworks()
        {
            // The list is rebuilt from scratch on each call, so every header, card and network
            // item is recreated rather than updated.
            WifiAPs.Items.Clear();
            
            var titleWelcome = new TextBlock
            {
                FontSize = 18,
                FontWeight = FontWeights.DemiBold,
                Margin = new Thickness(0,0,0,4),
            };
            var subtitleWelcome = new TextBlock
            {
                FontSize = 12,
                Foreground = FindResource("TextFillColorSecondaryBrush") as Brush,
                Margin = new Thickness(0,0,0,8),
                TextWrapping = TextWrapping.Wrap,
            };
            // At most one of three header blocks appears: the activation prompt, the sign-in
            // prompt, or, for an activated and signed-in device, the warning cards when there are
            // any; warnings are therefore never shown before sign-in.
            if (!deviceContextService.IsActivated())
            {
                titleWelcome.Text = "Let's activate this device.";
                if (deviceContextService.CurrentNetwork != null)
                    subtitleWelcome.Text = $"You're connected to {deviceContextService.CurrentNetwork.Name}. You're ready to activate.";
                else
                    subtitleWelcome.Text = "Connect to a network below to get started.";

                WifiAPs.Items.Add(titleWelcome);
                WifiAPs.Items.Add(subtitleWelcome);
            }

            else if (!deviceContextService.IsAuthenticated())
            {
                titleWelcome.Text = "Sign in to Draridex.";
                if (deviceContextService.CurrentNetwork != null)
                    subtitleWelcome.Text = $"You're connected to {deviceContextService.CurrentNetwork.Name}. You're ready to sign in.";
                else
                    subtitleWelcome.Text = "Connect to a network below to sign in.";

                WifiAPs.Items.Add(titleWelcome);
                WifiAPs.Items.Add(subtitleWelcome);
            }

            else if (deviceContextService.NetworkWarnings.Count > 0)
            {
                this.WifiAPs.Items.Add(new TextBlock { Text = $"Warnings", FontSize = 14, FontWeight = FontWeights.DemiBold, Margin = new Thickness(0,8,0,8) });

                foreach (var warning in deviceContextService.NetworkWarnings)
                {
                    this.WifiAPs.Items.Add(new CardControl {
                        Title = warning.Title,
                        Subtitle = warning.Description,
                        BorderBrush = FindResource("PaletteAmberBrush") as Brush,
                        Icon = WPFUI.Common.SymbolRegular.Warning16,
                        IconForeground = FindResource("PaletteAmberBrush") as Brush,
                        Margin = new Thickness(0,0,0,8)
                    });
                }
            }

            // place known networks before the rest in the list
            IEnumerable<NetworkItem> networks = deviceContextService.Networks
                .OrderByDescending((net)=> net.SingalStrength)
                .Select((net) => new NetworkItem(deviceContextService, net));
            // The sorted query is lazy and the loop below enumerates it once, so each NetworkItem
            // is created once. The loop splits entries into three groups that keep the descending
            // signal order: the entry whose SSID matches the current network, known networks, and
            // the rest. Example: A (80, known), B (60, current) and C (40, unknown) give Connected
            // B, Known A, Available C. If several entries share the current SSID, the last and
            // weakest one is kept and the others land in no group.
            NetworkItem connectedNetwork = null;
            List<NetworkItem> knownNetworks = new List<NetworkItem>();
            List<NetworkItem> availableNetworks = new List<NetworkItem>();
            foreach (NetworkItem network in networks)
            {
                if (deviceContextService.CurrentNetwork != null && 
                    deviceContextService.CurrentNetwork.SSID == network.network.SSID)
                {
                    connectedNetwork = network;
                }
                else if (network.network.Known)
                {
                    knownNetworks.Add(network);
                }
                else
                {
                    availableNetworks.Add(network);
                }
            }

            // Each group header is added only when its group has entries, so an empty group leaves
            // no heading.
            if (connectedNetwork != null)
            {
                WifiAPs.Items.Add(new TextBlock { Text = "Connected", FontSize = 14, FontWeight = FontWeights.DemiBold, Margin = new Thickness(0,8,0,8) });
                WifiAPs.Items.Add(connectedNetwork);
            }

            if (knownNetworks.Count() > 0)
            {
                WifiAPs.Items.Add(new TextBlock { Text = "Known", FontSize = 14, FontWeight = FontWeights.DemiBold, Margin = new Thickness(0,8,0,8) });
                foreach (var net in knownNetworks) WifiAPs.Items.Add(net);
            }

            if (availableNetworks.Count > 0) { 
                WifiAPs.Items.Add(new TextBlock { Text = "Available", FontSize = 14, FontWeight = FontWeights.DemiBold, Margin = new Thickness(0,8,0,8) });
                foreach (var net in availableNetworks) WifiAPs.Items.Add(net);
            }

            // The link for joining an unlisted network is appended in every state, after all
            // groups.
            WifiAPs.Items.Add(new Hyperlink
            {
                Content = "Connect other network",
                Margin = new Thickness(0,8,0,8),
                Command = new DelegateCommand<object>
                {
                    CommandAction = (s) => HiddenNetwork_Click(),
                    CanExecuteFunc = () => true
                }
            });

            // The loading screen is swapped for the list on every rebuild, even when no networks
            // were found.
            WifiAPsContainer.Visibility = Visibility.Visible;
            WifiAPsLoadingScreen.Visibility = Visibility.Hidden;

            WifiAPs.InvalidateVisual();
            WifiAPs.InvalidateArrange();
             
            this.InvalidateArrange();
        }

        /// <summary>
        /// Configure runs for every kind of update, but the network list is rebuilt only for
        /// network, current network and warning updates; the constructor never calls
        /// UpdateNetworks, so the first such update is what first fills the list.
        /// </summary>
        private void OnStateChanged(object sender, StateChangeArgs args)
        {
            // Hiding does not end the handler; buttons and list are still refreshed, so they are
            // current when the window is shown again.
            if (!deviceContextService.DevicePresent)
            {
                this.Hide();
            }
            
            Configure();
            if (args.Updated == StateUpdate.Networks ||
                    args.Updated == StateUpdate.CurrentNetwork ||
                    args.Updated == StateUpdate.NetworkWarnings)
                UpdateNetworks();
        }

        /// <summary>
        /// An open Preferences window is reused: it is brought forward, set back to Normal from
        /// minimized or maximized, and made topmost. Otherwise a new one receives the shared
        /// service and becomes the application's MainWindow.
        /// </summary>
        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Window openWindow = WindowHelpers.IsWindowOpen<Preferences>();
            if (openWindow != null)
            {
                openWindow.Activate();
                openWindow.WindowState = WindowState.Normal;
                openWindow.Topmost = true;
            }
            else
            {
                Preferences preferencesWindow = new Preferences(deviceContextService);
                preferencesWindow.Name = "Preferences";
                Application.Current.MainWindow = preferencesWindow;
                Application.Current.MainWindow.Show();
            }
        }

        /// <summary>
        /// Sign-out is only requested through the service's authentication event; this handler
        /// changes no buttons, which update only when OnStateChanged next runs.
        /// </summary>
        private void SignOutButton_Click(object sender, RoutedEventArgs e)
        {
            deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.Deauthenticate);
            this.Hide();
        }

        /// <summary>
        /// Same reuse rule as Settings, except that an open login window is not set back to Normal;
        /// either way it becomes MainWindow.
        /// </summary>
        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            Window openWindow = WindowHelpers.IsWindowOpen<LoginUser>();
            if (openWindow != null)
            {
                Application.Current.MainWindow = openWindow;
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.Topmost = true;
            }
            else
            {
                var loginWindow = new LoginUser(deviceContextService);
                Application.Current.MainWindow = loginWindow;
                Application.Current.MainWindow.Show();
            }
        }

        /// <summary>
        /// Follows the sign-in pattern for the device activation window, passing it the same
        /// service.
        /// </summary>
        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            Window openWindow = WindowHelpers.IsWindowOpen<ActivateDevice>();
            if (openWindow != null)
            {
                Application.Current.MainWindow = openWindow;
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.Topmost = true;
            }
            else
            {
                var activateWindow = new ActivateDevice(deviceContextService);
                Application.Current.MainWindow = activateWindow;
                Application.Current.MainWindow.Show();
            }
        }

        private void HiddenNetwork_Click()
        {
            HiddenNetwork hiddenNetwork = new HiddenNetwork();
            var dialogResponse = hiddenNetwork.ShowDialog();
            // Only an explicit true from ShowDialog connects; false or null (cancelled or closed)
            // does nothing.
            if (dialogResponse == true)
            {
                var hiddenNetworkData = new Network()
                {
                    SSID = hiddenNetwork.NetworkName,
                    Address = hiddenNetwork.Address,
                    SecurityType = hiddenNetwork.Security
                };
                // The SecureString password is turned into a plain string for the ConnectHidden
                // event, which also receives the network's name, address, security type and
                // whether to save it.
                deviceContextService.NetworkEvent.CreateEvent(NetworkAction.ConnectHidden, hiddenNetworkData, SecurityHelpers.SecureStringToString(hiddenNetwork.Password), hiddenNetwork.SaveNetwork);
            }

        }
    }

}
