/*
 * Exposes known networks, the license and users for the preferences pages, plus actions that
 * remove them or reset the device.
 */
using MelmeZo.Models;

namespace MelmeZo.ViewModels;

public interface IPreferencesViewModel
{
    IList<Network> KnownNetworks { get; }
    License License { get; }
    IList<UserInfo> AllUsers { get; }
    void Initialize();
    void DeleteLicense();
    void ForgetNetwork(string ssid);
    void DeleteUser(string id);
    void AutomaticReset();
    void ManualReset(string token);
}
