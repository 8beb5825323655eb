// Stand-in for the WPF-UI 1.x package (namespace WPFUI.Common), which NuGet does not serve here:
// only the members that the MelmeZo client calls.
using System.Windows;
using WPFUI.Controls;
using WPFUI.Controls.Interfaces;

namespace WPFUI.Common
{
    /// <summary>
    /// The Fluent symbols the client names. Glyphs are art, so the stand-in draws them blank.
    /// </summary>
    public enum SymbolRegular
    {
        CheckmarkCircle24,
        Delete24,
        DismissCircle24,
        GlobeSearch24,
        Person24,
        Warning16,
        Wifi124,
        Wifi224,
        Wifi324,
        Wifi424
    }

    public enum Appearance
    {
        Primary,
        Secondary
    }

    public delegate void RoutedNavigationEvent(INavigation sender, RoutedNavigationEventArgs e);

    public class RoutedNavigationEventArgs : RoutedEventArgs
    {
        public RoutedNavigationEventArgs(NavigationItem currentPage)
        {
            CurrentPage = currentPage;
        }

        /// <summary>
        /// The item navigated to; its Instance is the page shown.
        /// </summary>
        public NavigationItem CurrentPage { get; }
    }
}
