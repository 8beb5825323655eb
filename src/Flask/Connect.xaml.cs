using MelmeZo.Services;
using System.Windows.Controls;
using System.Windows;
using MelmeZo.Helpers;
using MelmeZo.Events.EventArgs;
using WPFUI.Appearance;
using MelmeZo.ViewModels.Impl;
using MelmeZo.Config;

namespace MelmeZo.Flask;

public partial class Connect : Window
{
  /// <summary>
  /// Lists networks and, once one is connected, hands over to activation or login.
  /// </summary>
  private readonly IDeviceContextService deviceContextService;

  /// <summary>
  /// Shows a placeholder item until the first Networks update replaces the list.
  /// </summary>
  public Connect(IDeviceContextService deviceContextService)
  {
    InitializeComponent();
    this.PositionToCenterScreen();
    InitializeUi();

    this.deviceContextService = deviceContextService;

    // Register state change handlers
    this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChanged;
    Closed += (_, _) => this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChanged;

    // Roll the WifiAPs with some loading content
    this.WifiAPs.Items.Add(new Label() { Content = "Scanning for networks..." });
  }

  /// <summary>
  /// The handler is also removed when the window closes or in OnStateChanged, so the object can be
  /// collected.
  /// </summary>
  ~Connect()
  {
    this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChanged;
  }

  private void InitializeUi()
  {
    Loaded += (sender, args) =>
    {
      Watcher.Watch(this, BackgroundType.Acrylic, true, false);
    };
  }

  /// <summary>
  /// Refreshes the network list and, once a network is connected, opens activation or login.
  /// </summary>
  private void OnStateChanged(object sender, StateChangeArgs args)
  {
    if (args.Updated != StateUpdate.Networks && args.Updated != StateUpdate.CurrentNetwork)
    {
      return;
    }
    else if (args.Updated == StateUpdate.Networks)
    {
      // Refresh during connect. Clear what we have
      this.WifiAPs.Items.Clear();

      // For each network, create a menu item and advertise it to the WifiAPs datacontext
      this.deviceContextService.Networks.ForEach((net) =>
      {
        // Each network gets its own view model, and its menu item becomes the list entry.
        var view = new NetworkViewModel(this.deviceContextService) { Network = net };
        view.UpdateMenuItem();
        this.WifiAPs.Items.Add(view.MenuItem);
      });

      this.WifiAPs.InvalidateVisual();
      this.WifiAPs.InvalidateArrange();
      this.InvalidateArrange();
    }

    // After a network is connected this window closes and the next step becomes the main window.
    if (args.Updated == StateUpdate.CurrentNetwork)
    {
      // Start state sync/auth process
      if (this.deviceContextService.CurrentNetwork != null)
      {
        // Check activation status
        if (this.deviceContextService.ActivatedState == ActivatedEnum.False)
        {
          // Close my self, this is an error
          Window.GetWindow(this).Close();

          // Roll ActivateDevice
          var activateWindow = new ActivateDevice(this.deviceContextService);
          // The new window is made the main window before this one is gone so the application
          // keeps a main window.
          Application.Current.MainWindow = activateWindow;
          Application.Current.MainWindow.Show();
        }
        else if (!this.deviceContextService.IsAuthenticated())
        {
          Window.GetWindow(this).Close();

          // Roll login window
          var loginWindow = new LoginUser(this.deviceContextService);
          Application.Current.MainWindow = loginWindow;
          // Shown modally, so the handler removal below waits until the login window closes.
          Application.Current.MainWindow.ShowDialog();
        }
      }

      // Unhooks after the first CurrentNetwork update, even when no network is set, so later
      // changes no longer reach this window.
      this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChanged;
    }
  }

  private void Hyperlink_Click(object sender, RoutedEventArgs e)
  {
    var hiddenNetwork = new HiddenNetwork();
    var dialogResponse = hiddenNetwork.ShowDialog();

    // Only an OK result starts the connection; cancel does nothing.
    if (dialogResponse.HasValue && dialogResponse.Value == true)
    {
      var network = new MelmeZo.Models.Network()
      {
        SSID = hiddenNetwork.NetworkName,
        Address = hiddenNetwork.Address,
        SecurityType = hiddenNetwork.Security
      };

      // The password is turned into a plain string only here, when passed on with the connect
      // request.
      this.deviceContextService.NetworkEvent.CreateEvent(
        NetworkAction.ConnectHidden,
        network,
        SecurityHelpers.SecureStringToString(hiddenNetwork.Password),
        hiddenNetwork.SaveNetwork
      );
    }
  }
}
