// Stand-in for the WPF-UI 1.x package (namespace WPFUI.Appearance), which NuGet does not serve here.
// Theme switches the theme brushes of the ThemesDictionary; Background and Watcher stand for the
// Windows 11 window backdrop and leave the window as it is.
using System.Windows;
using System.Windows.Media;

namespace WPFUI.Appearance
{
    public enum ThemeType
    {
        Light,
        Dark
    }

    public enum BackgroundType
    {
        Mica,
        Acrylic
    }

    public static class Theme
    {
        public static void Apply(ThemeType themeType)
        {
            foreach (var dictionary in Application.Current.Resources.MergedDictionaries.OfType<ThemesDictionary>())
            {
                dictionary.Theme = themeType;
            }
        }

        public static ThemeType GetAppTheme()
        {
            return Application.Current?.Resources.MergedDictionaries.OfType<ThemesDictionary>().FirstOrDefault()?.Theme ?? ThemeType.Light;
        }
    }

    public static class Background
    {
        public static bool Apply(Window window, BackgroundType type, bool force = false)
        {
            return false;
        }
    }

    public static class Watcher
    {
        public static void Watch(Window window, BackgroundType type = BackgroundType.Mica, bool updateAccents = true, bool forceBackground = false)
        {
        }
    }

    /// <summary>
    /// The theme brushes that the views look up, in their light or dark values.
    /// </summary>
    public class ThemesDictionary : ResourceDictionary
    {
        private ThemeType theme;

        public ThemesDictionary()
        {
            Theme = ThemeType.Light;
        }

        public ThemeType Theme
        {
            get => theme;
            set
            {
                theme = value;
                bool dark = value == ThemeType.Dark;
                this["TextFillColorSecondaryBrush"] = new SolidColorBrush(dark ? Color.FromArgb(0xC5, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0x9E, 0, 0, 0));
                this["ControlFillColorDefaultBrush"] = new SolidColorBrush(dark ? Color.FromArgb(0x0F, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));
                this["PaletteAmberBrush"] = new SolidColorBrush(Color.FromRgb(0xFF, 0xC1, 0x07));
            }
        }
    }
}
