using System.Windows.Controls;
using MelmeZo.Components;
using MelmeZo.Config;
using MelmeZo.Models;
using MelmeZo.Services;

namespace MelmeZo.ViewModels.Impl
{
    /// <summary>
    /// A network as an entry of the Connect window's list: clicking it connects to the network.
    /// </summary>
    public class NetworkViewModel : INetworkViewModel
    {
        private readonly IDeviceContextService deviceContextService;

        public Network Network { get; set; } = new Network();
        public MenuItem MenuItem { get; } = new MenuItem();

        public NetworkViewModel(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            MenuItem.Click += (sender, e) => Connect();
        }

        public void UpdateMenuItem()
        {
            MenuItem.Header = Network.SSID;
        }

        /// <summary>
        /// The same rules as NetworkItem: a known or open network connects at once, and a new secured
        /// network asks for its password first.
        /// </summary>
        private void Connect()
        {
            if (Network.Known || !Network.SecurityType.Contains("WPA"))
            {
                deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Connect, Network);
                return;
            }

            var dialog = new ConnectWifi(Network);
            if (dialog.ShowDialog() == true)
            {
                deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Connect, Network, dialog.PasswordControl.Password, false);
            }
        }
    }
}
