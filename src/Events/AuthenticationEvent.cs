/*
 * Delivers authentication requests to subscribers on a WPF dispatcher. CreateEvent packs the
 * action with an optional user and password and passes them to Raise, which calls each entry of
 * the handler's invocation list in order, switching onto the dispatcher when the caller is on
 * another thread. The handler starts as an empty lambda plus the no-op OnAuthenticationEvent that
 * the constructor adds.
 */
using MelmeZo.Events.EventArgs;
using System.Windows.Threading;
using MelmeZo.Models;


namespace MelmeZo.Events
{
    public class AuthenticationEvent
    {
        private Dispatcher dispatcher;

        public EventHandler<AuthenticationEventArgs> AuthenticationEventHandler { get; set; } = (object? sender, AuthenticationEventArgs e) => { };
        public AuthenticationEvent(Dispatcher dispatcher)
        {
            AuthenticationEventHandler += this.OnAuthenticationEvent;
            this.dispatcher = dispatcher;
        }

        public void CreateEvent(Config.AuthenticationAction action, User? user = null, string? password = null)
        {

            AuthenticationEventArgs args = new AuthenticationEventArgs
            {
                User = user,
                Action = action,
                Password = password

            };

            Raise(AuthenticationEventHandler, this, args);
        }

        /// <summary>
        /// As async void, Raise hands control back to CreateEvent at its first await when called
        /// off the dispatcher thread, so subscribers may still be running after CreateEvent
        /// returns; on the dispatcher thread they all finish first.
        /// </summary>
        private async void Raise(EventHandler<AuthenticationEventArgs> eventHandler, object sender, AuthenticationEventArgs e)
        {
            if (eventHandler != null)
            {
                Delegate[] invocationList = eventHandler.GetInvocationList();

                // Explicitly pass us as the sender
                foreach (EventHandler<AuthenticationEventArgs> subscriber in invocationList)
                {
                    if (!dispatcher.CheckAccess())
                    {
                        await dispatcher.InvokeAsync(new Action(() =>
                        {
                            subscriber(sender, e);
                        }), DispatcherPriority.Normal);
                    }
                    else
                    {
                        subscriber(sender, e);
                    }
                }

            }
        }

        public void OnAuthenticationEvent(object? source, AuthenticationEventArgs args)
        {

        }

    }
}
