using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// UserControl that serves as a Loading overlay
    /// </summary>
    public partial class LoadingView : UserControl
    {
        /// <summary>
        /// Constructor for the LoadingView
        /// </summary>
        public LoadingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the loading view
        /// </summary>
        /// <param name="header">The single line of text displayed at the bottom of the screen</param>
        public void Show(string header)
        {
            // The caption is set before the overlay becomes visible, so it never shows with the
            // previous caption.
            Header.Text = header;
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hide the Loading View
        /// </summary>
        public void Hide()
        {
            // Collapsed rather than Hidden, so the overlay takes no layout space while hidden.
            Visibility = Visibility.Collapsed;
        }
    }
}
