using System.Management;
using System.Net.NetworkInformation;
using MelmeZo.Flask.Config;

namespace MelmeZo.Flask.Services
{
    partial class USBDeviceService
    {
        /// <summary>
        /// The device is present when it answers a ping at its address.
        /// </summary>
        private bool CheckIfPresent()
        {
            try
            {
                using var ping = new Ping();
                return ping.Send(new Uri(ApiPaths.Device).Host, 1000).Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the device's presence with the presence last seen on every device change.
        /// </summary>
        private void onEventArrived(object sender, EventArrivedEventArgs e)
        {
            bool present = CheckIfPresent();
            if (present && !DevicePresent)
            {
                NewDeviceMessage();
            }
            else if (!present && DevicePresent)
            {
                DeviceRemovedMessage();
            }
        }
    }
}
