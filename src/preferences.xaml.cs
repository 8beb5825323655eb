/*
 * Settings window that hosts several preference pages behind a navigation control and keeps them
 * in step with the device context service. When it loads, it opens one of two navigation items
 * depending on whether the user is signed in; when signed out, it also hides the license, users
 * and networks items. As pages are navigated to, their instances are kept in fields so state
 * change events can refresh the matching page. The window closes itself as soon as the device is
 * no longer present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelmeZo.Components;
using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Events.EventArgs;
using MelmeZo.Helpers;
using MelmeZo.ViewModels;
using MelmeZo.ViewModels.Impl;
using WPFUI.Appearance;
using WPFUI.Controls;
using WPFUI.Controls.Interfaces;
using Button = WPFUI.Controls.Button;
using Window = System.Windows.Window;
using MelmeZo.Services;

namespace MelmeZo
{
    /// <summary>
    /// Interaction logic for preferences.xaml
    /// </summary>
    public partial class Preferences : System.Windows.Window
    {
        private NetworksPreferencePage? networksPreferencePage;
        private UsersPreferencePage? usersPreferencePage;
        private LicensePreferencePage? licensePreferencePage;
        private readonly IDeviceContextService deviceContextService;
        private FactoryResetPreferencePage? factoryResetPreferencePage;

        public bool HasLicense { get; set; }
        public Preferences(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            WPFUI.Appearance.Background.Apply(this, BackgroundType.Mica);
            InitializeComponent();
            // InitializeUi only attaches a Loaded handler, so the page choice happens once the
            // window has loaded, after the centering below.
            InitializeUi();

            WindowHelpers.PositionToCenterScreen(this);
            // The service keeps a reference to this window through the handler, so the window
            // unsubscribes when it closes.
            this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChange;
            Closed += (_, _) => this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChange;
        }

        ~Preferences()
        {
            this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChange;
        }

        private void InitializeUi()
        {
            // Sign-in state is read once at load, and this handler does not reveal the hidden
            // items again later. Signed-out users land on navigation item 4, others on item 1.
            Loaded += (_, _) => 
            {
                WPFUI.Appearance.Watcher.Watch(this, BackgroundType.Mica);
                if (!this.deviceContextService.IsAuthenticated())
                {
                    this.LicenseItem.Visibility = Visibility.Collapsed;
                    this.UsersItem.Visibility = Visibility.Collapsed;
                    this.NetworksItem.Visibility = Visibility.Collapsed;
                    this.RootNavigation.Navigate(4);
                    return;
                }

                this.RootNavigation.Navigate(1);
                return;
            };
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // DataContext may be unset at initialization. When it is set, it must implement
            // IPreferencesViewModel, or the cast throws InvalidCastException.
            if (DataContext == null)
            {
                return;
            }

            ((IPreferencesViewModel)DataContext).Initialize();

            this.InvalidateArrange();
        }

        private void RootNavigation_OnNavigated(INavigation sender, WPFUI.Common.RoutedNavigationEventArgs e)
        {
            // Page fields stay null until a page is first visited, so OnStateChange can refresh
            // only pages already shown. The users list is also rebuilt on each visit, and the
            // factory reset page is told the current sign-in state.
            if (e.CurrentPage.Instance is NetworksPreferencePage networksPreferencePage)
            {
                this.networksPreferencePage = networksPreferencePage;
            }
            else if (e.CurrentPage.Instance is UsersPreferencePage usersPreferencePage)
            {
                this.usersPreferencePage = usersPreferencePage;
                this.usersPreferencePage.UpdateUserList();
            }
            else if (e.CurrentPage.Instance is LicensePreferencePage licensePreferencePage)
            {
                this.licensePreferencePage = licensePreferencePage;
            }
            else if (e.CurrentPage.Instance is FactoryResetPreferencePage factoryResetPreferencePage)
            {
                this.factoryResetPreferencePage = factoryResetPreferencePage;
                this.factoryResetPreferencePage.SetAuthenticated(this.deviceContextService.IsAuthenticated());
            }
        }

        private void NavigationButtonTheme_OnClick(object sender, RoutedEventArgs e)
        {
            // Toggles between dark and light; any theme other than dark switches to dark.
            Theme.Apply(Theme.GetAppTheme() == ThemeType.Dark ? ThemeType.Light : ThemeType.Dark);
        }

        private void OnStateChange(object? sender, StateChangeArgs args)
        {
            // Losing the device closes the window, and the Closed handler then detaches this
            // method from the service.
            if (!this.deviceContextService.DevicePresent)
            {
                Close();
                return;
            }
            // Only the page matching the kind of update is refreshed, and only if it has been
            // visited; other updates are ignored.
            if (args.Updated == StateUpdate.KnownNetworks && this.networksPreferencePage != null)
            {
                this.networksPreferencePage.UpdateNetworkList();
            }
            if (args.Updated == StateUpdate.AllUsers && this.usersPreferencePage != null)
            {
                this.usersPreferencePage.UpdateUserList();
            }
            if (args.Updated == StateUpdate.License && this.licensePreferencePage != null)
            {
                this.licensePreferencePage.UpdateLicenseControls();
            }
        }
    }
}
