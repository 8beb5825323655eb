using System.Windows.Controls;

namespace MelmeZo.ViewModels;

public interface IMenuViewModel
{
    /// <summary>
    /// The tray icon's context menu.
    /// </summary>
    ContextMenu Menu { get; }
}
