/*
 * Carries which state update occurred, for state change subscribers.
 */
using MelmeZo.Config;

namespace MelmeZo.Events.EventArgs
{
    public class StateChangeArgs
    {
        public StateUpdate Updated { get; set; }
    }
}
