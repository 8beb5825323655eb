/*
 * Builds and maintains a context menu for signing in or out, opening settings, registering the
 * device and quitting. The menu items are created once in the constructor and cached in a
 * dictionary keyed by their header text. BuildMenu clears the menu and re-adds cached items,
 * choosing one status item from device presence, authentication and activation. The menu is
 * rebuilt each time it opens and on each state change from the device context service, so its
 * contents follow the service without the items being recreated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelmeZo.Components;
using MelmeZo.Events;
using MelmeZo.Events.EventArgs;
using MelmeZo.Helpers;
using MelmeZo.Services;
using MelmeZo.ViewModels.Impl;
using MenuItem = System.Windows.Controls.MenuItem;
using Separator = System.Windows.Controls.Separator;
using System.Threading;
using MelmeZo.Models;
using MelmeZo.Config;
using MelmeZo.Flask;
using System.Windows.Interop;

namespace MelmeZo.ViewModels.Impl
{
    public class MenuViewModel : IMenuViewModel
    {
        // Menu Item Constants
        private const string SignIn = "Sign In...";
        private const string SignOut = "Sign Out...";
        private const string Preferences = "Settings...";
        private const string About = "About...";
        private const string OtherNetwork = "Other network...";
        private const string NotPresent = "Device Not Present";
        private const string Quit = "Quit";
        private const string RegisterDevice = "Register Device";

        private readonly IDeviceContextService deviceContextService;

        private ContextMenu contextMenu;
        public ContextMenu Menu { get { return this.contextMenu; } }

        /// <summary>
        /// Each read builds a new command, so the Sign In and Sign Out items hold separate
        /// instances that behave alike. The command is disabled while no device is present.
        /// </summary>
        public ICommand AuthenticationCommand
        {
            get
            {
                return new DelegateCommand<object>()
                {
                    CanExecuteFunc =  () => deviceContextService.DevicePresent ,
                    CommandAction = (parameter) =>
                    {
                        // When not signed in, it opens the login window modally unless one is
                        // already open, and ShowDialog blocks until that window closes. When
                        // signed in, it raises a Deauthenticate event with no user or password and
                        // closes the menu.
                        if (!deviceContextService.IsAuthenticated())
                        {
                            if (!WindowHelpers.IsWindowOpen<LoginUser>(""))
                            {
                                var loginWindow = new LoginUser(this.deviceContextService);
                                loginWindow.ShowDialog();
                            }
                            
                        }
                        else
                        {
                            this.deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.Deauthenticate, null, null);
                            this.contextMenu.IsOpen = false;
                        }
                    }
                };
            }
        }

        private EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        private List<INetworkViewModel> allNetworks = new List<INetworkViewModel>();
        /// <summary>
        /// Keyed by the header constants, so each constant must stay distinct. Dictionary.Add
        /// throws ArgumentException on a duplicate key, which would fail the constructor.
        /// </summary>
        private Dictionary<string, MenuItem> standardItems = new Dictionary<string, MenuItem>();
        private MenuItem subMenu = new MenuItem();
        private List<Object> networkCollection = new List<Object>();

        // Constructor.
        public MenuViewModel(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            contextMenu = new ContextMenu
            {
                HasDropShadow = true
            };
            // Rebuilding on Opened makes the status item reflect the service's state at the moment
            // the menu appears, even if no state change arrived.
            contextMenu.Opened += new RoutedEventHandler(Opening);
            this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChange;

            // Items must exist before BuildMenu, because AddStandardItems reads them by key and
            // would throw KeyNotFoundException on an empty dictionary.
            CreateStandardMenuItems();
            BuildMenu();
        }

        public void BuildMenu()
        {
            // Clearing first keeps each cached MenuItem in the menu at most once, since the same
            // instances are re-added on every rebuild.
            this.contextMenu.Items.Clear();

            this.AddStandardItems();
        }
        public void OnStateChange(object? sender, StateChangeArgs args)
        {
            BuildMenu();
            // Requests a new arrange pass so that a changed item list is laid out again.
            contextMenu.InvalidateArrange();
        }

        // Delegates.
        public void Closing(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops it from routing to further handlers.
            e.Handled = true;
        }

        public void Opening(object sender, RoutedEventArgs e)
        {
            // Rebuild the menu.
            BuildMenu();
        }

        // Create the menu items and their commands.
        private void CreateStandardMenuItems()
        {
            MenuItem signInItem = new MenuItem()
            {
                Header = SignIn,
                Command = this.AuthenticationCommand,
                Name = "SignIn"

            };
            this.standardItems.Add(SignIn, signInItem);
            MenuItem signOutItem = new MenuItem()
            {
                Header = SignOut,
                Command = this.AuthenticationCommand,
                Name = "SignOut"
            };
            this.standardItems.Add(SignOut, signOutItem);
            MenuItem preferencesItem = new MenuItem()
            {
                Header = Preferences,
                Command = new DelegateCommand<object>()
                {
                    CanExecuteFunc = () => deviceContextService.DevicePresent,
                    CommandAction = (s) =>
                    {
                        // The window is found by the name set below. If it is open, the
                        // application's MainWindow, which this code pointed at it when creating
                        // it, is activated instead of opening a second copy.
                        var isWindowOpen = WindowHelpers.IsWindowOpen<Preferences>("Preferences");
                        if(isWindowOpen)
                        {
                            Application.Current.MainWindow.Activate();
                        }
                        else
                        {
                            var preferencesWindow = new Preferences(this.deviceContextService);
                            preferencesWindow.Name = "Preferences";
                            Application.Current.MainWindow = preferencesWindow;
                            // Show rather than ShowDialog makes the settings window modeless, so
                            // the command returns at once.
                            Application.Current.MainWindow.Show();
                        }
                    }
                },
                Name = "Preferences"
            };
            this.standardItems.Add(Preferences, preferencesItem);
            // About and Not Present always report CanExecute false and have no action, so they
            // appear disabled and act only as labels.
            MenuItem aboutItem = new MenuItem()
            {
                Header = About,
                Command = new DelegateCommand<object>()
                {
                    CanExecuteFunc = () => false,
                },
                Name = "About"
            };
            this.standardItems.Add(About, aboutItem);

            MenuItem notPresent = new MenuItem()
            {
                Header = NotPresent,
                Command = new DelegateCommand<object>()
                {
                    CanExecuteFunc = () => false,
                },
                Name = "NotPresent"
            };
            this.standardItems.Add(NotPresent, notPresent);

            var quitItem = new MenuItem()
            {
                Header = Quit,
                Command = new DelegateCommand<object>()
                {
                    CanExecuteFunc = () => true,
                    CommandAction = (s) =>
                    {
                        App.Current.Shutdown();
                    }
                },
                Name = Quit
            };
            this.standardItems.Add(Quit, quitItem);

            var registerDevice = new MenuItem()
            {
                Header = RegisterDevice,
                Command = new DelegateCommand<string>()
                {
                    CanExecuteFunc = () => deviceContextService.CurrentNetwork != null,
                    CommandAction = (token) =>
                    {
                        var activeWindow = WindowHelpers.GetOpenWindow<ActivateDevice>("");
                        if(activeWindow == null)
                        {
                            var devicesWindow = new ActivateDevice(this.deviceContextService);
                            devicesWindow.ShowDialog();
                        }
                        else
                        {
                            activeWindow.Focus();
                        }
                    }
                },
                Name = "RegisterDevice"
            };

            this.standardItems.Add(RegisterDevice, registerDevice);
        }

        /// <summary>
        /// The menu order is About, Settings, separator, exactly one status item (Not Present, Sign
        /// Out, Sign In or Register Device), separator, Quit.
        /// </summary>
        private void AddStandardItems()
        {
            var isAuthenticated = this.deviceContextService.IsAuthenticated();
            var deviceNotActivated = !this.deviceContextService.IsActivated();
            this.contextMenu.Items.Add(standardItems[About]);
            this.contextMenu.Items.Add(standardItems[Preferences]);
            this.contextMenu.Items.Add(new Separator());
            // The branches pick exactly one status item. An absent device gives Not Present;
            // otherwise a signed-in user gives Sign Out whatever the activation, an activated
            // device gives Sign In, and the remaining case gives Register Device. For example, a
            // present, signed-out, unactivated device shows Register Device.
            if (!this.deviceContextService.DevicePresent)
            {
                this.contextMenu.Items.Add(standardItems[NotPresent]);
            }
            else if (isAuthenticated)
            {
                this.contextMenu.Items.Add(standardItems[SignOut]);
            }else if (!isAuthenticated && !deviceNotActivated)
            {
                this.contextMenu.Items.Add(standardItems[SignIn]);
            }else if (deviceNotActivated)
            {
                this.contextMenu.Items.Add(standardItems[RegisterDevice]);
            }
            this.contextMenu.Items.Add(new Separator());
            this.contextMenu.Items.Add(standardItems[Quit]);
        }
    }
}
