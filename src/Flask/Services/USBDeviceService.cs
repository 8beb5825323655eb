/*
 * Watches Windows device-change events through WMI and tracks whether the device is attached. The
 * constructor seeds the context's DevicePresent from CheckIfPresent, subscribes onEventArrived to
 * device-change notifications, sets the two callbacks to the connected and removed methods, and
 * only then starts the watcher. The service keeps its own DevicePresent flag beside the context's.
 */
using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Events.EventArgs;
using MelmeZo.Models;
using MelmeZo.Services;
using Hardcodet.Wpf.TaskbarNotification;
using System.Management;

namespace MelmeZo.Flask.Services
{
    partial class USBDeviceService : IUSBDeviceService
    {
        private readonly ManagementEventWatcher watcher;
        private readonly WqlEventQuery wqlEventQuery;
        private readonly EventArrivedEventHandler arrivedEventHandler;

        private readonly IDeviceContextService deviceContextService;
        public IUSBDeviceService.NewDeviceCallback NewDeviceMessage { get; set; }
        public IUSBDeviceService.DeviceRemovedCallback DeviceRemovedMessage { get; set; }
        public bool DevicePresent { get; private set; }

        public USBDeviceService(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;

            deviceContextService.DevicePresent = CheckIfPresent();

            // Matches every Win32_DeviceChangeEvent, not only this device's, with a one-second
            // WITHIN interval.
            wqlEventQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent");
            wqlEventQuery.WithinInterval = TimeSpan.FromSeconds(1);

            watcher = new ManagementEventWatcher(wqlEventQuery);
            arrivedEventHandler = new EventArrivedEventHandler(onEventArrived);
            watcher.EventArrived += arrivedEventHandler;

            NewDeviceMessage = DRARIDEXDeviceConnected;
            DeviceRemovedMessage = DRARIDEXDeviceDisconnected;

            watcher.Start();
        }

        ~USBDeviceService()
        {
            watcher.EventArrived -= arrivedEventHandler;
            watcher.Stop();
        }

        public void DRARIDEXDeviceConnected()
        {
            Serilog.Log.Information("USB DETECTED");
            // Set after the check below, so a newly seen device raises CheckSetup.
            if (!deviceContextService.DevicePresent && !DevicePresent) {
                deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.CheckSetup);
            }
            DevicePresent = true;
        }

        public async void DRARIDEXDeviceDisconnected()
        {
            // Only this service's flag is cleared; the context's DevicePresent is left as it was,
            // so the next arrival raises CheckSetup only if the context flag is also false.
            DevicePresent = false;
            Serilog.Log.Information("USB REMOVED");
        }
    }
}
