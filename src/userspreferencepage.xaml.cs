/*
 * Page that lists the users held by the preferences view model as expandable cards, each with a
 * Delete button hidden for the current user. The button's Tag carries the user's ID. Clicking it
 * asks for confirmation and, if accepted, passes that ID to the view model's DeleteUser. The list
 * is built when the page is constructed with a data context, and again whenever UpdateUserList is
 * called.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelmeZo.Components;
using MelmeZo.Helpers;
using MelmeZo.Models;
using MelmeZo.ViewModels;
using WPFUI.Common;
using WPFUI.Controls;
using Button = WPFUI.Controls.Button;
using Window = System.Windows.Window;

namespace MelmeZo
{
    /// <summary>
    /// Interaction logic for userspreferencepage.xaml
    /// </summary>
    public partial class UsersPreferencePage : Page
    {
        private IPreferencesViewModel preferencesViewModel;
        public UsersPreferencePage()
        {
            InitializeComponent();
            // With no DataContext at construction, the view model field stays null and no list is
            // built.
            if (DataContext == null)
            {
                return;
            }
            this.preferencesViewModel = (IPreferencesViewModel)DataContext;
           
            this.UpdateUserList();
        }

        public void UpdateUserList()
        {
            // Clearing first means repeated calls, such as on each visit or each users update,
            // replace the cards rather than append to them.
            UserListView.Children.Clear();
            this.preferencesViewModel.AllUsers.ToList().ForEach(user =>
            {
                CardExpander userCard = new CardExpander()
                {
                    Header = user.Nickname,
                    Icon = SymbolRegular.Person24,
                    Subtitle = user.OperatingSystem,
                    Margin = new Thickness(0, 0, 0, 12),
                    HeaderContent = new Button()
                    {
                        Content = "Delete",
                        Appearance = Appearance.Secondary,
                        Margin = new Thickness(0, 0, 12, 0),
                        Foreground = new SolidColorBrush(Colors.Red),
                        Visibility = user.IsCurrentUser ? Visibility.Collapsed : Visibility.Visible,
                        Tag = user.ID,
                    },
                    Content = new MelmeZo.Components.SavedUserDetails()
                    {
                       User = user,
                       Margin = new Thickness(45, 0, 0, 0),
                    }
                };

                ((Button)userCard.HeaderContent).Click += ForgetUser;

                this.UserListView.Children.Add(userCard);
            });
        }

        private void ForgetUser(object sender, RoutedEventArgs e)
        {
            var currentCenter = WindowHelpers.CenterPoint(Window.GetWindow(this));
            var result = new ReusableDialog(currentCenter.X, currentCenter.Y).SetHeader("Forget Network").SetSubheader("Are you sure you want to forget this user?").SetConfirmButtonTitle("Forget").SetCancelButtonTitle("Cancel").ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true leads to a deletion.
            if (result == true)
            {
                var button = sender as Button;
                if (button != null)
                {
                    // The ID is read back from the Tag set in UpdateUserList. A missing Tag, or
                    // one that is not a string, deletes nothing.
                    var userId = button.Tag as string;
                    if (userId != null)
                    {
                        this.preferencesViewModel.DeleteUser(userId);
                    }
                }
            }
        }

    }
}
