/*
 * Delivers network actions, with an optional network, password and remember flag, to subscribers
 * on a WPF dispatcher. CreateEvent builds one args object, and Raise calls each entry of the
 * handler's invocation list with it, going through the dispatcher when off its thread. Any
 * argument left out stays null in the args.
 */
using MelmeZo.Events.EventArgs;
using System.Windows.Threading;
using MelmeZo.Models;

namespace MelmeZo.Events
{
    public class NetworkEvent
    {
        private Dispatcher dispatcher;

        public EventHandler<NetworkEventArgs> NetworkEventHandler { get; set; } = (object? sender, NetworkEventArgs e) => { };
        public NetworkEvent(Dispatcher dispatcher)
        {
            NetworkEventHandler += this.OnNetworkEvent;
            this.dispatcher = dispatcher;
        }

        public void CreateEvent(Config.NetworkAction action, Network? network = null, string? password = null, bool? remember = null)
        {

            NetworkEventArgs args = new NetworkEventArgs
            {
                Network = network,
                Action = action,
                Password = password,
                Remember = remember
            };

            Raise(NetworkEventHandler, this, args);
        }

        private async void Raise(EventHandler<NetworkEventArgs> eventHandler, object sender, NetworkEventArgs e)
        {
            if (eventHandler != null)
            {
                Delegate[] invocationList = eventHandler.GetInvocationList();

                // Explicitly pass us as the sender
                foreach (EventHandler<NetworkEventArgs> subscriber in invocationList)
                {
                    // Each off-thread call is awaited before the next subscriber starts, so
                    // subscribers run one at a time and all receive the same args instance, seeing
                    // any change an earlier one made to it.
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

        public void OnNetworkEvent(object? source, NetworkEventArgs args)
        {

        }

    }
}
