using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelmeZo.Services;
using MelmeZo.Config;
using MelmeZo.Events.EventArgs;
using WPFUI.Appearance;
using MelmeZo.Models;
using MelmeZo.Helpers;

namespace MelmeZo.Flask;

public partial class ActivateDevice : Window
{
  /// <summary>
  /// False while the window asks for an email, true once a token was sent and the field holds the
  /// token instead.
  /// </summary>
  private Boolean emailSent = false;

  /// <summary>
  /// Kept across the switch because the Email box is reused for the token; also refills the box
  /// when going back to resend.
  /// </summary>
  private String emailUsed = String.Empty;
  private readonly IDeviceContextService deviceContextService;

  public ActivateDevice(IDeviceContextService deviceContextService)
  {
    this.deviceContextService = deviceContextService;

    // Mica must be applied before InitializeComponent builds the content.
    WPFUI.Appearance.Background.Apply(this, BackgroundType.Mica, true);
    InitializeComponent();
    InitializeUi();
    // Places the window in the bottom-right corner of the work area with an 18-pixel gap.
    AdjustWindowPosition();

    // Set device name placeholder
    DeviceName.Placeholder = Environment.MachineName;

    // Register state change handlers
    this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChanged;
  }

  private void InitializeUi()
  {
    Loaded += (sender, args) =>
    {
      Watcher.Watch(this, BackgroundType.Mica, true, true);

      // Start with email send mode
      SwitchToSendEmail();
    };
  }

  /// <summary>
  /// One button serves both steps; emailSent decides whether this sends the email or dispatches
  /// activation.
  /// </summary>
  public async void OnClick(object sender, RoutedEventArgs e)
  {
    this.Cursor = Cursors.Wait;
    EnableDisableButtons(false);

    if (!this.emailSent)
    {
      // Send the activation token to the given email
      Boolean sent = await Services.ActivationService.SendActivateLicenseEmail(Email.Text);

      if (sent)
      {
        // Set state to verify token
        SwitchToVerifyToken();
      }
      else
      {
        ErrorLabel.Text = "There was an error sending a token to your email. Please try again later.";
      }
    }
    else
    {
      // Need to add the device name if empty
      if (DeviceName.Text == String.Empty)
      {
        // An empty device name falls back to the machine name, which is also the placeholder
        // shown.
        DeviceName.Text = Environment.MachineName;
      }

      // Dispatch activation
      this.deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.ActivateLicense,
        new User() { UserName = this.emailUsed, AuthToken = Email.Text, DeviceName = DeviceName.Text }, Email.Text);
    }

    // Always re-enable here. If activate true, the window will close
    // if false then props update and we close window.
    EnableDisableButtons(true);

    // Buttons are re-enabled right away; during activation OnStateChanged disables them again
    // while the state is InProgress.
    this.Cursor = Cursors.Arrow;
  }

  private void SwitchToSendEmail()
  {
    this.Instructions.Text = "First, we need an email to send your activation token to.";
    this.Email.Text = this.emailUsed;
    this.EmailLabel.Content = "Email:";
    this.LoginButton.Content = "Send Email";
    this.Email.Focus();
    this.ResendEmailLink.Visibility = Visibility.Hidden;
    this.ErrorLabel.Visibility = Visibility.Visible;
    this.ErrorLabel.Text = "";
    this.DeviceNameContainer.Visibility = Visibility.Hidden;

    // Set to false to reactivate key capture
    this.emailSent = false;

    // Final thing
    CheckEmailFieldValidity();
  }

  /// <summary>
  /// Reuses the Email box for the 12-character token and shows the device name section.
  /// </summary>
  private void SwitchToVerifyToken()
  {
    this.Instructions.Text = "An email has been sent to the given address It may take a few minutes to arrive. You'll need to enter the activation code in it here.";
    this.emailUsed = this.Email.Text;
    this.EmailLabel.Content = "Token:";
    this.Email.Text = String.Empty;
    this.LoginButton.Content = "Activate";
    this.Email.Focus();
    this.ResendEmailLink.Visibility = Visibility.Visible;
    this.ErrorLabel.Visibility = Visibility.Hidden;
    this.ErrorLabel.Text = "";
    this.DeviceNameContainer.Visibility = Visibility.Visible;

    // Set to true to validate the token from now on
    this.emailSent = true;

    // Final thing
    CheckTokenFieldValidity();
    // Forced off after validation since the token box was just emptied.
    this.LoginButton.IsEnabled = false;
  }

  public void OnCancel(object sender, RoutedEventArgs e)
  {
    Close();
  }

  private void EnableDisableButtons(Boolean enable)
  {
    this.CancelButton.IsEnabled = enable;
    this.LoginButton.IsEnabled = enable;
  }

  /// <summary>
  /// Example: work area 1920x1040 gives Top 1040 - 400 - 18 = 622 and Left 1920 - 420 - 18 = 1482.
  /// </summary>
  private void AdjustWindowPosition()
  {
    Rect workArea = SystemParameters.WorkArea;

    Double top = (workArea.Bottom - this.Height) - 18;
    Double left = (workArea.Right - this.Width) - 18;

    Top = top;
    Left = left;
  }

  private void DeviceNameCheckbox_Checked(object sender, RoutedEventArgs e)
  {
    this.DeviceName.IsEnabled = true;
    this.DeviceName.Focus();
  }

  private void DeviceNameCheckbox_Unchecked(object sender, RoutedEventArgs e)
  {
    this.DeviceName.IsEnabled = false;
    // Clearing makes activation fall back to the machine name.
    this.DeviceName.Clear();
  }

  private void CheckEmailFieldValidity()
  {
    if (this.Email.Text.IsValidEmail())
    {
      this.LoginButton.IsEnabled = true;
      this.LoginButton.ToolTip = "Click to send a token to your email";
    }
    else
    {
      this.LoginButton.IsEnabled = false;
      this.LoginButton.ToolTip = "Enter a valid email to continue";
    }
  }

  /// <summary>
  /// The token must be exactly 12 characters; the device name is checked only when a custom name is
  /// enabled.
  /// </summary>
  private void CheckTokenFieldValidity()
  {
    // Check token length
    if (this.Email.Text.Length != 12)
    {
      this.LoginButton.IsEnabled = false;
      this.LoginButton.ToolTip = "Your activation token is not formatted correctly.";
      return;
    }

    if (this.DeviceName.IsEnabled)
    {
      // Validate
      if (!this.DeviceName.Text.IsValidDeviceName())
      {
        this.LoginButton.IsEnabled = false;
        this.LoginButton.ToolTip = "Enter a valid device name to continue.";
        return;
      }
    }

    this.LoginButton.IsEnabled = true;
    this.LoginButton.ToolTip = "Click to begin activation.";
  }

  /// <summary>
  /// The same box holds the email or the token, so the check follows emailSent.
  /// </summary>
  private void Email_TextChanged(object sender, TextChangedEventArgs e)
  {
    if (sender == this.Email && !this.emailSent)
    {
      CheckEmailFieldValidity();
    }
    else if (sender == this.Email && this.emailSent)
    {
      CheckTokenFieldValidity();
    }
  }

  private void DeviceName_TextChanged(object sender, TextChangedEventArgs e)
  {
    if (sender == this.DeviceName && this.emailSent)
    {
      CheckTokenFieldValidity();
    }
  }

  private void ResendEmailLink_Click(object sender, RoutedEventArgs e)
  {
    SwitchToSendEmail();
  }

  /// <summary>
  /// Keeps the buttons locked while activation runs elsewhere and releases them once it finishes.
  /// </summary>
  private void OnStateChanged(object sender, StateChangeArgs args)
  {
    if (args.Updated == StateUpdate.IsActivated)
    {
      // Update button states
      if (this.deviceContextService.ActivatedState == ActivatedEnum.InProgress)
      {
        EnableDisableButtons(false);
        this.Cursor = Cursors.Wait;
      }
      else
      {
        EnableDisableButtons(true);
        this.Cursor = Cursors.Arrow;
      }
    }
  }
}
