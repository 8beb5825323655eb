/*
 * Runs the tray-icon WPF application: the constructor stops a second running instance and builds a
 * dependency-injection container of singleton services and view models. OnStartup resolves them,
 * publishes several as application resources for XAML, binds the tray icon to the menu view model
 * and routes left clicks to OpenMenu. It then subscribes to the device context's state-change
 * event before raising a setup check. OnStateChange reacts to device, network, activation and user
 * updates by reconnecting the web socket, closing windows, auto-opening the menu or refreshing the
 * network list.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using MelmeZo.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.Flask;
using MelmeZo.Flask.Services;
using MelmeZo.Helpers;
using MelmeZo.Services;
using MelmeZo.ViewModels;
using MelmeZo.ViewModels.Impl;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Core;

namespace MelmeZo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Built in the constructor; it stays null when the single-instance check shuts the app
        /// down.
        /// </summary>
        private ServiceProvider? serviceProvider;
        private TaskbarIcon? draridexIcon;
        /// <summary>
        /// Assigned in ConfigureServices and also registered as the container's singleton instance,
        /// so this field and every resolved service share one object.
        /// </summary>
        private IDeviceContextService? deviceContextService;
        private IMenuViewModel? menuViewModel;
        private IWebSocketService? webSocketService;

        public App()
        {
            // The count includes this process, so more than one match means another instance with
            // the same process name is already running.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                Current.Shutdown();
                // Returning here skips building the container.
                return;
            }

            ServiceCollection services = new ServiceCollection();
            ConfigureServices(services);

            serviceProvider = services.BuildServiceProvider();
        }

        private void ConfigureServices(ServiceCollection services) 
        {
            // Created with the application's Dispatcher and registered as an existing instance
            // rather than a type, so the container never constructs a second one.
            deviceContextService = new DeviceContextService(Dispatcher);
            services.AddSingleton<IDeviceContextService>(deviceContextService);
            services.AddSingleton<IAuthenticationService, AuthenticationService>();
            services.AddSingleton<INetworkManagerService, NetworkManagerService>();
            services.AddSingleton<IWebSocketService, SocketIOService>();

            services.AddSingleton<IIconViewModel, IconViewModel>();
            services.AddSingleton<INotificationViewModel, NotificationViewModel>();
            services.AddSingleton<IPreferencesViewModel, PreferencesViewModel>();
            services.AddSingleton<IUSBDeviceService, USBDeviceService>();
            services.AddSingleton<IMenuViewModel, MenuViewModel>();
        }

        protected async override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            IIconViewModel iconViewModel = serviceProvider.GetRequiredService<IIconViewModel>();
            INotificationViewModel notificationViewModel = serviceProvider.GetRequiredService<INotificationViewModel>();
            IPreferencesViewModel preferencesViewModel = serviceProvider.GetRequiredService<IPreferencesViewModel>();

            IAuthenticationService authenticationService = serviceProvider.GetRequiredService<IAuthenticationService>();
            INetworkManagerService networkManagerService = serviceProvider.GetRequiredService<INetworkManagerService>();

            IUSBDeviceService usbDeviceService = serviceProvider.GetRequiredService<IUSBDeviceService>();
            webSocketService = serviceProvider.GetRequiredService<IWebSocketService>();

            menuViewModel = serviceProvider.GetRequiredService<IMenuViewModel>();

            // These keys let XAML bindings find the same singleton instances by name.
            this.Resources.Add("WebSocketService", webSocketService);
            this.Resources.Add("MenuViewModel", menuViewModel);
            this.Resources.Add("IconViewModel", iconViewModel);
            this.Resources.Add("PreferencesViewModel", preferencesViewModel);
            this.Resources.Add("USBDeviceService", usbDeviceService);

            // FindResource throws if App.xaml defines no resource with this key.
            draridexIcon = (TaskbarIcon)FindResource("DraridexIcon");
            draridexIcon.DataContext = menuViewModel;

            // The command can always execute; each left click toggles or opens the menu window
            // through OpenMenu.
            draridexIcon.LeftClickCommand = new DelegateCommand<object>
            {
                CanExecuteFunc = () => true,
                CommandAction = s => { OpenMenu(); }
            };

            // Makes the tray icon run the left-click command at once instead of waiting out the
            // double-click interval.
            draridexIcon.NoLeftClickDelay = true;

            // Subscribing before the CheckSetup event is raised ensures any state changes it
            // causes reach OnStateChange.
            deviceContextService.StateChangeEvent.StateChangeHandler += OnStateChange!;
            deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.CheckSetup);
        }

        /// <summary>
        /// Gives code outside the container access to the singleton network manager.
        /// </summary>
        public INetworkManagerService GetNetworkManagerService()
        {
            return serviceProvider.GetRequiredService<INetworkManagerService>();
        }

        /// <summary>
        /// automatically is true only when called from OnStateChange. A user click toggles an
        /// existing window, while an automatic call only shows it and never hides it.
        /// </summary>
        public void OpenMenu(bool automatically = false)
        {
            if (deviceContextService!.DevicePresent)
            {
                // Only user clicks refresh the network list and current network, and only while
                // Wi-Fi is not connecting.
                if (!automatically && deviceContextService!.WifiStatus != WifiStatusEnum.Connecting) //Ignore clicks for auto open during connection completion
                {
                    deviceContextService.NetworkEvent.CreateEvent(NetworkAction.List);
                    deviceContextService.NetworkEvent.CreateEvent(NetworkAction.GetCurrent);
                }

                Window? openWindow = WindowHelpers.IsWindowOpen<MenuWindow>();

                if (openWindow != null)
                {
                    // For example, a user click on a visible menu hides it, whereas an automatic
                    // call on a hidden menu makes it visible and activates it.
                    if (!automatically && openWindow.IsVisible)
                    {
                        openWindow.Hide();   
                    }
                    else
                    {
                        openWindow.Visibility = Visibility.Visible;
                        openWindow.Activate();
                    }
                }
                else
                {
                    // No menu window exists yet, so a new one is created with the shared device
                    // context.
                    MenuWindow menuWindow = new MenuWindow(deviceContextService);
                    menuWindow.Show();
                    menuWindow.Activate();
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (draridexIcon != null)
            {
                // Disposing the TaskbarIcon removes the icon from the notification area when the
                // app exits.
                draridexIcon.Dispose();
            }

            base.OnExit(e);
        }

        private void OnStateChange(object sender, StateChangeArgs args)
        {
            // Connect is called on every state change, whatever field was updated.
            webSocketService!.Connect();

            if (args.Updated == StateUpdate.DevicePresent)
            {
                if (!deviceContextService!.DevicePresent)
                {
                    // The device has gone away, so every open window is closed.
                    WindowHelpers.CloseAllWindows();
                }
            }
            else if (args.Updated == StateUpdate.CurrentNetwork)
            {
                if (deviceContextService!.CurrentNetwork != null) 
                { 
                    // The menu opens automatically when a network is current but the device is not
                    // activated or no user is set. It stays shut while activation is in progress,
                    // so repeated updates do not reopen it.
                    if (deviceContextService!.ActivatedState == ActivatedEnum.False || deviceContextService.User == null) //None or not current
                    {
                        if (deviceContextService!.ActivatedState != ActivatedEnum.InProgress) //Stops multi opening
                        {
                            OpenMenu(true);
                        }
                    }
                }
            }
            else if (args.Updated == StateUpdate.IsActivated || args.Updated == StateUpdate.User)
            {
                if (args.Updated == StateUpdate.IsActivated && deviceContextService!.IsActivated())
                {
                    // Once activation succeeds, the activation window is no longer needed and is
                    // closed if open.
                    ActivateDevice? window = WindowHelpers.GetOpenWindow<ActivateDevice>();
                    window?.Close();
                }
                else if (args.Updated == StateUpdate.User && deviceContextService!.IsAuthenticated())
                {
                    LoginUser? window = WindowHelpers.GetOpenWindow<LoginUser>();
                    window?.Close();
                }

                if (args.Updated == StateUpdate.IsActivated)
                {
                    Log.Information("Activated state updated");

                    // Every activation-state change, successful or not, reloads the network list
                    // and current network.
                    deviceContextService!.NetworkEvent.CreateEvent(NetworkAction.List);
                    deviceContextService.NetworkEvent.CreateEvent(NetworkAction.GetCurrent);
                }
            }
        }
    }
}
