using System;
using System.Linq;
using System.Windows;

namespace MelmeZo.Helpers;

/// <summary>
/// Window lookups read Application.Current.Windows, so they must run on the UI thread.
/// </summary>
public static class WindowHelpers
{
  /// <summary>
  /// With an empty name the first open window of type T is returned; otherwise the name must match
  /// exactly, case included.
  /// </summary>
  public static T? GetOpenWindow<T>(string name = "") where T : Window
  {
    return !String.IsNullOrEmpty(name) ? Application.Current.Windows.OfType<T>().Where(w => w.Name.Equals(name)).FirstOrDefault() : Application.Current.Windows.OfType<T>().FirstOrDefault();
  }

  public static bool IsWindowOpen<T>(string name = "") where T : Window
  {
    return !String.IsNullOrEmpty(name) ? Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name)) : Application.Current.Windows.OfType<T>().Any();
  }

  /// <summary>
  /// Same check as the named overload but returns the window; null when none of type T is open.
  /// </summary>
  public static Window? IsWindowOpen<T>() where T : Window
  {
    try
    {
      return Application.Current.Windows.OfType<T>().First();
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// Uses Width and Height, so the result is NaN if either is left to auto-size.
  /// </summary>
  public static Point CenterPoint(this Window window)
  {
    double centerX = window.Left + (window.Width / 2);
    double centerY = window.Top + (window.Height / 2);

    Point windowCenter = new Point(centerX, centerY);

    return windowCenter;
  }

  /// <summary>
  /// Centers within the work area's size without adding its Left or Top, so a work area not
  /// starting at 0,0 shifts the result.
  /// </summary>
  public static void PositionToCenterScreen(this Window window)
  {
    Rect workArea = SystemParameters.WorkArea;

    double centerScreenLeft = workArea.Width / 2;
    double centerScreenTop = workArea.Height / 2;

    double left = centerScreenLeft - (window.Width / 2);
    double top = centerScreenTop - (window.Height / 2);

    window.Left = left;
    window.Top = top;
  }

  /// <summary>
  /// The name of the operating system as a person knows it, such as "Windows 11 (10.0.22631.0)".
  /// </summary>
  public static string FriendlyName(OperatingSystem os)
  {
    if (os.Platform != PlatformID.Win32NT)
    {
      return os.VersionString;
    }

    // Windows 11 kept the version number 10.0 and is told apart by its build, 22000 or later.
    string name = os.Version.Build >= 22000 ? "Windows 11" : "Windows 10";
    return name + " (" + os.Version + ")";
  }

  public static void CloseAllWindows()
  {
    // Closing windows may change Application.Current.Windows while it is being iterated.
    foreach (Window window in Application.Current.Windows)
    {
      window.Close();
    }
  }
}
