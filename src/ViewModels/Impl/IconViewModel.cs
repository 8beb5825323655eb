/*
 * Keeps the application icon returned by ResourceHelper.GetIcon in step with the device context
 * service's Wi-Fi state. Each state change picks a bitmap from device presence, Wi-Fi status and
 * signal strength, then pushes it to that icon. Connecting and Unknown instead start a
 * DispatcherTimer that swaps animation frames every half second until a settled status stops it.
 * The bitmapImage field carries the chosen image from OnStateChange or the timer tick to
 * DisplayIcon. The animating flag keeps the tick handler attached at most once.
 */
using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Events.EventArgs;
using MelmeZo.Helpers;
using MelmeZo.Services;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MelmeZo.ViewModels.Impl
{
    public class IconViewModel : IIconViewModel
    {
        private readonly IDeviceContextService deviceContextService;
        /// <summary>
        /// The same timer instance is reused across animations; only its Tick handler is attached
        /// and detached.
        /// </summary>
        private DispatcherTimer connectingTimer = new DispatcherTimer();

        /// <summary>
        /// The frame connectingTimer_Tick will show next, cycling 0 to 3. StartAnimation sets it to
        /// 1 and StopAnimation resets it to 0.
        /// </summary>
        int currentFrame = 0;
        /// <summary>
        /// The last image chosen. DisplayIcon always shows this field, so a state that sets nothing
        /// re-shows the previous icon.
        /// </summary>
        BitmapImage bitmapImage;
        private bool animating;

        public IconViewModel(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
            this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChange;
        }

        ~IconViewModel()
        {
            this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChange;
        }

        public void OnStateChange(object? sender, StateChangeArgs args)
        {
            if (deviceContextService.DevicePresent)
            {
                // Any settled status halts the connecting animation before a static icon is
                // picked. Connecting and Unknown leave the timer running, so repeated events of
                // those kinds do not restart it.
                if(this.deviceContextService.WifiStatus != WifiStatusEnum.Connecting && this.deviceContextService.WifiStatus != WifiStatusEnum.Unknown)
                {
                    this.StopAnimation();
                }
                switch (this.deviceContextService.WifiStatus)
                {
                    case WifiStatusEnum.Connected:
                        // With no current network the bitmap is left as it was, but DisplayIcon
                        // still runs after the switch.
                        if(this.deviceContextService.CurrentNetwork != null)
                        {
                            int signalStrength = this.deviceContextService.CurrentNetwork.SingalStrength;
                            // Higher values mean a stronger signal, and both comparisons are
                            // strict. For example, -60 gives the strong icon, -65 or -70 the
                            // medium one, and -80 or lower the low icon.
                            if (signalStrength > -65)
                            {
                                this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/strong-signal.ico"));
                            }
                            else if (signalStrength > -80)
                            {
                                this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/med-signal.ico"));
                            }
                            else
                            {
                                this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/low-signal.ico"));
                            }
                        }
                        break;
                    case WifiStatusEnum.Disconnected:
                        this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/disconnected.ico"));
                        break;
                    case WifiStatusEnum.NoInternet:
                        this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/nointernet.ico"));
                        break;
                    case WifiStatusEnum.Connecting:
                        // StartAnimation sets the first frame. If the animation is already running
                        // it returns at once, and the current frame is simply shown again.
                        this.StartAnimation();
                        break;
                    case WifiStatusEnum.Unknown:
                        this.StartAnimation();
                        break;
                    // Any other status returns before DisplayIcon, leaving the icon untouched.
                    default:
                        return;
                }

            }
            else
            {
                this.StopAnimation();
                if (!deviceContextService.DevicePresent)
                {
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/nodevice.ico"));
                }
                else
                {
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/corner.ico"));
                }

            }
            this.DisplayIcon();
        }

        /// <summary>
        /// useDelegate is true only from the timer tick, where the update runs through the
        /// application dispatcher with Invoke; that call blocks until the assignment and layout
        /// pass finish. A null icon from ResourceHelper means nothing is shown.
        /// </summary>
        private void DisplayIcon(bool useDelegate = false)
        {
            var draridexIcon = ResourceHelper.GetIcon(App.Current);
            if (draridexIcon != null)
            {
                if (!useDelegate)
                {
                    draridexIcon.IconSource = this.bitmapImage;
                    draridexIcon.UpdateLayout();
                }else
                {
                    App.Current.Dispatcher.Invoke(delegate
                    {
                        draridexIcon.IconSource = this.bitmapImage;
                        draridexIcon.UpdateLayout();
                    });
                }

            }
        }

        private void StopAnimation()
        {
            if (!this.animating)
            {
                return;
            }
            // Removing a newly constructed delegate works because delegates compare equal by
            // target and method. The animating guard above stops this from running when nothing is
            // attached.
            this.connectingTimer.Tick -= new EventHandler(connectingTimer_Tick);
            this.currentFrame = 0;
            this.connectingTimer.Stop();
            this.animating = false;
        }

        private void StartAnimation()
        {
            // The guard prevents a second Tick subscription, which would advance two frames per
            // interval.
            if (this.animating)
            {
                return;
            }
            this.animating = true;
            this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/anim1.ico"));
            this.currentFrame = 1;
            this.connectingTimer.Tick += new EventHandler(connectingTimer_Tick);
            // A 500 ms interval gives two frame changes per second.
            this.connectingTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.connectingTimer.Start();
        }

        private void connectingTimer_Tick(object? sender, EventArgs e)
        {
            // Starting from frame 1 after StartAnimation, successive ticks show anim3, anim2,
            // anim1, anim2, anim3 and so on. After the first tick the frames run back and forth
            // between anim1 and anim3.
            switch (currentFrame)
            {
                case 0:
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/anim2.ico"));
                    break;
                case 1:
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/anim3.ico"));
                    break;
                case 2:
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/anim2.ico"));
                    break;
                case 3:
                    this.bitmapImage = new BitmapImage(new Uri("pack://application:,,,./Assets/anim1.ico"));
                    break;
            }
            currentFrame++;

            // Wraps the counter so it stays within the four cases above. After case 3 it becomes
            // 0, and the next tick shows anim2.
            if (currentFrame == 4)
            {
                currentFrame = 0;
            }
            this.DisplayIcon(true);
        }

    }
}
