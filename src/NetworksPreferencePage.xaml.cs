/*
 * Lists the view model's known networks as cards, each with a Forget button, and forgets a network
 * after the user confirms. The constructor takes the view model from DataContext and builds the
 * list once. UpdateNetworkList is public and clears and rebuilds all cards each time it runs. Each
 * button carries its network's SSID in Tag, which ForgetNetwork reads back to know which network
 * to drop.
 */
using System.Windows;
using System.Windows.Controls;

using System.Collections.Generic;
using System.Linq;

using WPFUI.Appearance;
using WPFUI.Controls;
using WPFUI.Common;

using MelmeZo.Components;

using MelmeZo.Config;
using MelmeZo.Models;

using MelmeZo.ViewModels;

using MelmeZo.Helpers;

namespace MelmeZo
{
    public partial class NetworksPreferencePage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Stays null when the page is built without a DataContext; UpdateNetworkList and
        /// ForgetNetwork both need it set.
        /// </summary>
        private IPreferencesViewModel preferencesViewModel;

        public void UpdateNetworkList()
        {
            NetworkListView.Children.Clear();
            // ToList copies the known networks first, so the cards reflect the collection as it
            // was at this call.
            preferencesViewModel.KnownNetworks.ToList().ForEach(network =>
            {
                var button = new WPFUI.Controls.Button()
                {
                    Content = "Forget",
                    Appearance = WPFUI.Common.Appearance.Secondary,
                    Foreground = System.Windows.Media.Brushes.Red,
                    Tag = network.SSID,
                };
                button.Click += ForgetNetwork;

                NetworkListView.Children.Add(new CardControl()
                {
                    Title = network.SSID,
                    Icon = SymbolRegular.Wifi124,
                    Subtitle = network.Address.Count > 0 ? network.Address[0] : "" ,
                    Margin = new Thickness(0,0,0,12),
                    Content = button
                });
            });
        }

        private void ForgetNetwork(object sender, RoutedEventArgs e)
        {
            Point windowCenter = WindowHelpers.CenterPoint(Window.GetWindow(this));
            ReusableDialog dialog = new ReusableDialog(windowCenter.X, windowCenter.Y);
            dialog
                .SetHeader("Forget Network")
                .SetSubheader("Are you sure you want to forget this network?")
                .SetConfirmButtonTitle("Forget")
                .SetCancelButtonTitle("Cancel");

            // Confirmation comes before the sender is examined; a non-string or null Tag then does
            // nothing, and the page does not rebuild its list after forgetting.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                if (sender is WPFUI.Controls.Button button)
                {
                    string ssid = button.Tag as string;
                    if (ssid != null)
                        preferencesViewModel.ForgetNetwork(ssid);
                }
            }
        }

        public NetworksPreferencePage()
        {
            InitializeComponent();

            // With no DataContext the page stays empty and the view model field stays null.
            if (DataContext is null) return;

            preferencesViewModel = (IPreferencesViewModel)DataContext;
            UpdateNetworkList();
        }
    }

}
