// Stand-in for the Hardcodet.NotifyIcon.Wpf package, which NuGet does not serve here: a tray icon in
// the notification area through Windows Forms' NotifyIcon, with only the members the MelmeZo client
// calls.
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public struct Point
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// IconSource is the icon shown; a left click runs LeftClickCommand, a right click opens the
    /// ContextMenu, and Dispose removes the icon.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public delegate Interop.Point GetCustomPopupPosition();

        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).SetIcon(e.NewValue as BitmapSource)));

        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public TaskbarIcon()
        {
            notifyIcon.MouseClick += OnMouseClick;
            notifyIcon.Visible = true;
        }

        public ImageSource? IconSource { get => (ImageSource?)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }
        public ICommand? LeftClickCommand { get; set; }
        public bool NoLeftClickDelay { get; set; }
        public GetCustomPopupPosition? CustomPopupPosition { get; set; }

        private void SetIcon(BitmapSource? source)
        {
            if (source == null)
            {
                notifyIcon.Icon = null;
                return;
            }

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            using var bitmap = new Bitmap(stream);
            notifyIcon.Icon = Icon.FromHandle(bitmap.GetHicon());
        }

        private async void OnMouseClick(object? sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
            else if (e.Button == MouseButtons.Left && LeftClickCommand != null)
            {
                // Without NoLeftClickDelay the command waits until a double click is ruled out.
                if (!NoLeftClickDelay)
                {
                    await Task.Delay(SystemInformation.DoubleClickTime);
                }

                if (LeftClickCommand.CanExecute(null))
                {
                    LeftClickCommand.Execute(null);
                }
            }
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
