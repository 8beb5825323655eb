namespace MelmeZo.ViewModels;

/// <summary>
/// Keeps the tray icon's image in step with the device state.
/// </summary>
public interface IIconViewModel
{
}
