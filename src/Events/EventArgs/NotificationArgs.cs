/*
 * Carries a notification's level, defaulting to Info, and its message, defaulting to empty.
 */
using MelmeZo.Config;

namespace MelmeZo.Events.EventArgs
{
    public class NotificationArgs
    {
        public NotificationLevel NotificationLevel { get; set; } = NotificationLevel.Info;
        public string Message { get; set; } = "";
    }

}
