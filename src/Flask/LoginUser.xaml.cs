/*
 * A sign-in window that enables its button only for a GUID-shaped ID and a non-empty password. It
 * hands both to a LoginViewModel and then waits. It never learns of success directly: it listens
 * to the device context's state-change event. Only a user update that leaves the context
 * unauthenticated counts as a failure, which shows an error and re-enables the button. The handler
 * is detached on Closed, so the shared service keeps no reference to a closed window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MelmeZo.Services;
using MelmeZo.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.ViewModels;
using MelmeZo.ViewModels.Impl;
using WPFUI.Appearance;

namespace MelmeZo.Flask;

public partial class LoginUser : Window
{
  private readonly IDeviceContextService deviceContextService;
  private readonly ILoginViewModel loginViewModel;

  public LoginUser(IDeviceContextService deviceContextService)
  {
    this.deviceContextService = deviceContextService;
    this.loginViewModel = new LoginViewModel(deviceContextService);

    WPFUI.Appearance.Background.Apply(this, BackgroundType.Mica, true);
    InitializeComponent();
    Loaded += (sender, args) =>
    {
      Watcher.Watch(this, BackgroundType.Mica, true, true);
      UserId.Focus();
    };
    AdjustWindowPosition();

    // App closes this window once a user is signed in; a sign-in that fails clears the user.
    this.deviceContextService.StateChangeEvent.StateChangeHandler += this.OnStateChanged;
    Closed += (sender, args) => this.deviceContextService.StateChangeEvent.StateChangeHandler -= this.OnStateChanged;
  }

  /// <summary>
  /// Sign In is offered once the ID is a user ID (a GUID) and a password is given.
  /// </summary>
  private void Field_Changed(object sender, RoutedEventArgs e)
  {
    // Trimming lets a pasted ID with surrounding spaces pass, and OnClick trims it the same way
    // before sending it.
    this.LoginButton.IsEnabled = Guid.TryParse(UserId.Text.Trim(), out _) && Password.Password.Length > 0;
  }

  public void OnClick(object sender, RoutedEventArgs e)
  {
    this.Cursor = Cursors.Wait;
    this.LoginButton.IsEnabled = false;
    // Clears the previous error so a repeated failure shows up as a fresh result.
    this.ErrorLabel.Text = "";

    loginViewModel.Login = UserId.Text.Trim();
    loginViewModel.Password = Password.Password;
    loginViewModel.DoLogin();
  }

  public void OnCancel(object sender, RoutedEventArgs e)
  {
    Close();
  }

  private void OnStateChanged(object sender, StateChangeArgs args)
  {
    if (args.Updated == StateUpdate.User && !this.deviceContextService.IsAuthenticated())
    {
      this.ErrorLabel.Text = NotificationMessages.FailedAuthentication;
      this.LoginButton.IsEnabled = true;
      this.Cursor = Cursors.Arrow;
    }
  }

  private void AdjustWindowPosition()
  {
    Rect workArea = SystemParameters.WorkArea;

    // Anchors the window 18 device-independent units from the bottom-right of the work area, which
    // excludes the taskbar. It uses the Height and Width the window holds before it is shown.
    Top = (workArea.Bottom - this.Height) - 18;
    Left = (workArea.Right - this.Width) - 18;
  }
}
