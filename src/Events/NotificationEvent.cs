/*
 * Sends user notifications, a level and a message, to subscribers on a WPF dispatcher. Notify
 * wraps both in one args object, and Raise calls each entry of the handler's invocation list in
 * turn, going through the dispatcher only when the caller is on another thread. Subscribers added
 * with += run after the empty default lambda and the no-op OnNotification.
 */
using MelmeZo.Events.EventArgs;
using System.Windows.Threading;

namespace MelmeZo.Events
{
    public class NotificationEvent
    {
        public EventHandler<NotificationArgs> NotificationHandler { get; set; } = (object? sender, NotificationArgs e) => { };

        private readonly Dispatcher dispatcher;

        public NotificationEvent(Dispatcher dispatcher)
        {
            this.NotificationHandler += OnNotification;
            this.dispatcher = dispatcher;
        }

        public void Notify(Config.NotificationLevel level, string message)
        {
            NotificationArgs args = new NotificationArgs
            {
                NotificationLevel = level,
                Message = message
            };

            Raise(NotificationHandler, this, args);
        }

        private async void Raise(EventHandler<NotificationArgs> eventHandler, object sender, NotificationArgs e)
        {
            // The handler is a public settable property, so it can be null here if a caller
            // assigned null; then nothing is raised.
            if (eventHandler != null)
            {

                Delegate[] invocationList = eventHandler.GetInvocationList();

                // Explicitly pass us as the sender
                foreach (EventHandler<NotificationArgs> subscriber in invocationList)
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

        public void OnNotification(object? source, NotificationArgs args)
        {

        }
    }
}
