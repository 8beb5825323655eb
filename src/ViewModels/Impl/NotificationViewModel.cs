/*
 * Listens to the device context service's notification and state-change events, shows
 * Application-level notifications as Windows toast messages, and places the taskbar icon's custom
 * popup near the bottom-right corner of the work area. The constructor subscribes the handlers and
 * the finalizer removes them. A Notification control is kept to supply the width and height used
 * for placing the popup.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using Microsoft.Toolkit.Uwp.Notifications;
using Hardcodet.Wpf.TaskbarNotification;

using MelmeZo.Components;
using MelmeZo.Config;
using MelmeZo.Helpers;
using MelmeZo.Services;
using MelmeZo.Events.EventArgs;

namespace MelmeZo.ViewModels.Impl;

public class NotificationViewModel : INotificationViewModel
{
    private IDeviceContextService deviceContextService;
    private TaskbarIcon taskbarIcon;
    private readonly Notification notification;
    private int notificationTimeout = 4000;

    public NotificationViewModel(IDeviceContextService deviceContextService)
    {
        this.deviceContextService = deviceContextService;
        deviceContextService.NotificationEvent.NotificationHandler += OnNotify;
        deviceContextService.StateChangeEvent.StateChangeHandler += OnChangeState;

        // A fresh TaskbarIcon is used when the application resource "DraridexIcon" is not found, so
        // later calls never see a null icon.
        this.taskbarIcon = ResourceHelper.GetIcon(Application.Current) ?? new TaskbarIcon();
        this.notification = new Notification();

        // The icon calls AdjustWindowPosition whenever it needs the position of a custom popup.
        taskbarIcon.CustomPopupPosition = new TaskbarIcon.GetCustomPopupPosition(AdjustWindowPosition);
    }

    ~NotificationViewModel()
    {
        this.deviceContextService.NotificationEvent.NotificationHandler -= OnNotify;
        this.deviceContextService.StateChangeEvent.StateChangeHandler -= OnChangeState;
    }

    public void OnNotify(object sender, NotificationArgs args)
    {
        // Only Application-level notifications become toasts; every other level is dropped here.
        if (args.NotificationLevel == NotificationLevel.Application)
        {
            // The toast shows a fixed "Draridex" line above the message and uses the short
            // duration.
            new ToastContentBuilder().AddText("Draridex").AddText(args.Message).SetToastDuration(ToastDuration.Short).SetBackgroundActivation().Show();

        }
    }

    public void OnChangeState(object sender, StateChangeArgs args)
    {
    }

    public Hardcodet.Wpf.TaskbarNotification.Interop.Point AdjustWindowPosition()
    {
        Rect workingArea = SystemParameters.WorkArea;

        // Keeps a 10-unit gap from the right and bottom edges of the work area; with a work area
        // ending at 1920 by 1040 and a 300 by 100 notification, the point is (1610, 930), with
        // fractions cut off by the int cast.
        return new Hardcodet.Wpf.TaskbarNotification.Interop.Point
        {
            X = (Int32)(workingArea.Right - notification.Width - 10),
            Y = (Int32)(workingArea.Bottom - notification.Height - 10),
        };
    }

    // Url: A web uri for the default browser
    private void OpenUrl(string url)
    {
        // The URL goes straight to Process.Start first; if that throws, a launcher for the current
        // platform is tried, and on any other platform the original exception is rethrown.
        try
        {
            Process.Start(url);
        }
        catch
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // hack because of this: https://github.com/dotnet/corefx/issues/10361
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", url);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", url);
            }
            else
            {
                throw;
            }
        }
    }
}
