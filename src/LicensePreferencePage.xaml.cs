/*
 * Shows the license state on a preferences page and lets the user deactivate the license. The
 * constructor takes the view model from the page's DataContext and fills the controls once through
 * UpdateLicenseControls. That method switches the status label, icon, ID text and the action
 * button's click handler between the activated and not-activated states. Deactivating asks for
 * confirmation in a ReusableDialog, puts the controls into a loading state, then asks the view
 * model to delete the license.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;

using WPFUI.Controls;

using MelmeZo.Components;

using MelmeZo.ViewModels;

using MelmeZo.Helpers;

namespace MelmeZo
{
    public partial class LicensePreferencePage : Page
    {
        /// <summary>
        /// Set once from DataContext in the constructor; every other member reads License through
        /// it.
        /// </summary>
        IPreferencesViewModel _preferencesViewModel;
        public LicensePreferencePage()
        {
            InitializeComponent();
            // DataContext must already hold an IPreferencesViewModel here, because the next call
            // reads License through it; any other type makes the direct cast throw
            // InvalidCastException.
            _preferencesViewModel = (IPreferencesViewModel)DataContext;
            UpdateLicenseControls();
        }

        internal void UpdateLicenseControls()
        {
            // A license counts as activated only when it exists and its Valid flag is set, so a
            // present but invalid license falls into the not-activated branch.
            if (_preferencesViewModel.License != null && _preferencesViewModel.License.Valid)
            {
                LicenseStatusLabel.Text = "Activated";
                LicenseStatusIcon.Symbol = WPFUI.Common.SymbolRegular.CheckmarkCircle24;
                LicenseStatusIcon.Foreground = Brushes.Green;
                LicenseActionButton.Visibility = Visibility.Hidden;
                LicenseActionLabel.Visibility = Visibility.Hidden;
                LicenseActionLabel.Text = "Deactivate License";
                LicenseActionButton.Content = "Deactivate";
                LicenseActionButton.IsEnabled = true;
                // Removing the other handler before adding this one keeps exactly one click
                // handler on the button however often this runs; removing a handler that was never
                // attached does nothing.
                LicenseActionButton.Click -= ActivateLicense_Click;
                LicenseActionButton.Click += DeactivateLicense_Click;
                LicenseIDLabel.Text = _preferencesViewModel.License.TrustedName;
                LicenseIDCopyButton.IsEnabled = true;
            }
            else
            {
                LicenseStatusLabel.Text = "Not Activated";
                LicenseStatusIcon.Symbol = WPFUI.Common.SymbolRegular.DismissCircle24;
                LicenseStatusIcon.Foreground = Brushes.Red;
                LicenseActionButton.Visibility = Visibility.Hidden;
                LicenseActionLabel.Visibility = Visibility.Hidden;
                LicenseActionLabel.Text = "Activate License";
                LicenseActionButton.Content = "Activate";
                LicenseActionButton.IsEnabled = true;
                LicenseActionButton.Click -= DeactivateLicense_Click;
                LicenseActionButton.Click += ActivateLicense_Click;
                LicenseIDLabel.Text = "Not Found";
                LicenseIDCopyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Disables the action and copy buttons so neither can be clicked until
        /// UpdateLicenseControls runs again.
        /// </summary>
        void SetLoading()
        {
            LicenseStatusLabel.Text = "Loading...";
            LicenseStatusIcon.Symbol = WPFUI.Common.SymbolRegular.GlobeSearch24;
            LicenseStatusIcon.Foreground = Brushes.Gray;
            LicenseActionLabel.Text = "";
            LicenseActionButton.Content = "        ";
            LicenseActionButton.IsEnabled = false;
            LicenseIDLabel.Text = "Loading...";
            LicenseIDCopyButton.IsEnabled = false;
        }

        void ActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            WindowHelpers.CenterPoint(Window.GetWindow(this));
        }

        void DeactivateLicense_Click(object sender, RoutedEventArgs e)
        {
            Point windowCenter = WindowHelpers.CenterPoint(Window.GetWindow(this));

            ReusableDialog dialog = new ReusableDialog(windowCenter.X, windowCenter.Y);
            dialog
                .SetHeader("Deactivate License")
                .SetSubheader("Are you sure you want to deactivate your license?")
                .SetConfirmButtonTitle("Deactivate")
                .SetCancelButtonTitle("Cancel");

            // ShowDialog returns a nullable bool, and GetValueOrDefault treats a dialog closed
            // without an answer (null) the same as Cancel, so only an explicit confirm
            // deactivates.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // Nothing in this page calls UpdateLicenseControls after DeleteLicense, so the
                // loading state shown here stays until other code in the assembly calls that
                // internal method.
                SetLoading();
                _preferencesViewModel.DeleteLicense();
                InvalidateArrange();
            }
        }

        void DeactivateLicense_Close_Dialog(object sender, RoutedEventArgs e)
        {
            (sender as WPFUI.Controls.MessageBox)?.Close();
        }

        void CopyLicenseID_Click(object sender, RoutedEventArgs e)
        {
            // Without a license there is no ID to copy; the copy button is also disabled in that
            // state.
            if (_preferencesViewModel.License == null) {
                return;
            }
            Clipboard.SetText(_preferencesViewModel.License.TrustedName);
        }
    }
}
