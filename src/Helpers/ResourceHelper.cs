/*
 * Extension methods that look up application resources by key with TryFindResource, which gives
 * null for a missing key, so FindColor and FindStyle return null rather than throwing.
 */
using System.Windows;
using System.Windows.Media;

namespace MelmeZo.Helpers;
internal static class ResourceHelper
{
    internal static Color? FindColor(this Application app, string resourceName)
    {
        return (Color?)app.TryFindResource(resourceName);
    }

    internal static Style FindStyle(this Application app, string resourceName)
    {
        return (Style)app.TryFindResource(resourceName);
    }

    internal static Hardcodet.Wpf.TaskbarNotification.TaskbarIcon GetIcon(this Application app)
    {
        return (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)app.TryFindResource("DraridexIcon");
    }
}
