namespace SConsole
{
    /// <summary>
    /// Base of the watchers that feed system and WMI events to the main window. Each subscribes
    /// in its own way; all of them are unsubscribed alike when the window closes.
    /// </summary>
    public abstract class EventNotification
    {
        public abstract void Unsubscribe();
    }
}
