namespace MelmeZo.ViewModels;

/// <summary>
/// Turns device notifications into toasts.
/// </summary>
public interface INotificationViewModel
{
}
