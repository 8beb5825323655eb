using MelmeZo.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// Dialog window to handle a manual reset token entry
    /// </summary>
    public partial class ManualResetDialog : Window
    {
        /// <summary>
        /// The token that the user inputted
        /// </summary>
        public string ResetToken = string.Empty;

        /// <summary>
        /// Constructor for the ManualResetDialog, opens in the center of the root element
        /// </summary>
        /// <param name="CenterX">The center X of the root element</param>
        /// <param name="CenterY">The center Y of the root element</param>
        public ManualResetDialog(double CenterX, double CenterY)
        {
            // The centre is stored first because AdjustWindowPosition reads it.
            this.CenterX = CenterX;
            this.CenterY = CenterY;

            // Must run before AdjustWindowPosition, since Width and Height are only 400 and 200
            // after the XAML loads.
            InitializeComponent();

            AdjustWindowPosition();
        }

        /// <summary>
        /// Adjusts the location of the window relative to it's center
        /// </summary>
        private void AdjustWindowPosition()
        {
            // With WindowStartupLocation Manual, Top and Left decide placement. For example, a
            // centre of (800, 450) gives Left 600 and Top 350.
            double NewY = CenterY - Height / 2;
            double NewX = CenterX - Width / 2;

            Top = NewY;
            Left = NewX;
        }

        /// <summary>
        /// Represents the currently set center X of the root element
        /// </summary>
        private double CenterX = 0;
        /// <summary>
        /// Represents the currently set center Y of the root element
        /// </summary>
        private double CenterY = 0;

        #region Internal Event Handlers

        /// <summary>
        /// Everytime the user edits the token field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TokenField_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only TokenField raises this event, so the sender is that field.
            WPFUI.Controls.TextBox tokenField = (sender as WPFUI.Controls.TextBox);

            // Whitespace is stripped before the length check, so pasted spaces or line breaks
            // neither count nor end up in the token.
            ResetToken = StringHelpers.RemoveWhitespace(tokenField.Text);
            // Confirm is enabled only at seven or more characters.
            ConfirmButton.IsEnabled = ResetToken.Length > 6;
        }

        /// <summary>
        /// When the Confirm Button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and ShowDialog returns this value.
            DialogResult = true;
        }

        /// <summary>
        /// When the cancel button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
    }
}
