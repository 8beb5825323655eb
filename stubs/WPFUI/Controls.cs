// Stand-in for the WPF-UI 1.x package (namespace WPFUI.Controls), which NuGet does not serve here:
// the controls the MelmeZo client uses, built on WPF's own, with only the members it calls.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFUI.Common;
using WPFUI.Controls.Interfaces;

namespace WPFUI.Controls.Interfaces
{
    public interface INavigation
    {
        void Navigate(int index);
    }
}

namespace WPFUI.Controls
{
    public class Button : System.Windows.Controls.Button
    {
        public Common.Appearance Appearance { get; set; } = Common.Appearance.Primary;
    }

    /// <summary>
    /// A text box that shows its Placeholder while it is empty.
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
        private string placeholder = string.Empty;

        public string Placeholder
        {
            get => placeholder;
            set
            {
                placeholder = value;
                ShowPlaceholder();
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ShowPlaceholder();
        }

        private void ShowPlaceholder()
        {
            if (Text.Length == 0 && placeholder.Length > 0)
            {
                Background = new VisualBrush(new TextBlock { Text = placeholder, Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) })
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left
                };
            }
            else
            {
                ClearValue(BackgroundProperty);
            }
        }
    }

    /// <summary>
    /// A button drawn as a link.
    /// </summary>
    public class Hyperlink : System.Windows.Controls.Button
    {
        public Hyperlink()
        {
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Foreground = Brushes.DodgerBlue;
            Cursor = System.Windows.Input.Cursors.Hand;
            HorizontalAlignment = HorizontalAlignment.Left;
        }
    }

    public class CardAction : System.Windows.Controls.Button
    {
        public SymbolRegular Icon { get; set; }
        public Brush? IconForeground { get; set; }
    }

    /// <summary>
    /// A card with a title and subtitle on the left and its content on the right (Themes/Generic.xaml).
    /// </summary>
    public class CardControl : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(CardControl));
        public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(CardControl));

        static CardControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CardControl), new FrameworkPropertyMetadata(typeof(CardControl)));
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Subtitle { get => (string)GetValue(SubtitleProperty); set => SetValue(SubtitleProperty, value); }
        public SymbolRegular Icon { get; set; }
        public Brush? IconForeground { get; set; }
    }

    /// <summary>
    /// An expander whose header shows the Header, the Subtitle under it and HeaderContent on the right
    /// (Themes/Generic.xaml).
    /// </summary>
    public class CardExpander : Expander
    {
        public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(CardExpander));
        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register(nameof(HeaderContent), typeof(object), typeof(CardExpander));

        static CardExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CardExpander), new FrameworkPropertyMetadata(typeof(CardExpander)));
        }

        public string Subtitle { get => (string)GetValue(SubtitleProperty); set => SetValue(SubtitleProperty, value); }
        public object HeaderContent { get => GetValue(HeaderContentProperty); set => SetValue(HeaderContentProperty, value); }
        public SymbolRegular Icon { get; set; }
    }

    public class DynamicScrollViewer : ScrollViewer
    {
        public DynamicScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }

    public class LoadingScreen : UserControl
    {
        public LoadingScreen()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 120, Height = 4, VerticalAlignment = VerticalAlignment.Center };
        }
    }

    /// <summary>
    /// A Fluent symbol; the glyphs are art, so it draws nothing.
    /// </summary>
    public class SymbolIcon : TextBlock
    {
        public SymbolRegular Symbol { get; set; }
    }

    public class MessageBox : Window
    {
    }

    /// <summary>
    /// An item of NavigationFluent: clicking it shows a new page of its PageType in the Frame.
    /// </summary>
    public class NavigationItem : System.Windows.Controls.Button
    {
        public Type? PageType { get; set; }

        /// <summary>
        /// The page shown for this item, created on each navigation to it.
        /// </summary>
        public object? Instance { get; internal set; }
    }

    /// <summary>
    /// A column of navigation items with footer items under them, showing pages in a Frame.
    /// </summary>
    public class NavigationFluent : UserControl, INavigation
    {
        public static readonly DependencyProperty FrameProperty = DependencyProperty.Register(nameof(Frame), typeof(Frame), typeof(NavigationFluent));

        private readonly StackPanel itemsPanel = new StackPanel();
        private readonly StackPanel footerPanel = new StackPanel();

        public NavigationFluent()
        {
            var dock = new DockPanel { Margin = new Thickness(6) };
            DockPanel.SetDock(footerPanel, Dock.Bottom);
            dock.Children.Add(footerPanel);
            dock.Children.Add(itemsPanel);
            Content = dock;

            Items.CollectionChanged += (_, e) => AddItems(e.NewItems, itemsPanel);
            Footer.CollectionChanged += (_, e) => AddItems(e.NewItems, footerPanel);
        }

        public event RoutedNavigationEvent? Navigated;

        public ObservableCollection<NavigationItem> Items { get; } = new();
        public ObservableCollection<NavigationItem> Footer { get; } = new();

        public Frame? Frame { get => (Frame?)GetValue(FrameProperty); set => SetValue(FrameProperty, value); }

        /// <summary>
        /// Navigates to the item at the given 1-based position among Items.
        /// </summary>
        public void Navigate(int index)
        {
            Navigate(Items[index - 1]);
        }

        private void Navigate(NavigationItem item)
        {
            if (item.PageType == null || Frame == null)
            {
                return;
            }

            item.Instance = Activator.CreateInstance(item.PageType);
            Frame.Navigate(item.Instance);
            Navigated?.Invoke(this, new RoutedNavigationEventArgs(item));
        }

        private void AddItems(System.Collections.IList? items, Panel panel)
        {
            foreach (NavigationItem item in items ?? Array.Empty<NavigationItem>())
            {
                item.Click += (_, _) => Navigate(item);
                panel.Children.Add(item);
            }
        }
    }
}
