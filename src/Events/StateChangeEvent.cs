/*
 * Announces state updates to subscribers on a WPF dispatcher. ChangeState wraps the update in
 * StateChangeArgs, and Raise invokes each entry of the handler's invocation list in order, hopping
 * onto the dispatcher when the caller is on another thread. The handler starts with an empty
 * lambda and the no-op OnStateChange.
 */
using MelmeZo.Events.EventArgs;
using System.Windows.Threading;

namespace MelmeZo.Events
{
    public class StateChangeEvent
    {
        public EventHandler<StateChangeArgs> StateChangeHandler { get; set; } = (object? sender, StateChangeArgs e) => { };
        private readonly Dispatcher _dispatcher;

        public StateChangeEvent(Dispatcher dispatcher)
        {
            StateChangeHandler += this.OnStateChange;
            _dispatcher = dispatcher;
        }

        public void ChangeState(Config.StateUpdate updated)
        {
            StateChangeArgs args = new StateChangeArgs
            {
                Updated = updated
            };

            Raise(StateChangeHandler, this, args);
        }

        private async void Raise(EventHandler<StateChangeArgs> eventHandler, object sender, StateChangeArgs e)
        {
            if (eventHandler != null)
            {
                Delegate[] invocationList = eventHandler.GetInvocationList();

                // Explicitly pass us as the sender
                foreach (EventHandler<StateChangeArgs> subscriber in invocationList)
                {
                    // CheckAccess is false off the dispatcher thread; each InvokeAsync there
                    // queues the subscriber at Normal priority and is awaited before the next one,
                    // while on the dispatcher thread subscribers run directly and synchronously.
                    if (!_dispatcher.CheckAccess())
                    {
                        await _dispatcher.InvokeAsync(new Action(() =>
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

        public void OnStateChange(object? source, StateChangeArgs args)
        {

        }

    }
}
