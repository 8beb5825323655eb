/*
 * Shared enums naming actions, states and update kinds. Their default value is Unknown for four of
 * them, None for StateUpdate and Application for NotificationLevel.
 */
namespace MelmeZo.Config;

public enum ActivatedEnum
{
    Unknown,
    True,
    False,
    InProgress
}


public enum AuthenticationAction
{
    Unknown,
    Authenticate,
    Deauthenticate,
    Autoauthenticate,
    CheckLicense,
    ActivateLicense,
    DeactivateLicense,
    CheckSetup,
    RegisterUser,
    ListUsers,
    DeleteUser,
    AutomaticReset,
    ManualReset
}

/// <summary>
/// NetworkItem sends Connect, Disconnect and Forget as event actions.
/// </summary>
public enum NetworkAction
{
    Unknown,
    GetCurrent,
    Connect,
    ConnectHidden,
    Disconnect,
    List,
    ListKnown,
    Forget,
    Autoconnect,
    EnableSystemWifi,
    DisableSystemWifi
}



/// <summary>
/// Members take values 0 to 5 in the order listed, so numeric comparisons follow this order.
/// </summary>
public enum NotificationLevel
{   
    Application,
    Info,
    Debug,
    Warning,
    Exception,
    Error
}

public enum StateUpdate
{
    None,
    Networks,
    User,
    AllUsers,
    IsActivated,
    License,
    DevicePresent,
    InternetPresent,
    WifiStatus,
    CurrentNetwork,
    KnownNetworks,
    NetworkWarnings,
    Error
}


public enum WifiStatusEnum
{
    Unknown,
    Connecting,
    Connected,
    NoInternet,
    Disconnected
}
