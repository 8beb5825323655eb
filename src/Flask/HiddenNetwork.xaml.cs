using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Flask;

/// <summary>
/// Asks for a network that is not broadcast. ShowDialog returns true on Connect.
/// </summary>
public partial class HiddenNetwork : Window
{
  public HiddenNetwork()
  {
    InitializeComponent();
  }

  public string NetworkName => NameField.Text.Trim();

  /// <summary>
  /// The BSSIDs typed; empty when none were.
  /// </summary>
  public List<string> Address => AddressField.Text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

  /// <summary>
  /// "None" or "WPA2/PSK", as the network models write it.
  /// </summary>
  public string Security => (string)((ComboBoxItem)SecurityField.SelectedItem).Content;

  public SecureString Password => PasswordField.SecurePassword;

  public bool SaveNetwork => SaveNetworkCheckbox.IsChecked == true;

  /// <summary>
  /// Connect needs a name, and a password for a secured network.
  /// </summary>
  private void Field_Changed(object sender, RoutedEventArgs e)
  {
    if (ConnectButton == null)
    {
      return;
    }

    bool secured = Security != "None";
    PasswordContainer.Visibility = secured ? Visibility.Visible : Visibility.Collapsed;
    ConnectButton.IsEnabled = NetworkName.Length > 0 && (!secured || PasswordField.Password.Length > 0);
  }

  private void OnConnect(object sender, RoutedEventArgs e)
  {
    DialogResult = true;
  }

  private void OnCancel(object sender, RoutedEventArgs e)
  {
    DialogResult = false;
  }
}
