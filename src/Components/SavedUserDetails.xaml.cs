/*
 * Fills the user-details labels from a UserInfo assigned to the write-only User property, and each
 * new assignment overwrites all five labels.
 */
using MelmeZo.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelmeZo.Components
{
    /// <summary>
    /// UserControl for showing user information
    /// </summary>
    public partial class SavedUserDetails : UserControl
    {
        /// <summary>
        /// Request the user profile details.
        /// </summary>
        public UserInfo User { set {
                // A null value throws here before any label changes.
                DeviceNameLabel.Text = value.DeviceName;
                OperatingSystemLabel.Text = value.OperatingSystem;
                NicknameLabel.Text = value.Nickname;
                // The date and time are joined by one space and use the current culture's short
                // formats.
                DateCreatedLabel.Text = value.DateCreated.ToShortDateString() + " " + value.DateCreated.ToShortTimeString();
                LastLoggedInLabel.Text = value.DateLastLoggedIn.ToShortDateString() + " " + value.DateLastLoggedIn.ToShortTimeString();
            }
        }

        public SavedUserDetails()
        {
            InitializeComponent();
        }
    }
}
