/*
 * Holds the credentials typed into a login form. DoLogin raises an Authenticate request through
 * the device context service's authentication event, passing a User that carries only the user
 * name, with the password given separately.
 */
using MelmeZo.Config;
using MelmeZo.Events;
using MelmeZo.Models;
using MelmeZo.Services;

namespace MelmeZo.ViewModels.Impl
{
    internal class LoginViewModel : ILoginViewModel
    {
        private readonly IDeviceContextService deviceContextService;

        public string Login { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        public LoginViewModel(IDeviceContextService deviceContextService)
        {
            this.deviceContextService = deviceContextService;
        }

        public void DoLogin()
        {
            deviceContextService.AuthenticationEvent
                .CreateEvent(AuthenticationAction.Authenticate,
                new User
                {
                    UserName = Login,

                }, Password);
        }
    }
}
