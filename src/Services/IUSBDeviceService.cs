/*
 * Reports whether a USB device is present and holds one callback each for arrival and removal.
 */
namespace MelmeZo.Services;

public interface IUSBDeviceService
{
    delegate void NewDeviceCallback();
    delegate void DeviceRemovedCallback();

    NewDeviceCallback NewDeviceMessage { get; set; }
    DeviceRemovedCallback DeviceRemovedMessage { get; set; }
    bool DevicePresent { get; }
}
