/*
 * Offers two ways to erase the device: an automatic reset, enabled only while signed in, and a
 * manual reset that takes a reset token. Each opens a modal dialog centred on the owning window.
 * The view model is called only when that dialog returns true; a cancelled or closed dialog does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;

using MelmeZo.Components;

using MelmeZo.ViewModels;

using MelmeZo.Helpers;

namespace MelmeZo
{
    public partial class FactoryResetPreferencePage : Page
    {
        private readonly IPreferencesViewModel preferencesViewModel;

        public FactoryResetPreferencePage()
        {
            InitializeComponent();
            // The cast reads the DataContext right after InitializeComponent. If the DataContext
            // is null, the field stays null, and any other type that does not implement the
            // interface makes the cast throw here.
            preferencesViewModel = (IPreferencesViewModel)DataContext;
            // The page starts with the automatic reset disabled until a caller reports a session
            // through SetAuthenticated.
            SetAuthenticated(false);
        }

        /// <summary>
        /// The device's automatic reset needs a session, so it is offered only while signed in.
        /// </summary>
        public void SetAuthenticated(bool authenticated)
        {
            AutomaticResetButton.IsEnabled = authenticated;
            AutomaticResetButton.ToolTip = authenticated ? null : "Sign in to reset automatically.";
        }

        private void AutomaticReset_Click(object sender, RoutedEventArgs e)
        {
            Point windowCenter = WindowHelpers.CenterPoint(Window.GetWindow(this));
            ReusableDialog dialog = new ReusableDialog(windowCenter.X, windowCenter.Y);
            dialog
                .SetHeader("Factory Reset")
                .SetSubheader("Are you sure you want to erase everything on this device?")
                .SetConfirmButtonTitle("Reset")
                .SetCancelButtonTitle("Cancel");

            // ShowDialog returns bool?, so GetValueOrDefault counts a window closed without a
            // result as a cancel.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                preferencesViewModel.AutomaticReset();
            }
        }

        private void ManualReset_Click(object sender, RoutedEventArgs e)
        {
            Point windowCenter = WindowHelpers.CenterPoint(Window.GetWindow(this));
            ManualResetDialog dialog = new ManualResetDialog(windowCenter.X, windowCenter.Y);

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                preferencesViewModel.ManualReset(dialog.ResetToken);
            }
        }
    }
}
