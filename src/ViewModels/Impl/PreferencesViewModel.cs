/*
 * Exposes the device context service's known networks, license and users to a preferences view,
 * and turns each user action into an authentication or network event on that service. Initialize
 * asks for the user list and then a license check; the two reset methods also set the Wi-Fi status
 * to Unknown straight after raising their event.
 */
using System.Collections.Generic;
using System.Linq;
using MelmeZo.Config;
using MelmeZo.Helpers;
using MelmeZo.Models;
using MelmeZo.Services;

namespace MelmeZo.ViewModels.Impl;
internal class PreferencesViewModel : IPreferencesViewModel
{
    public IList<Network> KnownNetworks => deviceContextService.KnownNetworks;

    /// <summary>
    /// Built fresh on every read from the known networks, so callers get a new list each time.
    /// </summary>
    public IList<string> KnownSSIDs => deviceContextService.KnownNetworks.Select(network => network.SSID).ToList();

    public License License => deviceContextService.License;

    public IList<UserInfo> AllUsers => deviceContextService.AllUsers;

    private IDeviceContextService deviceContextService;

    public PreferencesViewModel(IDeviceContextService deviceContextService)
    {
        this.deviceContextService = deviceContextService;
    }

    public void DeleteLicense()
    {
        // Nothing is raised unless IsLicensed returns true.
        if (deviceContextService.IsLicensed())
        {
            deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.DeactivateLicense, null, null);
        }
    }

    public void ActivateLicense(string email, string token)
    {
        // A null license counts as not valid, so activation is requested when there is no license
        // or an invalid one.
        if (deviceContextService.License?.Valid != true)
        {
            deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.ActivateLicense, new User { UserName = email, AuthToken = token }, null);
        }
    }

    public void ForgetNetwork(string ssid)
    {
        // Only the SSID is filled in; the other Network fields keep their defaults.
        deviceContextService.NetworkEvent.CreateEvent(NetworkAction.Forget, new Network { SSID = ssid }, null, null);
    }

    public void DeleteUser(string id)
    {
        // The user ID is passed in the UserName field of the User object.
        deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.DeleteUser, new User { UserName = id }, null);
    }

    public void AutomaticReset()
    {
        deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.AutomaticReset, null, null);
        deviceContextService.WifiStatus = WifiStatusEnum.Unknown;
    }

    public void ManualReset(string token)
    {
        // The token goes in the event's third argument, not inside a User.
        deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.ManualReset, null, token);
        deviceContextService.WifiStatus = WifiStatusEnum.Unknown;
    }

    public void Initialize()
    {
        deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.ListUsers, null, null);
        deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.CheckLicense, null, null);
    }
}
