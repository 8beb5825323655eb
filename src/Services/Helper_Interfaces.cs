/*
 * Service contracts for authentication, autoconnect and the device API. The device API methods
 * report outcomes as a bool, or as a tuple of a success flag with a nullable payload or a message.
 * The authentication service declares the higher‑level user and license operations.
 */
using MelmeZo.Models;

namespace MelmeZo.Services;

public interface IAuthenticationService
{
    Task<bool> Authenticate(string login, string password);
    Task<bool> AuthenticateWithCredentials();
    Task Deauthenticate();
    Task RegisterUser(string username, string password, string nickname);
    /// <summary>
    /// License is nullable, so callers check it together with Result.
    /// </summary>
    Task<(bool Result, License? License)> GetDeviceLicense();
    Task<bool>DeleteLicense();
    Task<bool> ActivateLicense(string email, string token, string nickname);
    Task<bool> CheckSetup();
    Task<List<UserInfo>> GetUsers();
    Task DeleteUser(string username); 
}


public interface IAutoconnectService
{
    Task<bool> Autoconnect();
}

public interface IDeviceApiService
{
    Task<List<Network>> GetCurrentNetworks();
    Task<List<Network>> GetKnownNetworks();
    /// <summary>
    /// Known networks are forgotten by integer id, while connecting takes a Network.
    /// </summary>
    Task<bool> ForgetKnownNetwork(int id);
    Task<bool> ConnectToNetwork(Network network, string password, bool remember);
    Task<bool> ConnectToHiddenNetwork(Network network, string password, bool remember);
    Task<bool> Disconnect();
    Task<bool> Autoconnect(Network network);
    Task<(bool Success, User? User)> Login(string userName, string pass);
    Task<bool> Logout();
    Task<bool> VerifyToken();
    /// <summary>
    /// This takes an email and a code, whereas the authentication service's ActivateLicense also
    /// takes a nickname.
    /// </summary>
    Task<bool> ActivateLicense(string email, string acitivationCode);
    Task<bool> DeleteLicense(string subLicense);
    Task<(bool Success, License? License)> GetDeviceLicense();
    Task<(bool Success, string Message)> CheckSetup();
    Task<bool> FactoryReset(string resetToken);
    Task<bool> FlushDeviceData();
    Task<(bool Success, string Message)>CreateUser(string username, string password);
}
