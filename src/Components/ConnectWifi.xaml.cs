using System.Windows;
using MelmeZo.Models;

namespace MelmeZo.Components;

/// <summary>
/// Asks for the password of a new secured network. ShowDialog returns true on Connect.
/// </summary>
public partial class ConnectWifi : Window
{
    public ConnectWifi(Network network)
    {
        InitializeComponent();
        HeaderLabel.Text = "Enter the password for " + network.SSID;
        Loaded += (sender, e) => PasswordControl.Focus();
    }

    private void OnConnect(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
